/*
 * Serves as the base for orb cards, each built with one damage type and one trigger type. While an
 * orb is in play, Energy damage dealt by Gold Dragon's character prompts a yes/no choice to switch
 * it to the orb's type, and damage of that type from the character is raised by 1. When IsDragon
 * is true, a hit of that type that actually deals damage destroys the orb, first running
 * PerformOrbDamageEffect, which subclasses override. Two fields carry state from the damage
 * trigger into the destruction and are reset on each play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
using System.Linq;
 
namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_OrbCardController : VELRIVEX_GoldDragonCardController
    {

        protected DamageType OrbDamageType;
        protected TriggerType OrbTriggerType;
        /// <summary>
        /// Holds the hit that set off destruction; set in DestroyOrbEffect and cleared on play.
        /// </summary>
        protected DealDamageAction DamageThatTriggeredOrb;
        /// <summary>
        /// Guards the after-damage trigger so another qualifying hit during the orb's own
        /// destruction does not start a second destruction.
        /// </summary>
        protected bool DestructionInProgress;

        public VELRIVEX_OrbCardController(Card card, TurnTakerController turnTakerController, DamageType damageType, TriggerType triggerType) : base(card, turnTakerController)
        {
            OrbDamageType = damageType;
            OrbTriggerType = triggerType;
            AllowFastCoroutinesDuringPretend = false;
            RunModifyDamageAmountSimulationForThisCard = false;
        }

        public override IEnumerator Play()         
        {
            // Resets both fields before the base play so state from an earlier stay in play does
            // not carry over.
            DamageThatTriggeredOrb = null;
            DestructionInProgress = false;
            return base.Play();
        }

        private List<DamageType> mOrbDamageTypes;

        /// <summary>
        /// Built lazily on first read: Energy first, then the orb's own type, e.g. [Energy, Fire]
        /// for a Fire orb.
        /// </summary>
        public List<DamageType> OrbDamageTypes
        {
            get
            {
                if (mOrbDamageTypes == null)
                {
                    mOrbDamageTypes = new List<DamageType>();
                    mOrbDamageTypes.Add(DamageType.Energy);
                    mOrbDamageTypes.Add(OrbDamageType);
                }
                return mOrbDamageTypes;
            }
        }

        public override CustomDecisionText GetCustomDecisionText(IDecision decision)
        {
            // Any yes/no card decision on this card gets this text; OptionalChangeDamage makes the
            // only such decision in this class.
            if (decision is YesNoCardDecision)
            {
                return new CustomDecisionText("Deal " + OrbDamageType.ToString() + " damage instead of Energy?",
                                              TurnTaker.Name + " is choosing their damage type.",
                                              "Vote to deal " + OrbDamageType.ToString() + " damage instead of Energy",
                                              "Deal " + OrbDamageType.ToString() + " damage instead of Energy");
            }
            return null;
        }

        public override void AddTriggers()
        {
            // Before timing, so the type switch is made before the damage is dealt.
            AddTrigger((DealDamageAction dd) => EnergyDamagePredicate(dd), (DealDamageAction dda) => OptionalChangeDamage(dda), TriggerType.ChangeDamageSource, TriggerTiming.Before);

            // Only the orb's type qualifies, so for a Fire orb a 2 Fire hit from the character
            // becomes 3, while 2 Energy left unswitched stays 2.
            AddIncreaseDamageTrigger((DealDamageAction dealDamage) => (dealDamage.DamageType == OrbDamageType && dealDamage.DamageSource.IsSameCard(CharacterCard)), 1);

            // Requires damage actually dealt and IsDragon true, so while IsDragon is false this
            // trigger never destroys the orb.
            AddTrigger((DealDamageAction dealDamage) => (dealDamage.DamageType == OrbDamageType && dealDamage.DidDealDamage && dealDamage.DamageSource.IsSameCard(CharacterCard) && !DestructionInProgress && IsDragon), (DealDamageAction dda) => DestroyOrbEffect(dda), OrbTriggerType, TriggerTiming.After);
        }  

        private bool EnergyDamagePredicate(DealDamageAction dealDamage)
        {
            return dealDamage.DamageSource.IsSameCard(CharacterCard) && dealDamage.DamageType == DamageType.Energy;
        }

        private IEnumerator OptionalChangeDamage(DealDamageAction dealDamage)
        {
            List<YesNoCardDecision> yesNoResults = new List<YesNoCardDecision>();
            // Asked of this hero's player for each Energy hit from the character, once per orb in
            // play, since each orb adds its own trigger.
            IEnumerator askToChangeDamageType = base.GameController.MakeYesNoCardDecision(base.HeroTurnTakerController, SelectionType.DamageType, base.Card, dealDamage, yesNoResults, null, GetCardSource());
            if (base.UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(askToChangeDamageType);
            else
                base.GameController.ExhaustCoroutine(askToChangeDamageType);

            // Only a yes answer switches the type; otherwise the damage stays Energy.
            if (yesNoResults.FirstOrDefault<YesNoCardDecision>().Answer == true)
            {
                IEnumerator changeDamageType = base.GameController.ChangeDamageType(dealDamage, OrbDamageType, GetCardSource());
                if (base.UseUnityCoroutines)
                    yield return base.GameController.StartCoroutine(changeDamageType);
                else
                    base.GameController.ExhaustCoroutine(changeDamageType);
            }
            yield break;
        }

        private IEnumerator DestroyOrbEffect(DealDamageAction dda)
        {
            // Set before destroying so the state is in place while the before-destroy effect runs.
            DamageThatTriggeredOrb = dda;
            DestructionInProgress = true;
            // Registered just for this destruction and removed right after it, so the effect is
            // not left attached for any other destruction of the card.
            Func<GameAction, IEnumerator> beforeDestroy = AddBeforeDestroyAction(PerformOrbDamageEffect);
            IEnumerator destroyCoroutine = GameController.DestroyCard(DecisionMaker, Card, true, null, null, null, null, null, null, null, null, GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(destroyCoroutine);
            else
                GameController.ExhaustCoroutine(destroyCoroutine);
            RemoveDestroyAction(BeforeOrAfter.Before, beforeDestroy);
            // Cleared once the destruction finishes, letting the after-damage trigger fire again.
            DestructionInProgress = false;
            yield break;
        }

        /// <summary>
        /// The default yields a single null, so an orb that does not override it destroys itself
        /// with no extra effect.
        /// </summary>
        protected virtual IEnumerator PerformOrbDamageEffect(GameAction gameAction)
        { 
            yield return null;
        }
    }
}
