/*
 * Plays a card that grants extra power uses and then removes itself from the game. It counts the
 * religalia cards its owner controls in play, and that many extra power-phase uses this turn go to
 * its owner. If all four suits are present, each other player may also use a power. It then sends
 * a message and moves itself out of the game. DoNotMoveOneShotToTrash checks where the card ended
 * up, so the engine does not send an exiled card to the trash.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.Cyvaro
{
    internal class VELRIVEX_GrandFinaleCardController : SuitUserCardController
    {

		public VELRIVEX_GrandFinaleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Shows the player how many religalia cards are in play, which sets the number of
			// extra powers.
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria((Card c) => GameController.DoesCardContainKeyword(c, "religalia"), "religalia", true, false, null, null, false));
		}

		/// <summary>
		/// Returns an empty list of suits, although Play tests all four Has flags below.
		/// </summary>
		protected override List<string> SuitsUsed
		{
			get
			{
				return new List<string>()
				{
				};
			}
		}

		public override IEnumerator Play()
		{
			// Counts only religalia in this owner's play area that they own and that are not under
			// another card; for example, three such cards give three extra powers, and zero gives
			// none.
			int NumberOfReligaliaYouControl = base.TurnTaker.GetPlayAreaCards().Where((Card c) => base.GameController.DoesCardContainKeyword(c, "religalia") && c.Owner == base.TurnTaker && c.IsInPlayAndNotUnderCard).Count();
			IEnumerator addAdditionalPower = AdditionalPhaseActionThisTurn(this.TurnTaker, Phase.UsePower, NumberOfReligaliaYouControl);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(addAdditionalPower);
			}
			else
			{
				base.GameController.ExhaustCoroutine(addAdditionalPower);
			}
			// The extra effect needs heart, diamond, spade and club all at once.
			if (HasHeart && HasDiamond && HasSpade && HasClub)
			{
				// "Each other player may use a power."
				IEnumerator giveOutOtherPowers = EachPlayerUsesAPower(base.DecisionMaker, new LinqTurnTakerCriteria((TurnTaker tt) => tt != base.TurnTaker, "other players"), 0);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(giveOutOtherPowers);
				}
				else
				{
					base.GameController.ExhaustCoroutine(giveOutOtherPowers);
				}
			}
			// Tell the player that the card is removed from the game
			IEnumerator informPlayerOfExile = GameController.SendMessageAction(Card.Title + " is removed from the game.", Priority.High, GetCardSource(), null, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(informPlayerOfExile);
			}
			else
			{
				base.GameController.ExhaustCoroutine(informPlayerOfExile);
			}
			// remove this card from the game
			IEnumerator exileCard = GameController.MoveCard(TurnTakerController, Card, TurnTaker.OutOfGame, false, false, true, null, false, null, null, null, false, false, null, false, false, false, false, GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(exileCard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(exileCard);
			}
		}

		/// <summary>
		/// True only once the card is out of the game, so the engine does not then move it to the
		/// trash; if the exile move fails, it goes to the trash as usual.
		/// </summary>
		public override bool DoNotMoveOneShotToTrash
		{
			get
			{
				return Card.IsOutOfGame;
			}
		}
	}
}
