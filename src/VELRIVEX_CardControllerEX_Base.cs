/*
 * Reveals cards from a location until enough cards that match a filter turn up, lets a hero player
 * move chosen matches to the play area or hand, sends the rest back and shuffles if the location
 * is a deck. Every engine step comes back as a coroutine, which is either yielded through Unity or
 * run to completion at once, depending on UseUnityCoroutines. The reveal step fills a shared list
 * of reveal actions. The choice, return and cleanup steps then read and change that list, so they
 * must run in that order. The routine is protected, so derived card controllers can use it.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia
{
    /// <summary>
    /// Holds no state of its own and adds only the dig routine to CardController.
    /// </summary>
    internal class VELRIVEX_CardControllerEX_Base : CardController
    {
        public VELRIVEX_CardControllerEX_Base(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// numberOfMatchesToReveal sets how many matches the reveal hunts for, and
        /// numberOfRevealedCardsToChoose caps how many the player picks. The two flags decide which
        /// destinations are offered, and isPutIntoPlay is passed through to the move.
        /// cardCriteriaDescription appears only in player messages. If both flags are false, the
        /// destination list stays empty.
        /// </summary>
        protected IEnumerator LetPlayerDigForSpecificCards_ReturnTheOthers(HeroTurnTakerController hero, TurnTakerController revealingTurnTaker, Location locationToRevealFrom, Func<Card, bool> cardCriteria, int numberOfMatchesToReveal, int numberOfRevealedCardsToChoose, bool canPutInHand, bool canPlayCard, bool isPutIntoPlay, string cardCriteriaDescription)
        {
            // First, actually reveal cards from the deck until the number of matching cards is found.
            List<RevealCardsAction> revealedCards = new List<RevealCardsAction>();
            // RevealCards adds its action to revealedCards. RevealedCardDisplay.None means the
            // reveal itself shows nothing, so any display comes from the later selection and
            // messages.
            IEnumerator revealCoroutine = this.GameController.RevealCards(revealingTurnTaker, locationToRevealFrom, cardCriteria, numberOfMatchesToReveal, revealedCards, RevealedCardDisplay.None, base.GetCardSource(null));
            // The same choice appears after every engine call: yield the coroutine under Unity,
            // otherwise exhaust it so the step finishes before the next line runs.
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(revealCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(revealCoroutine);
            }

            // Save result of reveal action (should only ever be one)
            RevealCardsAction revealed = revealedCards.FirstOrDefault();

            // If the action resulted in any revealed cards AND a matching card was found...
            if (revealed != null && revealed.FoundMatchingCards)
            {
                // Stays null unless a card is picked or found. The return step uses it to hold
                // that card back.
                Card selectedCard = null;

                // These are the options for how a revealed card can be moved
                List<MoveCardDestination> destinations = new List<MoveCardDestination>();
                // The play area is added before the hand, so when both are allowed the player sees
                // them in that order.
                if (canPlayCard)
                {
                    // Uses this card's own turn taker's play area, not one that belongs to the
                    // hero parameter.
                    destinations.Add(new MoveCardDestination(this.TurnTaker.PlayArea, false, false, false));
                }
                if (canPutInHand)
                {
                    // The hand is this controller's hero turn taker's hand, not the hand of the
                    // deciding hero.
                    destinations.Add(new MoveCardDestination(this.HeroTurnTaker.Hand, false, false, false));
                }

                // Get the number of matching cards that were found
                int matchCount = revealed.MatchingCards.Count();

                // If there were more than 1 matching cards found...
                if (matchCount > 1)
                {
                    // If fewer cards were found than the number to choose...
                    if (matchCount < numberOfRevealedCardsToChoose)
                    {
                        // Let the player know how many cards were actually found.
                        IEnumerator sendMessageCoroutine = this.GameController.SendMessageAction("Only found " + matchCount + " " + cardCriteriaDescription + ".", Priority.Medium, this.GetCardSource(null));
                        // Warns only when matches fall short of the number to choose. For example,
                        // with 2 matches and 3 to choose, the message reads "Only found 2"
                        // followed by the description.
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(sendMessageCoroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(sendMessageCoroutine);
                        }
                    }

                    // Determine choice type based on destinations
                    SelectionType choiceType = SelectionType.MoveCard;
                    // With both flags true the type stays MoveCard. With only one flag it narrows
                    // to PlayCard or PutIntoHand.
                    if (canPlayCard && !canPutInHand)
                    {
                        choiceType = SelectionType.PlayCard;
                    }
                    else if (canPutInHand && !canPlayCard)
                    {
                        choiceType = SelectionType.PutIntoHand;
                    }

                    // Have the hero player view the revealed cards and choose which to move.
                    SelectCardsDecision selectCardsDecision = new SelectCardsDecision(this.GameController, hero, (Card c) => revealed.MatchingCards.Contains(c), choiceType, numberOfRevealedCardsToChoose, false, null, false, false, false, null, null, null, null, base.GetCardSource(null));

                    // Gets one decision per card the player picks.
                    List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                    // Each pick is moved right away. Where two destinations exist, the player also
                    // chooses between play area and hand for that card.
                    IEnumerator selectCardCoroutine = this.GameController.SelectCardsAndDoAction(selectCardsDecision, (SelectCardDecision d) => this.GameController.SelectLocationAndMoveCard(hero, d.SelectedCard, destinations, isPutIntoPlay, true, null, null, null, false, false, null, false, null), storedResults, null, base.GetCardSource(null), null, false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(selectCardCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(selectCardCoroutine);
                    }
                    
                    // Save the result of the choice action
                    SelectCardDecision selectCardDecision = storedResults.FirstOrDefault();
                    // Only the first stored decision is read, so selectedCard holds at most one of
                    // the picked cards.
                    if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
                    {
                        selectedCard = selectCardDecision.SelectedCard;

                        // Remove the selected card from the list of matching cards.
                        revealed.MatchingCards.Remove(selectedCard);
                        // Takes every picked card out of RevealedCards, not just the first. For
                        // example, if 2 of 3 matches are picked, both leave the list, so the
                        // return step cannot send either back.
                        revealed.RevealedCards.RemoveAll((Card c) => storedResults.Any((SelectCardDecision d) => d.SelectedCard == c));
                    }
                    else
                    {
                        // If somehow nothing was chosen (a Card Controller has likely interfered), get report the list of cards found to the logs.
                        Log.Warning("[" + this.Card.Title + "]: A card was unable to be selected from a series of revealed cards: " + revealed.MatchingCards.ToCommaList<Card>(false, false, null, null) + ".");
                    }

                    // Set 'storedResults' to null.
                    storedResults = null;

                }
                else
                {
                    // There was only 1 matching card found.
                    selectedCard = revealed.MatchingCards.FirstOrDefault();

                    // Reached when only one match was found. That card is announced and then moved
                    // without a card choice.
                    IEnumerator sendMessageCoroutine = this.GameController.SendMessageAction("The first matching card found in " + locationToRevealFrom.GetFriendlyName() + " was " + selectedCard.Title + ".", Priority.Medium, this.GetCardSource(null));
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(sendMessageCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(sendMessageCoroutine);
                    }

                    // The player still chooses the destination when both play and hand are
                    // allowed.
                    if (selectedCard != null)
                    {
                        IEnumerator selectLocationAndMoveCoroutine = this.GameController.SelectLocationAndMoveCard(hero, selectedCard, destinations, isPutIntoPlay, true, null, null, null, false, false, null, false, base.GetCardSource(null));
                        if (base.UseUnityCoroutines)
                        {
                            yield return this.GameController.StartCoroutine(selectLocationAndMoveCoroutine);
                        }
                        else
                        {
                            this.GameController.ExhaustCoroutine(selectLocationAndMoveCoroutine);
                        }

                        // Remove the selected card from the list of matching cards.
                        revealed.MatchingCards.Remove(selectedCard);
                    }
                }

                // Return the remaining revealed cards.
                IEnumerator bulkMoveActionCoroutine = this.GameController.BulkMoveCards(this.TurnTakerController, from c in revealed.RevealedCards where c != selectedCard select c, locationToRevealFrom, false, true, null, false, base.GetCardSource(null));
                // Sends every revealed card except selectedCard back to the source, including the
                // non-matching cards uncovered on the way. For example, if 4 misses were revealed
                // before 1 match, the 4 misses go back.
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(bulkMoveActionCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(bulkMoveActionCoroutine);
                }

                // Shuffle the deck if the location was a deck
                if (locationToRevealFrom.IsDeck)
                {
                    // Shuffles after the return so the returned cards do not stay in a known
                    // order. DecisionMaker is used for the shuffle, not the hero parameter.
                    IEnumerator shuffleCoroutine = this.ShuffleDeck(this.DecisionMaker, locationToRevealFrom, false, null);
                    if (base.UseUnityCoroutines)
                    {
                        yield return this.GameController.StartCoroutine(shuffleCoroutine);
                    }
                    else
                    {
                        this.GameController.ExhaustCoroutine(shuffleCoroutine);
                    }
                }
            }
            else
            {
                // Runs when the reveal produced no action or found no match. Cleanup below still
                // runs in this case.
                IEnumerator sendMessageCoroutine = this.GameController.SendMessageAction("There were no " + cardCriteriaDescription + " in " + locationToRevealFrom.GetFriendlyName() + " to reveal.", Priority.Medium, this.GetCardSource(null));
                if (base.UseUnityCoroutines)
                {
                    yield return this.GameController.StartCoroutine(sendMessageCoroutine);
                }
                else
                {
                    this.GameController.ExhaustCoroutine(sendMessageCoroutine);
                }
            }

            // Check if the revealed cards should performed cleanup step
            List<Location> checkLocations = new List<Location>();
            // Checks the Revealed zone of whoever owns the source location, which can differ from
            // this card's owner.
            checkLocations.Add(locationToRevealFrom.OwnerTurnTaker.Revealed);
            // Flattens the cards from all reveal actions. Because picked cards were removed from
            // RevealedCards earlier, only unpicked cards reach cleanup.
            List<Card> list = revealedCards.SelectMany((RevealCardsAction rc) => rc.RevealedCards).ToList<Card>();

            // Cleanup takes the source location as the destination for cards still left in the
            // Revealed zone, and the flattened list as the cards to look for.
            IEnumerator cleanupCoroutine = this.CleanupCardsAtLocations(checkLocations, locationToRevealFrom, false, true, false, false, false, true, list);
            if (base.UseUnityCoroutines)
            {
                yield return this.GameController.StartCoroutine(cleanupCoroutine);
            }
            else
            {
                this.GameController.ExhaustCoroutine(cleanupCoroutine);
            }

            // Ends the routine after cleanup on every path.
            yield break;
        }
    }
}
