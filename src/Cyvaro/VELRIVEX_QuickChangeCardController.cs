/*
 * Searches for a card matching ReligaliaCriteria and stores the choice. When that card ends up in
 * the hero's hand and spade is present, it is played at once. Afterwards the player may play a
 * non-Religalia card from hand. The constructor adds a display line counting matching cards in the
 * deck and trash.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_QuickChangeCardController : SuitUserCardController
    {
        public VELRIVEX_QuickChangeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // The lambda rebuilds the location array each time the text is shown, so the count
            // stays current.
            SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new[] { TurnTaker.Deck, TurnTaker.Trash }, ReligaliaCriteria); // display how many Religalia cards are remaining in the deck/trash
        }

        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>
                {
                    SPADE
                };
            }
        }

        public override IEnumerator Play()
        {
            List<SelectCardDecision> searchCardActions = new List<SelectCardDecision>();
            // The stored decisions let the next step find which card the search picked.
            IEnumerator search = SearchForCards(HeroTurnTakerController, true, true, 1, 1, ReligaliaCriteria, false, true, storedResults: searchCardActions);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(search);
            }
            else
            {
                GameController.ExhaustCoroutine(search);
            }

            // if we found this card in our search
            if (searchCardActions.Any() && searchCardActions.FirstOrDefault().SelectedCard.IsInLocation(DecisionMaker.HeroTurnTaker.Hand))
            {
                // play it
                if (HasSpade)
                {
                    // isPutIntoPlay false makes this a normal play rather than a put-into-play.
                    // Battle zones are ignored.
                    IEnumerator forcePlay = GameController.PlayCard(DecisionMaker, searchCardActions.FirstOrDefault().SelectedCard, isPutIntoPlay: false, flipFaceDown: false, ignoreBattleZone: true, cardSource: GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(forcePlay);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(forcePlay);
                    }
                }
            }

            // then ask them if they want to play a Non Religalia card from their hand
            IEnumerator optionalPlay = GameController.SelectAndPlayCardFromHand(DecisionMaker, true, cardCriteria: new LinqCardCriteria(c => !GameController.DoesCardContainKeyword(c, "religalia"), "Non-Religalia"), cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(optionalPlay);
            }
            else
            {
                GameController.ExhaustCoroutine(optionalPlay);
            }
        }
    }
}
