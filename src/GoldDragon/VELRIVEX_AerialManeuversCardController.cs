/*
 * A power that sets up a one-shot redirect of the next damage dealt to the hero's character card.
 * UsePower builds an OnDealDamageStatusEffect that names RedirectDamage by string, so the engine
 * calls that method back when the effect fires. RedirectDamage checks the form only at that
 * moment, not when the power is used.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_AerialManeuversCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_AerialManeuversCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator UsePower(int index = 0)
        {
            // The string "RedirectDamage" must match the callback method's name exactly, so
            // renaming the method breaks the link without a compile error.
            OnDealDamageStatusEffect damageStatusEffect = new OnDealDamageStatusEffect(
                base.CardWithoutReplacements,
                "RedirectDamage",
                "The next time " + base.CharacterCard.Title + " would be dealt damage, if he's in dragon form, you may redirect it to a target other than the damage's source.",
                new TriggerType[]
                {
                    TriggerType.RedirectDamage
                },
                null,
                base.Card
            );

            // Bound to whichever card is CharacterCard when the power is used, not to a later
            // form.
            damageStatusEffect.TargetCriteria.IsSpecificCard = base.CharacterCard;
            // Before timing lets the redirect change the target before the damage lands.
            damageStatusEffect.BeforeOrAfter = BeforeOrAfter.Before;

            // Removed after its first firing, even if the hero was not in dragon form and nothing
            // was redirected.
            damageStatusEffect.NumberOfUses = 1;

            IEnumerator addDamageStatusEffect = base.AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(addDamageStatusEffect);
            }
            else
            {
                GameController.ExhaustCoroutine(addDamageStatusEffect);
            }
            yield break;
        }

        /// <summary>
        /// Status-effect callback: dd is the pending damage that matched the effect's target
        /// criteria.
        /// </summary>
        public IEnumerator RedirectDamage(DealDamageAction dd, HeroTurnTaker hero, StatusEffect effect, int[] powerNumerals = null)
        {
            if (this.IsDragon)
            {
                // The filter excludes only the damage source's card, and the true argument makes
                // the redirect optional.
                IEnumerator selectTarget = GameController.SelectTargetAndRedirectDamage
                (
                    HeroTurnTakerController,
                    (Card c) => c != dd.DamageSource.Card,
                    dd,
                    true,
                    null,
                    GetCardSource()
                );
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectTarget);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectTarget);
                }
            } else
            {
                // When not a dragon, the use is still spent, so this message explains why nothing
                // happened.
                IEnumerator showMessage = base.GameController.SendMessageAction
                (
                    base.CharacterCard.Title + " was not a dragon, so " + base.Card.Title + " could not redirect the damage.",
                    Priority.Low,
                    GetCardSource(),
                    null,
                    false
                );
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(showMessage);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(showMessage);
                }
            }
            yield break;
        }
    }
}
