/*
 * On success, a status effect adds 1 to damage dealt by hero targets until the start of this
 * card's owner's next turn. On failure, a status effect calls CircusBurnDamage by name after a
 * hero target is dealt damage from a non-environment source, for the same duration.
 * CircusBurnDamage then has this card's turn taker deal that target 2 fire damage. The method name
 * and the string passed to the effect must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
	internal class VELRIVEX_TheGrandInfernoCardController : VELRIVEX_ShowCardController
	{

		public VELRIVEX_TheGrandInfernoCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
		{
			// Example: a hero target that would deal 3 damage deals 4 while this lasts.
			IncreaseDamageStatusEffect damageStatusEffect = new IncreaseDamageStatusEffect(1);
			damageStatusEffect.SourceCriteria.IsHero = true;
			damageStatusEffect.SourceCriteria.IsTarget = true;
			damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
			IEnumerator coroutine = AddStatusEffect(damageStatusEffect);
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(coroutine); else GameController.ExhaustCoroutine(coroutine);
		}

		public override IEnumerator HeroesFailedShow()
		{
			// "CircusBurnDamage" names the public method below, which the effect invokes; renaming
			// either side breaks the link.
			OnDealDamageStatusEffect damageStatusEffect = new OnDealDamageStatusEffect(this.CardWithoutReplacements, "CircusBurnDamage", "When a Hero target is dealt non-Environment damage, the Environment deals them 2 Fire damage.", new TriggerType[]
			{
				TriggerType.DealDamage
			}, null, this.Card, null);
			damageStatusEffect.TargetCriteria.IsHero = true;
			// The burn's source is this card's turn taker, so when that turn taker is the
			// environment this exclusion stops each burn from triggering another.
			damageStatusEffect.SourceCriteria.IsEnvironment = false;
			damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
			damageStatusEffect.DoesDealDamage = true;
			// After timing makes the burn follow the damage that set it off.
			damageStatusEffect.BeforeOrAfter = BeforeOrAfter.After;
			IEnumerator circusOnFire = AddStatusEffect(damageStatusEffect);
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(circusOnFire); else GameController.ExhaustCoroutine(circusOnFire);
		}

		public IEnumerator CircusBurnDamage(DealDamageAction dd, HeroTurnTaker hero, StatusEffect effect, int[] powerNumerals = null)
		{
			// Each triggering hit gives its target exactly 2 fire damage, regardless of how much
			// damage set it off.
			IEnumerator dealDamage = GameController.DealDamageToTarget(new DamageSource(GameController, base.TurnTaker), dd.Target, 2, DamageType.Fire, false, false, null, null, null, null, false, false, GetCardSource());
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(dealDamage); else GameController.ExhaustCoroutine(dealDamage);
		}
	}
}
