/*
 * A Ghost-mode transformation card whose after-transformation effect lets the hero destroy one
 * environment card.
 */
using Handelabra.Sentinels.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using RalvoLia;
using RalvoLia.Electrogeist;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	public class VELRIVEX_StructuralBypassCardController : ExcaliboltTransformationCardController
	{
		public override ExcaliboltTransformationCardController.EXCALIBOLT_MODE ModeToChangeTo()
		{
			return ExcaliboltTransformationCardController.EXCALIBOLT_MODE.GHOST;
		}
		public VELRIVEX_StructuralBypassCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator AfterTransformationPlayEffect()
		{
			// The third argument makes the destruction optional, so the player may decline; the
			// choice is made by HeroTurnTakerController rather than DecisionMaker.
			IEnumerator destroyCard = GameController.SelectAndDestroyCard(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), true, cardSource: GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(destroyCard);
			}
			else
			{
				base.GameController.ExhaustCoroutine(destroyCard);
			}
			yield break;
		}
	}
}
