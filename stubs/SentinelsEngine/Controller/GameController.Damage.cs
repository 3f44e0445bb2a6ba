// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: damage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        // Deals one instance of damage: "before" effects change it (type, redirection, increases, reductions, prevention),
        // then the target loses HP and is destroyed (or incapacitated) at 0, then the "after" triggers.
        internal DealDamageAction DealDamageNow(DealDamageAction dd, List<DealDamageAction> storedResults)
        {
            storedResults?.Add(dd);
            if (Game.IsGameOver || dd.Target == null || !dd.Target.IsTarget || !dd.Target.IsInPlay)
            {
                dd.IsCancelled = true;
                return dd;
            }
            Card sourceCard = dd.DamageSource.Card;
            if (sourceCard != null && (!sourceCard.IsInPlay || sourceCard.IsIncapacitated || sourceCard.IsFaceDown))
            {
                dd.IsCancelled = true;
                return dd;
            }
            if (dd.CardSource == null)
                dd.CardSource = sourceCard != null ? FindCardController(sourceCard).GetCardSource() : null;
            Do(dd, () =>
            {
                Card target = dd.Target;
                if (!target.IsTarget || !target.IsInPlay || dd.Amount <= 0)
                {
                    Say(dd.DamageSource + " deals " + target.Title + " no damage.");
                    return;
                }
                target.HitPoints -= dd.Amount;
                dd.Dealt = true;
                Game.Journal.Record(new DealDamageJournalEntry
                {
                    SourceCard = sourceCard,
                    TargetCard = target,
                    Amount = dd.Amount,
                    DamageType = dd.DamageType,
                    CardThatCausedDamageToOccur = dd.CardSource?.Card
                });
                Say(dd.DamageSource + " deals " + target.Title + " " + dd.Amount + " " + dd.DamageType + " damage (" + target.HitPoints + "/" + target.MaximumHitPoints + ").");
                if (target.HitPoints <= 0)
                {
                    DestroyCardAction destroy = DestroyCardNow(null, target, false, null, dd, dd, dd.CardSource);
                    dd.DidDestroyTarget = destroy != null && destroy.WasCardDestroyed;
                }
            });
            return dd;
        }

        private DealDamageAction DealDamageTo(DamageSource source, Card target, int amount, DamageType type, bool isIrreducible, bool isCounterDamage, List<DealDamageAction> storedResults, CardSource cardSource)
            => DealDamageNow(new DealDamageAction(cardSource, source, target, amount, type, isIrreducible, isCounterDamage), storedResults);

        public IEnumerator DealDamageToTarget(DamageSource source, Card target, int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<DealDamageAction, bool> x7 = null, List<IDecision> x8 = null, Card x9 = null, bool isCounterDamage = false, bool ignoreBattleZone = false, CardSource cardSource = null)
        {
            HeroTurnTakerController chooser = source.Card != null ? FindCardController(source.Card)?.HeroTurnTakerController : null;
            if (optional && !AskYesNo(chooser, SelectionType.DealDamage, source.Card, cardSource))
                yield break;
            DealDamageTo(source, target, amount, type, isIrreducible, isCounterDamage, storedResults, cardSource);
        }

        // The source deals each target in play that matches the damage.
        internal IEnumerator DealDamageToEach(DamageSource source, Func<Card, bool> targets, Func<Card, int?> amount, DamageType type, bool isIrreducible, bool optional, List<DealDamageAction> storedResults, CardSource cardSource)
        {
            // In this stub the optional flag is never read, so every matching target is dealt
            // damage and nobody is asked. In the engine, optional damage gives the player a chance
            // to decline.
            foreach (Card target in FindTargetsInPlay(targets))
                DealDamageTo(source, target, amount(target) ?? 0, type, isIrreducible, false, storedResults, cardSource);
            yield break;
        }

        public IEnumerator DealDamage(HeroTurnTakerController decisionMaker, Card source, Func<Card, bool> targets, int amount, DamageType type, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, CardSource cardSource = null)
            => DealDamageToEach(new DamageSource(this, source), targets, c => amount, type, isIrreducible, optional, storedResults, cardSource);

        // Each matching card deals itself damage.
        public IEnumerator DealDamageToSelf(HeroTurnTakerController decisionMaker, Func<Card, bool> targets, int amount, DamageType type, bool isIrreducible = false, List<DealDamageAction> storedResults = null, bool optional = false, Func<int> x7 = null, List<IDecision> x8 = null, CardSource cardSource = null)
        {
            // The optional flag is unused here as well, so every matching card deals itself the
            // damage with no yes/no choice offered.
            foreach (Card target in FindTargetsInPlay(targets))
                DealDamageTo(new DamageSource(this, target), target, amount, type, isIrreducible, false, storedResults, cardSource);
            yield break;
        }

        // The target with the highest (or lowest) HP among those that match is dealt damage; ties are the players' choice.
        internal IEnumerator DealDamageToRankedHP(Card source, int ranking, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType type, bool isIrreducible, bool optional, List<DealDamageAction> storedResults, int numberOfTargets, bool highest, CardSource cardSource)
        {
            var chosen = new List<Card>();
            for (int i = 0; i < numberOfTargets; i++)
            {
                Card target = FindRankedTarget(ranking, c => targetCriteria(c) && !chosen.Contains(c), highest, cardSource);
                if (target == null)
                    break;
                chosen.Add(target);
                DealDamageTo(new DamageSource(this, source), target, amount(target) ?? 0, type, isIrreducible, false, storedResults, cardSource);
            }
            yield break;
        }

        private Card FindRankedTarget(int ranking, Func<Card, bool> criteria, bool highest, CardSource cardSource)
        {
            var targets = FindTargetsInPlay(criteria).ToList();
            if (targets.Count == 0)
                return null;
            var values = targets.Select(c => c.HitPoints.Value).Distinct().OrderBy(v => highest ? -v : v).ToList();
            int value = values[Math.Min(ranking, values.Count) - 1];
            var tied = targets.Where(c => c.HitPoints == value).ToList();
            if (tied.Count == 1)
                return tied[0];
            var decision = new SelectCardDecision(this, null, SelectionType.DealDamage, tied, false, cardSource);
            Decide(decision);
            return decision.SelectedCard;
        }

        public IEnumerator FindTargetWithHighestHitPoints(int ranking, Func<Card, bool> criteria, List<Card> storedResults, DealDamageAction gameAction = null, List<IDecision> x4 = null, bool evenIfCannotDealDamage = false, bool optional = false, DealDamageAction x7 = null, bool ignoreBattleZone = false, CardSource cardSource = null)
        {
            Card target = FindRankedTarget(ranking, criteria, true, cardSource);
            if (target != null)
                storedResults?.Add(target);
            yield break;
        }

        internal IEnumerator DealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Card, bool> targetCriteria, CardSource cardSource)
        {
            foreach (Card target in FindTargetsInPlay(targetCriteria))
                foreach (DealDamageAction template in damageInfo)
                    DealDamageNow(template.CopyFor(target, cardSource), null);
            yield break;
        }

        // Up to max targets are chosen (at least min); each is dealt every instance of damage in turn.
        internal IEnumerator SelectTargetsAndDealMultipleInstancesOfDamage(HeroTurnTakerController hero, List<DealDamageAction> damageInfo, Func<Card, bool> additionalCriteria, int min, int max, bool isOptional, Func<DealDamageAction, IEnumerator> dealsDamageRepeated, CardSource cardSource)
        {
            var chosen = new List<Card>();
            for (int i = 0; i < max; i++)
            {
                var decision = new SelectCardDecision(this, hero, SelectionType.DealDamage, FindTargetsInPlay(c => !chosen.Contains(c) && (additionalCriteria == null || additionalCriteria(c))), isOptional || i >= min, cardSource);
                Decide(decision);
                Card target = decision.SelectedCard;
                if (target == null)
                    break;
                chosen.Add(target);
                foreach (DealDamageAction template in damageInfo)
                {
                    DealDamageAction dd = DealDamageNow(template.CopyFor(target, cardSource ?? template.CardSource), null);
                    if (dealsDamageRepeated != null)
                        ExhaustCoroutine(dealsDamageRepeated(dd));
                }
            }
            yield break;
        }

        public IEnumerator SelectTargetsAndDealDamage(HeroTurnTakerController hero, DamageSource source, int amount, DamageType type, int? numberOfTargets, bool optional, int? requiredTargets, bool isIrreducible = false, bool allowAutoDecide = false, bool autoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> storedResultsDecisions = null, List<DealDamageAction> storedResultsDamage = null, Func<DealDamageAction, IEnumerator> sourceAndThenDamageResults = null, Func<DealDamageAction, IEnumerator> postDamageCoroutine = null, bool selectionMustChangeEveryStrike = false, int? powerNumeral = null, Card overrideTarget = null, bool addStatusEffect = false, Func<int> x19 = null, CardSource cardSource = null)
            => SelectTargetsAndDealDamage(hero, source, c => amount, type, () => numberOfTargets ?? int.MaxValue, optional, requiredTargets, isIrreducible, allowAutoDecide, additionalCriteria, storedResultsDecisions, storedResultsDamage, sourceAndThenDamageResults, postDamageCoroutine, selectionMustChangeEveryStrike, powerNumeral, overrideTarget, addStatusEffect, false, cardSource);

        public IEnumerator SelectTargetsAndDealDamage(HeroTurnTakerController hero, DamageSource source, Func<Card, int?> amount, DamageType type, Func<int> numberOfTargets, bool optional, int? requiredTargets, bool isIrreducible = false, bool allowAutoDecide = false, Func<Card, bool> additionalCriteria = null, List<SelectCardDecision> selectTargetsDecisions = null, List<DealDamageAction> storedResultsDamage = null, Func<DealDamageAction, IEnumerator> sourceAndThenDamageResults = null, Func<DealDamageAction, IEnumerator> postDamageCoroutine = null, bool selectionMustChangeEveryStrike = false, int? powerNumeral = null, Card overrideTarget = null, bool addStatusEffect = false, bool evenIfCannotDealDamage = false, CardSource cardSource = null)
        {
            Card sourceCard = source.Card;
            if (sourceCard != null && (!sourceCard.IsInPlay || sourceCard.IsIncapacitated))
            {
                Say(sourceCard.Title + " cannot deal damage.");
                yield break;
            }
            var chosen = new List<Card>();
            for (int i = 0; i < numberOfTargets(); i++)
            {
                var candidates = overrideTarget != null ? new List<Card> { overrideTarget } : FindTargetsInPlay(c => !chosen.Contains(c) && (additionalCriteria == null || additionalCriteria(c))).ToList();
                int required = requiredTargets ?? numberOfTargets();
                var decision = new SelectCardDecision(this, hero, SelectionType.DealDamage, candidates, optional || i >= required, cardSource);
                Decide(decision);
                Card target = decision.SelectedCard;
                if (target == null)
                    break;
                selectTargetsDecisions?.Add(decision);
                chosen.Add(target);
                DealDamageAction dd = DealDamageTo(source, target, amount(target) ?? 0, type, isIrreducible, false, storedResultsDamage, cardSource);
                if (postDamageCoroutine != null)
                    ExhaustCoroutine(postDamageCoroutine(dd));
                if (overrideTarget != null)
                    break;
            }
        }

        // ---- Changes to damage, used by triggers and status effects ----
        internal IEnumerator IncreaseDamage(DealDamageAction dd, int amount, CardSource cardSource)
        {
            dd.Amount += amount;
            yield break;
        }

        public IEnumerator ReduceDamage(DealDamageAction dd, int amount, ITrigger trigger, CardSource cardSource)
        {
            if (!dd.IsIrreducible)
                dd.Amount = Math.Max(0, dd.Amount - amount);
            yield break;
        }

        public IEnumerator ReduceDamage(DealDamageAction dd, Func<DealDamageAction, int> amount, ITrigger trigger, CardSource cardSource) => ReduceDamage(dd, amount(dd), trigger, cardSource);

        internal IEnumerator MakeDamageIrreducible(DealDamageAction dd, CardSource cardSource)
        {
            dd.IsIrreducible = true;
            yield break;
        }

        public IEnumerator ChangeDamageType(DealDamageAction dd, DamageType type, CardSource cardSource)
        {
            dd.DamageType = type;
            yield break;
        }

        internal IEnumerator ImmuneToDamage(DealDamageAction dd, CardSource cardSource) => CancelAction(dd, true, true, null, true, cardSource);

        public IEnumerator RedirectDamage(DealDamageAction dd, Card newTarget, bool isOptional = false, CardSource cardSource = null)
        {
            // In this stub isOptional is ignored, so the redirect always happens once the new
            // target passes these checks. In the engine, an optional redirect is put to the player
            // first.
            if (newTarget == null || newTarget == dd.Target || !newTarget.IsTarget || !newTarget.IsInPlay)
                yield break;
            Say("Damage to " + dd.Target.Title + " is redirected to " + newTarget.Title + ".");
            dd.Target = newTarget;
        }

        public IEnumerator SelectTargetAndRedirectDamage(HeroTurnTakerController hero, Func<Card, bool> criteria, DealDamageAction dd, bool optional = false, List<SelectCardDecision> storedResults = null, CardSource cardSource = null)
        {
            var decision = new SelectCardDecision(this, hero, SelectionType.RedirectDamage, FindTargetsInPlay(c => c != dd.Target && criteria(c)), optional, cardSource);
            Decide(decision);
            storedResults?.Add(decision);
            if (decision.SelectedCard != null)
                ExhaustCoroutine(RedirectDamage(dd, decision.SelectedCard, optional, cardSource));
            yield break;
        }

        public IEnumerator SelectTargetAndIncreaseNextDamage(HeroTurnTakerController hero, int amount, int numberOfUses, LinqCardCriteria criteria, CardSource cardSource)
        {
            var decision = new SelectCardDecision(this, hero, SelectionType.IncreaseDamage, FindTargetsInPlay(criteria.Criteria), false, cardSource);
            Decide(decision);
            if (decision.SelectedCard == null)
                yield break;
            var effect = new IncreaseDamageStatusEffect(amount);
            effect.SourceCriteria.IsSpecificCard = decision.SelectedCard;
            effect.NumberOfUses = numberOfUses;
            effect.UntilTargetLeavesPlay(decision.SelectedCard);
            ExhaustCoroutine(AddStatusEffect(effect, true, cardSource));
        }
    }
}
