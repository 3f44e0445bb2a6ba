/*
 * Each player moves one Equipment, Device or Mechanical Golem card from their trash to their hand,
 * and after all of those moves a hero is selected to play a card.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using RalvoLia;
using RalvoLia.Electrogeist;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	internal class VELRIVEX_FixInAJiffyCardController : CardController
	{
		public VELRIVEX_FixInAJiffyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override IEnumerator Play()
		{
			// Minimum and maximum are both 1; a player whose trash holds no qualifying card has
			// nothing to move.
			IEnumerator recoverCard = EachPlayerMovesCards(
				1,
				1,
				SelectionType.MoveCardToHand,
				new LinqCardCriteria(
					c =>
					GameController.IsEquipment(c) ||
					c.IsDevice ||
					c.IsMechanicalGolem
					),
				htt => htt.Trash,
				htt => new[] { new MoveCardDestination(htt.Hand) }
			);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(recoverCard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(recoverCard);
			}

			// Runs after the recovery, so a card just returned to a hand is already there when the
			// play happens.
			IEnumerator playCard = GameController.SelectHeroToPlayCard(DecisionMaker, false, true, false, cardSource: GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(playCard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(playCard);
			}
			yield break;
		}
	}
}
