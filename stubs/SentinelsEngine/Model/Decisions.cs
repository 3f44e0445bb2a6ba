// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the decisions a player answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Model
{
    public interface IDecision
    {
        HeroTurnTakerController HeroTurnTakerController { get; }
        SelectionType SelectionType { get; }
        bool IsOptional { get; }
        CardSource CardSource { get; }
    }

    // A decision with numbered choices; the host's hook answers with an index, or null to decline an optional one.
    public abstract class Decision : IDecision
    {
        protected Decision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, bool isOptional, CardSource cardSource)
        {
            GameController = gameController;
            HeroTurnTakerController = decisionMaker;
            SelectionType = selectionType;
            IsOptional = isOptional;
            CardSource = cardSource;
        }

        public GameController GameController { get; }
        public HeroTurnTakerController HeroTurnTakerController { get; internal set; }
        public SelectionType SelectionType { get; }
        public bool IsOptional { get; internal set; }
        public CardSource CardSource { get; }
        public bool Completed { get; internal set; }
        public int? AnswerIndex { get; internal set; }
        public string Prompt { get; internal set; }
        public abstract IList<string> ChoiceTexts { get; }
        internal abstract void Select(int index);
        public override string ToString() => Prompt;
    }

    public class SelectCardDecision : Decision
    {
        internal SelectCardDecision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, IEnumerable<Card> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, selectionType, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<Card> Choices { get; }
        public Card SelectedCard { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(c => c.Title + " (" + c.Location.GetFriendlyName() + (c.IsTarget ? ", " + c.HitPoints + " HP" : "") + ")").ToList();
        internal override void Select(int index) => SelectedCard = Choices[index];
    }

    public class SelectTargetDecision : SelectCardDecision
    {
        internal SelectTargetDecision(GameController gameController, HeroTurnTakerController decisionMaker, IEnumerable<Card> choices, CardSource cardSource)
            : base(gameController, decisionMaker, SelectionType.None, choices, false, cardSource)
        {
        }
    }

    // Several card choices in a row, each a SelectCardDecision.
    public class SelectCardsDecision : IDecision
    {
        public SelectCardsDecision(GameController gameController, HeroTurnTakerController hero, Func<Card, bool> criteria, SelectionType selectionType, int? numberOfCards, bool isOptional = false, int? requiredDecisions = null, bool eliminateOptions = false, bool allowAutoDecide = false, bool allowAutoDecideHeroes = false, Func<int> dynamicNumberOfCards = null, IEnumerable<DealDamageAction> dealDamageInfo = null, string noSelectableCardsMessage = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
        {
            GameController = gameController;
            HeroTurnTakerController = hero;
            Criteria = criteria;
            SelectionType = selectionType;
            NumberOfCards = numberOfCards;
            IsOptional = isOptional;
            RequiredDecisions = requiredDecisions;
            CardSource = cardSource;
        }

        public GameController GameController { get; }
        public HeroTurnTakerController HeroTurnTakerController { get; }
        public Func<Card, bool> Criteria { get; }
        public SelectionType SelectionType { get; }
        public int? NumberOfCards { get; }
        public bool IsOptional { get; }
        public int? RequiredDecisions { get; }
        public CardSource CardSource { get; }
        internal List<SelectCardDecision> Decisions { get; } = new List<SelectCardDecision>();
        public IEnumerable<SelectCardDecision> SelectCardDecisions => Decisions.Where(d => d.SelectedCard != null).ToList();
        public Card SelectedCard => SelectCardDecisions.FirstOrDefault()?.SelectedCard;
        public bool Completed { get; internal set; }
    }

    public class SelectTurnTakerDecision : Decision
    {
        internal SelectTurnTakerDecision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, IEnumerable<TurnTaker> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, selectionType, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<TurnTaker> Choices { get; }
        public TurnTaker SelectedTurnTaker { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(t => t.Name).ToList();
        internal override void Select(int index) => SelectedTurnTaker = Choices[index];
    }

    public class SelectLocationDecision : Decision
    {
        internal SelectLocationDecision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, IEnumerable<LocationChoice> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, selectionType, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<LocationChoice> Choices { get; }
        public LocationChoice SelectedLocation { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(l => l.Location.GetFriendlyName() + " (" + l.Location.NumberOfCards + " cards)").ToList();
        internal override void Select(int index) => SelectedLocation = Choices[index];
    }

    public class SelectFunctionDecision : Decision
    {
        public SelectFunctionDecision(GameController gameController, HeroTurnTakerController hero, IEnumerable<Function> choices, bool optional, GameAction gameAction = null, string noSelectableFunctionMessage = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, hero, SelectionType.SelectFunction, optional, cardSource)
        {
            Choices = choices.Where(f => f.IsAvailable).ToList();
            NoSelectableFunctionMessage = noSelectableFunctionMessage;
        }

        public List<Function> Choices { get; }
        public string NoSelectableFunctionMessage { get; }
        public Function SelectedFunction { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(f => f.Description).ToList();
        internal override void Select(int index) => SelectedFunction = Choices[index];
    }

    public class SelectDamageTypeDecision : Decision
    {
        internal SelectDamageTypeDecision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, IEnumerable<DamageType> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, selectionType, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<DamageType> Choices { get; }
        public DamageType? SelectedDamageType { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(d => d.ToString()).ToList();
        internal override void Select(int index) => SelectedDamageType = Choices[index];
    }

    public class SelectWordDecision : Decision
    {
        internal SelectWordDecision(GameController gameController, HeroTurnTakerController decisionMaker, SelectionType selectionType, IEnumerable<string> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, selectionType, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<string> Choices { get; }
        public string SelectedWord { get; internal set; }
        public override IList<string> ChoiceTexts => Choices;
        internal override void Select(int index) => SelectedWord = Choices[index];
    }

    public class SelectPowerDecision : Decision
    {
        internal SelectPowerDecision(GameController gameController, HeroTurnTakerController decisionMaker, IEnumerable<Power> choices, bool isOptional, CardSource cardSource)
            : base(gameController, decisionMaker, SelectionType.UsePower, isOptional, cardSource)
        {
            Choices = choices.ToList();
        }

        public List<Power> Choices { get; }
        public Power SelectedPower { get; internal set; }
        public override IList<string> ChoiceTexts => Choices.Select(p => p.ToString()).ToList();
        internal override void Select(int index) => SelectedPower = Choices[index];
    }

    public class YesNoDecision : Decision
    {
        public YesNoDecision(GameController gameController, HeroTurnTakerController hero, SelectionType selectionType, bool upNext = false, GameAction action = null, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
            : base(gameController, hero, selectionType, true, cardSource)
        {
            Action = action;
        }

        public GameAction Action { get; }
        public bool? Answer { get; internal set; }
        public override IList<string> ChoiceTexts => new[] { "yes", "no" };
        internal override void Select(int index) => Answer = index == 0;
    }

    public class YesNoCardDecision : YesNoDecision
    {
        internal YesNoCardDecision(GameController gameController, HeroTurnTakerController hero, SelectionType selectionType, Card card, GameAction action, CardSource cardSource)
            : base(gameController, hero, selectionType, false, action, null, cardSource)
        {
            Card = card;
        }

        public Card Card { get; }
    }
}
