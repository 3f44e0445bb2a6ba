// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: criteria, sources, destinations and display strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Model
{
    public class LinqCardCriteria
    {
        public LinqCardCriteria() : this((Card c) => true)
        {
        }

        public LinqCardCriteria(Card card) : this((Card c) => c == card, card?.Title)
        {
        }

        /// <summary>
        /// This stub keeps only the criteria and the description as given and ignores
        /// useCardsSuffix, useCardsPrefix, singular, plural and nonDescription; the real engine
        /// uses those arguments to build the wording it shows for the criteria, such as adding
        /// "cards" after the description.
        /// </summary>
        public LinqCardCriteria(Func<Card, bool> criteria, string description = null, bool useCardsSuffix = true, bool useCardsPrefix = false, string singular = null, string plural = null, bool nonDescription = false)
        {
            Criteria = criteria ?? (c => true);
            Description = description;
        }

        public LinqCardCriteria(Func<Card, bool> criteria, Func<string> description, bool useCardsSuffix)
        {
            Criteria = criteria ?? (c => true);
            Description = description?.Invoke();
        }

        public Func<Card, bool> Criteria { get; }
        public string Description { get; }
        public override string ToString() => Description ?? "card";
    }

    public class LinqTurnTakerCriteria
    {
        public LinqTurnTakerCriteria(Func<TurnTaker, bool> criteria, string description = null)
        {
            Criteria = criteria ?? (t => true);
            Description = description;
        }

        public Func<TurnTaker, bool> Criteria { get; }
        public string Description { get; }
    }

    public class LinqDamageTypeCriteria
    {
        public LinqDamageTypeCriteria(Func<DamageType, bool> criteria, string description = null)
        {
            Criteria = criteria;
            Description = description;
        }

        public Func<DamageType, bool> Criteria { get; }
        public string Description { get; }
    }

    public class MoveCardDestination
    {
        public MoveCardDestination(Location location, bool toBottom = false, bool showMessage = false, bool flipFaceDown = false)
        {
            Location = location;
            ToBottom = toBottom;
            FlipFaceDown = flipFaceDown;
        }

        public Location Location { get; }
        public bool ToBottom { get; }
        public bool FlipFaceDown { get; }
        public override string ToString() => (ToBottom ? "bottom of " : "") + Location.GetFriendlyName();
    }

    public class CardSource
    {
        public CardSource(CardController cardController)
        {
            CardController = cardController;
            PowerSource = cardController?.CurrentPower;
        }

        public CardController CardController { get; }
        public Card Card => CardController?.Card;
        public TurnTakerController TurnTakerController => CardController?.TurnTakerController;
        public HeroTurnTakerController HeroTurnTakerController => CardController?.HeroTurnTakerController;
        // The power being used when this card source was made, if any.
        public Power PowerSource { get; internal set; }
        public override string ToString() => Card?.Title;
    }

    public class DamageSource
    {
        public DamageSource(GameController gameController, Card card)
        {
            Card = card;
            TurnTaker = card?.Owner;
        }

        public DamageSource(GameController gameController, TurnTaker turnTaker)
        {
            TurnTaker = turnTaker;
        }

        public Card Card { get; }
        public TurnTaker TurnTaker { get; }
        public bool IsHero => TurnTaker != null && TurnTaker.IsHero;
        public bool IsVillain => TurnTaker != null && TurnTaker.IsVillain;
        public bool IsEnvironment => TurnTaker != null && TurnTaker.IsEnvironment;
        public bool IsTarget => Card != null && Card.IsTarget;
        public bool IsSameCard(Card card) => Card != null && Card == card;
        public override string ToString() => Card != null ? Card.Title : TurnTaker?.Name;
    }

    public class Function
    {
        public Function(HeroTurnTakerController decisionMaker, string description, SelectionType selectionType, Func<IEnumerator> functionToExecute, bool? onlyDisplayIfTrue = null, string forcedActionMessage = null)
        {
            DecisionMaker = decisionMaker;
            Description = description;
            SelectionType = selectionType;
            FunctionToExecute = functionToExecute;
            IsAvailable = onlyDisplayIfTrue ?? true;
        }

        public HeroTurnTakerController DecisionMaker { get; }
        public string Description { get; }
        public SelectionType SelectionType { get; }
        public Func<IEnumerator> FunctionToExecute { get; }
        public bool IsAvailable { get; }
        public override string ToString() => Description;
    }

    public class CustomDecisionText
    {
        public CustomDecisionText(string question, string waitingText, string voteText, string decisionTitle)
        {
            Question = question;
            WaitingText = waitingText;
            VoteText = voteText;
            DecisionTitle = decisionTitle;
        }

        public string Question { get; }
        public string WaitingText { get; }
        public string VoteText { get; }
        public string DecisionTitle { get; }
    }

    public class SpecialString
    {
        internal SpecialString(Func<string> text)
        {
            Text = text;
        }

        internal Func<string> Text { get; }
        public Func<bool> Condition { get; set; }
    }

    // Keeps the strings a card registers, so the host can show them.
    public class SpecialStringMaker
    {
        private readonly CardController _cardController;
        private readonly List<SpecialString> _strings = new List<SpecialString>();

        public SpecialStringMaker(CardController cardController)
        {
            _cardController = cardController;
        }

        private SpecialString Add(Func<string> text)
        {
            var s = new SpecialString(text);
            _strings.Add(s);
            return s;
        }

        private IEnumerable<Card> AllCards => _cardController.GameController.Game.AllCards;

        // The strings that show now (none for a face-down card, which has no text); one that cannot be computed is left out.
        public IEnumerable<string> GetSpecialStrings()
        {
            var result = new List<string>();
            if (_cardController.Card.IsFaceDown)
                return result;
            foreach (SpecialString s in _strings)
            {
                try
                {
                    if (s.Condition == null || s.Condition())
                        result.Add(s.Text());
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// In this stub, showInEffectsList and relatedCards are ignored and only the text is
        /// stored; in the real engine they decide whether the string also shows in the effects list
        /// and which cards it is tied to.
        /// </summary>
        public SpecialString ShowSpecialString(Func<string> text, Func<bool> showInEffectsList = null, Func<IEnumerable<Card>> relatedCards = null) => Add(text);

        public SpecialString ShowTokenPool(TokenPool pool) => Add(() => pool.ToString());

        public SpecialString ShowHasBeenUsedThisTurn(string key, string trueFormat, string falseFormat) =>
            Add(() => string.Format(_cardController.IsPropertyTrue(key) ? trueFormat : falseFormat, _cardController.Card.Title));

        public SpecialString ShowLocationOfCards(LinqCardCriteria criteria) =>
            Add(() => string.Join(", ", AllCards.Where(criteria.Criteria).Select(c => c.Title + ": " + c.Location.GetFriendlyName())));

        public SpecialString ShowNumberOfCardsAtLocation(Location location, LinqCardCriteria criteria = null) =>
            Add(() => "Cards in " + location.GetFriendlyName() + ": " + location.Cards.Count(c => criteria == null || criteria.Criteria(c)));

        public SpecialString ShowNumberOfCardsAtLocations(Func<IEnumerable<Location>> locations, LinqCardCriteria criteria, Func<string> extra = null) =>
            Add(() => string.Join(", ", locations().Select(l => (criteria?.Description ?? "Cards") + " in " + l.GetFriendlyName() + ": " + l.Cards.Count(c => criteria == null || criteria.Criteria(c)))));

        public SpecialString ShowNumberOfCardsInPlay(LinqCardCriteria criteria, Func<IEnumerable<Card>> extra = null, List<TurnTaker> turnTakers = null, Func<string> label = null, bool ownedOnly = false) =>
            Add(() => (criteria.Description ?? "Cards") + " in play: " + AllCards.Count(c => c.IsInPlayAndHasGameText && criteria.Criteria(c) && (turnTakers == null || turnTakers.Contains(c.Owner))));

        /// <summary>
        /// In this stub, thisTurn and the trailing display arguments are ignored, so the total
        /// always comes from this turn's journal entries; in the real engine the flag chooses
        /// whether the count covers only this turn.
        /// </summary>
        public SpecialString ShowDamageDealt(LinqCardCriteria sourceCriteria, LinqCardCriteria targetCriteria, LinqDamageTypeCriteria damageTypeCriteria, bool thisTurn, Func<bool> showCondition = null, Func<string> label = null, bool a = false, bool b = true, Func<string> c = null, bool d = true, Func<IEnumerable<Card>> e = null) =>
            Add(() => (damageTypeCriteria?.Description ?? "") + " damage dealt this turn: " + _cardController.GameController.Game.Journal.DealDamageEntriesThisTurn()
                .Where(j => sourceCriteria.Criteria(j.SourceCard) && targetCriteria.Criteria(j.TargetCard) && (damageTypeCriteria == null || damageTypeCriteria.Criteria(j.DamageType))).Sum(j => j.Amount));
    }
}
