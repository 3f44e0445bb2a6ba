/*
 * Lets the player inspect and reshape the top of a villain or environment deck, then draw. A deck
 * passing LocationCriteria is chosen, its top two cards are revealed, one goes back on top and the
 * other is discarded. Play keeps revealedCards, which shrinks as cards are handled, and
 * allRevealedCards, a fixed copy passed to cleanup. A single revealed card is announced and
 * returned to the top. If the hero is incapacitated, the choices are skipped and cleanup handles
 * the cards. The optional draw comes last on every path.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalvoLia;
using RalvoLia.Electrogeist;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	public class VELRIVEX_TacticalBriefingCardController : CardController
	{
		public VELRIVEX_TacticalBriefingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// Choose an environment or villain deck.
			List<SelectLocationDecision> selectDeckResults = new List<SelectLocationDecision>();
			IEnumerator chooseDeck = GameController.SelectADeck(this.DecisionMaker, SelectionType.RevealCardsFromDeck, this.LocationCriteria, selectDeckResults, false, null, base.GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(chooseDeck);
			}
			else
			{
				base.GameController.ExhaustCoroutine(chooseDeck);
			}
			Location deck = selectDeckResults.FirstOrDefault().SelectedLocation.Location;
			//Reveal the top 2 cards of the chosen deck.
			var revealedCards = new List<Card>();
			// Asks for 2 cards; how many actually come back decides the branch below: two lead to
			// the put-back and discard choices, one to a plain return, and none straight to
			// cleanup.
			IEnumerator coroutine = base.GameController.RevealCards(DecisionMaker, deck, 2, revealedCards, false, RevealedCardDisplay.None, null, base.GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine);
			}
			var allRevealedCards = new List<Card>(revealedCards); //this will be used to store the revealed cards outside of the revealCards list, which should be wiped after the next RevealCards call
			if (revealedCards.Count() > 1)
			{
				if (TurnTaker != null && TurnTaker.IsIncapacitatedOrOutOfGame) //Hero is incapacitated, innocent bystander
				{
					// No placement or discard choices; cleanup gets the owner's Revealed location,
					// the chosen deck and the saved copy of every revealed card.
					IEnumerator cleanupRevealedCards = CleanupCardsAtLocations(new List<Location>() { deck.OwnerTurnTaker.Revealed }, deck, false, true, false, false, false, true, allRevealedCards);
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(cleanupRevealedCards);
					}
					else
					{
						base.GameController.ExhaustCoroutine(cleanupRevealedCards);
					}
				}
				else
				{
					//There are two or more cards, put one on top of the chosen deck and discard the other.
					List<SelectCardsDecision> selectCardDecisions = new List<SelectCardsDecision>();
					// The player picks one of the revealed cards to go back on top of the chosen
					// deck.
					IEnumerator selectCardToPutOnDeck = GameController.SelectCardsAndStoreResults(DecisionMaker, SelectionType.MoveCard, c => revealedCards.Contains(c), 1, selectCardDecisions, false, null, true, false, false, null, GetCardSource(null));
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(selectCardToPutOnDeck);
					}
					else
					{
						base.GameController.ExhaustCoroutine(selectCardToPutOnDeck);
					}

					foreach (var selectCardDecision in selectCardDecisions.FirstOrDefault().SelectCardDecisions)
					{
						Card selectedCard = selectCardDecision.SelectedCard;
						if (selectedCard != null)
						{
							IEnumerator moveCardOnDeck = GameController.MoveCard(TurnTakerController, selectedCard, deck, false, false, true, null, false, new List<SelectCardDecision> { selectCardDecision }.Cast<IDecision>(), cardSource: GetCardSource(null));
							// Removing the placed card leaves only the other one for the discard
							// prompt; revealing A and B and placing A leaves B as the only discard
							// choice.
							revealedCards.Remove(selectedCard);
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(moveCardOnDeck);
							}
							else
							{
								base.GameController.ExhaustCoroutine(moveCardOnDeck);
							}
						}
					}
					// Skipped when nothing is left after the put-back, so no empty discard prompt
					// is shown.
					if (revealedCards.Count() > 0)
					{
						// Clearing the list makes FirstOrDefault below read the discard decision,
						// not the earlier put-back decision.
						selectCardDecisions.Clear();
						IEnumerator selectCardToDiscard = GameController.SelectCardsAndStoreResults(DecisionMaker, SelectionType.DiscardCard, c => revealedCards.Contains(c), 1, selectCardDecisions, false, null, true, false, false, null, GetCardSource(null));
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(selectCardToDiscard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(selectCardToDiscard);
						}

						foreach (var selectCardDecision in selectCardDecisions.FirstOrDefault().SelectCardDecisions)
						{
							Card selectedCard = selectCardDecision.SelectedCard;
							if (selectedCard != null)
							{

								IEnumerator discardCard = GameController.DiscardCard(DecisionMaker, selectedCard, new List<SelectCardDecision> { selectCardDecision }.Cast<IDecision>(), cardSource: GetCardSource(null));
								revealedCards.Remove(selectedCard);
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(discardCard);
								}
								else
								{
									base.GameController.ExhaustCoroutine(discardCard);
								}
							}
						}

					}
				}
			}
			else if (revealedCards.Count() == 1)
			{

				Card card = revealedCards.ElementAt(0);
				// NumberOfCards counts what remains in the deck after the reveal, so 0 means the
				// revealed card was the deck's only card, and the message says so.
				IEnumerator coroutine2 = GameController.SendMessageAction((deck.NumberOfCards != 0) ? string.Format("{0} is revealed and put back on top of {1}.", card.Title, deck.GetFriendlyName()) : string.Format("{0} is the only card in {1}.", card.Title, deck.GetFriendlyName()), Priority.Medium, GetCardSource(null), new Card[]
				{
						card
				}, false);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine2);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine2);
				}
				IEnumerator coroutine3 = GameController.MoveCard(TurnTakerController, revealedCards.First(), deck, false, false, true, null, cardSource: GetCardSource(null));
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(coroutine3);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine3);
				}
			}

			// Reached on every path. Passing allRevealedCards matters because removals above may
			// have emptied revealedCards while cards could still sit in the Revealed location.
			IEnumerator coroutine5 = CleanupCardsAtLocations(new List<Location> { deck.OwnerTurnTaker.Revealed }, deck, false, true, false, true, false, true, allRevealedCards);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(coroutine5);
			}
			else
			{
				base.GameController.ExhaustCoroutine(coroutine5);
			}

			//Draw a card
			IEnumerator draw = DrawCard(HeroTurnTaker, optional: true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(draw);
			}
			else
			{
				base.GameController.ExhaustCoroutine(draw);
			}
		}

		private bool LocationCriteria(Location l)
		{
			//Target has to be a villain or environment deck.
			bool good = IsVillain(l.OwnerTurnTaker) || l.OwnerTurnTaker.IsEnvironment;
			// For a sub-deck, the owner check alone is not enough: the location itself must be
			// villain or environment, so a sub-deck without either flag is rejected even when its
			// owner qualifies.
			if (good && l.IsSubDeck)
			{
				good = l.IsVillain || l.IsEnvironment;
			}
			//The owner has to be in the game and visible.
			return good && !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame && GameController.IsTurnTakerVisibleToCardSource(l.OwnerTurnTaker, GetCardSource(null));
		}
	}
}
