/*
 * Gives Escarlata a choice at the start of each of her turns. She can take 2 Fire damage for a
 * round-long boost to the Fire damage she deals. She can weaken her Fire damage for the turn to
 * regain 1 HP and draw a card. Or she can skip the card. The start-of-turn trigger builds a
 * three-option function decision, and the engine runs whichever option is chosen. Both damage
 * effects use the same criteria: Fire damage whose source is her character card and whose target
 * is not a hero.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_HeatModulatorCardController : CardController
    {
        public VELRIVEX_HeatModulatorCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            // The trigger fires only when the turn starting belongs to this card's own turn taker.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, ActivateHeatModulatorResponse, TriggerType.ModifyPhaseActions, null, false);
        }

        private IEnumerator ActivateHeatModulatorResponse(PhaseChangeAction phase)
        {
            List<Function> list = new List<Function>();
            // Each option is paired with a SelectionType that describes it in the decision. Only
            // the chosen option's coroutine is run.
            list.Add(new Function(DecisionMaker, "Turn up the heat! Escarlata deals herself 2 Fire damage, but Fire damage she deals is increased for one round.", SelectionType.IncreaseDamage, () => IncreaseFireDamage()));
            list.Add(new Function(DecisionMaker, "Cool off. Escarlata's Fire damage is reduced this turn, but she regains 1 HP and draws a card.", SelectionType.CustomDamageModification, () => ReduceFireDamage()));
            list.Add(new Function(DecisionMaker, "Do not activate Heat Modulator.", SelectionType.None, () => DoNothing()));
            SelectFunctionDecision selectFunction = new SelectFunctionDecision(base.GameController, DecisionMaker, list, false, null, null, null, GetCardSource(null));
            // Passing Card links the decision to Heat Modulator.
            IEnumerator performFunction = base.GameController.SelectAndPerformFunction(selectFunction, null, new Card[] { Card });
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(performFunction);
            }
            else
            {
                base.GameController.ExhaustCoroutine(performFunction);
            }
            yield break;
        }

        private IEnumerator IncreaseFireDamage()
        {
            // The self-hit comes before the boost is added. The boost also excludes hero targets,
            // so it never raises damage she deals to herself.
            IEnumerator dealSelfDamage = base.DealDamage(CharacterCard, CharacterCard, 2, DamageType.Fire, false, false, false, null, null, null, false, GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealSelfDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealSelfDamage);
            }

            // This adds +1 to Fire damage from her character card to non-hero targets. It lasts
            // until the start of her next turn, which is the "one round" in the option text.
            IncreaseDamageStatusEffect damageStatusEffect = new IncreaseDamageStatusEffect(1);
            damageStatusEffect.SourceCriteria.IsSpecificCard = CharacterCard;
            damageStatusEffect.DamageTypeCriteria.AddType(DamageType.Fire);
            damageStatusEffect.TargetCriteria.IsHero = false;
            damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
            IEnumerator applyDamageBuff = base.AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyDamageBuff);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyDamageBuff);
            }
            yield break;
        }

        private IEnumerator ReduceFireDamage()
        {
            // This is -1 with the same source, type and target criteria. It ends when the current
            // turn is over rather than after a full round.
            ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(1);
            damageStatusEffect.SourceCriteria.IsSpecificCard = CharacterCard;
            damageStatusEffect.DamageTypeCriteria.AddType(DamageType.Fire);
            damageStatusEffect.TargetCriteria.IsHero = false;
            damageStatusEffect.UntilThisTurnIsOver(Game);
            IEnumerator applyDamageDebuff = base.AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyDamageDebuff);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyDamageDebuff);
            }
            // Healing and the draw come after the reduction, and both apply to Escarlata.
            IEnumerator regainHP = base.GameController.GainHP(CharacterCard, 1, null, null, GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(regainHP);
            }
            else
            {
                base.GameController.ExhaustCoroutine(regainHP);
            }
            IEnumerator drawACard = base.GameController.DrawCard(this.HeroTurnTaker, false, null, true, null, GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawACard);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawACard);
            }
            yield break;
        }
    }
}
