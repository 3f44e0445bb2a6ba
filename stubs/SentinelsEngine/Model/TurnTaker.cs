// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: turn takers, locations and the game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Model
{
    public class Location
    {
        private readonly List<Card> _cards = new List<Card>();

        internal Location(LocationName name, TurnTaker owner, Card ownerCard = null, string identifier = null, string title = null)
        {
            Name = name;
            OwnerTurnTaker = owner;
            OwnerCard = ownerCard;
            Identifier = identifier;
            Title = title;
        }

        public LocationName Name { get; }
        public TurnTaker OwnerTurnTaker { get; }
        public Card OwnerCard { get; }
        public string Identifier { get; }
        internal string Title { get; }
        public Location Trash { get; internal set; }

        // Top card first.
        public IEnumerable<Card> Cards => _cards.ToList();
        public bool HasCards => _cards.Count > 0;
        public int NumberOfCards => _cards.Count;
        public Card TopCard => _cards.FirstOrDefault();
        public IEnumerable<Card> GetTopCards(int number) => _cards.Take(number).ToList();

        public bool IsSubDeck => Name == LocationName.Deck && Identifier != null;
        public bool IsDeck => Name == LocationName.Deck;
        public bool IsTrash => Name == LocationName.Trash;
        public bool IsHand => Name == LocationName.Hand;
        public bool IsPlayArea => Name == LocationName.PlayArea;
        public bool IsHero => OwnerTurnTaker.IsHero;
        public bool IsVillain => OwnerTurnTaker.IsVillain;
        public bool IsEnvironment => OwnerTurnTaker.IsEnvironment;
        public bool IsInPlay => Name == LocationName.PlayArea || (Name == LocationName.NextToCard && OwnerCard.IsInPlay);

        // Cards enter a deck or trash on top (unless put on the bottom), other locations at the end.
        internal void Add(Card card, bool toBottom)
        {
            bool pile = IsDeck || IsTrash || Name == LocationName.UnderCard;
            if (pile && !toBottom)
                _cards.Insert(0, card);
            else
                _cards.Add(card);
            card.Location = this;
        }

        internal void Remove(Card card) => _cards.Remove(card);

        internal void Shuffle(Random rng)
        {
            for (int i = _cards.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                Card c = _cards[i];
                _cards[i] = _cards[j];
                _cards[j] = c;
            }
        }

        public string GetFriendlyName()
        {
            switch (Name)
            {
                case LocationName.UnderCard: return "under " + OwnerCard.Title;
                case LocationName.NextToCard: return "next to " + OwnerCard.Title;
                case LocationName.PlayArea: return OwnerTurnTaker.Name + "'s play area";
                case LocationName.OutOfGame: return "out of the game";
                case LocationName.OffToTheSide: return "off to the side";
                default:
                    string what = Title ?? (Name == LocationName.Revealed ? "revealed cards" : Name.ToString().ToLowerInvariant());
                    return OwnerTurnTaker.Name + "'s " + what;
            }
        }

        public override string ToString() => GetFriendlyName();
    }

    public class LocationChoice
    {
        public LocationChoice(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    public class TurnTaker
    {
        internal readonly List<Card> AllCards = new List<Card>();
        public List<Location> SubDecks { get; } = new List<Location>();

        internal TurnTaker(string identifier, DeckDefinition definition)
        {
            Identifier = identifier;
            Definition = definition;
            Name = definition.Name;
            Deck = new Location(LocationName.Deck, this);
            Trash = new Location(LocationName.Trash, this);
            Deck.Trash = Trash;
            PlayArea = new Location(LocationName.PlayArea, this);
            Revealed = new Location(LocationName.Revealed, this);
            OutOfGame = new Location(LocationName.OutOfGame, this);
            OffToTheSide = new Location(LocationName.OffToTheSide, this);
        }

        internal DeckDefinition Definition { get; }
        public string Identifier { get; }
        public string Name { get; }
        public Location Deck { get; }
        public Location Trash { get; }
        public Location PlayArea { get; }
        public Location Revealed { get; }
        public Location OutOfGame { get; }
        public Location OffToTheSide { get; }

        public bool IsHero => Definition.Kind == "Hero";
        public bool IsVillain => Definition.Kind == "Villain";
        public bool IsEnvironment => Definition.Kind == "Environment";

        // The character cards this turn taker has in play.
        public IEnumerable<Card> CharacterCards => AllCards.Where(c => c.IsCharacter && c.IsInPlay).ToList();

        // The character card in play: an active one if there is one, else an incapacitated one.
        public Card CharacterCard => CharacterCards.FirstOrDefault(c => !c.IsIncapacitated) ?? CharacterCards.FirstOrDefault() ?? AllCards.FirstOrDefault(c => c.IsCharacter);

        public bool IsIncapacitated => IsHero && CharacterCards.Any(c => c.IsIncapacitated) && !CharacterCards.Any(c => c.IsTarget);
        /// <summary>
        /// In the real engine this is also true for a hero turn taker that has been removed from
        /// the game, but this stub only returns IsIncapacitated, so an out-of-game turn taker is
        /// never reported here.
        /// </summary>
        public bool IsIncapacitatedOrOutOfGame => IsIncapacitated;

        /// <summary>
        /// The realCardsOnly argument is ignored in this stub, which searches every card the turn
        /// taker has. In the real engine, passing true skips cards that are not real cards.
        /// </summary>
        public Card FindCard(string identifier, bool realCardsOnly = true) => AllCards.FirstOrDefault(c => c.Identifier == identifier);
        public Location FindSubDeck(string identifier) => SubDecks.FirstOrDefault(l => l.Identifier == identifier);
        public Card GetCardByIdentifier(string identifier) => FindCard(identifier);
        public IEnumerable<Card> GetCardsByIdentifier(string identifier) => AllCards.Where(c => c.Identifier == identifier).ToList();
        public IEnumerable<Card> GetCardsWhere(Func<Card, bool> criteria) => AllCards.Where(criteria).ToList();
        public IEnumerable<Card> GetPlayAreaCards() => PlayArea.Cards;
        public HeroTurnTaker ToHero() => this as HeroTurnTaker;
        public override string ToString() => Name;
    }

    public class HeroTurnTaker : TurnTaker
    {
        internal HeroTurnTaker(string identifier, DeckDefinition definition) : base(identifier, definition)
        {
            Hand = new Location(LocationName.Hand, this);
        }

        public Location Hand { get; }
        public bool HasCardsInHand => Hand.HasCards;
        public int NumberOfCardsInHand => Hand.NumberOfCards;
    }

    public class Game
    {
        internal Game(int seed)
        {
            RNG = new Random(seed);
            Journal = new Journal(this);
        }

        public List<TurnTaker> TurnTakers { get; } = new List<TurnTaker>();
        public IEnumerable<HeroTurnTaker> HeroTurnTakers => TurnTakers.OfType<HeroTurnTaker>();
        public TurnTaker Villain => TurnTakers.First(t => t.IsVillain);
        public TurnTaker Environment => TurnTakers.First(t => t.IsEnvironment);
        public int H => HeroTurnTakers.Count();
        public Random RNG { get; }
        public Journal Journal { get; }
        public int Round { get; internal set; }
        public int? TurnIndex { get; internal set; }
        public TurnTaker ActiveTurnTaker { get; internal set; }
        public TurnPhase ActiveTurnPhase { get; internal set; }
        public bool IsGameOver { get; internal set; }
        public EndingResult? EndingResult { get; internal set; }
        public string EndingMessage { get; internal set; }
        public IEnumerable<Card> AllCards => TurnTakers.SelectMany(t => t.AllCards);
    }

    // A phase of a turn, with the number of actions (plays, powers, draws) it allows.
    public class TurnPhase
    {
        internal TurnPhase(TurnTaker turnTaker, Phase phase)
        {
            TurnTaker = turnTaker;
            Phase = phase;
        }

        public TurnTaker TurnTaker { get; }
        public Phase Phase { get; }
        public int PhaseActionCount { get; internal set; }
        public int ActionsTaken { get; internal set; }
        public int ActionsLeft => Math.Max(0, PhaseActionCount - ActionsTaken);
        public bool IsPlayCard => Phase == Phase.PlayCard;
        public bool IsUsePower => Phase == Phase.UsePower;
        public bool IsStart => Phase == Phase.Start;
        public bool IsEnd => Phase == Phase.End;
        public override string ToString() => TurnTaker.Name + ": " + Phase;
    }
}
