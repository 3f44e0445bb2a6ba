/*
 * Destroys one card the player chooses from Ongoing cards, environment cards, or Device targets
 * with 8 or fewer hit points.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	internal class VELRIVEX_HackTheSystemCardController : CardController
	{
		public VELRIVEX_HackTheSystemCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			// A Device with 8 HP qualifies and one with 9 does not; a card whose HitPoints is null
			// fails the comparison, because a lifted comparison with null is false.
			IEnumerator destroy = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(
			c =>
				c.IsOngoing ||
				c.IsEnvironment ||
				(c.IsDevice && c.IsTarget && c.HitPoints <= 8)), false, cardSource: GetCardSource(null));

			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(destroy);
			}
			else
			{
				base.GameController.ExhaustCoroutine(destroy);
			}
			yield break;
		}
	}
}
