/*
 * Card whose play runs three steps in order, each finishing before the next starts. It deals 2
 * fire damage from the hero's character card to a selected target. It then lets the hero destroy
 * an ongoing or environment card, and offers a discard. A completed discard starts the inherited
 * passion flow, which ends in PerformPassionText letting the hero play a card from hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.Escarlata
{
    class VELRIVEX_ScorchTheEarthCardController : VELRIVEX_PassionCardController
    {
        public VELRIVEX_ScorchTheEarthCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null, bool FromFiredancerPower = false)
        {
            // The choice goes to the hero handed in by the passion call, not automatically this
            // card's owner.
            IEnumerator playACardNow = GameController.SelectAndPlayCardFromHand(HeroUsingPassionText, false, null, null, false, false, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playACardNow);
            }
            else
            {
                GameController.ExhaustCoroutine(playACardNow);
            }
        }


        public override IEnumerator Play()
        {
            // Passes damage amount 2 of fire type with a target count of 1.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 2, DamageType.Fire, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }

            // The hero's turn taker controller chooses. The criteria accept any card that is
            // ongoing or environment, and the label is the text shown for the selection.
            IEnumerator destroyCard = GameController.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria(c => c.IsOngoing || c.IsEnvironment, "ongoing or environment"), true, null, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyCard);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyCard);
            }

            // Collects the discard results so DidDiscardCards can tell afterwards whether a
            // discard actually happened. Declining, or having no card to discard, means passion is
            // skipped.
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
                // Passes only the hero, so the card list and power flag stay at their defaults of
                // null and false.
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
