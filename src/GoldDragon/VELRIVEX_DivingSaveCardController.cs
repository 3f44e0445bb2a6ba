/*
 * A card that lets its player take redirectable damage meant for another target onto its own
 * character card, at the cost of destroying itself. When such damage is about to be dealt, the
 * trigger asks yes or no. On yes, the target and the damage action are saved in fields, and two
 * before-destroy callbacks are registered. Just before the card leaves play, those callbacks add a
 * status effect that keeps redirecting that target's damage for the rest of the turn, and they
 * redirect the original hit. Play asks once for the mode, basic or full, and then lets the player
 * draw or play a card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.GoldDragon
{
	class VELRIVEX_DivingSaveCardController : VELRIVEX_GoldDragonCardController
	{
		private Card targetToRescue;
		private DealDamageAction originalDealDamageAction;

		public VELRIVEX_DivingSaveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

		public override void AddTriggers()
		{
			AddTrigger<DealDamageAction>(DivingSaveCriteria, RedirectDamageToGD, TriggerType.CancelAction, TriggerTiming.Before);
		}

		private bool DivingSaveCriteria(DealDamageAction dda)
		{
			// The character card's own damage is excluded. In basic mode only heroes qualify. When
			// full mode was chosen, or no mode has been chosen yet, any target passes.
			return dda.Target != CharacterCard && dda.IsRedirectable && (dda.Target.IsHero || !HasBeenSetToTrueThisGame("DivingSaveBasicMode"));
		}

		private IEnumerator RedirectDamageToGD(DealDamageAction dealDamage)
		{
			List<YesNoCardDecision> yesNoResults = new List<YesNoCardDecision>();
			IEnumerator makeYesNoDescision = this.GameController.MakeYesNoCardDecision(DecisionMaker, SelectionType.RescueTarget, Card, dealDamage, yesNoResults, new List<Card>() { dealDamage.Target }, GetCardSource());
			if (!UseUnityCoroutines)
				this.GameController.ExhaustCoroutine(makeYesNoDescision);
			else
				yield return this.GameController.StartCoroutine(makeYesNoDescision);

			if (DidPlayerAnswerYes(yesNoResults))
			{
				// Both fields must be set before DestroyCard runs, because the before-destroy
				// callbacks read them rather than receiving them as arguments.
				this.targetToRescue = dealDamage.Target;
				this.originalDealDamageAction = dealDamage;

				var addRedirectStatus = AddBeforeDestroyAction(AddRedirectionStatus);
				var redirectOriginalDamage = AddBeforeDestroyAction(RedirectOriginalDamage);
				IEnumerator destroyDivingSave = this.GameController.DestroyCard(DecisionMaker, Card, false, null, null, null, null, null, null, null, null, GetCardSource());
				if (!UseUnityCoroutines)
					this.GameController.ExhaustCoroutine(destroyDivingSave);
				else
					yield return this.GameController.StartCoroutine(destroyDivingSave);

				// The callbacks are removed after the destruction so they cannot fire again if
				// this card is destroyed later.
				RemoveDestroyAction(BeforeOrAfter.Before, addRedirectStatus);
				RemoveDestroyAction(BeforeOrAfter.Before, redirectOriginalDamage);
			}
		}

		private IEnumerator RedirectOriginalDamage(GameAction gameAction)
		{
			if (!UseUnityCoroutines)
				this.GameController.ExhaustCoroutine(RedirectAndReduceDamage(originalDealDamageAction, HeroTurnTaker, null));
			else
				yield return this.GameController.StartCoroutine(RedirectAndReduceDamage(originalDealDamageAction, HeroTurnTaker, null));
		}

		private IEnumerator AddRedirectionStatus(GameAction gameAction)
		{
			// The string names the RedirectAndReduceDamage method below, so the two must stay in
			// step if either is renamed.
			var damageStatusEffect = new OnDealDamageStatusEffect(CardWithoutReplacements, "RedirectAndReduceDamage", "Redirect damage to Gold Dragon.", new TriggerType[] {TriggerType.WouldBeDealtDamage, TriggerType.ModifyDamageAmount}, null, Card);
			// The effect is limited to damage dealt to the rescued target. Damage to other targets
			// stays where it was aimed.
			damageStatusEffect.TargetCriteria.IsSpecificCard = targetToRescue;
			damageStatusEffect.BeforeOrAfter = BeforeOrAfter.Before;
			damageStatusEffect.UntilThisTurnIsOver(Game);
			var coroutine = this.AddStatusEffect(damageStatusEffect);
			if (!UseUnityCoroutines)
				GameController.ExhaustCoroutine(coroutine);
			else 
				yield return GameController.StartCoroutine(coroutine);
		}

		public IEnumerator RedirectAndReduceDamage(DealDamageAction dd, HeroTurnTaker hero, StatusEffect effect, int[] powerNumerals = null)
		{
			// Redirection runs before reduction, so the reduction applies to the hit on the
			// character card.
			IEnumerator redirectDamageToGD = GameController.RedirectDamage(dd, CharacterCard, false, GetCardSource());
			IEnumerator reduceDamage = GameController.ReduceDamage(dd, DamageReductionByDragon, null, GetCardSource());

			if (!UseUnityCoroutines)
			{
				GameController.ExhaustCoroutine(redirectDamageToGD);
				GameController.ExhaustCoroutine(reduceDamage);
			}
			else
			{
				yield return GameController.StartCoroutine(redirectDamageToGD);
				yield return GameController.StartCoroutine(reduceDamage);
			}
		}

		private int DamageReductionByDragon(DealDamageAction dd)
		{
			// Example: a 3-damage hit becomes 2 when IsDragon is true, and stays 3 otherwise.
			return IsDragon ? 1 : 0;
		}

        public override IEnumerator Play()
        {
			// Once a mode is chosen, SetDivingSaveFlags marks every copy as selected, so later
			// plays of any copy skip this prompt.
			if (!HasBeenSetToTrueThisGame("DivingSaveModeSelected"))
			{
				List<Function> controlList = new List<Function>();
				controlList.Add(new Function(HeroTurnTakerController, "Basic Control: Only allow Diving Save to redirect damage aimed at heroes.", SelectionType.Custom, () => SetDivingSaveFlags(true)));
				controlList.Add(new Function(HeroTurnTakerController, "Full Control: Allow Diving Save to redirect any damage.", SelectionType.Custom, () => SetDivingSaveFlags(false)));
				SelectFunctionDecision selectControlMode = new SelectFunctionDecision(GameController, HeroTurnTakerController, controlList, false, null, null, null, GetCardSource());
				IEnumerator performFunction = GameController.SelectAndPerformFunction(selectControlMode, null, new Card[] { Card });

				if (!UseUnityCoroutines)
					GameController.ExhaustCoroutine(performFunction);
				else
					yield return GameController.StartCoroutine(performFunction);
			}

			IEnumerator drawOrPlay = DrawACardOrPlayACard(DecisionMaker, true);
			if (!UseUnityCoroutines)
				this.GameController.ExhaustCoroutine(drawOrPlay);
			else
				yield return this.GameController.StartCoroutine(drawOrPlay);
		}

		private IEnumerator SetDivingSaveFlags(bool basicMode)
		{
			// The flags are written to every copy with this identifier, so each copy reads the
			// same mode.
			var DivingSaves = TurnTaker.GetCardsByIdentifier("VELRIVEX_DivingSave");
			foreach(Card ds in DivingSaves)
			{
				GameController.FindCardController(ds).SetCardProperty("DivingSaveBasicMode", basicMode);
				GameController.FindCardController(ds).SetCardProperty("DivingSaveModeSelected", true);
			}

			// The flag writes happen synchronously, and this yield only lets the method serve as
			// the coroutine that Function expects.
			yield return null;
		}
	}
}
