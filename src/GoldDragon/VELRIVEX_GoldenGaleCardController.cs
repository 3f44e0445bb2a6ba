/*
 * Supplies the body of the base class's dragon-exclusive power hook and the text describing it.
 * Using the power adds a status effect that lasts until the start of this hero's next turn. While
 * it lasts, each damage action against a hero target whose amount equals the power numeral (1 by
 * default) is checked before it resolves and is cancelled through PreventDamage.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_GoldenGaleCardController : VELRIVEX_CardControllerWithDragonExclusivePower
    {
        public VELRIVEX_GoldenGaleCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        protected override string PowerDescription()
        {
            return "Until the start of your next turn, when any Hero target would be dealt exactly 1 damage, prevent that damage.";
        }

        /// <summary>
        /// Reports that order can matter for any damage aimed at a hero target, the same damage
        /// this card's status effect may cancel.
        /// </summary>
        public override bool CanOrderAffectOutcome(GameAction action) => action is DealDamageAction && (action as DealDamageAction).Target.IsHero;

        protected override IEnumerator UseDragonExclusivePower()
        {
            // The string "PreventDamage" names the method this status effect calls back, so that
            // method must keep its name and public signature.
            OnDealDamageStatusEffect damageStatusEffect = new OnDealDamageStatusEffect(CardWithoutReplacements, "PreventDamage",
                "When any Hero target would be dealt exactly 1 damage, prevent that damage.", new[] { TriggerType.CancelAction }, TurnTaker, Card);
            damageStatusEffect.TargetCriteria.IsHero = true;
            // Equality, not a ceiling: with the default numeral 1, a 1-damage hit is prevented but
            // a 2-damage hit goes through; a numeral raised to 2 would prevent only 2-damage hits.
            damageStatusEffect.DamageAmountCriteria.EqualTo = GetPowerNumeral(0, 1);
            // Before timing lets the cancel happen ahead of the damage being dealt.
            damageStatusEffect.BeforeOrAfter = BeforeOrAfter.Before;
            damageStatusEffect.UntilStartOfNextTurn(HeroTurnTaker);

            IEnumerator addGaleStatus = AddStatusEffect(damageStatusEffect);

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(addGaleStatus);
            else
                GameController.ExhaustCoroutine(addGaleStatus);
            yield break;
        }

        public IEnumerator PreventDamage(DealDamageAction dd, HeroTurnTaker hero, StatusEffect effect, int[] powerNumerals = null)
        {
            // Cancels the whole damage action rather than reducing its amount.
            IEnumerator cancelTheDamage = CancelAction(dd, true, true, null, true);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(cancelTheDamage);
            else
                GameController.ExhaustCoroutine(cancelTheDamage);
            yield break;
        }
    }
}
