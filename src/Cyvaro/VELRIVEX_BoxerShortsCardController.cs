/*
 * Provides a card that supplies the heart and club suits. Its power has the hero's character card
 * deal melee damage and, only if some damage was actually dealt, lets the player destroy a
 * non-target environment card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;


namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_BoxerShortsCardController : SuitProviderCardController
    {
        public VELRIVEX_BoxerShortsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, new string[] { "{heart}", "{club}" })
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            int powerNumeral = GetPowerNumeral(0, 1);
            int powerNumeral2 = GetPowerNumeral(1, 2);
            List<DealDamageAction> dealDamageActions = new List<DealDamageAction>();
            // Numeral 1 (default 2) sets the amount and numeral 0 (default 1) the target count.
            // The results are stored so the next check can see whether any damage landed.
            IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(base.GameController, base.CharacterCard), powerNumeral2, DamageType.Melee, powerNumeral, false, powerNumeral, storedResultsDamage: dealDamageActions, cardSource: GetCardSource());
            // Under Unity this step is yielded as a coroutine; otherwise it runs to completion at
            // once, so the damage resolves before the check either way.
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
            }
            if (base.DidDealDamage(dealDamageActions))
            {
                // The destroy is optional (the true argument), and the criteria limits the choices
                // to environment cards that are not targets.
                IEnumerator destroyNontargetEnvironment = base.GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => !c.IsTarget && c.IsEnvironment, "non-target environment"), true, cardSource: GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroyNontargetEnvironment);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroyNontargetEnvironment);
                }
            }
            yield break;
        }
    }
}
