/*
 * Base class for the character's cards that react when its character deals infernal damage to
 * itself. AddTriggers registers one trigger that runs after such damage is dealt. It then calls
 * OnSelfDamageEffect, which does nothing unless a subclass overrides it.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.Zywen
{
	// This allows you to set the trigger type for the on-damage-self trigger
	internal class ZywenOnDamageSelfCardController : CardController
    {
        /// <summary>
        /// Set once in the constructor and passed to the trigger, so each subclass picks how the
        /// engine labels its reaction.
        /// </summary>
        private TriggerType SelfDamageTriggerType;
        public ZywenOnDamageSelfCardController(Card card, TurnTakerController turnTakerController, TriggerType triggerType) : base(card, turnTakerController)
        {
            SelfDamageTriggerType = triggerType;
        }

        public override void AddTriggers()
        {
            // Fires only when infernal damage from the character card actually landed on that same
            // card; damage to other targets or damage that was fully prevented does not count.
            AddTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == DamageType.Infernal && dealDamage.DidDealDamage && dealDamage.DamageSource.IsSameCard(CharacterCard) && dealDamage.Target == CharacterCard,
                OnSelfDamageEffect, SelfDamageTriggerType, TriggerTiming.After);
        }

		/// <summary>
		/// Default effect that does nothing; subclasses override it to run their reaction to the
		/// damage action.
		/// </summary>
		protected virtual IEnumerator OnSelfDamageEffect(GameAction gameAction)
        {
			yield return null;
        }
    }
}
