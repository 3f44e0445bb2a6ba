/*
 * Static coroutine helpers for card controllers. DigForSpecificCards reveals cards from a location
 * until enough matches appear and lets a hero move the chosen matches to hand or play. It then
 * returns the leftover cards, shuffles if the source is a deck, and sweeps any of its cards still
 * in the owner's Revealed location back to the source. The cleanup, shuffle and yes-no helpers are
 * the building blocks it calls, and each can also be used alone. Every step builds an engine
 * coroutine and either yields it through Unity or exhausts it at once, depending on
 * UseUnityCoroutines, so the steps finish strictly in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia
{
    public static class VELRIVEX_HelperFunctions
    {

		/// <summary>
		/// The hero makes the choices and receives the cards, while revealingTurnTaker performs the
		/// reveal. numberOfRevealedCardsToChoose matters only when more than one card matched.
		/// cardCriteriaDescription is inserted into player messages, and isPutIntoPlay is passed to
		/// every move.
		/// </summary>
		public static IEnumerator DigForSpecificCards(CardController cc, HeroTurnTakerController hero, TurnTakerController revealingTurnTaker, Location locationToRevealFrom, Func<Card, bool> cardCriteria,
			int numberOfMatchesToReveal, int numberOfRevealedCardsToChoose, bool canPutInHand, bool canPlayCard, bool isPutIntoPlay, string cardCriteriaDescription)
		{

			// Reveal cards until the requested number of cards matching the criteria are found, or until the revealing TurnTaker's deck (or location to reveal from) is empty
			List<RevealCardsAction> revealedCards = new List<RevealCardsAction>();
			// RevealCards appends its action to revealedCards. Only the first entry drives the
			// choice below, but the cards of all entries are gathered for the final cleanup.
			IEnumerator revealRoutine = cc.GameController.RevealCards(revealingTurnTaker, locationToRevealFrom, cardCriteria, numberOfMatchesToReveal, revealedCards, cardSource: cc.GetCardSource());
			if (cc.UseUnityCoroutines)
			{
				yield return cc.GameController.StartCoroutine(revealRoutine);
			}
			else
			{
				cc.GameController.ExhaustCoroutine(revealRoutine);
			}

			RevealCardsAction revealed = revealedCards.FirstOrDefault();

			if (revealed != null && revealed.FoundMatchingCards)
			{
				Card selectedCard = null;
				// The play area is added before the hand, so with both flags set the hero picks a
				// destination for each card.
				List<MoveCardDestination> destinations = new List<MoveCardDestination>();

				if (canPlayCard)
				{
					destinations.Add(new MoveCardDestination(hero.TurnTaker.PlayArea));
				}
				if (canPutInHand)
				{
					destinations.Add(new MoveCardDestination(hero.HeroTurnTaker.Hand));
				}

				int matchesFound = revealed.MatchingCards.Count();

				// With exactly one match there is no selection; the card goes straight to the move
				// in the else branch.
				if (matchesFound > 1)
				{

					// Example: 2 matches with 3 to choose sends "Only found 2 ..." and the hero
					// then picks from those 2.
					if (matchesFound < numberOfRevealedCardsToChoose)
					{
						IEnumerator foundNotEnoughRoutine = cc.GameController.SendMessageAction("Only found " + matchesFound + " " + cardCriteriaDescription + ".", Priority.High, cc.GetCardSource());
						if (cc.UseUnityCoroutines)
						{
							yield return cc.GameController.StartCoroutine(foundNotEnoughRoutine);
						}
						else
						{
							cc.GameController.ExhaustCoroutine(foundNotEnoughRoutine);
						}
					}

					// The type only sets the prompt. Play only gives PutIntoPlay, hand only gives
					// MoveCardToHand, and both flags keep SelectCardToPlay.
					SelectionType type = SelectionType.SelectCardToPlay;

					if (canPlayCard && !canPutInHand)
					{
						type = SelectionType.PutIntoPlay;
					}
					else if (canPutInHand && !canPlayCard)
					{
						type = SelectionType.MoveCardToHand;
					}

					
					SelectCardsDecision selectCard = new SelectCardsDecision(cc.GameController, hero, (Card c) => revealed.MatchingCards.Contains(c), type, numberOfRevealedCardsToChoose, false, null, cardSource: cc.GetCardSource());
					List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
					// Each selected card is moved by its own SelectLocationAndMoveCard call, which
					// uses the shared destinations list.
					IEnumerator selectRoutine = cc.GameController.SelectCardsAndDoAction(selectCard, (SelectCardDecision d) => cc.GameController.SelectLocationAndMoveCard(hero, d.SelectedCard, destinations, isPutIntoPlay), results: storedResults, cardSource: cc.GetCardSource());

					if (cc.UseUnityCoroutines)
					{
						yield return cc.GameController.StartCoroutine(selectRoutine);
					}
					else
					{
						cc.GameController.ExhaustCoroutine(selectRoutine);
					}

					SelectCardDecision selectCardDecision = storedResults.FirstOrDefault();
					if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
					{
						// Only the first decision's card is kept in selectedCard, but every
						// selected card is removed from RevealedCards so the restore step does not
						// move it back.
						selectedCard = selectCardDecision.SelectedCard;
						revealed.MatchingCards.Remove(selectedCard);
						revealed.RevealedCards.RemoveAll((Card c) => storedResults.Any((SelectCardDecision d) => d.SelectedCard == c));
					}
					else
					{
						Log.Warning("[" + cc.Card.Title + "]: A card was unable to be selected from a series of revealed cards: " + revealed.MatchingCards.ToCommaList() + ".");
					}
					storedResults = null;
					
				}
				else
				{
					selectedCard = revealed.MatchingCards.FirstOrDefault();
					IEnumerator messageRoutine = cc.GameController.SendMessageAction("The first matching card found in " + locationToRevealFrom.GetFriendlyName() + " was " + selectedCard.Title + ".", Priority.High, cc.GetCardSource());
					if (cc.UseUnityCoroutines)
					{
						yield return cc.GameController.StartCoroutine(messageRoutine);
					}
					else
					{
						cc.GameController.ExhaustCoroutine(messageRoutine);
					}

                    if (selectedCard != null)
                    {
	                    IEnumerator moveRoutine = cc.GameController.SelectLocationAndMoveCard(hero, selectedCard, destinations, isPutIntoPlay, cardSource: cc.GetCardSource());
	                    if (cc.UseUnityCoroutines)
	                    {
		                    yield return cc.GameController.StartCoroutine(moveRoutine);
	                    }
	                    else
	                    {
		                    cc.GameController.ExhaustCoroutine(moveRoutine);
	                    }

	                    revealed.MatchingCards.Remove(selectedCard);
                    }
				}

				// Move revealed cards that weren't selected back to the deck (or wherever they came from) in the same order.
				IEnumerator restoreRoutine = cc.GameController.BulkMoveCards(cc.TurnTakerController, revealed.RevealedCards.Where((Card c) => c != selectedCard), locationToRevealFrom, cardSource: cc.GetCardSource());

				if (cc.UseUnityCoroutines)
				{
					yield return cc.GameController.StartCoroutine(restoreRoutine);
				}
				else
				{
					cc.GameController.ExhaustCoroutine(restoreRoutine);
				}

				// Only a deck is shuffled, and ShuffleDeck is called without the optional flag, so
				// no yes-no prompt appears. Other locations keep the restored order.
				if (locationToRevealFrom.IsDeck)
				{
					IEnumerator shuffleRoutine = ShuffleDeck(cc, cc.DecisionMaker, locationToRevealFrom);
					if (cc.UseUnityCoroutines)
					{
						yield return cc.GameController.StartCoroutine(shuffleRoutine);
					}
					else
					{
						cc.GameController.ExhaustCoroutine(shuffleRoutine);
					}
				}
			}
			else
			{
				IEnumerator noCardsToReveal = cc.GameController.SendMessageAction("There were no " + cardCriteriaDescription + " in " + locationToRevealFrom.GetFriendlyName() + " to reveal.", Priority.High, cc.GetCardSource());
				if (cc.UseUnityCoroutines)
				{
					yield return cc.GameController.StartCoroutine(noCardsToReveal);
				}
				else
				{
					cc.GameController.ExhaustCoroutine(noCardsToReveal);
				}
			}

			List<Location> checkLocations = new List<Location>();
			// Only the owner's Revealed location is checked, and only cards this dig revealed are
			// taken from it. Other cards sitting there are left alone.
			checkLocations.Add(locationToRevealFrom.OwnerTurnTaker.Revealed);

			List<Card> list = revealedCards.SelectMany((RevealCardsAction rc) => rc.RevealedCards).ToList();
			IEnumerator cleanUpRoutine = CleanupCardsAtLocations(cc, checkLocations, locationToRevealFrom, cardsInList: list);
			if (cc.UseUnityCoroutines)
			{
				yield return cc.GameController.StartCoroutine(cleanUpRoutine);
			}
			else
			{
				cc.GameController.ExhaustCoroutine(cleanUpRoutine);
			}
		}

		/// <summary>
		/// Moves cards out of each checked location back to originalLocation, using one bulk move
		/// per location that has any cards. If cardsInList is given, only cards in that list move.
		/// A null checkLocations skips straight to the optional shuffle.
		/// </summary>
		public static IEnumerator CleanupCardsAtLocations(CardController cc, List<Location> checkLocations, Location originalLocation, bool toBottom = false, bool addInhibitorException = true, bool shuffleAfterwards = false, bool sendMessage = false, bool isDiscard = false, bool isReturnedToOriginalLocation = true, List<Card> cardsInList = null)
		{
			if (checkLocations != null)
			{
				for (int i = 0; i < checkLocations.Count(); i++)
				{
					Location location = checkLocations.ElementAt(i);
					// A null cardsInList means every card at the location moves. A non-null but
					// empty list means none do.
					List<Card> cards = (cardsInList == null) ? location.Cards.ToList() : location.Cards.Where((Card c) => cardsInList.Contains(c)).ToList();
					if (cards.Count() > 0)
					{
						Log.Debug("Moving cards in " + location.Name + " location back from whence they came.");
						if (sendMessage)
						{
							string returnedMessageString = "returned";
							if (!isReturnedToOriginalLocation)
							{
								returnedMessageString = "sent";
							}
							// Placeholder {2} holds the verb and {1} the destination, for example
							// "A, B will be returned to Deck." When isReturnedToOriginalLocation
							// is false the verb is "sent".
							string message = string.Format("{0} will be {2} to {1}.", (from c in cards
																					   select c.Title).ToCommaList(true), originalLocation.GetFriendlyName(), returnedMessageString);
							IEnumerator coroutine = cc.GameController.SendMessageAction(message, Priority.Medium, cc.GetCardSource(), cards, false);
							if (cc.UseUnityCoroutines)
							{
								yield return cc.GameController.StartCoroutine(coroutine);
							}
							else
							{
								cc.GameController.ExhaustCoroutine(coroutine);
							}
						}
						if (addInhibitorException)
						{
							// The exception is scoped to this controller and bulk-move actions. It
							// is removed right after the move, so it does not outlast this
							// location's transfer.
							cc.GameController.AddInhibitorException(cc, (GameAction a) => a is BulkMoveCardsAction);
						}
						// The list is reversed before the bulk move, so the cards are moved in the
						// opposite order to the one the location listed them in.
						cards.Reverse();
						IEnumerator coroutine2 = cc.GameController.BulkMoveCards(cc.TurnTakerController, cards, originalLocation, toBottom, true, null, isDiscard, null);
						if (cc.UseUnityCoroutines)
						{
							yield return cc.GameController.StartCoroutine(coroutine2);
						}
						else
						{
							cc.GameController.ExhaustCoroutine(coroutine2);
						}
						if (addInhibitorException)
						{
							cc.GameController.RemoveInhibitorException(cc);
						}
					}
					cards = null;
				}
			}
			// The shuffle runs once, after all locations have been emptied, not once per location.
			if (shuffleAfterwards)
			{
				IEnumerator coroutine3 = cc.GameController.ShuffleLocation(originalLocation, null, cc.GetCardSource());
				if (cc.UseUnityCoroutines)
				{
					yield return cc.GameController.StartCoroutine(coroutine3);
				}
				else
				{
					cc.GameController.ExhaustCoroutine(coroutine3);
				}
			}
			yield break;
		}

		/// <summary>
		/// With optional false the deck is shuffled unconditionally. With optional true,
		/// decisionMaker is asked yes or no, and only a completed "yes" shuffles.
		/// </summary>
		public static IEnumerator ShuffleDeck(CardController cc, HeroTurnTakerController decisionMaker, Location deck, bool optional = false, IEnumerable<IDecision> decisionSources = null)
		{
			bool proceed = true;
			if (optional)
			{
				proceed = false;
				// Villain decks get ShuffleDeckVillain and environment decks
				// ShuffleDeckEnvironment. Any other deck falls through to ShuffleDeckHero.
				SelectionType type = (!deck.IsVillain) ? ((!deck.IsEnvironment) ? SelectionType.ShuffleDeckHero : SelectionType.ShuffleDeckEnvironment) : SelectionType.ShuffleDeckVillain;
				YesNoDecision yesNo = new YesNoDecision(cc.GameController, decisionMaker, type, false, null, null, cc.GetCardSource());
				IEnumerator coroutine = cc.GameController.MakeDecisionAction(yesNo, true);
				if (cc.UseUnityCoroutines)
				{
					yield return cc.GameController.StartCoroutine(coroutine);
				}
				else
				{
					cc.GameController.ExhaustCoroutine(coroutine);
				}
				if (DidPlayerAnswerYes(yesNo))
				{
					proceed = true;
				}
				yesNo = null;
			}
			if (proceed)
			{
				IEnumerator routine = cc.GameController.ShuffleLocation(deck, decisionSources, cc.GetCardSource());
				if (cc.UseUnityCoroutines)
				{
					yield return cc.GameController.StartCoroutine(routine);
				}
				else
				{
					cc.GameController.ExhaustCoroutine(routine);
				}
			}
		}

		/// <summary>
		/// Returns true only for a non-null, completed decision whose answer is true. A null
		/// decision, an unfinished one or a null answer all count as "no".
		/// </summary>
		public static bool DidPlayerAnswerYes(YesNoDecision decision)
		{
			bool answer;
			if (decision != null && decision.Completed && decision.Answer != null)
			{
				answer = decision.Answer == true;
			}
			else
			{
				answer = false;
			}
			return answer;
		}
    }
}
