/*
 * Card whose play deals 2 fire damage from the hero's character card to a selected target. It
 * keeps the selection decisions and gives each selected card a status effect that makes damage
 * irreducible. It then offers a discard. A completed discard runs the inherited passion flow,
 * where PerformPassionText lets the hero play a card from hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.Escarlata
{
    class VELRIVEX_SingeAwayCardController : VELRIVEX_PassionCardController
    {
        public VELRIVEX_SingeAwayCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null, bool FromFiredancerPower = false)
        {
            // The hero passed into the passion call makes the selection, which may differ from
            // this card's owner.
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
            // The damage selection fills this list with its decisions, so the loop below can find
            // which cards were chosen.
            List<SelectCardDecision> cardsSelectedWithSingeAway = new List<SelectCardDecision>();
            // Same amount, type and target count as the other fire cards, but it also hands over
            // the decision list to capture the selection.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 2, DamageType.Fire, 1, false, 1, true, false, false, null, cardsSelectedWithSingeAway, null, null, null, false, null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }

            // Makes one status effect per recorded decision; if no decision was recorded, no
            // effect is added.
            foreach(var cardDecision in cardsSelectedWithSingeAway)
            {
                // Each effect is tied to the selected card and to the turn taker of this hero's
                // character card controller.
                IEnumerator makeDamageIrreducible = AddMakeDamageIrreducibleStatusEffect(cardDecision.SelectedCard, CharacterCardController.TurnTaker);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(makeDamageIrreducible);
                }
                else
                {
                    GameController.ExhaustCoroutine(makeDamageIrreducible);
                }
            }

            // Collects the discard results so DidDiscardCards can tell whether a discard really
            // occurred; otherwise passion is skipped.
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
                // Only the hero is passed, so the card list and power flag keep their defaults.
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
