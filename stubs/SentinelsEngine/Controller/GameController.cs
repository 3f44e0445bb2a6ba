// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the game controller's core
// (loading a game from deck lists, coroutines, actions and triggers, decisions, finding things).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        private readonly Dictionary<Card, CardController> _cardControllers = new Dictionary<Card, CardController>();
        private readonly Dictionary<StatusEffect, StatusEffectTrigger> _statusEffectTriggers = new Dictionary<StatusEffect, StatusEffectTrigger>();
        private readonly Dictionary<CardControllerListType, List<CardController>> _cardControllerLists = new Dictionary<CardControllerListType, List<CardController>>();
        private readonly List<Tuple<CardController, Func<GameAction, bool>>> _inhibitorExceptions = new List<Tuple<CardController, Func<GameAction, bool>>>();
        private readonly List<GameAction> _actionsInProgress = new List<GameAction>();
        internal readonly List<ITrigger> Triggers = new List<ITrigger>();
        internal readonly List<StatusEffect> ActiveStatusEffects = new List<StatusEffect>();
        public List<TurnTakerController> TurnTakerControllers { get; } = new List<TurnTakerController>();

        // Makes a game from deck identifiers such as "RalvoLia.Zywen" or "RalvoLia.Escarlata:VELRIVEX_EscarlataInkblotCharacter";
        // the villain comes first, then the heroes, then the environment.
        public GameController(IEnumerable<string> deckIdentifiers, int seed)
        {
            Game = new Game(seed);
            var turnTakers = new List<TurnTaker>();
            foreach (string id in deckIdentifiers)
            {
                string[] parts = id.Split(':');
                turnTakers.Add(CreateTurnTaker(parts[0], parts.Length > 1 ? parts[1] : null));
            }
            Game.TurnTakers.AddRange(turnTakers.Where(t => t.IsVillain));
            Game.TurnTakers.AddRange(turnTakers.Where(t => t.IsHero));
            Game.TurnTakers.AddRange(turnTakers.Where(t => t.IsEnvironment));
            foreach (TurnTaker tt in Game.TurnTakers)
                TurnTakerControllers.Add(CreateTurnTakerController(tt));
            foreach (TurnTakerController ttc in TurnTakerControllers)
                foreach (Card card in ttc.TurnTaker.AllCards)
                    _cardControllers[card] = CreateCardController(card, ttc);
        }

        public Game Game { get; }
        /// <summary>
        /// UseUnityCoroutines is fixed at false here, so card code that checks it always takes the
        /// ExhaustCoroutine path. The engine reports true when it runs inside Unity and hands
        /// coroutines to Unity to step through.
        /// </summary>
        public bool UseUnityCoroutines => false;
        // The host answers every decision here: the index of a choice, or null to decline an optional one. Unset: the first choice.
        public Func<Decision, int?> DecisionHook { get; set; }
        // Everything that happens, as text, for the host to show.
        public Action<string> Output { get; set; }

        public IEnumerable<HeroTurnTaker> AllHeroes => Game.HeroTurnTakers;
        public TurnTaker ActiveTurnTaker => Game.ActiveTurnTaker;
        public TurnPhase ActiveTurnPhase => Game.ActiveTurnPhase;
        public TurnTakerController ActiveTurnTakerController => ActiveTurnTaker == null ? null : FindTurnTakerController(ActiveTurnTaker);
        public IEnumerable<StatusEffect> StatusEffects => ActiveStatusEffects.ToList();

        internal void Say(string text) => Output?.Invoke(text);

        // ---- Loading ----
        private static string DeckName(string deckIdentifier) => deckIdentifier.Substring(deckIdentifier.IndexOf('.') + 1);
        private static string AssemblyName(string deckIdentifier) => deckIdentifier.Substring(0, deckIdentifier.IndexOf('.'));

        private TurnTaker CreateTurnTaker(string deckIdentifier, string promoIdentifier)
        {
            DeckDefinition deck = DeckDefinition.Load(deckIdentifier);
            TurnTaker tt = deck.Kind == "Hero" ? new HeroTurnTaker(deckIdentifier, deck) : new TurnTaker(deckIdentifier, deck);
            CardDefinition chosenPromo = deck.PromoCards.FirstOrDefault(p => p.PromoIdentifier == promoIdentifier);
            if (promoIdentifier != null && chosenPromo == null)
                throw new ArgumentException("No variant " + promoIdentifier + " in " + deckIdentifier);
            foreach (CardDefinition baseDefinition in deck.Cards)
            {
                CardDefinition promo = deck.PromoCards.FirstOrDefault(p => p.Identifier == baseDefinition.Identifier && chosenPromo != null
                    && (p == chosenPromo || (p.SharedIdentifier != null && p.SharedIdentifier == chosenPromo.SharedIdentifier)));
                CardDefinition definition = promo != null ? baseDefinition.WithPromo(promo) : baseDefinition;
                for (int i = 0; i < Math.Max(1, definition.Count); i++)
                {
                    var card = new Card(definition, tt, tt.Deck, tt.Trash);
                    tt.AllCards.Add(card);
                    if (deck.InitialCardIdentifiers.Contains(definition.Identifier))
                        tt.PlayArea.Add(card, false);
                    else if (definition.Character)
                        tt.OffToTheSide.Add(card, false);
                    else
                        tt.Deck.Add(card, true);
                }
            }
            foreach (SubDeckDefinition sub in deck.Subdecks)
            {
                var subDeck = new Location(LocationName.Deck, tt, null, sub.Identifier, sub.Name);
                subDeck.Trash = new Location(LocationName.Trash, tt, null, sub.Identifier + "Trash", sub.Name + " trash");
                tt.SubDecks.Add(subDeck);
                foreach (CardDefinition definition in sub.Cards)
                    for (int i = 0; i < Math.Max(1, definition.Count); i++)
                    {
                        var card = new Card(definition, tt, subDeck, subDeck.Trash);
                        tt.AllCards.Add(card);
                        subDeck.Add(card, true);
                    }
            }
            return tt;
        }

        private static Type FindModType(string assemblyName, string fullName)
        {
            Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
            return assembly.GetType(fullName, false);
        }

        private TurnTakerController CreateTurnTakerController(TurnTaker tt)
        {
            string deck = DeckName(tt.Identifier);
            Type type = FindModType(AssemblyName(tt.Identifier), AssemblyName(tt.Identifier) + "." + deck + "." + deck + "TurnTakerController");
            if (type != null)
                return (TurnTakerController)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { tt, this }, null);
            return tt.IsHero ? new HeroTurnTakerController(tt, this) : new TurnTakerController(tt, this);
        }

        private CardController CreateCardController(Card card, TurnTakerController ttc)
        {
            string assemblyName = AssemblyName(card.Owner.Identifier);
            Type type = FindModType(assemblyName, assemblyName + "." + DeckName(card.Owner.Identifier) + "." + card.PromoIdentifierOrIdentifier + "CardController");
            if (type != null)
                return (CardController)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { card, ttc }, null);
            if (card.IsHeroCharacterCard)
                return new HeroCharacterCardController(card, ttc);
            if (card.IsCharacter && card.IsVillain)
                return new VillainCharacterCardController(card, ttc);
            return new CardController(card, ttc);
        }

        // ---- Coroutines ----
        public void ExhaustCoroutine(IEnumerator coroutine)
        {
            if (coroutine == null)
                return;
            while (coroutine.MoveNext())
                if (coroutine.Current is IEnumerator inner)
                    ExhaustCoroutine(inner);
        }

        /// <summary>
        /// Unlike the engine under Unity, which passes the coroutine on to be stepped through over
        /// frames, this stub runs the whole coroutine to the end before returning, and always gives
        /// back null.
        /// </summary>
        public object StartCoroutine(IEnumerator coroutine)
        {
            ExhaustCoroutine(coroutine);
            return null;
        }

        // ---- Actions and triggers ----
        // Runs an action: its "before" triggers and status effects, the change itself, then its "after" triggers.
        internal void Do(GameAction action, Action perform)
        {
            if (Game.IsGameOver)
                return;
            _actionsInProgress.Add(action);
            try
            {
                RunTriggers(action, TriggerTiming.Before);
                if (action.IsCancelled || Game.IsGameOver)
                    return;
                perform();
                action.Performed = true;
                if (action.IsCancelled || Game.IsGameOver)
                    return;
                RunTriggers(action, TriggerTiming.After);
            }
            finally
            {
                _actionsInProgress.Remove(action);
            }
        }

        private IEnumerable<ITrigger> AllTriggers()
        {
            foreach (ITrigger t in Triggers.ToList())
                yield return t;
            foreach (StatusEffect e in ActiveStatusEffects.ToList())
            {
                if (!_statusEffectTriggers.TryGetValue(e, out StatusEffectTrigger t))
                    _statusEffectTriggers[e] = t = new StatusEffectTrigger(this, e);
                yield return t;
            }
        }

        // Damage changes come in this order: type and irreducibility, redirection, increases, reductions, immunity and prevention, the rest.
        private static int DamageOrder(ITrigger trigger)
        {
            int order = 5;
            foreach (TriggerType type in trigger.Types)
            {
                int o;
                switch (type)
                {
                    case TriggerType.ChangeDamageType: case TriggerType.MakeDamageIrreducible: o = 0; break;
                    case TriggerType.RedirectDamage: case TriggerType.ChangeDamageSource: o = 1; break;
                    case TriggerType.IncreaseDamage: o = 2; break;
                    case TriggerType.ReduceDamage: case TriggerType.ModifyDamageAmount: o = 3; break;
                    case TriggerType.ImmuneToDamage: case TriggerType.PreventDamage: case TriggerType.CancelAction: o = 4; break;
                    default: o = 5; break;
                }
                order = Math.Min(order, o);
            }
            return order;
        }

        private bool IsInhibitorExcepted(ITrigger trigger, GameAction action)
        {
            if (!trigger.Types.Contains(TriggerType.CancelAction))
                return false;
            GameAction bulk = (action as MoveCardAction)?.BulkMove;
            return bulk != null && _inhibitorExceptions.Any(e => e.Item2(bulk));
        }

        private void RunTriggers(GameAction action, TriggerTiming timing)
        {
            var fired = new HashSet<ITrigger>();
            bool ordered = action is DealDamageAction && timing == TriggerTiming.Before;
            while (!action.IsCancelled && !Game.IsGameOver)
            {
                IEnumerable<ITrigger> candidates = AllTriggers().Where(t => t.Timing == timing && !fired.Contains(t) && t.IsActive && t.Matches(action) && !IsInhibitorExcepted(t, action));
                ITrigger next = ordered ? candidates.OrderBy(DamageOrder).FirstOrDefault() : candidates.FirstOrDefault();
                if (next == null)
                    break;
                fired.Add(next);
                ExhaustCoroutine(next.Respond(action));
            }
        }

        internal void RemoveSideTriggers(CardController cc)
        {
            foreach (ITrigger t in cc.SideTriggers)
                Triggers.Remove(t);
            cc.SideTriggers.Clear();
        }

        public void AddCardControllerToList(CardControllerListType listType, CardController cardController)
        {
            if (!_cardControllerLists.TryGetValue(listType, out List<CardController> list))
                _cardControllerLists[listType] = list = new List<CardController>();
            if (!list.Contains(cardController))
                list.Add(cardController);
        }

        // While an exception is in place, effects that cancel actions leave the matching actions alone.
        public void AddInhibitorException(CardController cardController, Func<GameAction, bool> criteria) => _inhibitorExceptions.Add(Tuple.Create(cardController, criteria));
        public void RemoveInhibitorException(CardController cardController) => _inhibitorExceptions.RemoveAll(e => e.Item1 == cardController);

        public IEnumerator CancelAction(GameAction action, bool showOutput = true, bool cancelFutureRelatedDecisions = true, List<CancelAction> storedResults = null, bool isPreventEffect = false, CardSource cardSource = null)
        {
            var cancel = new CancelAction(cardSource, action, isPreventEffect);
            storedResults?.Add(cancel);
            Do(cancel, () =>
            {
                action.IsCancelled = true;
                action.IsPrevented = isPreventEffect;
                if (showOutput)
                    Say((cardSource?.Card?.Title ?? "An effect") + (isPreventEffect ? " prevents " : " cancels ") + Describe(action) + ".");
            });
            yield break;
        }


        private static string Describe(GameAction action)
        {
            switch (action)
            {
                case DealDamageAction dd: return dd.Amount + " " + dd.DamageType + " damage to " + dd.Target?.Title;
                case DestroyCardAction d: return "the destruction of " + d.CardToDestroy.Card.Title;
                case MoveCardAction m: return "moving " + m.CardToMove.Title;
                case PlayCardAction p: return "playing " + p.CardToPlay.Title;
                default: return action.GetType().Name;
            }
        }

        // ---- Decisions ----
        internal void Decide(Decision decision)
        {
            // Unlike the engine, where a player or the game's interface answers each decision,
            // this stub settles every decision itself. A random-hero pick draws from the game's
            // RNG. A lone mandatory choice is taken as it is. Anything else goes to DecisionHook,
            // or takes the first choice when no hook is set. A missing answer to a mandatory
            // decision becomes 0, and so does an index outside the choices. For example, an answer
            // of 5 with three choices falls back to 0.
            IList<string> choices = decision.ChoiceTexts;
            if (Game.IsGameOver || choices.Count == 0)
            {
                decision.Completed = true;
                return;
            }
            CustomDecisionText custom = null;
            if (decision.CardSource?.CardController != null)
                custom = decision.CardSource.CardController.GetCustomDecisionText(decision);
            string who = decision.HeroTurnTakerController?.TurnTaker.Name ?? "The players";
            decision.Prompt = custom?.Question != null
                ? who + ": " + custom.Question
                : who + ": " + decision.SelectionType + (decision.CardSource?.Card != null ? " (" + decision.CardSource.Card.Title + ")" : "");
            int? answer;
            if (decision.SelectionType == SelectionType.PickRandomHero)
                answer = Game.RNG.Next(choices.Count);
            else if (choices.Count == 1 && !decision.IsOptional)
                answer = 0;
            else
                answer = DecisionHook != null ? DecisionHook(decision) : 0;
            if (answer == null && !decision.IsOptional)
                answer = 0;
            if (answer != null && (answer < 0 || answer >= choices.Count))
                answer = 0;
            if (answer != null)
                decision.Select(answer.Value);
            decision.AnswerIndex = answer;
            decision.Completed = true;
            Say(decision.Prompt + " -> " + (answer == null ? "declined" : choices[answer.Value]));
            Game.Journal.Record(new DecisionAnswerJournalEntry
            {
                DecisionIdentifier = decision.SelectionType.ToString(),
                DecisionMaker = decision.HeroTurnTakerController?.TurnTaker,
                AnswerIndex = answer,
                SelectedCard = (decision as SelectCardDecision)?.SelectedCard,
                SelectedTurnTaker = (decision as SelectTurnTakerDecision)?.SelectedTurnTaker,
                CardSource = decision.CardSource?.Card
            });
        }

        // ---- Finding things ----
        public CardController FindCardController(Card card) => card != null && _cardControllers.TryGetValue(card, out CardController cc) ? cc : null;
        public CardController FindCardController(string identifier) => FindCardController(Game.AllCards.FirstOrDefault(c => c.Identifier == identifier));
        public IEnumerable<CardController> FindCardControllersWhere(Func<Card, bool> criteria) => Game.AllCards.Where(criteria).Select(FindCardController).ToList();
        /// <summary>
        /// realCardsOnly, visibleToCard and cardSource are ignored here, so every card that meets
        /// the criteria comes back. The engine uses these arguments to drop cards that are not real
        /// or not visible to the asking card.
        /// </summary>
        public IEnumerable<Card> FindCardsWhere(Func<Card, bool> criteria, bool realCardsOnly = false, List<Card> visibleToCard = null, CardSource cardSource = null) => Game.AllCards.Where(criteria).ToList();
        public IEnumerable<Card> FindCardsWhere(LinqCardCriteria criteria, bool realCardsOnly = false) => FindCardsWhere(criteria.Criteria, realCardsOnly);
        /// <summary>
        /// cardSource is ignored here, so visibility never narrows the result. The engine checks
        /// whether each target is visible to the card that asks.
        /// </summary>
        public IEnumerable<Card> FindTargetsInPlay(Func<Card, bool> criteria = null, CardSource cardSource = null) => Game.AllCards.Where(c => c.IsInPlay && c.IsTarget && (criteria == null || criteria(c))).ToList();
        public TurnTakerController FindTurnTakerController(TurnTaker turnTaker) => TurnTakerControllers.FirstOrDefault(t => t.TurnTaker == turnTaker);
        public HeroTurnTakerController FindHeroTurnTakerController(HeroTurnTaker hero) => FindTurnTakerController(hero)?.ToHero();
        public IEnumerable<TurnTaker> FindTurnTakersWhere(Func<TurnTaker, bool> criteria) => Game.TurnTakers.Where(criteria).ToList();

        public bool DoesCardContainKeyword(Card card, string keyword, bool evenIfUnderCard = false, bool evenIfFaceDown = false)
            => card != null && (evenIfFaceDown || !card.IsFaceDown) && (evenIfUnderCard || !card.IsUnderCard) && card.DoKeywordsContain(keyword);

        public bool IsEquipment(Card card) => DoesCardContainKeyword(card, "equipment");
        /// <summary>
        /// Always true in this stub. The engine checks whether the turn taker can be seen from the
        /// card source, for example across battle zones.
        /// </summary>
        public bool IsTurnTakerVisibleToCardSource(TurnTaker turnTaker, CardSource cardSource) => true;

        // True while a card in play answers that it activates the effect for that turn taker.
        public bool CanActivateEffect(TurnTakerController turnTakerController, string effectKey)
            => Game.AllCards.Where(c => c.IsInPlayAndHasGameText).Any(c => FindCardController(c)?.AskIfActivatesEffect(turnTakerController, effectKey) == true);

        internal IEnumerable<ActivatableAbility> GetActivatableAbilities(CardController cc, string key)
            => (cc.Card.Definition.ActivatableAbilities ?? new List<AbilityDefinition>()).Where(a => key == null || a.Name == key).Select(a => new ActivatableAbility(cc, a.Name, a.Text)).ToList();

        public TurnTaker GetSelectedTurnTaker(List<SelectTurnTakerDecision> results) => results?.FirstOrDefault(d => d.SelectedTurnTaker != null)?.SelectedTurnTaker;

        /// <summary>
        /// associatedCards and showCardSource are ignored here, and the message goes out only as
        /// text through Output. The engine uses these arguments when it shows the message to the
        /// players.
        /// </summary>
        public IEnumerator SendMessageAction(string message, Priority priority, CardSource cardSource = null, IEnumerable<Card> associatedCards = null, bool showCardSource = false)
        {
            Do(new MessageAction(cardSource, message, priority), () => Say(message));
            yield break;
        }

        public IEnumerator GameOver(EndingResult result, string message, bool showEndingTextAsMessage = false, CardSource cardSource = null)
        {
            if (Game.IsGameOver)
                yield break;
            Say(message);
            Game.IsGameOver = true;
            Game.EndingResult = result;
            Game.EndingMessage = message;
            Say("GAME OVER: " + result);
        }
    }
}
