// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: status effects and their criteria.
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Model
{
    public class CardCriteria
    {
        public Card IsSpecificCard { get; set; }
        public Card IsNotSpecificCard { get; set; }
        public bool? IsHero { get; set; }
        public bool? IsVillain { get; set; }
        public bool? IsEnvironment { get; set; }
        public bool? IsTarget { get; set; }

        internal bool Matches(Card card)
        {
            if (IsSpecificCard != null && card != IsSpecificCard) return false;
            if (IsNotSpecificCard != null && card == IsNotSpecificCard) return false;
            if (card == null) return IsSpecificCard == null && IsTarget != true && IsHero != true && IsVillain != true && IsEnvironment != true;
            if (IsHero.HasValue && card.IsHero != IsHero.Value) return false;
            if (IsVillain.HasValue && card.IsVillain != IsVillain.Value) return false;
            if (IsEnvironment.HasValue && card.IsEnvironment != IsEnvironment.Value) return false;
            if (IsTarget.HasValue && card.IsTarget != IsTarget.Value) return false;
            return true;
        }

        internal bool Matches(DamageSource source)
        {
            if (source.Card != null) return Matches(source.Card);
            if (IsSpecificCard != null || IsTarget == true) return false;
            if (IsHero.HasValue && source.IsHero != IsHero.Value) return false;
            if (IsVillain.HasValue && source.IsVillain != IsVillain.Value) return false;
            if (IsEnvironment.HasValue && source.IsEnvironment != IsEnvironment.Value) return false;
            return true;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (IsSpecificCard != null) parts.Add(IsSpecificCard.Title);
            if (IsNotSpecificCard != null) parts.Add("not " + IsNotSpecificCard.Title);
            if (IsHero.HasValue) parts.Add(IsHero.Value ? "hero" : "non-hero");
            if (IsVillain.HasValue) parts.Add(IsVillain.Value ? "villain" : "non-villain");
            if (IsEnvironment.HasValue) parts.Add(IsEnvironment.Value ? "environment" : "non-environment");
            if (IsTarget.HasValue) parts.Add(IsTarget.Value ? "target" : "non-target");
            return parts.Count == 0 ? "any" : string.Join(" ", parts);
        }
    }

    public class DamageTypeCriteria
    {
        internal readonly List<DamageType> Types = new List<DamageType>();
        public void AddType(DamageType type) => Types.Add(type);
        internal bool Matches(DamageType type) => Types.Count == 0 || Types.Contains(type);
    }

    public class DamageAmountCriteria
    {
        public int? EqualTo { get; set; }
        internal bool Matches(int amount) => !EqualTo.HasValue || amount == EqualTo.Value;
    }

    public class CardDestroyedExpiryCriteria
    {
        public Card Card { get; set; }
    }

    // The effect ends when a card it names (its specific target or redirect target) leaves play.
    public class TargetRemovedExpiryCriteria
    {
    }

    public abstract class StatusEffect
    {
        internal int CreatedTurnIndex;
        internal TurnTaker StartOfNextTurnOf;
        internal TurnTaker EndOfNextTurnOf;
        internal bool EndOfThisTurn;
        internal Card LeavesPlayCard;
        internal Card TargetLeavesPlayCard;

        public Card CardSource { get; set; }
        public string Identifier { get; set; }
        public int? NumberOfUses { get; set; }
        public BeforeOrAfter BeforeOrAfter { get; set; } = BeforeOrAfter.Before;
        public CardCriteria TargetCriteria { get; } = new CardCriteria();
        public CardCriteria SourceCriteria { get; } = new CardCriteria();
        public DamageTypeCriteria DamageTypeCriteria { get; } = new DamageTypeCriteria();
        public CardDestroyedExpiryCriteria CardDestroyedExpiryCriteria { get; } = new CardDestroyedExpiryCriteria();
        public TargetRemovedExpiryCriteria TargetRemovedExpiryCriteria { get; set; }

        public void UntilStartOfNextTurn(TurnTaker turnTaker) => StartOfNextTurnOf = turnTaker;
        public void UntilEndOfNextTurn(TurnTaker turnTaker) => EndOfNextTurnOf = turnTaker;
        public void UntilThisTurnIsOver(Game game) => EndOfThisTurn = true;
        public void UntilCardLeavesPlay(Card card) => LeavesPlayCard = card;
        public void UntilTargetLeavesPlay(Card card) => TargetLeavesPlayCard = card;

        internal bool MatchesDamage(DealDamageAction dd) =>
            TargetCriteria.Matches(dd.Target) && SourceCriteria.Matches(dd.DamageSource) && DamageTypeCriteria.Matches(dd.DamageType);

        internal virtual IEnumerable<Card> CardsThatEndItWhenTheyLeavePlay()
        {
            var cards = new List<Card> { LeavesPlayCard, TargetLeavesPlayCard, CardDestroyedExpiryCriteria.Card };
            if (TargetRemovedExpiryCriteria != null)
                cards.Add(TargetCriteria.IsSpecificCard);
            return cards.Where(c => c != null);
        }

        public abstract string Description { get; }

        protected string Duration()
        {
            var parts = new List<string>();
            if (StartOfNextTurnOf != null) parts.Add("until the start of " + StartOfNextTurnOf.Name + "'s next turn");
            if (EndOfNextTurnOf != null) parts.Add("until the end of " + EndOfNextTurnOf.Name + "'s next turn");
            if (EndOfThisTurn) parts.Add("this turn");
            if (NumberOfUses.HasValue) parts.Add(NumberOfUses + " use(s)");
            return parts.Count == 0 ? "" : " (" + string.Join(", ", parts) + ")";
        }

        public override string ToString() => Description;
    }

    public class ReduceDamageStatusEffect : StatusEffect
    {
        public ReduceDamageStatusEffect(int amount)
        {
            Amount = amount;
        }

        public int Amount { get; }
        public override string Description => "Reduce damage dealt by " + SourceCriteria + " to " + TargetCriteria + " by " + Amount + Duration();
    }

    public class IncreaseDamageStatusEffect : StatusEffect
    {
        public IncreaseDamageStatusEffect(int amount)
        {
            Amount = amount;
        }

        public int Amount { get; }
        public override string Description => "Increase damage dealt by " + SourceCriteria + " to " + TargetCriteria + " by " + Amount + Duration();
    }

    // Calls a public method of a card's controller, by name, when matching damage would be (or was) dealt.
    public class OnDealDamageStatusEffect : StatusEffect
    {
        public OnDealDamageStatusEffect(Card cardWithMethod, string methodToExecute, string description, TriggerType[] triggerTypes, TurnTaker decisionMaker, Card cardSource, int[] powerNumerals = null)
        {
            CardWithMethod = cardWithMethod;
            MethodToExecute = methodToExecute;
            DescriptionText = description;
            TriggerTypes = triggerTypes ?? new TriggerType[0];
            DecisionMaker = decisionMaker;
            CardSource = cardSource;
            PowerNumerals = powerNumerals;
        }

        public Card CardWithMethod { get; }
        public string MethodToExecute { get; }
        public string DescriptionText { get; }
        public TriggerType[] TriggerTypes { get; }
        public TurnTaker DecisionMaker { get; }
        public int[] PowerNumerals { get; }
        public DamageAmountCriteria DamageAmountCriteria { get; } = new DamageAmountCriteria();
        public bool DoesDealDamage { get; set; }
        public override string Description => DescriptionText + Duration();
    }

    public class ImmuneToDamageStatusEffect : StatusEffect
    {
        public override string Description => TargetCriteria + " is immune to damage" + Duration();
    }

    public class RedirectDamageStatusEffect : StatusEffect
    {
        public Card RedirectTarget { get; set; }
        public CardCriteria RedirectableTargets { get; } = new CardCriteria();

        internal override IEnumerable<Card> CardsThatEndItWhenTheyLeavePlay()
        {
            var cards = base.CardsThatEndItWhenTheyLeavePlay().ToList();
            if (TargetRemovedExpiryCriteria != null && RedirectTarget != null)
                cards.Add(RedirectTarget);
            return cards;
        }

        public override string Description => "Redirect damage dealt by " + SourceCriteria + " to " + TargetCriteria + (RedirectTarget != null ? " to " + RedirectTarget.Title : "") + Duration();
    }

    public class ChangeDamageTypeStatusEffect : StatusEffect
    {
        public ChangeDamageTypeStatusEffect(DamageType damageType)
        {
            DamageType = damageType;
        }

        public DamageType DamageType { get; }
        public override string Description => "Damage dealt by " + SourceCriteria + " is " + DamageType + Duration();
    }

    public class CannotDealDamageStatusEffect : StatusEffect
    {
        public override string Description => SourceCriteria + " cannot deal damage" + Duration();
    }

    public class MakeDamageIrreducibleStatusEffect : StatusEffect
    {
        public override string Description => "Damage dealt to " + TargetCriteria + " is irreducible" + Duration();
    }

    public class MakeTargetStatusEffect : StatusEffect
    {
        public MakeTargetStatusEffect(int maximumHitPoints, bool isPermanent)
        {
            MaximumHitPoints = maximumHitPoints;
        }

        public int MaximumHitPoints { get; }
        public CardCriteria CardsToMakeTargets { get; } = new CardCriteria();
        public override string Description => CardsToMakeTargets + " is a " + MaximumHitPoints + " HP target" + Duration();
    }
}
