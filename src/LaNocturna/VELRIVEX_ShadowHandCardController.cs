using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.LaNocturna
{
	public class VELRIVEX_ShadowHandCardController : CardController
	{
		public VELRIVEX_ShadowHandCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            // Immune to melee and projectile damage.
            AddImmuneToDamageTrigger((DealDamageAction dda) =>
            {
                // Only melee and projectile damage are blocked by this trigger; infernal and other
                // types are not.
                return (dda.DamageType == DamageType.Melee || dda.DamageType == DamageType.Projectile);
            }, false);

            // At the end of the environment turn, this card deals the hero target with the lowest HP 3 infernal damage. If there is a Criminal in play, this card deals the Criminal with the lowest HP 3 infernal damage instead.
            
            AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, HitCriminalOrHero, TriggerType.DealDamage);
        }

        /// <summary>
        /// Eligible targets are heroes unless any Criminal target is in play; then only Criminals
        /// qualify, so no hero is hit that turn.
        /// </summary>
        private IEnumerator HitCriminalOrHero(PhaseChangeAction arg)
        {
            IEnumerator dealDamage = DoNothing();

            Func<Card, bool> targetCriteria = (Card c) => c.IsHero;

            // The check runs each time the trigger fires, not when this card enters play.
            bool criminalInPlay = GameController.FindTargetsInPlay((Card c) => IsCriminal(c), null).Any();

            if (criminalInPlay)
            {
                targetCriteria = (Card c) => IsCriminal(c);
            }

            // Exactly one lowest-HP target takes a flat 3 infernal damage from this card.
            dealDamage = base.DealDamageToLowestHP(base.Card, 1,
                targetCriteria,
                (Card c) => 3,
                DamageType.Infernal);

            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }
        }

        private bool IsCriminal(Card c)
        {
            return GameController.DoesCardContainKeyword(c, "criminal");
        }
    }
}
