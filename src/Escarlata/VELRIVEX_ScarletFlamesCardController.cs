/*
 * After an ability keyed "passion" is successfully activated, lets the decision maker pick one
 * target and deals it 1 fire damage from the hero's character card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_ScarletFlamesCardController : CardController
	{
		public VELRIVEX_ScarletFlamesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override void AddTriggers()
		{
			// Failed activations and abilities with any other key do not trigger the damage.
			Func<ActivateAbilityAction, bool> Criteria = (ActivateAbilityAction ft) => ft.ActivatableAbility.AbilityKey == "passion" && ft.IsSuccessful;
			AddTrigger<ActivateAbilityAction>(Criteria, SelectAndDealDamage, TriggerType.DealDamage, TriggerTiming.After);
		}

		public IEnumerator SelectAndDealDamage(ActivateAbilityAction action)
		{
			// The source is the hero's character card, not this card, so effects that change that
			// hero's damage also apply to this hit.
			IEnumerator dealDamage = this.GameController.SelectTargetsAndDealDamage(this.DecisionMaker, new DamageSource(this.GameController, base.CharacterCard), 1, DamageType.Fire, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return this.GameController.StartCoroutine(dealDamage);
			}
			else
			{
				this.GameController.ExhaustCoroutine(dealDamage);
			}
			yield return null;
		}
	}
}
