// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the base of every card's controller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class CardController
    {
        internal readonly List<Func<GameAction, IEnumerator>> BeforeDestroyActions = new List<Func<GameAction, IEnumerator>>();
        internal readonly List<Func<GameAction, IEnumerator>> AfterDestroyedActions = new List<Func<GameAction, IEnumerator>>();
        internal readonly List<Func<DestroyCardAction, IEnumerator>> WhenDestroyedActions = new List<Func<DestroyCardAction, IEnumerator>>();
        internal bool DestroyWhenNextToCardLeavesPlay;
        internal readonly List<Func<GameAction, IEnumerator>> BeforeLeavesPlayActions = new List<Func<GameAction, IEnumerator>>();
        internal readonly List<Func<GameAction, IEnumerator>> AfterLeavesPlayActions = new List<Func<GameAction, IEnumerator>>();
        internal readonly List<ITrigger> TemporaryTriggers = new List<ITrigger>();
        internal readonly List<ITrigger> SideTriggers = new List<ITrigger>();
        internal bool AddingStartOfGameTriggers;
        internal bool IsPowerContributor;
        internal TurnPhase PhaseActionCountIncreasedIn;

        public CardController(Card card, TurnTakerController turnTakerController)
        {
            Card = card;
            TurnTakerController = turnTakerController;
            SpecialStringMaker = new SpecialStringMaker(this);
        }

        public Card Card { get; }
        public Card CardWithoutReplacements => Card;
        public TurnTakerController TurnTakerController { get; }
        public GameController GameController => TurnTakerController.GameController;
        public Game Game => GameController.Game;
        public Journal Journal => Game.Journal;
        public TurnTaker TurnTaker => TurnTakerController.TurnTaker;
        public HeroTurnTaker HeroTurnTaker => TurnTaker.ToHero();
        public HeroTurnTakerController HeroTurnTakerController => TurnTakerController.ToHero();
        // Hero cards' decisions are their player's; villain and environment decisions are the players' together (null).
        public HeroTurnTakerController DecisionMaker => HeroTurnTakerController;
        public Card CharacterCard => TurnTaker.CharacterCard;
        public CardController CharacterCardController => GameController.FindCardController(CharacterCard);
        public SpecialStringMaker SpecialStringMaker { get; }
        public bool UseUnityCoroutines => GameController.UseUnityCoroutines;
        public bool AllowFastCoroutinesDuringPretend { get; set; }
        public bool RunModifyDamageAmountSimulationForThisCard { get; set; }
        // The power this card's controller is using right now, if any.
        public Power CurrentPower { get; internal set; }
        public override string ToString() => Card.Title;

        public CardSource GetCardSource(StatusEffect cardCriteria = null) => new CardSource(this);

        // ---- Card behaviour the mod overrides ----
        public virtual IEnumerator Play() { yield break; }
        public virtual IEnumerator UsePower(int index = 0) { yield break; }
        public virtual IEnumerator ActivateAbility(string abilityKey) { yield break; }
        public virtual void AddTriggers() { }
        public virtual void AddStartOfGameTriggers() { }
        public virtual bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey) => null;
        public virtual bool AskIfCardIsIndestructible(Card card) => false;
        public virtual bool AskIfCardMayPreventAction<T>(TurnTakerController ttc, CardController preventer) where T : GameAction => true;
        public virtual IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController) => null;
        public virtual bool AskIfIncreasingCurrentPhaseActionCount() => false;
        public virtual bool CanBeDestroyed => true;
        public virtual bool CanOrderAffectOutcome(GameAction action) => false;
        public virtual IEnumerator DestroyAttempted(DestroyCardAction destroyCard) { yield break; }
        public virtual bool DoNotMoveOneShotToTrash => false;
        public virtual bool DoesHaveActivePlayMethod => true;
        public virtual CustomDecisionText GetCustomDecisionText(IDecision decision) => null;

        public virtual IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            storedResults?.Add(new MoveCardDestination(overridePlayArea ?? Card.Owner.PlayArea));
            yield break;
        }

        // ---- Triggers ----
        private T Register<T>(T trigger) where T : ITrigger
        {
            GameController.Triggers.Add(trigger);
            return trigger;
        }

        /// <summary>
        /// Only criteria, response, types, timing, the start-of-game flag and isOutOfPlayTrigger
        /// reach the trigger in this stub. actionDescription, isConditional, requireActionSuccess,
        /// isActionOptional, orderMatters, priority, ignoreBattleZone and isDestroyTrigger are
        /// ignored, whereas the engine uses such options when it orders and runs triggers.
        /// </summary>
        public ITrigger AddTrigger<T>(Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerType type, TriggerTiming timing, ActionDescription? actionDescription = null, bool isConditional = false, bool? requireActionSuccess = null, bool? isActionOptional = null, bool isOutOfPlayTrigger = false, bool? orderMatters = null, Priority? priority = null, bool ignoreBattleZone = false, bool? isDestroyTrigger = null) where T : GameAction
            => AddTrigger(criteria, response, new[] { type }, timing, actionDescription, isConditional, requireActionSuccess, isActionOptional, isOutOfPlayTrigger, orderMatters, priority, ignoreBattleZone, isDestroyTrigger);

        public ITrigger AddTrigger<T>(Func<T, bool> criteria, Func<T, IEnumerator> response, IEnumerable<TriggerType> types, TriggerTiming timing, ActionDescription? actionDescription = null, bool isConditional = false, bool? requireActionSuccess = null, bool? isActionOptional = null, bool isOutOfPlayTrigger = false, bool? orderMatters = null, Priority? priority = null, bool ignoreBattleZone = false, bool? isDestroyTrigger = null) where T : GameAction
            => Register(new Trigger<T>(this, criteria, response, types?.ToArray(), timing, AddingStartOfGameTriggers, isOutOfPlayTrigger));

        public ITrigger AddStartOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType type, Func<PhaseChangeAction, bool> additionalCriteria = null, bool ignoreBattleZone = false)
            => AddStartOfTurnTrigger(turnTakerCriteria, response, new[] { type }, additionalCriteria, ignoreBattleZone);

        public ITrigger AddStartOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType[] types, Func<PhaseChangeAction, bool> additionalCriteria = null, bool ignoreBattleZone = false)
            => AddTrigger<PhaseChangeAction>(p => p.ToPhase.IsStart && turnTakerCriteria(p.ToPhase.TurnTaker) && (additionalCriteria == null || additionalCriteria(p)), response, types, TriggerTiming.After);

        public ITrigger AddEndOfTurnTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType type, Func<PhaseChangeAction, bool> additionalCriteria = null, bool ignoreBattleZone = false)
            => AddTrigger<PhaseChangeAction>(p => p.ToPhase.IsEnd && turnTakerCriteria(p.ToPhase.TurnTaker) && (additionalCriteria == null || additionalCriteria(p)), response, new[] { type }, TriggerTiming.After);

        public ITrigger AddPhaseChangeTrigger(Func<TurnTaker, bool> turnTakerCriteria, Func<Phase, bool> phaseCriteria, Func<PhaseChangeAction, bool> additionalCriteria, Func<PhaseChangeAction, IEnumerator> response, TriggerType[] types, TriggerTiming timing, bool ignoreBattleZone = false)
            => AddTrigger<PhaseChangeAction>(p => turnTakerCriteria(p.ToPhase.TurnTaker) && phaseCriteria(p.ToPhase.Phase) && additionalCriteria(p), response, types, timing);

        // The phase gets the extra actions once: at its start, or after any action in it once the criteria hold.
        public ITrigger AddAdditionalPhaseActionTrigger(Func<TurnTaker, bool> turnTakerCriteria, Phase phase, int number)
            => AddTrigger<GameAction>(a => MayIncreasePhaseActionCount(turnTakerCriteria, phase), a => IncreasePhaseActionCountIfInPhase(turnTakerCriteria, phase, number), TriggerType.ModifyPhaseActions, TriggerTiming.After);

        public ITrigger AddIncreaseDamageTrigger(Func<DealDamageAction, bool> criteria, int amount)
            => AddTrigger<DealDamageAction>(criteria, dd => GameController.IncreaseDamage(dd, amount, GetCardSource()), TriggerType.IncreaseDamage, TriggerTiming.Before);

        public ITrigger AddReduceDamageTrigger(Func<Card, bool> targetCriteria, int amount)
            => AddTrigger<DealDamageAction>(dd => targetCriteria(dd.Target), dd => GameController.ReduceDamage(dd, amount, null, GetCardSource()), TriggerType.ReduceDamage, TriggerTiming.Before);

        public ITrigger AddReduceDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, int> amount, Func<Card, bool> targetCriteria)
            => AddTrigger<DealDamageAction>(dd => targetCriteria(dd.Target) && criteria(dd), dd => GameController.ReduceDamage(dd, amount, null, GetCardSource()), TriggerType.ReduceDamage, TriggerTiming.Before);

        public ITrigger AddMakeDamageIrreducibleTrigger(Func<DealDamageAction, bool> criteria)
            => AddTrigger<DealDamageAction>(dd => !dd.IsIrreducible && criteria(dd), dd => GameController.MakeDamageIrreducible(dd, GetCardSource()), TriggerType.MakeDamageIrreducible, TriggerTiming.Before);

        public ITrigger AddChangeDamageTypeTrigger(Func<DealDamageAction, bool> criteria, DamageType damageType)
            => AddTrigger<DealDamageAction>(dd => dd.DamageType != damageType && criteria(dd), dd => GameController.ChangeDamageType(dd, damageType, GetCardSource()), TriggerType.ChangeDamageType, TriggerTiming.Before);

        public ITrigger AddImmuneToDamageTrigger(Func<DealDamageAction, bool> criteria, bool targetsOnlyThisCard = false)
            => AddTrigger<DealDamageAction>(dd => dd.Target == Card && criteria(dd), dd => GameController.ImmuneToDamage(dd, GetCardSource()), TriggerType.ImmuneToDamage, TriggerTiming.Before);

        /// <summary>
        /// followUpResponse and followUpTriggerTypes are ignored here, and isPreventEffect is
        /// always passed as true. The engine runs the follow-up response after the damage is
        /// prevented.
        /// </summary>
        public ITrigger AddPreventDamageTrigger(Func<DealDamageAction, bool> criteria, Func<DealDamageAction, IEnumerator> followUpResponse = null, IEnumerable<TriggerType> followUpTriggerTypes = null, bool isPreventEffect = false)
            => AddTrigger<DealDamageAction>(criteria, dd => CancelAction(dd, isPreventEffect: true), TriggerType.PreventDamage, TriggerTiming.Before);

        public ITrigger AddRedirectDamageTrigger(Func<DealDamageAction, bool> criteria, Func<Card> newTarget)
            => AddTrigger<DealDamageAction>(dd => dd.IsRedirectable && criteria(dd) && newTarget() != null && newTarget() != dd.Target, dd => GameController.RedirectDamage(dd, newTarget(), false, GetCardSource()), TriggerType.RedirectDamage, TriggerTiming.Before);

        // Whenever matching damage is dealt, the counter-source deals the damage's source damage back (once per source each turn if asked).
        public ITrigger AddCounterDamageTrigger(Func<DealDamageAction, bool> criteria, Func<Card> counterDamageSource, Func<Card> cardWithTrigger, bool oncePerTargetPerTurn, int amount, DamageType damageType)
        {
            var countered = new HashSet<Tuple<int?, Card>>();
            return AddTrigger<DealDamageAction>(
                dd => criteria(dd) && dd.DidDealDamage && dd.DamageSource.Card != null && dd.DamageSource.Card.IsTarget && (!oncePerTargetPerTurn || !countered.Contains(Tuple.Create(Game.TurnIndex, dd.DamageSource.Card))),
                dd =>
                {
                    countered.Add(Tuple.Create(Game.TurnIndex, dd.DamageSource.Card));
                    return GameController.DealDamageToTarget(new DamageSource(GameController, counterDamageSource()), dd.DamageSource.Card, amount, damageType, false, false, isCounterDamage: true, cardSource: GetCardSource());
                },
                TriggerType.CounterDamage, TriggerTiming.After);
        }

        /// <summary>
        /// This stub ignores dynamicNumberOfTargets, afterDamage and ignoreBattleZone. Every target
        /// type other than HighestHP becomes damage to each matching target, while the engine
        /// handles other target types, such as lowest HP or a chosen target, in their own way.
        /// </summary>
        public ITrigger AddDealDamageAtEndOfTurnTrigger(TurnTaker turnTaker, Card source, Func<Card, bool> targetCriteria, TargetType targetType, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, int numberOfTargets = 1, int? dynamicNumberOfTargets = null, Func<PhaseChangeAction, bool> additionalCriteria = null, Func<IEnumerator> afterDamage = null)
            => AddEndOfTurnTrigger(tt => tt == turnTaker, p => DealDamageOfTargetType(source, targetCriteria, targetType, amount, damageType, isIrreducible, optional, numberOfTargets), TriggerType.DealDamage, additionalCriteria);

        private IEnumerator DealDamageOfTargetType(Card source, Func<Card, bool> targetCriteria, TargetType targetType, int amount, DamageType damageType, bool isIrreducible, bool optional, int numberOfTargets)
        {
            if (targetType == TargetType.HighestHP)
                return DealDamageToHighestHP(source, 1, targetCriteria, c => amount, damageType, isIrreducible, optional, null, numberOfTargets);
            return DealDamage(source, targetCriteria, amount, damageType, isIrreducible, optional);
        }

        public ITrigger AddWhenDestroyedTrigger(Func<DestroyCardAction, IEnumerator> response, TriggerType type, Func<DestroyCardAction, bool> additionalCriteria = null)
            => AddWhenDestroyedTrigger(response, new[] { type }, additionalCriteria);

        /// <summary>
        /// Unlike the engine, which registers a trigger and returns it, this stub only stores the
        /// response in WhenDestroyedActions and returns null, so callers get no trigger object to
        /// keep or remove.
        /// </summary>
        public ITrigger AddWhenDestroyedTrigger(Func<DestroyCardAction, IEnumerator> response, TriggerType[] types, Func<DestroyCardAction, bool> additionalCriteria = null)
        {
            WhenDestroyedActions.Add(d => additionalCriteria == null || additionalCriteria(d) ? response(d) : DoNothing());
            return null;
        }

        // The engine destroys this card when the card it is next to leaves play.
        public ITrigger AddIfTheTargetThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger(Func<IEnumerator> additionalResponse = null)
        {
            DestroyWhenNextToCardLeavesPlay = true;
            return null;
        }

        public ITrigger AddBeforeLeavesPlayAction(Func<GameAction, IEnumerator> action, TriggerType type)
        {
            BeforeLeavesPlayActions.Add(action);
            return null;
        }

        public ITrigger AddBeforeLeavesPlayActions(Func<GameAction, IEnumerator> action)
        {
            BeforeLeavesPlayActions.Add(action);
            return null;
        }

        public ITrigger AddAfterLeavesPlayAction(Func<GameAction, IEnumerator> action, TriggerType type)
        {
            AfterLeavesPlayActions.Add(action);
            return null;
        }

        public Func<GameAction, IEnumerator> AddBeforeDestroyAction(Func<GameAction, IEnumerator> action)
        {
            BeforeDestroyActions.Add(action);
            return action;
        }

        public Func<GameAction, IEnumerator> AddAfterDestroyedAction(Func<GameAction, IEnumerator> action)
        {
            AfterDestroyedActions.Add(action);
            return action;
        }

        public void RemoveDestroyAction(BeforeOrAfter when, Func<GameAction, IEnumerator> action)
        {
            if (when == BeforeOrAfter.Before) BeforeDestroyActions.Remove(action);
            else AfterDestroyedActions.Remove(action);
        }

        public void RemoveAfterDestroyedAction(Func<GameAction, IEnumerator> action) => AfterDestroyedActions.Remove(action);

        public void AddToTemporaryTriggerList(ITrigger trigger) => TemporaryTriggers.Add(trigger);

        public void RemoveTemporaryTriggers()
        {
            foreach (ITrigger t in TemporaryTriggers)
                GameController.Triggers.Remove(t);
            TemporaryTriggers.Clear();
        }

        public void AddSideTrigger(ITrigger trigger) => SideTriggers.Add(trigger);
        public void AddAsPowerContributor() => IsPowerContributor = true;
        public void AddThisCardControllerToList(CardControllerListType listType) => GameController.AddCardControllerToList(listType, this);

        // ---- Status effects ----
        public IEnumerator AddStatusEffect(StatusEffect statusEffect, bool optional = true) => GameController.AddStatusEffect(statusEffect, true, GetCardSource());

        public IEnumerator AddMakeDamageIrreducibleStatusEffect(Card target, TurnTaker turnTaker)
        {
            var effect = new MakeDamageIrreducibleStatusEffect();
            effect.TargetCriteria.IsSpecificCard = target;
            effect.UntilTargetLeavesPlay(target);
            return GameController.AddStatusEffect(effect, true, GetCardSource());
        }

        public IEnumerator ReduceDamageDealtByThatTargetUntilTheStartOfYourNextTurnResponse(DealDamageAction dd, int amount)
        {
            if (dd.Target == null || !dd.Target.IsInPlay)
                yield break;
            var effect = new ReduceDamageStatusEffect(amount);
            effect.SourceCriteria.IsSpecificCard = dd.Target;
            effect.UntilStartOfNextTurn(TurnTaker);
            effect.UntilTargetLeavesPlay(dd.Target);
            GameController.ExhaustCoroutine(GameController.AddStatusEffect(effect, true, GetCardSource()));
        }

        // ---- Phases ----
        public IEnumerator IncreasePhaseActionCountIfInPhase(Func<TurnTaker, bool> turnTakerCriteria, Phase phase, int number = 1)
        {
            TurnPhase active = Game.ActiveTurnPhase;
            if (MayIncreasePhaseActionCount(turnTakerCriteria, phase))
            {
                PhaseActionCountIncreasedIn = active;
                GameController.ExhaustCoroutine(GameController.ChangePhaseActionCount(active, number));
            }
            yield break;
        }

        private bool MayIncreasePhaseActionCount(Func<TurnTaker, bool> turnTakerCriteria, Phase phase)
            => Game.ActiveTurnPhase is TurnPhase active && active.Phase == phase && active != PhaseActionCountIncreasedIn && turnTakerCriteria(active.TurnTaker);

        public IEnumerator AdditionalPhaseActionThisTurn(TurnTaker turnTaker, Phase phase, int number) => GameController.AdditionalPhaseActionThisTurn(turnTaker, phase, number);

        // ---- Questions about the game ----
        public bool CanActivateEffect(TurnTakerController turnTakerController, string effectKey) => GameController.CanActivateEffect(turnTakerController, effectKey);
        /// <summary>
        /// This is always true in this stub. In the engine, effects that stop a player from playing
        /// cards make it false.
        /// </summary>
        public bool CanPlayCards(TurnTakerController turnTakerController) => true;
        /// <summary>
        /// Only incapacitation or being out of the game is checked here. The engine also considers
        /// effects that stop card plays.
        /// </summary>
        public bool CanPlayCardsFromHand(HeroTurnTakerController hero) => hero != null && !hero.TurnTaker.IsIncapacitatedOrOutOfGame;
        public bool AskIfCardCanBePlayed(CardController cardController) => !cardController.Card.IsInPlay;
        public bool IsVillain(TurnTaker turnTaker) => turnTaker != null && turnTaker.IsVillain;
        public bool IsThisCardNextToCard(Card card) => card != null && Card.Location == card.NextToLocation;
        public bool IsThisCardNextToCard(DamageSource source) => source?.Card != null && IsThisCardNextToCard(source.Card);
        public Card GetCardThisCardIsNextTo(bool evenIfLeavingPlay = true) => Card.Location.Name == LocationName.NextToCard ? Card.Location.OwnerCard : null;
        public CardController FindCardController(Card card) => GameController.FindCardController(card);
        public IEnumerable<Card> FindCardsWhere(Func<Card, bool> criteria, bool realCardsOnly = false, List<Card> visibleToCard = null, bool ignoreBattleZone = false) => GameController.FindCardsWhere(criteria, realCardsOnly);
        public TurnTakerController FindEnvironment(TurnTaker fromTurnTaker = null) => GameController.FindTurnTakerController(Game.Environment);
        public Location FindTrashFromDeck(Location deck) => deck.Trash ?? deck.OwnerTurnTaker.Trash;
        public IEnumerable<ActivatableAbility> GetActivatableAbilities(string key = null) => GameController.GetActivatableAbilities(this, key);
        public int GetPowerNumeral(int index, int defaultValue) => defaultValue;

        public bool IsPropertyTrue(string key) => Journal.IsPropertyTrue(Card, key, true);
        public bool HasBeenSetToTrueThisGame(string key) => Journal.HasBeenSetToTrueThisGame(Card, key);
        public void SetCardProperty(string key, bool value) => Journal.Record(new CardPropertiesJournalEntry { Card = Card, Key = key, Value = value });
        public void SetCardPropertyToTrueIfRealAction(string key) => SetCardProperty(key, true);

        public IEnumerator ResetFlagAfterLeavesPlay(string key)
        {
            SetCardProperty(key, false);
            yield break;
        }

        // ---- Results of stored decisions and actions ----
        public bool DidDealDamage(List<DealDamageAction> results) => results != null && results.Any(dd => dd.DidDealDamage);
        public bool DidDealDamage(List<DealDamageAction> results, Card target) => results != null && results.Any(dd => dd.DidDealDamage && dd.Target == target);
        public bool WasDamageDealt(List<DealDamageAction> results) => DidDealDamage(results);
        public bool DidDestroyCard(List<DestroyCardAction> results) => results != null && results.Any(d => d.WasCardDestroyed);
        public bool DidDestroyCards(List<DestroyCardAction> results, int? number = null, bool? orMore = null) => results != null && results.Count(d => d.WasCardDestroyed) >= (number ?? 1);
        public int GetNumberOfCardsDestroyed(List<DestroyCardAction> results) => results?.Count(d => d.WasCardDestroyed) ?? 0;
        public bool DidDiscardCards(List<DiscardCardAction> results, int? number = null, bool orMore = false) => results != null && results.Count(d => d.IsSuccessful) >= (number ?? 1);
        public bool DidDrawCards(List<DrawCardAction> results, int? number = null) => results != null && results.Count(d => d.DidDrawCard) >= (number ?? 1);
        public bool DidMoveCard(List<MoveCardAction> results) => results != null && results.Any(m => m.IsSuccessful);
        public int GetNumberOfCardsMoved(List<MoveCardAction> results) => results?.Count(m => m.IsSuccessful) ?? 0;
        public bool DidPlayCards(List<PlayCardAction> results, int? number = null) => results != null && results.Count(p => p.WasCardPlayed || p.IsSuccessful) >= (number ?? 1);
        public bool DidPlayerAnswerYes(List<YesNoCardDecision> results) => results != null && results.Any(d => d.Completed && d.Answer == true);
        public bool DidSelectCard(List<SelectCardDecision> results) => results != null && results.Any(d => d.Completed && d.SelectedCard != null);
        public bool DidSelectCards(List<SelectCardDecision> results, int number) => results != null && results.Count(d => d.SelectedCard != null) >= number;
        public bool DidSelectCards(List<SelectCardsDecision> results, int number) => results != null && results.Sum(d => d.SelectCardDecisions.Count()) >= number;
        public bool DidSelectLocation(List<SelectLocationDecision> results) => results != null && results.Any(d => d.SelectedLocation != null);
        public bool DidSelectTurnTaker(List<SelectTurnTakerDecision> results) => results != null && results.Any(d => d.SelectedTurnTaker != null);
        public TurnTaker GetSelectedTurnTaker(List<SelectTurnTakerDecision> results) => results?.FirstOrDefault(d => d.SelectedTurnTaker != null)?.SelectedTurnTaker;
        public Function GetSelectedFunction(List<SelectFunctionDecision> results) => results?.FirstOrDefault(d => d.SelectedFunction != null)?.SelectedFunction;
        public DamageType? GetSelectedDamageType(List<SelectDamageTypeDecision> results) => results?.FirstOrDefault(d => d.SelectedDamageType != null)?.SelectedDamageType;
        public string GetSelectedWord(List<SelectWordDecision> results) => results?.FirstOrDefault(d => d.SelectedWord != null)?.SelectedWord;

        public IEnumerator DoNothing() { yield break; }

        // ---- Actions ----
        public IEnumerator CancelAction(GameAction action, bool showOutput = true, bool cancelFutureRelatedDecisions = true, List<CancelAction> storedResults = null, bool isPreventEffect = false)
            => GameController.CancelAction(action, showOutput, cancelFutureRelatedDecisions, storedResults, isPreventEffect, GetCardSource());

        public IEnumerator CancelResponse(GameAction action) => CancelAction(action);

        public IEnumerator DestroyThisCardResponse(GameAction action) => GameController.DestroyCard(DecisionMaker, Card, cardSource: GetCardSource());

        public IEnumerator DealDamage(Card source, Card target, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, bool isCounterDamage = false, Func<DealDamageAction, bool> additionalCriteria = null, List<DealDamageAction> storedResults = null, List<bool> storedDecisions = null, bool ignoreBattleZone = false, CardSource cardSource = null)
            => GameController.DealDamageToTarget(new DamageSource(GameController, source), target, amount, damageType, isIrreducible, optional, storedResults, isCounterDamage: isCounterDamage, cardSource: cardSource ?? GetCardSource());

        /// <summary>
        /// additionalCriteria, dynamicAmount and isCounterDamage are dropped on the way to the
        /// overload below, which passes on only the source, targets, amount, damage type,
        /// irreducibility, optional flag, stored results and card source. The engine applies those
        /// extra conditions and flags.
        /// </summary>
        public IEnumerator DealDamage(Card source, Func<Card, bool> targets, int amount, DamageType damageType, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, bool> additionalCriteria = null, Func<int> dynamicAmount = null, bool isCounterDamage = false, CardSource cardSource = null)
            => DealDamage(source, targets, c => amount, damageType, isIrreducible, optional, storedResults, additionalCriteria, null, false, null, null, false, false, cardSource);

        public IEnumerator DealDamage(Card source, Func<Card, bool> targets, Func<Card, int?> amount, DamageType damageType, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, Func<Card, bool> additionalCriteria = null, Func<int> dynamicAmount = null, bool isCounterDamage = false, StatusEffect x = null, Func<Card, bool> y = null, bool z = false, bool ignoreBattleZone = false, CardSource cardSource = null)
            => GameController.DealDamageToEach(new DamageSource(GameController, source), targets, amount, damageType, isIrreducible, optional, storedResults, cardSource ?? GetCardSource());

        public IEnumerator DealDamageToHighestHP(Card source, int ranking, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType damageType, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, int numberOfTargets = 1)
            => GameController.DealDamageToRankedHP(source, ranking, targetCriteria, amount, damageType, isIrreducible, optional, storedResults, numberOfTargets, true, GetCardSource());

        public IEnumerator DealDamageToLowestHP(Card source, int ranking, Func<Card, bool> targetCriteria, Func<Card, int?> amount, DamageType damageType, bool isIrreducible = false, bool optional = false, List<DealDamageAction> storedResults = null, int numberOfTargets = 1)
            => GameController.DealDamageToRankedHP(source, ranking, targetCriteria, amount, damageType, isIrreducible, optional, storedResults, numberOfTargets, false, GetCardSource());

        public IEnumerator DealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Card, bool> targetCriteria)
            => GameController.DealMultipleInstancesOfDamage(damageInfo, targetCriteria, GetCardSource());

        public IEnumerator SelectTargetAndDealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Card, bool> targetCriteria)
            => GameController.SelectTargetsAndDealMultipleInstancesOfDamage(DecisionMaker, damageInfo, targetCriteria, 1, 1, false, null, GetCardSource());

        public IEnumerator SelectTargetsAndDealMultipleInstancesOfDamage(List<DealDamageAction> damageInfo, Func<Card, bool> additionalCriteria = null, List<DealDamageAction> storedResults = null, int? minNumberOfTargets = null, int? maximumTargets = null, bool isOptional = false, Func<DealDamageAction, IEnumerator> dealsDamageRepeated = null, int? selectTargetNumber = null, bool allowAutoDecide = false, bool ignoreBattleZone = false, List<SelectCardDecision> storedDecisions = null)
        {
            int max = maximumTargets ?? selectTargetNumber ?? 1;
            int min = minNumberOfTargets ?? selectTargetNumber ?? max;
            return GameController.SelectTargetsAndDealMultipleInstancesOfDamage(DecisionMaker, damageInfo, additionalCriteria, min, max, isOptional, dealsDamageRepeated, GetCardSource());
        }

        public IEnumerator DrawCard(HeroTurnTaker hero = null, bool optional = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true)
            => GameController.DrawCard(hero ?? HeroTurnTaker, optional, null, allowAutoDraw, storedResults, GetCardSource());

        public IEnumerator DrawCards(HeroTurnTakerController hero, int number, bool optional = false, bool upTo = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, int? requiredDraws = null)
            => GameController.DrawCards(hero, number, optional, upTo, storedResults, allowAutoDraw, requiredDraws, GetCardSource());

        public IEnumerator SelectAndDiscardCards(HeroTurnTakerController hero, int? numberOfCards, bool optional = false, int? requiredDecisions = null, List<DiscardCardAction> storedResults = null, bool allowAutoDecide = false, List<IDecision> x6 = null, TurnTaker responsibleTurnTaker = null, LinqCardCriteria cardCriteria = null)
        {
            int number = numberOfCards ?? int.MaxValue;
            GameController.DiscardFromHand(hero, number, requiredDecisions ?? (optional ? 0 : number), cardCriteria?.Criteria, storedResults, SelectionType.DiscardCard, GetCardSource());
            yield break;
        }

        public IEnumerator DrawCardsUntilHandSizeReached(HeroTurnTakerController hero, int handSize)
            => GameController.DrawCards(hero, Math.Max(0, handSize - hero.HeroTurnTaker.NumberOfCardsInHand), cardSource: GetCardSource());

        public IEnumerator DrawACardOrPlayACard(HeroTurnTakerController hero, bool optional)
        {
            var functions = new List<Function>
            {
                new Function(hero, "Draw a card", SelectionType.DrawCard, () => GameController.DrawCard(hero.HeroTurnTaker, cardSource: GetCardSource())),
                new Function(hero, "Play a card", SelectionType.PlayCard, () => GameController.SelectAndPlayCardFromHand(hero, false, cardSource: GetCardSource()), hero.HeroTurnTaker.HasCardsInHand)
            };
            return GameController.SelectAndPerformFunction(new SelectFunctionDecision(GameController, hero, functions, optional, cardSource: GetCardSource()));
        }

        public IEnumerator EachPlayerDrawsACard(Func<HeroTurnTaker, bool> heroCriteria = null, bool optional = true, bool allowAutoDraw = true)
            => GameController.EachPlayerDrawsACard(heroCriteria, optional, GetCardSource());

        public IEnumerator EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt(TurnTakerController turnTakerController)
            => GameController.EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt(GetCardSource());

        public IEnumerator EachPlayerMovesCards(int minNumberOfCards, int maxNumberOfCards, SelectionType selectionType, LinqCardCriteria criteria, Func<HeroTurnTaker, Location> fromLocation, Func<HeroTurnTaker, IEnumerable<MoveCardDestination>> destinations)
            => GameController.EachPlayerMovesCards(minNumberOfCards, maxNumberOfCards, selectionType, criteria, fromLocation, destinations, GetCardSource());

        public IEnumerator EachPlayerSelectsFunction(Func<HeroTurnTakerController, bool> heroCriteria, Func<HeroTurnTakerController, IEnumerable<Function>> functions, int? x = null, Func<HeroTurnTakerController, string> noFunctionsMessage = null, Func<string> outputIfCannot = null, bool optional = false, bool y = false)
            => GameController.EachPlayerSelectsFunction(heroCriteria, functions, GetCardSource());

        /// <summary>
        /// decisionMaker and numberOfPowers are ignored in this stub; only the criteria and the
        /// card source reach the game controller. In the engine, numberOfPowers sets how many
        /// powers each player uses.
        /// </summary>
        public IEnumerator EachPlayerUsesAPower(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria criteria, int numberOfPowers)
            => GameController.EachPlayerUsesAPower(criteria, GetCardSource());

        public IEnumerator FindCharacterCard(TurnTaker turnTaker, SelectionType selectionType, List<Card> storedResults)
            => GameController.FindCharacterCard(DecisionMaker, turnTaker, selectionType, storedResults, false, null, null, GetCardSource());

        public IEnumerator FindHeroWithFewestCardsInPlay(List<TurnTaker> storedResults)
            => GameController.FindHeroWithFewestCardsInPlay(storedResults, GetCardSource());

        public IEnumerator PlayCardFromLocation(Location location, string identifier, bool isPutIntoPlay = false, List<PlayCardAction> storedResults = null, bool optional = false, bool showMessage = false, bool ignoreBattleZone = false)
        {
            Card card = location.Cards.FirstOrDefault(c => c.Identifier == identifier);
            if (card == null)
                return DoNothing();
            return GameController.PlayCard(TurnTakerController, card, isPutIntoPlay, null, optional, null, storedResults, cardSource: GetCardSource());
        }

        public IEnumerator SelectAndPlayCardFromHand(HeroTurnTakerController hero, bool optional = false, List<PlayCardAction> storedResults = null, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, bool x = false, bool y = false, Location overridePlayArea = null)
            => GameController.SelectAndPlayCardFromHand(hero, optional, storedResults, cardCriteria, isPutIntoPlay, x, y, GetCardSource());

        public IEnumerator SearchForCards(HeroTurnTakerController hero, bool searchDeck, bool searchTrash, int? minNumberOfCards, int maxNumberOfCards, LinqCardCriteria criteria, bool putIntoPlay, bool putInHand, bool putOnDeck = false, bool optional = false, List<SelectCardDecision> storedResults = null, bool autoDecideCard = false, bool? shuffleAfterwards = null, List<Card> x = null)
            => GameController.SearchForCards(hero, searchDeck, searchTrash, minNumberOfCards ?? 1, maxNumberOfCards, criteria, putIntoPlay, putInHand, putOnDeck, optional, storedResults, GetCardSource());

        public IEnumerator SelectCardThisCardWillMoveNextTo(LinqCardCriteria criteria, List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources)
        {
            var decisions = new List<SelectCardDecision>();
            GameController.ExhaustCoroutine(GameController.SelectCardAndStoreResults(DecisionMaker, SelectionType.MoveCard, new LinqCardCriteria(c => c.IsInPlay && criteria.Criteria(c), criteria.Description), decisions, false, cardSource: GetCardSource()));
            Card chosen = decisions.FirstOrDefault()?.SelectedCard;
            if (chosen != null)
                storedResults.Add(new MoveCardDestination(chosen.NextToLocation));
            else
                storedResults.Add(new MoveCardDestination(Card.Owner.PlayArea));
            yield break;
        }

        public IEnumerator BulkMoveCard(HeroTurnTakerController hero, IEnumerable<Card> cards, Location destination, bool toBottom, bool performBeforeMoveActions, HeroTurnTakerController responsible, bool isDiscard)
            => GameController.BulkMoveCards(hero, cards, destination, toBottom, performBeforeMoveActions, responsible?.TurnTaker, isDiscard, GetCardSource());

        public IEnumerator CleanupCardsAtLocations(List<Location> checkLocations, Location originalLocation, bool toBottom = false, bool addInhibitorException = true, bool shuffleAfterwards = false, bool sendMessage = false, bool isDiscard = false, bool isReturnedToOriginalLocation = true, List<Card> cardsInList = null)
        {
            foreach (Location location in checkLocations)
            {
                var cards = location.Cards.Where(c => cardsInList == null || cardsInList.Contains(c)).Reverse().ToList();
                if (cards.Count > 0)
                    GameController.ExhaustCoroutine(GameController.BulkMoveCards(TurnTakerController, cards, originalLocation, toBottom, true, null, isDiscard, GetCardSource()));
            }
            if (shuffleAfterwards)
                GameController.ExhaustCoroutine(GameController.ShuffleLocation(originalLocation, null, GetCardSource()));
            yield break;
        }

        public IEnumerator ShuffleDeck(HeroTurnTakerController decisionMaker, Location deck, bool optional = false, IEnumerable<IDecision> decisionSources = null)
            => GameController.ShuffleLocation(deck, decisionSources, GetCardSource());

        public IEnumerator RevealCards_MoveMatching_ReturnNonMatchingCards(TurnTakerController revealingTurnTaker, Location location, bool playMatchingCards, bool putMatchingCardsIntoPlay, bool moveMatchingCardsToHand, LinqCardCriteria criteria, int? numberOfMatches, int? numberOfCards = null, bool shuffleReturnedCards = false)
            => GameController.RevealCardsMoveMatchingReturnOthers(revealingTurnTaker, location, playMatchingCards, putMatchingCardsIntoPlay, moveMatchingCardsToHand, criteria, numberOfMatches ?? 1, shuffleReturnedCards, GetCardSource());

        public IEnumerator UsePowerOnOtherCard(Card card, int index = 0, bool showMessage = false)
            => GameController.UsePowerOnCard(DecisionMaker, card, index, GetCardSource());

    }

    public class HeroCharacterCardController : CardController
    {
        public HeroCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public virtual IEnumerator UseIncapacitatedAbility(int index) { yield break; }

        // Moves the hero's cards out of the game when the hero is incapacitated.
        protected virtual IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            foreach (Card card in cards.ToList())
                GameController.MoveOutOfGame(card, GetCardSource());
            yield break;
        }

        internal IEnumerator RemoveCardsFromGameInternal(IEnumerable<Card> cards) => RemoveCardsFromGame(cards);
    }

    public class VillainCharacterCardController : CardController
    {
        public VillainCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public virtual void AddSideTriggers() { }

        // Called after the card flipped: the side triggers are replaced.
        public virtual IEnumerator AfterFlipCardImmediateResponse()
        {
            GameController.RemoveSideTriggers(this);
            AddSideTriggers();
            yield break;
        }
    }
}
