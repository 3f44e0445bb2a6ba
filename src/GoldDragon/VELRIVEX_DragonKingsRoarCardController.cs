/*
 * A power that first stops non-hero targets from dealing damage for the rest of the turn. If the
 * hero is a dragon, it then deals energy damage to every non-hero target. The status effect is
 * added before the damage, and the damage step depends on IsDragon when the power resolves.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_DragonKingsRoarCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_DragonKingsRoarCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator UsePower(int i = 0)
        {
            //Until the end of this turn, non-hero targets cannot deal damage.
            CannotDealDamageStatusEffect damageStatusEffect = new CannotDealDamageStatusEffect();
            // The two criteria together restrict the effect to sources that are targets and not
            // heroes. The hero's own character card is a hero, so its damage below is not blocked.
            damageStatusEffect.SourceCriteria.IsHero = false;
            damageStatusEffect.SourceCriteria.IsTarget = true;
            // The effect expires when the current turn ends.
            damageStatusEffect.UntilThisTurnIsOver(base.Game);

            IEnumerator addCannotDealDamageStatus = base.AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(addCannotDealDamageStatus);
            }
            else
            {
                GameController.ExhaustCoroutine(addCannotDealDamageStatus);
            }

            //If he's in his dragon form, he also deals each non-hero target 1 energy damage
            if (this.IsDragon)
            {
                // The power numeral 0 defaults to 1, so each non-hero target takes 1 energy damage
                // unless the numeral is changed. The form check applies only to this damage, not
                // to the status effect.
                IEnumerator dealDamage = base.DealDamage(
                    base.CharacterCard,
                    (Card card) => !card.IsHero,
                    base.GetPowerNumeral(0, 1),
                    DamageType.Energy
                );
                if (base.UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealDamage);
                }
            }
            yield break;
        }
    }
}
