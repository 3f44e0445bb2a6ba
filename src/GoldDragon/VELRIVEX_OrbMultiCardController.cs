/*
 * Shared base for orb cards, each built with a damage type and a trigger type. While an orb is in
 * play, energy damage from the character card may be retyped to energy or to any orb type in play.
 * Damage of this orb's type from that card is increased by 1. Once such damage is dealt while
 * IsDragon holds, the player may destroy the orb. Destruction first runs PerformOrbDamageEffect,
 * which subclasses override and which can read the stored triggering damage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_OrbMultiCardController : VELRIVEX_GoldDragonCardController
    {
        //constructor params - constant
        protected Handelabra.Sentinels.Engine.Model.DamageType OrbDamageType;
        protected TriggerType OrbTriggerType;

		//damage that triggered the orb's destruction
		protected DealDamageAction DamageThatTriggeredOrb;

        //internal stuff - changeable
        protected bool DestructionInProgress;

        /// <summary>
        /// Identifiers counted as orbs by AllOrbsInPlay; only these cards add types to
        /// OrbDamageTypes.
        /// </summary>
        private string[] OrbIdentifiers = { "VELRIVEX_FireImbuedOrb", "VELRIVEX_FrostImbuedOrb", "VELRIVEX_LightningImbuedOrb" };

        public VELRIVEX_OrbMultiCardController(Card card, TurnTakerController turnTakerController, Handelabra.Sentinels.Engine.Model.DamageType damageType, TriggerType triggerType) : base(card, turnTakerController)
        {
            OrbDamageType = damageType;
            OrbTriggerType = triggerType;
			AllowFastCoroutinesDuringPretend = false;
			RunModifyDamageAmountSimulationForThisCard = false;
		}

		public override IEnumerator Play()
		{
			// Resets per-play state: DestroyOrbEffect only stores damage while the field is null,
			// so without this reset a replayed orb would reuse the old triggering damage.
			DamageThatTriggeredOrb = null;
			DestructionInProgress = false;

			return base.Play();
		}

		/// <summary>
		/// Always starts with Energy, then adds one entry per orb in play, this one included; with
		/// Frost and Lightning orbs out it yields Energy, Cold, Lightning.
		/// </summary>
		public List<Handelabra.Sentinels.Engine.Model.DamageType> OrbDamageTypes
		{
			get
			{
				List<Handelabra.Sentinels.Engine.Model.DamageType> ret = new List<Handelabra.Sentinels.Engine.Model.DamageType>();
				ret.Add(Handelabra.Sentinels.Engine.Model.DamageType.Energy);
				foreach (CardController cc in AllOrbsInPlay)
				{
					ret.Add(((VELRIVEX_OrbMultiCardController)cc).OrbDamageType);
				}
				return ret;
			}
		}
		private IEnumerable<CardController> AllOrbsInPlay
		{
			get
			{
				return GameController.FindCardControllersWhere(c => c.IsInPlayAndHasGameText && c.Owner == DecisionMaker.TurnTaker && OrbIdentifiers.Contains(c.Identifier));
			}
		}

		/// <summary>
		/// Each orb in play adds its own retype trigger, so with two orbs out the player may be
		/// asked once per orb.
		/// </summary>
		public override void AddTriggers()
        {
			//when energy damage from the Gold Dragon targets you, you may change the type to any orb in play
			AddTrigger((DealDamageAction dealDamage) => EnergyDamagePredicate(dealDamage), 
				(DealDamageAction dealDamage) => OptionalChangeDamage(dealDamage), 
				new TriggerType[] { TriggerType.ChangeDamageType }, TriggerTiming.Before);

			//whenever damage of my type is dealt by the dragon, increase that damage by 1
			AddIncreaseDamageTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == OrbDamageType && 
				dealDamage.DamageSource.IsSameCard(CharacterCard), 1);

            //whenever damage of my type is dealt by the dragon, and you are in dragon form, destroy me
            AddTrigger((DealDamageAction dealDamage) => dealDamage.DamageType == OrbDamageType && 
				dealDamage.DidDealDamage && dealDamage.DamageSource.IsSameCard(CharacterCard) && !DestructionInProgress && IsDragon, 
				(DealDamageAction dda) => DestroyOrbEffect(dda), OrbTriggerType, TriggerTiming.After, 
				ActionDescription.DestroySelf, isActionOptional: true);
        }
		private bool EnergyDamagePredicate(DealDamageAction dealDamage)
		{
			return dealDamage.DamageSource.IsSameCard(CharacterCard) && dealDamage.DamageType == Handelabra.Sentinels.Engine.Model.DamageType.Energy;
		}

		private IEnumerator OptionalChangeDamage(DealDamageAction dealDamage)
		{
			List<SelectDamageTypeDecision> selectTypeResults = new List<SelectDamageTypeDecision>();

			// Energy is always offered, so choosing it keeps the original type.
			IEnumerator selectDamageType = GameController.SelectDamageType(DecisionMaker, selectTypeResults, OrbDamageTypes);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(selectDamageType);
			}
			else
			{
				GameController.ExhaustCoroutine(selectDamageType);
			}

			IEnumerator changeDamageType = GameController.ChangeDamageType(
				dealDamage,
				selectTypeResults.FirstOrDefault().SelectedDamageType.Value,
				GetCardSource());

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(changeDamageType);
			}
			else
			{
				GameController.ExhaustCoroutine(changeDamageType);
			}
		}

		private IEnumerator DestroyOrbEffect(DealDamageAction dda)
		{
			if(DamageThatTriggeredOrb == null)
				DamageThatTriggeredOrb = dda;

			// Set before destroying so the destroy trigger cannot fire again mid-destruction, for
			// example when the lightning orb's effect deals lightning damage from the character
			// card.
			DestructionInProgress = true;

			// The orb effect is attached as a before-destroy action and removed afterwards, so it
			// is not left attached for later destructions.
			Func<GameAction, IEnumerator> beforeDestroy = AddBeforeDestroyAction(this.PerformOrbDamageEffect);

			IEnumerator destroyCard = GameController.DestroyCard(
					DecisionMaker,
					Card,
					true,
					cardSource: GetCardSource());

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(destroyCard);
			}
			else
			{
				GameController.ExhaustCoroutine(destroyCard);
			}

			// Clear Response
			RemoveDestroyAction(BeforeOrAfter.Before, beforeDestroy);

			DestructionInProgress = false;
		}

		/// <summary>
		/// The default orb effect does nothing.
		/// </summary>
		protected virtual IEnumerator PerformOrbDamageEffect(GameAction gameAction)
		{
			yield return null;
		}
	}
}
