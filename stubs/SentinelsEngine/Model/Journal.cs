// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the game's journal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.Sentinels.Engine.Model
{
    public abstract class JournalEntry
    {
        public int Round { get; internal set; }
        public int? TurnIndex { get; internal set; }
        public TurnTaker ActiveTurnTaker { get; internal set; }
    }

    public class DealDamageJournalEntry : JournalEntry
    {
        public Card SourceCard { get; internal set; }
        public Card TargetCard { get; internal set; }
        public int Amount { get; internal set; }
        public DamageType DamageType { get; internal set; }
        public Card CardThatCausedDamageToOccur { get; internal set; }
    }

    public class GainHPJournalEntry : JournalEntry
    {
        public Card Card { get; internal set; }
        public int Amount { get; internal set; }
    }

    public class PlayCardJournalEntry : JournalEntry
    {
        public Card CardPlayed { get; internal set; }
        // The card whose effect played this card (null when a player played it in their play phase).
        public Card CardSource { get; internal set; }
        public bool IsPutIntoPlay { get; internal set; }
        public TurnTaker ResponsibleTurnTaker { get; internal set; }
    }

    public class UsePowerJournalEntry : JournalEntry
    {
        public Card CardWithPower { get; internal set; }
        public int PowerIndex { get; internal set; }
        public TurnTaker PowerUser { get; internal set; }
    }

    public class ActivateAbilityJournalEntry : JournalEntry
    {
        public Card Card { get; internal set; }
        public string AbilityKey { get; internal set; }
    }

    public class UseIncapacitatedAbilityJournalEntry : JournalEntry
    {
        public Card CardWithAbility { get; internal set; }
        public int AbilityIndex { get; internal set; }
    }

    public class DecisionAnswerJournalEntry : JournalEntry
    {
        public string DecisionIdentifier { get; internal set; }
        public TurnTaker DecisionMaker { get; internal set; }
        public int? AnswerIndex { get; internal set; }
        public Card SelectedCard { get; internal set; }
        public TurnTaker SelectedTurnTaker { get; internal set; }
        public Card CardSource { get; internal set; }
    }

    public class CardPropertiesJournalEntry : JournalEntry
    {
        public Card Card { get; internal set; }
        public string Key { get; internal set; }
        public bool Value { get; internal set; }
    }

    public class Journal
    {
        private readonly Game _game;
        private readonly List<JournalEntry> _entries = new List<JournalEntry>();

        internal Journal(Game game)
        {
            _game = game;
        }

        internal void Record(JournalEntry entry)
        {
            entry.Round = _game.Round;
            entry.TurnIndex = _game.TurnIndex;
            entry.ActiveTurnTaker = _game.ActiveTurnTaker;
            _entries.Add(entry);
        }

        public IEnumerable<T> QueryJournalEntries<T>(Func<T, bool> criteria = null) where T : JournalEntry => _entries.OfType<T>().Where(e => criteria == null || criteria(e)).ToList();
        private IEnumerable<T> ThisTurn<T>() where T : JournalEntry => QueryJournalEntries<T>(e => e.TurnIndex == _game.TurnIndex);

        public IEnumerable<ActivateAbilityJournalEntry> ActivateAbilityEntries() => QueryJournalEntries<ActivateAbilityJournalEntry>();
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesThisTurn() => ThisTurn<DealDamageJournalEntry>();
        public IEnumerable<DealDamageJournalEntry> DealDamageEntriesFromCardToCardThisTurn(Card source, Card target) => ThisTurn<DealDamageJournalEntry>().Where(e => e.SourceCard == source && e.TargetCard == target).ToList();
        public IEnumerable<DecisionAnswerJournalEntry> DecisionAnswerEntries(Func<DecisionAnswerJournalEntry, bool> criteria) => QueryJournalEntries(criteria);
        public IEnumerable<PlayCardJournalEntry> PlayCardEntriesThisTurn() => ThisTurn<PlayCardJournalEntry>();
        public IEnumerable<UsePowerJournalEntry> UsePowerEntriesThisTurn() => ThisTurn<UsePowerJournalEntry>();

        public void RecordDecisionAnswer(string decisionIdentifier, HeroTurnTaker decisionMaker, int answerIndex, bool isOptional, bool isCancelled, TurnTaker selectedTurnTaker, Card selectedCard, Card cardSource)
        {
            Record(new DecisionAnswerJournalEntry
            {
                DecisionIdentifier = decisionIdentifier,
                DecisionMaker = decisionMaker,
                AnswerIndex = answerIndex,
                SelectedTurnTaker = selectedTurnTaker,
                SelectedCard = selectedCard,
                CardSource = cardSource
            });
        }

        internal bool IsPropertyTrue(Card card, string key, bool thisTurnOnly)
        {
            var last = _entries.OfType<CardPropertiesJournalEntry>().LastOrDefault(e => e.Card == card && e.Key == key && (!thisTurnOnly || e.TurnIndex == _game.TurnIndex));
            return last != null && last.Value;
        }

        internal bool HasBeenSetToTrueThisGame(Card card, string key) => _entries.OfType<CardPropertiesJournalEntry>().Any(e => e.Card == card && e.Key == key && e.Value);
    }
}
