/*
 * Card whose play offers an optional discard. If a card was discarded, the inherited passion flow
 * runs and PerformPassionText lets the hero use a power. Its own power deals fire damage from the
 * hero's character card, 3 damage to 1 target by default.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.Escarlata
{
    class VELRIVEX_WingsOfFireCardController : VELRIVEX_PassionCardController
    {
        public VELRIVEX_WingsOfFireCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null, bool FromFiredancerPower = false)
        {
            // The hero passed into the passion call selects and uses the power, not automatically
            // this card's owner.
            IEnumerator useAPowerNow = GameController.SelectAndUsePower(HeroUsingPassionText, false, null, 1, true, null, false, false, true, true, null, false, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(useAPowerNow);
            }
            else
            {
                GameController.ExhaustCoroutine(useAPowerNow);
            }
        }



        public override IEnumerator UsePower(int index = 0)
        {
            // The default numerals are 1 target and 3 damage. If they are raised to 2 targets,
            // both the count and the required count become 2.
            int numberOfTargets = GetPowerNumeral(0, 1);
            int damageAmount = GetPowerNumeral(1, 3);

            // numberOfTargets is passed as both the target count and the required count.
            IEnumerator coroutine = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), damageAmount, DamageType.Fire, numberOfTargets, false, numberOfTargets, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        public override IEnumerator Play()
        {
            // Collects the discard results so DidDiscardCards can check whether a discard
            // occurred. If the player declines or has an empty hand, passion is skipped.
            List<DiscardCardAction> discardForPassionText = new List<DiscardCardAction>();
            IEnumerator selectAndDiscard = GameController.SelectAndDiscardCard(DecisionMaker, true, null, discardForPassionText, SelectionType.DiscardCard, null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDiscard);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDiscard);
            }
            if (DidDiscardCards(discardForPassionText))
            {
                // Passes only the hero, so the card list and power flag keep their defaults.
                IEnumerator beginPassiontext = InitiatePassionText(HeroTurnTakerController);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(beginPassiontext);
                }
                else
                {
                    GameController.ExhaustCoroutine(beginPassiontext);
                }
            }
            yield break;
        }
    }
}
