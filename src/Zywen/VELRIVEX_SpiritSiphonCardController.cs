/*
 * Has the character card deal 3 Infernal damage to exactly one chosen target, then heal itself by
 * the total damage the stored actions report.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    class VELRIVEX_SpiritSiphonCardController : CardController
    {
        public VELRIVEX_SpiritSiphonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            List<DealDamageAction> dealDamageActions = new List<DealDamageAction>();
            // Passes one target with one required, and stores the resulting actions for the
            // healing step.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 3, DamageType.Infernal, 1, false, 1, storedResultsDamage: dealDamageActions, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealDamage);
            else
                GameController.ExhaustCoroutine(dealDamage);
            // Healing is skipped entirely when no damage was dealt. For example, if no target was
            // hit, no HP is gained.
            if (WasDamageDealt(dealDamageActions))
            {
                int damage = 0;
                // Sums Amount over every stored action. A single action with Amount 3 heals 3, and
                // one with Amount 2 heals 2.
                foreach (var dda in dealDamageActions)
                    damage += dda.Amount;
                // The heal uses the summed amount, not the printed 3.
                IEnumerator heal = GameController.GainHP(CharacterCard, damage, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(heal);
                else
                    GameController.ExhaustCoroutine(heal);
            }
            yield break;
        }
    }
}
