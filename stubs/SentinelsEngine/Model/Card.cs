// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: cards, token pools, powers and abilities.
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Model
{
    public class Card
    {
        internal readonly CardDefinition Definition;
        internal bool LeavingPlay;
        internal StatusEffect MadeTargetBy;

        internal Card(CardDefinition definition, TurnTaker owner, Location nativeDeck, Location nativeTrash)
        {
            Definition = definition;
            Owner = owner;
            NativeDeck = nativeDeck;
            NativeTrash = nativeTrash;
            MaximumHitPoints = definition.Hitpoints;
            HitPoints = definition.Hitpoints;
            UnderLocation = new Location(LocationName.UnderCard, owner, this);
            NextToLocation = new Location(LocationName.NextToCard, owner, this);
            TokenPools = (definition.TokenPools ?? new List<TokenPoolDefinition>()).Select(t => new TokenPool(this, t)).ToList();
        }

        public string Identifier => Definition.Identifier;
        public string PromoIdentifier => Definition.PromoIdentifier;
        public string PromoIdentifierOrIdentifier => Definition.PromoIdentifier ?? Definition.Identifier;
        public string SharedIdentifier => Definition.SharedIdentifier;
        public string Title => IsFlipped && !IsCharacter && Definition.FlippedTitle != null ? Definition.FlippedTitle : Definition.Title;
        public IEnumerable<string> Keywords => Definition.Keywords ?? new List<string>();
        public TurnTaker Owner { get; }
        public Location Location { get; internal set; }
        public Location NativeDeck { get; }
        public Location NativeTrash { get; }
        public Location UnderLocation { get; }
        public Location NextToLocation { get; }
        public List<TokenPool> TokenPools { get; }
        public bool IsFlipped { get; internal set; }
        public int? HitPoints { get; internal set; }
        public int? MaximumHitPoints { get; internal set; }

        public bool DoKeywordsContain(string keyword) => Keywords.Any(k => string.Equals(k, keyword, StringComparison.OrdinalIgnoreCase));
        public TokenPool FindTokenPool(string identifier) => TokenPools.FirstOrDefault(t => t.Identifier == identifier);
        public bool HasActivatableAbility(string name) => (Definition.ActivatableAbilities ?? new List<AbilityDefinition>()).Any(a => a.Name == name);
        public bool IsInLocation(Location location) => Location == location;
        public override string ToString() => Title;

        public bool IsCharacter => Definition.Character;
        public bool HasPowers => (Definition.Powers?.Count ?? 0) > 0;
        public bool IsHero => Owner.IsHero;
        public bool IsVillain => Owner.IsVillain;
        public bool IsEnvironment => Owner.IsEnvironment;
        public bool IsFaceDown => IsFlipped && !IsCharacter;
        public bool IsTarget => HitPoints.HasValue && !IsFaceDown && !IsIncapacitated;
        public bool IsHeroCharacterCard => IsHero && IsCharacter;
        public bool IsVillainTarget => IsVillain && IsTarget;
        public bool IsEnvironmentTarget => IsEnvironment && IsTarget;
        public bool IsIncapacitated => IsHeroCharacterCard && IsFlipped;
        public bool IsOutOfGame => Location != null && Location.Name == LocationName.OutOfGame;
        public bool IsIncapacitatedOrOutOfGame => IsIncapacitated || IsOutOfGame;
        public bool IsOffToTheSide => Location != null && Location.Name == LocationName.OffToTheSide;
        public bool IsInTrash => Location != null && Location.IsTrash;
        public bool IsInDeck => Location != null && Location.IsDeck;
        public bool IsUnderCard => Location != null && Location.Name == LocationName.UnderCard;
        public bool IsInPlay => Location != null && Location.IsInPlay;
        public bool IsInPlayAndHasGameText => IsInPlay && !IsFaceDown;
        /// <summary>
        /// In this stub the property is the same as IsInPlay, so a card under another card that
        /// counts as in play also passes; in the real engine this property leaves out cards under
        /// other cards.
        /// </summary>
        public bool IsInPlayAndNotUnderCard => IsInPlay;
        public bool IsActive => IsInPlayAndHasGameText && !IsIncapacitated;
        public bool IsLeavingPlay => LeavingPlay;

        public bool IsOngoing => DoKeywordsContain("ongoing");
        public bool IsOneShot => DoKeywordsContain("one-shot");
        public bool IsLimited => DoKeywordsContain("limited");
        public bool IsRelic => DoKeywordsContain("relic");
        public bool IsDevice => DoKeywordsContain("device");
        public bool IsManifestation => DoKeywordsContain("manifestation");
        public bool IsMechanicalGolem => DoKeywordsContain("mechanical golem");
    }

    public class TokenPool
    {
        internal TokenPool(Card card, TokenPoolDefinition definition)
        {
            CardWithTokenPool = card;
            Identifier = definition.Identifier;
            Name = definition.Name ?? definition.Identifier;
            InitialValue = definition.InitialValue;
            CurrentValue = definition.InitialValue;
        }

        public Card CardWithTokenPool { get; }
        public string Identifier { get; }
        public string Name { get; }
        public int InitialValue { get; }
        public int CurrentValue { get; internal set; }
        public void SetToInitialValue() => CurrentValue = InitialValue;
        public override string ToString() => Name + ": " + CurrentValue;
    }

    public class Power
    {
        internal readonly System.Collections.IEnumerator Coroutine;

        public Power(HeroTurnTakerController heroTurnTakerController, CardController cardController, string description, System.Collections.IEnumerator power, int index, Card copiedFromCard, CardSource cardSource)
        {
            HeroTurnTakerController = heroTurnTakerController;
            CardController = cardController;
            Description = description;
            Coroutine = power;
            Index = index;
            CardSource = cardSource ?? new CardSource(cardController);
        }

        public HeroTurnTakerController HeroTurnTakerController { get; }
        public TurnTakerController TurnTakerController => HeroTurnTakerController;
        public CardController CardController { get; }
        public string Description { get; }
        public int Index { get; }
        public CardSource CardSource { get; }
        // A power printed on the card itself, as opposed to one another card contributes.
        public bool IsInnatePower => Coroutine == null;
        public override string ToString() => CardController.Card.Title + ": " + Description;
    }

    public class ActivatableAbility
    {
        internal ActivatableAbility(CardController cardController, string abilityKey, string description)
        {
            CardController = cardController;
            AbilityKey = abilityKey;
            Description = description;
        }

        public CardController CardController { get; }
        public string AbilityKey { get; }
        public string Description { get; }
    }
}
