/*
 * Deals 2 Energy damage from Gold Dragon's character: to every non-hero target when IsDragon is
 * true, otherwise to up to 3 targets chosen by the decision maker. Because the source is the
 * character card and the type is Energy, each orb in play can offer to switch each hit to its own
 * type.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_ShimmeringScattershotCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_ShimmeringScattershotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            IEnumerator dealDamage;
            if (IsDragon)
                dealDamage = GameController.DealDamage(HeroTurnTakerController, CharacterCard, c => !c.IsHero, 2, DamageType.Energy, cardSource: GetCardSource());
            else
                dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 2, DamageType.Energy, 3, false, 0, cardSource: GetCardSource());
            
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealDamage);
            else
                GameController.ExhaustCoroutine(dealDamage);
            yield break;
        }
    }
}
