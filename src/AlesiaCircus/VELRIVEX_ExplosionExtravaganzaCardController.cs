/*
 * A show card: the base class picks which of the two outcomes runs. On success, the decision maker
 * may destroy one villain card that is ongoing or a target at 5 or fewer HP. On failure, hero
 * ongoings or equipment are destroyed first. Then the top card of this card's owner's deck is
 * moved into a chosen hero's play area, and a message announces it. If that deck is empty, only a
 * message is sent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
	internal class VELRIVEX_ExplosionExtravaganzaCardController : VELRIVEX_ShowCardController
	{
		public VELRIVEX_ExplosionExtravaganzaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
		{
			// The parentheses keep the villain test over both cases: a villain target at 5 HP
			// qualifies, one at 6 does not unless it is ongoing; the true flag makes the
			// destruction optional.
			IEnumerator destroyOngoing = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsVillain && (
				c.IsOngoing ||
				c.IsTarget && c.HitPoints <= 5),
				"villain ongoing or target with 5 or fewer HP"
			), true, null, null, GetCardSource());
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(destroyOngoing); else GameController.ExhaustCoroutine(destroyOngoing);
		}

		public override IEnumerator HeroesFailedShow()
		{
			// The count is Game.H - 1, so a four-hero game destroys 3 cards; equipment qualifies
			// whatever its owner, while ongoings must be hero cards.
			IEnumerator destroyHeroStuff = GameController.SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria((Card c) =>
				 (c.IsHero && c.IsOngoing)
				 || GameController.IsEquipment(c),
				 "hero ongoing or equipment"
			), Game.H - 1, false, null, null, null, null, false, null, null, null, GetCardSource());
			if (UseUnityCoroutines) yield return GameController.StartCoroutine(destroyHeroStuff); else GameController.ExhaustCoroutine(destroyHeroStuff);

			// The top card is read from this card's owning turn taker's deck and is null when that
			// deck is empty, which the branch below reports instead of moving anything.
			Card topEnvironmentCard = TurnTaker.Deck.TopCard;
			if (topEnvironmentCard == null)
			{
				IEnumerator sendMessageAction = GameController.SendMessageAction("The environment deck was empty, so no card could be moved.", Priority.High, GetCardSource(), null, false);
				if (UseUnityCoroutines) yield return GameController.StartCoroutine(sendMessageAction); else GameController.ExhaustCoroutine(sendMessageAction);
			}
			else
			{
				List<SelectTurnTakerDecision> selectHeroResult = new List<SelectTurnTakerDecision>();
				// Only hero turn takers are selectable and the choice is not optional; the result
				// list is read by the next two steps.
				IEnumerator selectHero = GameController.SelectTurnTaker(DecisionMaker, SelectionType.MoveCardToShuffledPlayArea, selectHeroResult, optional: false, allowAutoDecide: false, (TurnTaker tt) => tt.IsHero, null, null, false, true, false, GetCardSource());
				if (UseUnityCoroutines) yield return GameController.StartCoroutine(selectHero); else GameController.ExhaustCoroutine(selectHero);

				// The destination comes from the selection made just before, so the select step
				// must finish first.
				IEnumerator getTopCard = GameController.MoveCard(TurnTakerController, topEnvironmentCard, selectHeroResult.FirstOrDefault().SelectedTurnTaker.PlayArea, false, false, false, null, false, null, null, null, false, true, null, false, false, false, false, GetCardSource());
				if (UseUnityCoroutines) yield return GameController.StartCoroutine(getTopCard); else GameController.ExhaustCoroutine(getTopCard);

				// The message names the hero chosen in the selection step and highlights this
				// card.
				IEnumerator showMessage = GameController.SendMessageAction(selectHeroResult.FirstOrDefault().SelectedTurnTaker.Name + " received a ticket from " + Card.Title + ".", Priority.Low, GetCardSource(), new Card[]
				{
					Card
				}, false);
				if (UseUnityCoroutines) yield return GameController.StartCoroutine(showMessage); else GameController.ExhaustCoroutine(showMessage);

			}
		}
	}
}
