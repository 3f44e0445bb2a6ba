/*
 * Has the character card deal 4 Infernal damage to up to two chosen targets, then deal itself 2
 * Infernal damage.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    class VELRIVEX_ShadowRushCardController : CardController
    {
        public VELRIVEX_ShadowRushCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            // Passes 2 as the number of targets and 0 as the required count. The player can
            // therefore end up damaging fewer than two.
            IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(this.DecisionMaker, new DamageSource(GameController, CharacterCard), 4, DamageType.Infernal, 2, false, 0, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealDamage);
            else
                GameController.ExhaustCoroutine(dealDamage);
            // The self-damage runs after the attack whether or not the attack hit anything.
            IEnumerator dealSelfDamage = base.DealDamage(CharacterCard, CharacterCard, 2, DamageType.Infernal, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealSelfDamage);
            else
                GameController.ExhaustCoroutine(dealSelfDamage);
            yield break;
        }
    }
}
