/*
 * Grants its owner one additional power during their use power phase. The constructor registers
 * the controller in the engine's phase-action-count list, and AddTriggers adds the lasting extra
 * action. Play covers the case where the card enters play during that phase.
 * AskIfIncreasingCurrentPhaseActionCount reports whether the current phase is the owner's use
 * power phase.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_NaturalTalentCardController : CardController
	{
		public VELRIVEX_NaturalTalentCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			GameController.AddCardControllerToList(CardControllerListType.IncreasePhaseActionCount, this);
		}

		public override void AddTriggers()
		{
			// During your use power phase, you may use 1 additional power
			AddAdditionalPhaseActionTrigger((TurnTaker tt) => this.ShouldIncreasePhaseActionCount(tt), Phase.UsePower, 1);
		}

		public override IEnumerator Play()
		{
			// If the card arrives mid-phase, the current use power phase gains the extra power at
			// once rather than waiting for the next one.
			IEnumerator giveExtraPower = this.IncreasePhaseActionCountIfInPhase((TurnTaker tt) => tt == base.TurnTaker, Phase.UsePower);

			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(giveExtraPower);
			}
			else
			{
				this.GameController.ExhaustCoroutine(giveExtraPower);
			}
			yield break;
		}

		public override bool DoesHaveActivePlayMethod
		{
			get
			{
				return false;
			}
		}

		private bool ShouldIncreasePhaseActionCount(TurnTaker tt)
		{
			return tt == TurnTaker;
		}

		public override bool AskIfIncreasingCurrentPhaseActionCount()
		{

			return base.GameController.ActiveTurnPhase.IsUsePower && ShouldIncreasePhaseActionCount(base.GameController.ActiveTurnTaker);
		}
	}
}
