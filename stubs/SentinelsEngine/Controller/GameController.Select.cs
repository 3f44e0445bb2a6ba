// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the choices players make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        // Cards a player can see and choose: not hidden in a deck, not out of the game or off to the side.
        private IEnumerable<Card> VisibleCards(Func<Card, bool> criteria)
            => Game.AllCards.Where(c => !c.IsInDeck && !c.IsOutOfGame && !c.IsOffToTheSide && criteria(c)).ToList();

        private IEnumerable<HeroTurnTaker> ActiveHeroes(Func<TurnTaker, bool> criteria = null)
            => Game.HeroTurnTakers.Where(h => !h.IsIncapacitatedOrOutOfGame && (criteria == null || criteria(h))).ToList();

        internal bool AskYesNo(HeroTurnTakerController hero, SelectionType type, Card card, CardSource cardSource)
        {
            var decision = new YesNoCardDecision(this, hero, type, card, null, cardSource);
            Decide(decision);
            return decision.Answer == true;
        }

        private Card SelectCard(HeroTurnTakerController hero, SelectionType type, IEnumerable<Card> choices, bool optional, CardSource cardSource, List<SelectCardDecision> storedResults = null)
        {
            var decision = new SelectCardDecision(this, hero, type, choices, optional, cardSource);
            Decide(decision);
            if (decision.SelectedCard != null)
                storedResults?.Add(decision);
            return decision.SelectedCard;
        }

        private TurnTaker SelectTurnTakerNow(HeroTurnTakerController hero, SelectionType type, IEnumerable<TurnTaker> choices, bool optional, CardSource cardSource, List<SelectTurnTakerDecision> storedResults)
        {
            var decision = new SelectTurnTakerDecision(this, hero, type, choices, optional, cardSource);
            Decide(decision);
            if (decision.SelectedTurnTaker != null)
                storedResults?.Add(decision);
            return decision.SelectedTurnTaker;
        }

        private HeroTurnTakerController SelectHero(HeroTurnTakerController hero, SelectionType type, bool optional, LinqTurnTakerCriteria criteria, Func<HeroTurnTaker, bool> able, CardSource cardSource, List<SelectTurnTakerDecision> storedResults = null)
        {
            var choices = ActiveHeroes(criteria?.Criteria).Where(h => able == null || able(h));
            return FindHeroTurnTakerController(SelectTurnTakerNow(hero, type, choices, optional, cardSource, storedResults)?.ToHero());
        }

        public IEnumerator MakeDecisionAction(YesNoDecision decision, bool showDecisionOutcome = true)
        {
            Decide(decision);
            yield break;
        }

        public IEnumerator MakeYesNoCardDecision(HeroTurnTakerController hero, SelectionType type, Card card, GameAction action, List<YesNoCardDecision> storedResults, List<Card> cardsToExclude = null, CardSource cardSource = null)
        {
            var decision = new YesNoCardDecision(this, hero, type, card, action, cardSource);
            Decide(decision);
            storedResults?.Add(decision);
            yield break;
        }

        // ---- Cards ----
        public IEnumerator SelectCardAndStoreResults(HeroTurnTakerController hero, SelectionType selectionType, LinqCardCriteria criteria, List<SelectCardDecision> storedResults, bool optional = false, bool allowAutoDecide = false, GameAction gameAction = null, bool allowAnyCard = true, CardSource cardSource = null)
        {
            // This stub makes the choice at once through Decide and runs all of its work before
            // its lone yield break, so the enumerator it returns yields nothing to the caller. The
            // engine's own selection coroutines hand their actions back through yield return,
            // which mods either yield or run with ExhaustCoroutine. The allowAutoDecide,
            // gameAction and allowAnyCard arguments are accepted here but have no effect.
            SelectCard(hero, selectionType, VisibleCards(criteria.Criteria), optional, cardSource, storedResults);
            yield break;
        }

        public IEnumerator SelectCardsAndStoreResults(HeroTurnTakerController hero, SelectionType selectionType, Func<Card, bool> criteria, int numberOfCards, List<SelectCardsDecision> storedResults, bool optional, int? requiredDecisions = null, bool allowAutoDecide = false, bool x8 = false, bool x9 = false, List<IDecision> x10 = null, CardSource cardSource = null)
        {
            var decision = new SelectCardsDecision(this, hero, criteria, selectionType, numberOfCards, optional, requiredDecisions, cardSource: cardSource);
            SelectCardsNow(decision, null, null);
            storedResults?.Add(decision);
            yield break;
        }

        // Asks for cards one at a time (at least the required number), doing the action after each.
        private void SelectCardsNow(SelectCardsDecision decision, Func<SelectCardDecision, IEnumerator> action, List<SelectCardDecision> results)
        {
            int number = decision.NumberOfCards ?? int.MaxValue;
            int required = decision.RequiredDecisions ?? (decision.IsOptional ? 0 : number);
            var chosen = new List<Card>();
            for (int i = 0; i < number; i++)
            {
                var one = new SelectCardDecision(this, decision.HeroTurnTakerController, decision.SelectionType, VisibleCards(c => !chosen.Contains(c) && decision.Criteria(c)), i >= required, decision.CardSource);
                Decide(one);
                if (one.SelectedCard == null)
                    break;
                chosen.Add(one.SelectedCard);
                decision.Decisions.Add(one);
                results?.Add(one);
                if (action != null)
                    ExhaustCoroutine(action(one));
            }
            decision.Completed = true;
        }

        public IEnumerator SelectCardsAndDoAction(SelectCardsDecision decision, Func<SelectCardDecision, IEnumerator> action, List<SelectCardDecision> results = null, Func<int> x3 = null, CardSource cardSource = null, Func<string> x5 = null, bool x6 = false, List<IDecision> x7 = null)
        {
            SelectCardsNow(decision, action, results);
            yield break;
        }

        public IEnumerator SelectTargetAndStoreResults(HeroTurnTakerController hero, IEnumerable<Card> choices, List<SelectTargetDecision> storedResults, DealDamageAction x3 = null, CardSource cardSource = null)
        {
            var decision = new SelectTargetDecision(this, hero, choices.Where(c => c.IsTarget && c.IsInPlay), cardSource);
            Decide(decision);
            storedResults?.Add(decision);
            yield break;
        }

        public IEnumerator SelectHeroCharacterCard(HeroTurnTakerController hero, SelectionType selectionType, List<SelectCardDecision> storedResults, bool optional, bool allowAutoDecide = false, CardSource cardSource = null)
        {
            SelectCard(hero, selectionType, Game.AllCards.Where(c => c.IsHeroCharacterCard && c.IsInPlay && c.IsTarget), optional, cardSource, storedResults);
            yield break;
        }

        // The character card of a turn taker that acts: chosen among its character targets in play.
        public IEnumerator FindCharacterCard(HeroTurnTakerController hero, TurnTaker turnTaker, SelectionType selectionType, List<Card> storedResults, bool optional = false, List<IDecision> x5 = null, LinqCardCriteria x6 = null, CardSource cardSource = null)
        {
            Card card = SelectCard(hero, selectionType, turnTaker.CharacterCards.Where(c => c.IsTarget), false, cardSource);
            if (card != null)
                storedResults?.Add(card);
            yield break;
        }

        public IEnumerator FindHeroWithFewestCardsInPlay(List<TurnTaker> storedResults, CardSource cardSource)
        {
            var heroes = ActiveHeroes().ToList();
            if (heroes.Count == 0)
                yield break;
            int fewest = heroes.Min(h => h.PlayArea.NumberOfCards);
            TurnTaker chosen = SelectTurnTakerNow(null, SelectionType.SelectTurnTaker, heroes.Where(h => h.PlayArea.NumberOfCards == fewest), false, cardSource, null);
            if (chosen != null)
                storedResults?.Add(chosen);
        }

        // ---- Destroying ----
        public IEnumerator SelectAndDestroyCard(HeroTurnTakerController hero, LinqCardCriteria criteria, bool optional, List<DestroyCardAction> storedResults = null, Card responsibleCard = null, CardSource cardSource = null)
            => SelectAndDestroyCards(hero, criteria, 1, optional, optional ? 0 : 1, null, storedResults, null, false, null, null, null, cardSource);

        public IEnumerator SelectAndDestroyCards(HeroTurnTakerController hero, LinqCardCriteria criteria, int? numberOfCards, bool optional = false, int? requiredDecisions = null, Func<int> x5 = null, List<DestroyCardAction> storedResults = null, List<IDecision> x7 = null, bool ignoreBattleZone = false, Func<string> x9 = null, Card responsibleCard = null, List<IDecision> x11 = null, CardSource cardSource = null)
        {
            int number = numberOfCards ?? int.MaxValue;
            int required = requiredDecisions ?? (optional ? 0 : number);
            for (int i = 0; i < number; i++)
            {
                Card card = SelectCard(hero, SelectionType.DestroyCard, Game.AllCards.Where(c => c.IsInPlay && criteria.Criteria(c)), i >= required, cardSource);
                if (card == null)
                    break;
                DestroyCardNow(hero, card, false, storedResults, null, null, cardSource);
            }
            yield break;
        }

        // ---- Discarding ----
        public IEnumerator SelectAndDiscardCard(HeroTurnTakerController hero, bool optional = false, Func<Card, bool> additionalCriteria = null, List<DiscardCardAction> storedResults = null, SelectionType selectionType = SelectionType.DiscardCard, List<IDecision> x5 = null, TurnTaker responsibleTurnTaker = null, bool ignoreBattleZone = false, LinqCardCriteria x8 = null, CardSource cardSource = null)
        {
            DiscardFromHand(hero, 1, optional ? 0 : 1, additionalCriteria, storedResults, selectionType, cardSource);
            yield break;
        }

        internal void DiscardFromHand(HeroTurnTakerController hero, int number, int required, Func<Card, bool> criteria, List<DiscardCardAction> storedResults, SelectionType selectionType, CardSource cardSource)
        {
            if (hero == null)
                return;
            for (int i = 0; i < number; i++)
            {
                Card card = SelectCard(hero, selectionType, hero.HeroTurnTaker.Hand.Cards.Where(c => criteria == null || criteria(c)), i >= required, cardSource);
                if (card == null)
                    break;
                var moves = new List<MoveCardAction>();
                MoveCardNow(hero, card, card.NativeTrash, false, false, false, false, true, moves, cardSource, null);
                storedResults?.AddRange(moves.OfType<DiscardCardAction>());
            }
        }

        public IEnumerator SelectHeroToDiscardCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDiscardCard = false, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalCriteria = null, List<IDecision> x5 = null, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, List<DiscardCardAction> storedResultsDiscard = null, Func<int> x8 = null, SelectionType selectionType = SelectionType.DiscardCard, CardSource cardSource = null)
        {
            HeroTurnTakerController chosen = SelectHero(hero, selectionType, optionalSelectHero, additionalCriteria, h => h.HasCardsInHand, cardSource, storedResultsTurnTaker);
            DiscardFromHand(chosen, 1, optionalDiscardCard ? 0 : 1, null, storedResultsDiscard, selectionType, cardSource);
            yield break;
        }

        // ---- Drawing ----
        public IEnumerator SelectHeroToDrawCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalDrawCard = true, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResults = null, List<DrawCardAction> storedDraws = null, CardSource cardSource = null)
        {
            HeroTurnTakerController chosen = SelectHero(hero, SelectionType.DrawCard, optionalSelectHero, additionalCriteria, null, cardSource, storedResults);
            if (chosen != null)
                DrawCardNow(chosen.HeroTurnTaker, optionalDrawCard, storedDraws, cardSource);
            yield break;
        }

        public IEnumerator SelectHeroToDrawCards(HeroTurnTakerController hero, int numberOfCards, bool optionalSelectHero = false, bool optionalDrawCards = false, int? requiredDraws = null, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResultsTurnTaker = null, LinqTurnTakerCriteria additionalCriteria = null, List<IDecision> x8 = null, List<DrawCardAction> storedResults = null, CardSource cardSource = null)
        {
            HeroTurnTakerController chosen = SelectHero(hero, SelectionType.DrawCard, optionalSelectHero, additionalCriteria, null, cardSource, storedResultsTurnTaker);
            if (chosen != null)
                ExhaustCoroutine(DrawCards(chosen, numberOfCards, optionalDrawCards, false, storedResults, true, null, cardSource));
            yield break;
        }

        public IEnumerator EachPlayerDrawsACard(Func<HeroTurnTaker, bool> heroCriteria, bool optional, CardSource cardSource)
        {
            foreach (HeroTurnTaker hero in ActiveHeroes(t => heroCriteria == null || heroCriteria(t.ToHero())))
                DrawCardNow(hero, optional, null, cardSource);
            yield break;
        }

        // ---- Playing ----
        public IEnumerator SelectAndPlayCardFromHand(HeroTurnTakerController hero, bool optional, List<PlayCardAction> storedResults = null, LinqCardCriteria cardCriteria = null, bool isPutIntoPlay = false, bool x5 = false, bool x6 = false, CardSource cardSource = null)
        {
            if (hero == null || hero.IsIncapacitated)
                yield break;
            Card card = SelectCard(hero, SelectionType.PlayCard, hero.HeroTurnTaker.Hand.Cards.Where(c => cardCriteria == null || cardCriteria.Criteria(c)), optional, cardSource);
            if (card != null)
                PlayCardNow(hero, card, isPutIntoPlay, false, storedResults, hero.TurnTaker, cardSource, null);
        }

        public IEnumerator SelectAndPlayCard(HeroTurnTakerController hero, IEnumerable<Card> cards, bool optional, bool isPutIntoPlay, List<PlayCardAction> storedResults = null, CardSource cardSource = null, bool x6 = false)
        {
            Card card = SelectCard(hero, SelectionType.PlayCard, cards.Where(c => !c.IsInPlay), optional, cardSource);
            if (card != null)
                PlayCardNow(hero, card, isPutIntoPlay, false, storedResults, hero?.TurnTaker, cardSource, null);
            yield break;
        }

        public IEnumerator SelectHeroToPlayCard(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalPlayCard = true, bool allowAutoDecide = false, LinqTurnTakerCriteria additionalCriteria = null, List<SelectTurnTakerDecision> storedResults = null, List<PlayCardAction> storedPlays = null, bool x7 = false, bool x8 = true, CardSource cardSource = null)
        {
            HeroTurnTakerController chosen = SelectHero(hero, SelectionType.HeroToPlayCard, optionalSelectHero, additionalCriteria, h => h.HasCardsInHand, cardSource, storedResults);
            if (chosen != null)
                ExhaustCoroutine(SelectAndPlayCardFromHand(chosen, optionalPlayCard, storedPlays, null, false, false, false, cardSource));
            yield break;
        }

        // ---- Powers ----
        public IEnumerator SelectAndUsePower(HeroTurnTakerController hero, bool optional = false, Func<Power, bool> powerCriteria = null, int numberOfPowers = 1, bool eliminateUsedPowers = true, List<IDecision> x5 = null, bool x6 = false, bool x7 = false, bool x8 = true, bool x9 = true, List<UsePowerAction> storedResults = null, bool x11 = false, bool x12 = false, CardSource cardSource = null)
        {
            var used = new List<Power>();
            for (int i = 0; i < numberOfPowers; i++)
            {
                var powers = GetUsablePowersThisTurn(hero).Where(p => (powerCriteria == null || powerCriteria(p)) && !used.Any(u => SamePower(u, p))).ToList();
                var decision = new SelectPowerDecision(this, hero, powers, optional || i > 0, cardSource);
                Decide(decision);
                if (decision.SelectedPower == null)
                    break;
                used.Add(decision.SelectedPower);
                UsePowerNow(decision.SelectedPower, hero, storedResults);
            }
            yield break;
        }

        public IEnumerator SelectHeroToUsePower(HeroTurnTakerController hero, bool optionalSelectHero = false, bool optionalUsePower = true, bool allowAutoDecide = false, List<SelectTurnTakerDecision> storedResults = null, List<UsePowerAction> storedPowers = null, LinqTurnTakerCriteria additionalCriteria = null, bool x7 = false, bool x8 = true, CardSource cardSource = null)
        {
            HeroTurnTakerController chosen = SelectHero(hero, SelectionType.UsePower, optionalSelectHero, additionalCriteria, h => GetUsablePowersThisTurn(FindHeroTurnTakerController(h)).Any(), cardSource, storedResults);
            if (chosen != null)
                ExhaustCoroutine(SelectAndUsePower(chosen, optionalUsePower, null, 1, true, null, false, false, true, true, storedPowers, false, false, cardSource));
            yield break;
        }

        public IEnumerator EachPlayerUsesAPower(LinqTurnTakerCriteria criteria, CardSource cardSource)
        {
            foreach (HeroTurnTaker hero in ActiveHeroes(criteria?.Criteria))
                ExhaustCoroutine(SelectAndUsePower(FindHeroTurnTakerController(hero), true, cardSource: cardSource));
            yield break;
        }

        // ---- Turn takers, decks, locations, words, damage types, functions ----
        public IEnumerator SelectTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, List<SelectTurnTakerDecision> storedResults, bool optional = false, bool allowAutoDecide = false, Func<TurnTaker, bool> additionalCriteria = null, List<TurnTaker> x6 = null, List<IDecision> x7 = null, bool x8 = false, bool x9 = true, bool x10 = false, CardSource cardSource = null)
        {
            SelectTurnTakerNow(hero, selectionType, Game.TurnTakers.Where(t => !t.IsIncapacitatedOrOutOfGame && (additionalCriteria == null || additionalCriteria(t))), optional && selectionType != SelectionType.PickRandomHero, cardSource, storedResults);
            yield break;
        }

        public IEnumerator SelectHeroTurnTaker(HeroTurnTakerController hero, SelectionType selectionType, bool optional, bool allowAutoDecide, List<SelectTurnTakerDecision> storedResults, LinqTurnTakerCriteria heroCriteria = null, List<TurnTaker> x6 = null, bool x7 = false, List<IDecision> x8 = null, Func<string> x9 = null, bool x10 = false, List<Card> x11 = null, CardSource cardSource = null)
        {
            SelectHero(hero, selectionType, optional, heroCriteria, null, cardSource, storedResults);
            yield break;
        }

        public IEnumerator SelectADeck(HeroTurnTakerController hero, SelectionType selectionType, Func<Location, bool> criteria, List<SelectLocationDecision> storedResults, bool optional = false, string noValidLocationsMessage = null, CardSource cardSource = null)
        {
            var decks = Game.TurnTakers.Where(t => !t.IsIncapacitatedOrOutOfGame).SelectMany(t => new[] { t.Deck }.Concat(t.SubDecks)).Where(criteria).Select(l => new LocationChoice(l));
            ExhaustCoroutine(SelectLocation(hero, decks, selectionType, storedResults, optional, cardSource));
            if (noValidLocationsMessage != null && (storedResults == null || !storedResults.Any(d => d.SelectedLocation != null)))
                Say(noValidLocationsMessage);
            yield break;
        }

        public IEnumerator SelectLocation(HeroTurnTakerController hero, IEnumerable<LocationChoice> choices, SelectionType selectionType, List<SelectLocationDecision> storedResults, bool optional = false, CardSource cardSource = null)
        {
            var decision = new SelectLocationDecision(this, hero, selectionType, choices, optional, cardSource);
            Decide(decision);
            if (decision.SelectedLocation != null)
                storedResults?.Add(decision);
            yield break;
        }

        public IEnumerator SelectWord(HeroTurnTakerController hero, IEnumerable<string> words, SelectionType selectionType, List<SelectWordDecision> storedResults, bool optional = false, IEnumerable<Card> associatedCards = null, CardSource cardSource = null)
        {
            var decision = new SelectWordDecision(this, hero, selectionType, words, optional, cardSource);
            Decide(decision);
            storedResults?.Add(decision);
            yield break;
        }

        public IEnumerator SelectDamageType(HeroTurnTakerController hero, List<SelectDamageTypeDecision> storedResults, IEnumerable<DamageType> choices = null, DealDamageAction gameAction = null, SelectionType selectionType = SelectionType.DamageType, CardSource cardSource = null)
        {
            var decision = new SelectDamageTypeDecision(this, hero, selectionType, choices ?? Enum.GetValues(typeof(DamageType)).Cast<DamageType>(), false, cardSource);
            Decide(decision);
            storedResults?.Add(decision);
            yield break;
        }

        public IEnumerator SelectAndPerformFunction(SelectFunctionDecision decision, List<SelectFunctionDecision> storedResults = null, IEnumerable<Card> associatedCards = null)
        {
            if (decision.Choices.Count == 0 && decision.NoSelectableFunctionMessage != null)
                Say(decision.NoSelectableFunctionMessage);
            Decide(decision);
            storedResults?.Add(decision);
            if (decision.SelectedFunction != null)
                ExhaustCoroutine(decision.SelectedFunction.FunctionToExecute());
            yield break;
        }

        public IEnumerator EachPlayerSelectsFunction(Func<HeroTurnTakerController, bool> heroCriteria, Func<HeroTurnTakerController, IEnumerable<Function>> functions, CardSource cardSource)
        {
            foreach (HeroTurnTaker hero in ActiveHeroes())
            {
                HeroTurnTakerController httc = FindHeroTurnTakerController(hero);
                if (heroCriteria(httc))
                    ExhaustCoroutine(SelectAndPerformFunction(new SelectFunctionDecision(this, httc, functions(httc), false, cardSource: cardSource)));
            }
            yield break;
        }

        // ---- Moving chosen cards ----
        public IEnumerator SelectLocationAndMoveCard(HeroTurnTakerController hero, Card card, IEnumerable<MoveCardDestination> destinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, GameAction x5 = null, List<IDecision> x6 = null, List<MoveCardAction> storedResults = null, bool x8 = false, bool flipFaceDown = false, TurnTaker responsibleTurnTaker = null, bool x11 = false, CardSource cardSource = null)
        {
            MoveCardDestination destination = ChooseDestination(hero, card, destinations.ToList(), cardSource);
            if (destination != null)
                MoveCardNow(hero, card, destination.Location, destination.ToBottom, isPutIntoPlay, playIfMovingToPlayArea, destination.FlipFaceDown || flipFaceDown, false, storedResults, cardSource, null);
            yield break;
        }

        private MoveCardDestination ChooseDestination(HeroTurnTakerController hero, Card card, List<MoveCardDestination> destinations, CardSource cardSource)
        {
            if (destinations.Count <= 1)
                return destinations.FirstOrDefault();
            var decision = new SelectLocationDecision(this, hero, SelectionType.MoveCard, destinations.Select(d => new LocationChoice(d.Location)), false, cardSource);
            Decide(decision);
            return decision.AnswerIndex.HasValue ? destinations[decision.AnswerIndex.Value] : destinations[0];
        }

        public IEnumerator SelectCardFromLocationAndMoveIt(HeroTurnTakerController hero, Location location, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> destinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, List<SelectCardDecision> storedResultsDecisions = null, bool flipFaceDown = false, bool showOutput = false, TurnTaker responsibleTurnTaker = null, bool x12 = false, bool x13 = false, List<MoveCardAction> storedResults = null, List<IDecision> x15 = null, CardSource cardSource = null)
        {
            ExhaustCoroutine(SelectCardsFromLocationAndMoveThem(hero, location, optional ? 0 : 1, 1, criteria, destinations, isPutIntoPlay, playIfMovingToPlayArea, shuffleAfterwards, optional, null, storedResults, flipFaceDown, false, false, null, false, false, null, SelectionType.MoveCard, cardSource));
            yield break;
        }

        public IEnumerator SelectCardsFromLocationAndMoveThem(HeroTurnTakerController hero, Location location, int? minNumberOfCards, int maxNumberOfCards, LinqCardCriteria criteria, IEnumerable<MoveCardDestination> destinations, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, bool shuffleAfterwards = false, bool optional = false, List<SelectCardDecision> storedResultsDecisions = null, List<MoveCardAction> moveCardActions = null, bool flipFaceDown = false, bool x13 = false, bool x14 = false, TurnTaker responsibleTurnTaker = null, bool x16 = false, bool x17 = false, List<IDecision> x18 = null, SelectionType? selectionType = null, CardSource cardSource = null)
        {
            var destinationList = destinations.ToList();
            int min = minNumberOfCards ?? maxNumberOfCards;
            var moved = new List<Card>();
            for (int i = 0; i < maxNumberOfCards; i++)
            {
                Card card = SelectCard(hero, selectionType ?? SelectionType.MoveCard, location.Cards.Where(c => !moved.Contains(c) && criteria.Criteria(c)), optional || i >= min, cardSource, storedResultsDecisions);
                if (card == null)
                    break;
                moved.Add(card);
                MoveCardDestination destination = ChooseDestination(hero, card, destinationList, cardSource);
                MoveCardNow(hero, card, destination.Location, destination.ToBottom, isPutIntoPlay, playIfMovingToPlayArea, destination.FlipFaceDown || flipFaceDown, false, moveCardActions, cardSource, null);
            }
            if (moved.Count == 0 && !location.Cards.Any(criteria.Criteria))
                Say("There are no " + (criteria.Description ?? "matching cards") + " in " + location.GetFriendlyName() + ".");
            if (shuffleAfterwards)
                ExhaustCoroutine(ShuffleLocation(location, null, cardSource));
            yield break;
        }

        public IEnumerator SelectHeroToMoveCardFromTrash(HeroTurnTakerController hero, Func<HeroTurnTakerController, Location> destination, bool optionalSelectHero = false, bool optionalMoveCard = false, bool x4 = false, bool x5 = false, bool x6 = false, bool x7 = false, List<SelectTurnTakerDecision> storedResults = null, LinqCardCriteria cardCriteria = null, CardSource cardSource = null)
        {
            Func<Card, bool> criteria = cardCriteria?.Criteria ?? (c => true);
            HeroTurnTakerController chosen = SelectHero(hero, SelectionType.MoveCard, optionalSelectHero, null, h => h.Trash.Cards.Any(criteria), cardSource, storedResults);
            if (chosen != null)
                ExhaustCoroutine(SelectCardsFromLocationAndMoveThem(chosen, chosen.TurnTaker.Trash, optionalMoveCard ? 0 : 1, 1, cardCriteria ?? new LinqCardCriteria(), new[] { new MoveCardDestination(destination(chosen)) }, false, false, cardSource: cardSource));
            yield break;
        }

        public IEnumerator EachPlayerMovesCards(int minNumberOfCards, int maxNumberOfCards, SelectionType selectionType, LinqCardCriteria criteria, Func<HeroTurnTaker, Location> fromLocation, Func<HeroTurnTaker, IEnumerable<MoveCardDestination>> destinations, CardSource cardSource)
        {
            foreach (HeroTurnTaker hero in ActiveHeroes())
                ExhaustCoroutine(SelectCardsFromLocationAndMoveThem(FindHeroTurnTakerController(hero), fromLocation(hero), minNumberOfCards, maxNumberOfCards, criteria, destinations(hero), false, false, selectionType: selectionType, cardSource: cardSource));
            yield break;
        }

        public IEnumerator EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt(CardSource cardSource)
        {
            foreach (HeroTurnTaker hero in ActiveHeroes())
            {
                Card top = TopCardOfDeck(hero.Deck);
                if (top == null)
                    continue;
                HeroTurnTakerController httc = FindHeroTurnTakerController(hero);
                var decision = new SelectWordDecision(this, httc, SelectionType.RevealCardFromDeck, new[] { "Replace " + top.Title, "Discard " + top.Title }, false, cardSource);
                Decide(decision);
                if (decision.AnswerIndex == 1)
                    MoveCardNow(httc, top, top.NativeTrash, false, false, false, false, true, null, cardSource, null);
            }
            yield break;
        }

        // Searches a hero's deck and/or trash for cards that match, into hand, into play or onto the deck; a searched deck is shuffled.
        internal IEnumerator SearchForCards(HeroTurnTakerController hero, bool searchDeck, bool searchTrash, int minNumberOfCards, int maxNumberOfCards, LinqCardCriteria criteria, bool putIntoPlay, bool putInHand, bool putOnDeck, bool optional, List<SelectCardDecision> storedResults, CardSource cardSource)
        {
            var locations = new List<Location>();
            if (searchDeck) locations.Add(hero.TurnTaker.Deck);
            if (searchTrash) locations.Add(hero.TurnTaker.Trash);
            var found = new List<Card>();
            for (int i = 0; i < maxNumberOfCards; i++)
            {
                var choices = locations.SelectMany(l => l.Cards).Where(c => !found.Contains(c) && criteria.Criteria(c));
                Card card = SelectCard(hero, putIntoPlay ? SelectionType.PutIntoPlay : SelectionType.SearchLocation, choices, optional || i >= minNumberOfCards, cardSource, storedResults);
                if (card == null)
                    break;
                found.Add(card);
                if (putIntoPlay)
                    PlayCardNow(hero, card, true, false, null, hero.TurnTaker, cardSource, null);
                else if (putInHand)
                    MoveCardNow(hero, card, hero.HeroTurnTaker.Hand, false, false, false, false, false, null, cardSource, null);
                else if (putOnDeck)
                    MoveCardNow(hero, card, hero.TurnTaker.Deck, false, false, false, false, false, null, cardSource, null);
            }
            if (found.Count == 0)
                Say("No " + (criteria.Description ?? "matching card") + " was found.");
            if (searchDeck)
                ExhaustCoroutine(ShuffleLocation(hero.TurnTaker.Deck, null, cardSource));
            yield break;
        }

        // ---- HP ----
        public IEnumerator SelectAndGainHP(HeroTurnTakerController hero, int amount, bool optional = false, Func<Card, bool> additionalCriteria = null, int numberOfTargets = 1, int? requiredDecisions = null, bool allowAutoDecide = false, List<GainHPAction> storedResults = null, CardSource cardSource = null)
        {
            var chosen = new List<Card>();
            int required = requiredDecisions ?? (optional ? 0 : numberOfTargets);
            for (int i = 0; i < numberOfTargets; i++)
            {
                Card card = SelectCard(hero, SelectionType.HealTarget, FindTargetsInPlay(c => !chosen.Contains(c) && (additionalCriteria == null || additionalCriteria(c))), i >= required, cardSource);
                if (card == null)
                    break;
                chosen.Add(card);
                GainHPNow(card, amount, storedResults, cardSource);
            }
            yield break;
        }
    }
}
