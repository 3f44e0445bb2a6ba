/*
 * Applies one damage reduction until the start of this card's owner's next turn. Success reduces
 * damage dealt by villain targets by 1. Failure reduces damage dealt to villain targets by 2.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
	internal class VELRIVEX_TheMimeMazeCardController : VELRIVEX_ShowCardController
	{
		public VELRIVEX_TheMimeMazeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
		{
			ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(1);
			// Source criteria: a villain target's 3-damage hit on a hero becomes 2.
			damageStatusEffect.SourceCriteria.IsVillain = true;
			damageStatusEffect.SourceCriteria.IsTarget = true;
			damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
			IEnumerator addDamageReduction = AddStatusEffect(damageStatusEffect);
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(addDamageReduction); else GameController.ExhaustCoroutine(addDamageReduction);

		}

		public override IEnumerator HeroesFailedShow()
		{
			ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(2);
			// Target criteria, unlike the success case: a hero's 3-damage hit on a villain target
			// becomes 1.
			damageStatusEffect.TargetCriteria.IsVillain = true;
			damageStatusEffect.TargetCriteria.IsTarget = true;
			damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
			IEnumerator addDamageReduction = AddStatusEffect(damageStatusEffect);
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(addDamageReduction); else GameController.ExhaustCoroutine(addDamageReduction);

		}
	}
}
