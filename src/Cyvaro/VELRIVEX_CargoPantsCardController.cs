/*
 * Provides the heart and spade suits and adds a power. The power picks a hero, has that hero move
 * one card from their hand into their own deck, and only then searches that deck for one equipment
 * card. The search runs only if the earlier steps succeed: nothing happens when no hero is chosen,
 * and no search happens when no card is moved.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_CargoPantsCardController : SuitProviderCardController
    {
		/// <summary>
		/// The suit array passed to the base is what makes this card count as a heart and a spade
		/// source.
		/// </summary>
		public VELRIVEX_CargoPantsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new string[] { HEART, SPADE })
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			List<SelectTurnTakerDecision> chosenHeroDecision = new List<SelectTurnTakerDecision>();
			// The selection is not optional, so a hero is required whenever one can be chosen; the
			// result list is checked next.
			IEnumerator chooseHero = GameController.SelectHeroTurnTaker(DecisionMaker, SelectionType.SearchHerosDeck, false, false, chosenHeroDecision, null, null, false, null, null, true, null, GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(chooseHero);
			}
			else
			{
				base.GameController.ExhaustCoroutine(chooseHero);
			}
			if (DidSelectTurnTaker(chosenHeroDecision))
			{
				HeroTurnTaker heroTurnTaker = base.GetSelectedTurnTaker(chosenHeroDecision).ToHero();
				HeroTurnTakerController heroTurnTakerController = base.GameController.FindHeroTurnTakerController(heroTurnTaker);
				List<MoveCardAction> storedResultsMove = new List<MoveCardAction>();
				// The chosen hero, not this card's owner, picks which card to move from their
				// hand; the criteria place no limit on which card.
				IEnumerator moveCardFromHand = base.GameController.SelectCardFromLocationAndMoveIt(heroTurnTakerController, heroTurnTaker.Hand, new LinqCardCriteria(), new MoveCardDestination[] { new MoveCardDestination(heroTurnTaker.Deck, true, false, false) }, false, true, false, false, null, false, false, TurnTaker, false, false, storedResultsMove, null, GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(moveCardFromHand);
				}
				else
				{
					base.GameController.ExhaustCoroutine(moveCardFromHand);
				}
				// A hero with an empty hand moves nothing, which also skips the search.
				if (DidMoveCard(storedResultsMove))
				{
					// The shared helper digs the chosen hero's deck for cards that GameController
					// counts as equipment, with one as both the count and the limit.
					IEnumerator digForEquipment = VELRIVEX_HelperFunctions.DigForSpecificCards(this, heroTurnTakerController, heroTurnTakerController, heroTurnTaker.Deck, (Card c) => GameController.IsEquipment(c), 1, 1, true, true, true, "equipment card");
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(digForEquipment);
					}
					else
					{
						base.GameController.ExhaustCoroutine(digForEquipment);
					}
				}
			}
		}
    }
}
