// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: moving, playing, destroying, drawing,
// discarding, revealing and shuffling cards, flips and switches, HP, token pools and status effects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        // ---- Entering and leaving play ----
        private void AddCardTriggers(CardController cc)
        {
            foreach (ITrigger t in Triggers.Where(t => t.CardController == cc && !t.IsStartOfGame).ToList())
                Triggers.Remove(t);
            cc.SideTriggers.Clear();
            cc.AddTriggers();
            if (cc is VillainCharacterCardController villain)
                villain.AddSideTriggers();
        }

        private void RemoveCardTriggers(CardController cc)
        {
            foreach (ITrigger t in Triggers.Where(t => t.CardController == cc && !t.IsStartOfGame).ToList())
                Triggers.Remove(t);
            cc.SideTriggers.Clear();
            cc.TemporaryTriggers.Clear();
        }

        // Moves a card to a location outside play, with what leaving play brings: leaves-play actions, triggers removed, effects ended.
        private void LeavePlay(Card card, Location destination, bool toBottom, bool faceDown, GameAction cause)
        {
            CardController cc = FindCardController(card);
            card.LeavingPlay = true;
            foreach (var action in cc.BeforeLeavesPlayActions.ToList())
                ExhaustCoroutine(action(cause));
            Relocate(card, destination, toBottom, faceDown);
            card.LeavingPlay = false;
            RemoveCardTriggers(cc);
            cc.BeforeLeavesPlayActions.Clear();
            cc.WhenDestroyedActions.Clear();
            cc.DestroyWhenNextToCardLeavesPlay = false;
            foreach (var action in cc.AfterLeavesPlayActions.ToList())
                ExhaustCoroutine(action(cause));
            cc.AfterLeavesPlayActions.Clear();
            ExpireStatusEffects(e => e.CardsThatEndItWhenTheyLeavePlay().Contains(card));
            // What was under it goes to the trash; what was next to it is destroyed (if it says so) or leaves play too.
            foreach (Card under in card.UnderLocation.Cards)
                Relocate(under, under.NativeTrash, false, false);
            foreach (Card next in card.NextToLocation.Cards)
            {
                CardController nextCc = FindCardController(next);
                if (nextCc.DestroyWhenNextToCardLeavesPlay)
                    ExhaustCoroutine(DestroyCard(null, next, cardSource: nextCc.GetCardSource()));
                if (next.Location == card.NextToLocation)
                    LeavePlay(next, next.NativeTrash, false, false, cause);
            }
        }

        private void Relocate(Card card, Location destination, bool toBottom, bool faceDown)
        {
            card.Location?.Remove(card);
            destination.Add(card, toBottom);
            if (!card.IsCharacter)
                card.IsFlipped = faceDown;
            if (!destination.IsInPlay && !card.IsCharacter)
            {
                card.MaximumHitPoints = card.Definition.Hitpoints;
                card.HitPoints = card.Definition.Hitpoints;
            }
        }

        // ---- Moving ----
        public IEnumerator MoveCard(TurnTakerController taker, Card cardToMove, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool playCardIfMovingToPlayArea = true, HeroTurnTakerController decisionMaker = null, bool showMessage = false, IEnumerable<IDecision> decisionSources = null, List<MoveCardAction> storedResults = null, GameAction actionSource = null, bool evenIfIndestructible = false, bool flipFaceDown = false, TurnTaker responsibleTurnTaker = null, bool doesNotEnterPlay = false, bool x15 = false, bool isDiscard = false, bool x17 = false, CardSource cardSource = null)
        {
            // In this stub the move never checks whether the card is indestructible, so
            // evenIfIndestructible changes nothing. The engine keeps an indestructible card in
            // play unless evenIfIndestructible is set.
            MoveCardNow(taker, cardToMove, destination, toBottom, isPutIntoPlay, playCardIfMovingToPlayArea, flipFaceDown, isDiscard, storedResults, cardSource, null);
            yield break;
        }

        public IEnumerator MoveCards(TurnTakerController taker, IEnumerable<Card> cards, Location destination, bool toBottom = false, bool isPutIntoPlay = false, bool playIfMovingToPlayArea = true, TurnTaker responsibleTurnTaker = null, bool showIndividualMessages = false, bool isDiscard = false, List<MoveCardAction> storedResults = null, CardSource cardSource = null)
        {
            foreach (Card card in cards.ToList())
                MoveCardNow(taker, card, destination, toBottom, isPutIntoPlay, playIfMovingToPlayArea, false, isDiscard, storedResults, cardSource, null);
            yield break;
        }

        public IEnumerator BulkMoveCards(TurnTakerController taker, IEnumerable<Card> cards, Location destination, bool toBottom = false, bool performBeforeMoveActions = true, TurnTaker responsibleTurnTaker = null, bool isDiscard = false, CardSource cardSource = null)
        {
            var bulk = new BulkMoveCardsAction(cardSource, cards, destination);
            Do(bulk, () =>
            {
                foreach (Card card in bulk.CardsToMove)
                    MoveCardNow(taker, card, destination, toBottom, false, false, false, isDiscard, null, cardSource, bulk);
            });
            yield break;
        }

        internal MoveCardAction MoveCardNow(TurnTakerController taker, Card card, Location destination, bool toBottom, bool isPutIntoPlay, bool playIfMovingToPlayArea, bool flipFaceDown, bool isDiscard, List<MoveCardAction> storedResults, CardSource cardSource, BulkMoveCardsAction bulk)
        {
            var move = isDiscard && taker is HeroTurnTakerController hero
                ? new DiscardCardAction(cardSource, hero, card, destination)
                : new MoveCardAction(cardSource, taker, card, destination, toBottom) { IsDiscard = isDiscard };
            move.BulkMove = bulk;
            move.FlipFaceDown = flipFaceDown;
            storedResults?.Add(move);
            if (destination.IsPlayArea && !flipFaceDown && !card.IsInPlay && playIfMovingToPlayArea)
            {
                // Moving a card into a play area puts it into play.
                var plays = new List<PlayCardAction>();
                PlayCardNow(taker, card, true, false, plays, null, cardSource, destination);
                move.Performed = plays.Any(p => p.IsSuccessful);
                return move;
            }
            Do(move, () =>
            {
                bool hadText = card.IsInPlayAndHasGameText;
                if (card.IsInPlay && !destination.IsInPlay)
                    LeavePlay(card, destination, toBottom, flipFaceDown, move);
                else
                    Relocate(card, destination, toBottom, flipFaceDown);
                if (hadText && !card.IsInPlayAndHasGameText)
                    RemoveCardTriggers(FindCardController(card));
                Say(card.Title + (isDiscard ? " is discarded to " : " moves to ") + destination.GetFriendlyName() + (flipFaceDown ? " (face down)" : "") + ".");
            });
            return move;
        }

        internal void MoveOutOfGame(Card card, CardSource cardSource)
        {
            if (!card.IsOutOfGame)
                MoveCardNow(FindTurnTakerController(card.Owner), card, card.Owner.OutOfGame, false, false, false, false, false, null, cardSource, null);
        }

        // Puts a card on top of its deck with no action, for a host setting up a situation.
        public void PutOnTopOfDeck(Card card)
        {
            if (card.IsInPlay)
                LeavePlay(card, card.NativeDeck, false, false, null);
            else
                Relocate(card, card.NativeDeck, false, false);
            Say(card.Title + " is put on top of " + card.NativeDeck.GetFriendlyName() + ".");
        }

        // ---- Playing ----
        public IEnumerator PlayCard(TurnTakerController taker, Card cardToPlay, bool isPutIntoPlay = false, bool? optional = null, bool reassignPlayIndex = false, Location overridePlayLocation = null, List<PlayCardAction> storedResults = null, bool evenIfAlreadyInPlay = false, List<IDecision> decisionSources = null, TurnTaker responsibleTurnTaker = null, Card x10 = null, bool flipFaceDown = false, bool canBeCancelled = true, bool ignoreBattleZone = false, CardSource cardSource = null)
        {
            PlayCardNow(taker, cardToPlay, isPutIntoPlay, optional == true, storedResults, responsibleTurnTaker, cardSource, overridePlayLocation);
            yield break;
        }

        internal PlayCardAction PlayCardNow(TurnTakerController taker, Card card, bool isPutIntoPlay, bool optional, List<PlayCardAction> storedResults, TurnTaker responsibleTurnTaker, CardSource cardSource, Location overridePlayArea)
        {
            if (card == null || card.IsInPlay || Game.IsGameOver)
                return null;
            if (card.Owner.IsIncapacitated)
            {
                // An incapacitated hero's cards are out of the game and are not played.
                MoveOutOfGame(card, cardSource);
                return null;
            }
            if (optional && !AskYesNo(taker?.ToHero(), SelectionType.PlayCard, card, cardSource))
                return null;
            CardController cc = FindCardController(card);
            var play = new PlayCardAction(cardSource, taker, card, isPutIntoPlay, responsibleTurnTaker ?? taker?.TurnTaker ?? card.Owner) { Origin = card.Location };
            storedResults?.Add(play);
            Do(play, () =>
            {
                var destinations = new List<MoveCardDestination>();
                ExhaustCoroutine(cc.DeterminePlayLocation(destinations, isPutIntoPlay, new List<IDecision>(), overridePlayArea));
                Location destination = destinations.FirstOrDefault()?.Location ?? overridePlayArea ?? card.Owner.PlayArea;
                Relocate(card, destination, false, false);
                card.MaximumHitPoints = card.Definition.Hitpoints;
                card.HitPoints = card.Definition.Hitpoints;
                Say(card.Title + (isPutIntoPlay ? " is put into play" : " is played") + (destination.IsPlayArea ? "" : " " + destination.GetFriendlyName()) + ".");
                var enters = new CardEntersPlayAction(cardSource, card, isPutIntoPlay);
                Do(enters, () => AddCardTriggers(cc));
                Game.Journal.Record(new PlayCardJournalEntry { CardPlayed = card, CardSource = cardSource?.Card, IsPutIntoPlay = isPutIntoPlay, ResponsibleTurnTaker = play.ResponsibleTurnTaker });
                ExhaustCoroutine(cc.Play());
                play.WasCardPlayed = !isPutIntoPlay;
                if (card.IsOneShot && card.IsInPlay && !cc.DoNotMoveOneShotToTrash)
                    MoveCardNow(taker, card, card.NativeTrash, false, false, false, false, false, null, cc.GetCardSource(), null);
            });
            if (play.IsSuccessful)
                Do(new CompletedCardPlayAction(cardSource, play), () => { });
            return play;
        }

        public IEnumerator PlayTopCardOfLocation(TurnTakerController taker, Location deck, bool isPutIntoPlay = false, int numberOfCards = 1, bool x4 = false, List<PlayCardAction> storedResults = null, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            for (int i = 0; i < numberOfCards; i++)
            {
                Card top = TopCardOfDeck(deck);
                if (top == null)
                {
                    Say(deck.GetFriendlyName() + " has no cards to play.");
                    break;
                }
                PlayCardNow(taker, top, isPutIntoPlay, false, storedResults, responsibleTurnTaker, cardSource, null);
            }
            yield break;
        }

        // The top card of a deck, after shuffling its trash back in if the deck is empty.
        internal Card TopCardOfDeck(Location deck)
        {
            if (!deck.HasCards && deck.Trash != null && deck.Trash.HasCards)
            {
                foreach (Card c in deck.Trash.Cards)
                    Relocate(c, deck, false, false);
                deck.Shuffle(Game.RNG);
                Say(deck.Trash.GetFriendlyName() + " is shuffled into " + deck.GetFriendlyName() + ".");
            }
            return deck.TopCard;
        }

        // ---- Destroying ----
        public IEnumerator DestroyCard(HeroTurnTakerController decisionMaker, Card card, bool optional = false, List<DestroyCardAction> storedResults = null, string messageOverride = null, bool? showOutput = null, TurnTaker responsibleTurnTaker = null, GameAction actionSource = null, Func<IEnumerator> x8 = null, List<IDecision> decisionSources = null, Card responsibleCard = null, CardSource cardSource = null)
        {
            // In this stub messageOverride and showOutput are ignored, and the stub always writes
            // its own destroyed line. The engine shows messageOverride in place of its default
            // message when one is given.
            DestroyCardNow(decisionMaker, card, optional, storedResults, actionSource, null, cardSource);
            yield break;
        }

        internal DestroyCardAction DestroyCardNow(HeroTurnTakerController decisionMaker, Card card, bool optional, List<DestroyCardAction> storedResults, GameAction actionSource, DealDamageAction dealDamageAction, CardSource cardSource)
        {
            if (card == null || Game.IsGameOver || !(card.IsInPlay || card.Location.Name == LocationName.NextToCard))
                return null;
            if (optional && !AskYesNo(decisionMaker, SelectionType.DestroyCard, card, cardSource))
                return null;
            CardController cc = FindCardController(card);
            var destroy = new DestroyCardAction(cardSource, cc, actionSource ?? dealDamageAction, dealDamageAction, decisionMaker);
            storedResults?.Add(destroy);
            CardController protector = Game.AllCards.Where(c => c.IsInPlayAndHasGameText).Select(FindCardController).FirstOrDefault(p => p.AskIfCardIsIndestructible(card));
            if (protector != null && !card.IsHeroCharacterCard)
            {
                Say(card.Title + " is indestructible (" + protector.Card.Title + ").");
                return destroy;
            }
            Do(destroy, () =>
            {
                foreach (var action in cc.BeforeDestroyActions.ToList())
                    ExhaustCoroutine(action(destroy));
                if (card.IsHeroCharacterCard)
                {
                    Incapacitate(card, cardSource);
                    destroy.IsCancelled = true;
                    return;
                }
                if (card.IsCharacter && card.IsVillain)
                {
                    if (!cc.CanBeDestroyed)
                    {
                        ExhaustCoroutine(cc.DestroyAttempted(destroy));
                        destroy.IsCancelled = true;
                        return;
                    }
                    Say(card.Title + " is destroyed!");
                    destroy.WasCardDestroyed = true;
                    ExhaustCoroutine(GameOver(EndingResult.VillainDestroyedVictory, "The heroes have won!", cardSource: cardSource));
                    return;
                }
                foreach (var action in cc.WhenDestroyedActions.ToList())
                    ExhaustCoroutine(action(destroy));
                if (!card.IsInPlay && card.Location.Name != LocationName.NextToCard)
                    return;
                Say(card.Title + " is destroyed.");
                LeavePlay(card, card.NativeTrash, false, false, destroy);
                destroy.WasCardDestroyed = true;
                foreach (var action in cc.AfterDestroyedActions.ToList())
                    ExhaustCoroutine(action(destroy));
            });
            return destroy;
        }

        private void Incapacitate(Card card, CardSource cardSource)
        {
            if (card.IsIncapacitated)
                return;
            card.IsFlipped = true;
            card.HitPoints = null;
            Say(card.Title + " is incapacitated!");
            var cc = (HeroCharacterCardController)FindCardController(card);
            RemoveCardTriggers(cc);
            ExpireStatusEffects(e => e.CardDestroyedExpiryCriteria.Card == card);
            var others = card.Owner.AllCards.Where(c => !c.IsCharacter && !c.IsOutOfGame).ToList();
            ExhaustCoroutine(cc.RemoveCardsFromGameInternal(others));
            if (Game.HeroTurnTakers.All(h => h.IsIncapacitatedOrOutOfGame))
                ExhaustCoroutine(GameOver(EndingResult.HeroesDestroyedDefeat, "All the heroes are incapacitated. The heroes have lost.", cardSource: cardSource));
        }


        // ---- Flipping and switching ----
        public IEnumerator FlipCard(CardController cardController, bool treatAsPlayed = false, bool treatAsPutIntoPlay = false, GameAction actionSource = null, List<IDecision> decisionSources = null, CardSource cardSource = null, bool allowBackToFront = true)
        {
            Card card = cardController.Card;
            Do(new FlipCardAction(cardSource, cardController), () =>
            {
                if (card.IsHeroCharacterCard && !card.IsFlipped)
                {
                    card.IsFlipped = true;
                    card.HitPoints = null;
                    Say(card.Title + " flips to its incapacitated side.");
                    return;
                }
                card.IsFlipped = !card.IsFlipped;
                Say(card.Title + " flips" + (card.IsFlipped ? "." : " back."));
                if (cardController is VillainCharacterCardController villain)
                    ExhaustCoroutine(villain.AfterFlipCardImmediateResponse());
            });
            yield break;
        }

        // One card (in play) trades places with another (off to the side); the hero's HP stays with him.
        public IEnumerator SwitchCards(Card first, Card second, bool playCardIfMovingToPlayArea = false, bool ignoreFlipped = false, bool ignoreHitPoints = false, CardSource cardSource = null)
        {
            Card leaving = first.IsInPlay ? first : second, arriving = leaving == first ? second : first;
            if (!leaving.IsInPlay || arriving.IsInPlay)
                yield break;
            Do(new SwitchCardsAction(cardSource, first, second), () =>
            {
                Location area = leaving.Location;
                var nextTo = leaving.NextToLocation.Cards.ToList();
                var under = leaving.UnderLocation.Cards.ToList();
                int? hp = leaving.HitPoints, max = leaving.MaximumHitPoints;
                CardController leavingCc = FindCardController(leaving);
                Relocate(leaving, leaving.Owner.OffToTheSide, false, false);
                RemoveCardTriggers(leavingCc);
                Relocate(arriving, area, false, false);
                arriving.HitPoints = hp;
                arriving.MaximumHitPoints = max;
                foreach (Card c in nextTo) Relocate(c, arriving.NextToLocation, false, false);
                foreach (Card c in under) Relocate(c, arriving.UnderLocation, false, false);
                // Damage on its way to the card that left goes to the card that took its place.
                foreach (DealDamageAction dd in _actionsInProgress.OfType<DealDamageAction>().Where(d => d.Target == leaving))
                    dd.Target = arriving;
                Say(leaving.Title + " switches to " + arriving.Title + ".");
                AddCardTriggers(FindCardController(arriving));
            });
        }

        // ---- Drawing ----
        public IEnumerator DrawCard(HeroTurnTaker hero, bool optional = false, List<Card> cardsDrawn = null, bool allowAutoDraw = true, List<DrawCardAction> storedResults = null, CardSource cardSource = null)
        {
            DrawCardNow(hero, optional, storedResults, cardSource);
            yield break;
        }

        // Each hero that matches draws a card.
        public IEnumerator DrawCard(HeroTurnTakerController decisionMaker, LinqTurnTakerCriteria heroCriteria, bool optional = false, List<DrawCardAction> storedResults = null, CardSource cardSource = null)
        {
            foreach (HeroTurnTaker hero in Game.HeroTurnTakers.Where(h => !h.IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(h)).ToList())
                DrawCardNow(hero, optional, storedResults, cardSource);
            yield break;
        }

        public IEnumerator DrawCards(HeroTurnTakerController hero, int number, bool optional = false, bool upTo = false, List<DrawCardAction> storedResults = null, bool allowAutoDraw = true, int? requiredDraws = null, CardSource cardSource = null)
        {
            if (hero == null)
                yield break;
            if (optional && !upTo && !AskYesNo(hero, SelectionType.DrawCard, null, cardSource))
                yield break;
            for (int i = 0; i < number; i++)
                DrawCardNow(hero.HeroTurnTaker, upTo, storedResults, cardSource);
        }

        public IEnumerator DrawCards(LinqTurnTakerCriteria heroCriteria, int number, bool optional = false, List<DrawCardAction> storedResults = null, CardSource cardSource = null)
        {
            foreach (HeroTurnTaker hero in Game.HeroTurnTakers.Where(h => !h.IsIncapacitatedOrOutOfGame && heroCriteria.Criteria(h)).ToList())
                for (int i = 0; i < number; i++)
                    DrawCardNow(hero, optional, storedResults, cardSource);
            yield break;
        }

        internal DrawCardAction DrawCardNow(HeroTurnTaker hero, bool optional, List<DrawCardAction> storedResults, CardSource cardSource)
        {
            if (hero == null || hero.IsIncapacitatedOrOutOfGame || Game.IsGameOver)
                return null;
            if (optional && !AskYesNo(FindHeroTurnTakerController(hero), SelectionType.DrawCard, null, cardSource))
                return null;
            var draw = new DrawCardAction(cardSource, hero);
            storedResults?.Add(draw);
            Do(draw, () =>
            {
                Card top = TopCardOfDeck(hero.Deck);
                if (top == null)
                {
                    Say(hero.Name + " has no cards to draw.");
                    return;
                }
                Relocate(top, hero.Hand, false, false);
                draw.DrawnCard = top;
                Say(hero.Name + " draws " + top.Title + ".");
            });
            return draw;
        }

        // ---- Discarding ----
        public IEnumerator DiscardCard(HeroTurnTakerController hero, Card card, IEnumerable<IDecision> decisionSources, TurnTaker responsibleTurnTaker = null, List<MoveCardAction> storedResults = null, CardSource cardSource = null)
        {
            MoveCardNow(hero ?? (TurnTakerController)FindTurnTakerController(card.Owner), card, card.NativeTrash, false, false, false, false, true, storedResults, cardSource, null);
            yield break;
        }

        public IEnumerator DiscardTopCard(Location deck, List<MoveCardAction> storedResults, Func<Card, bool> showCard = null, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            Card top = TopCardOfDeck(deck);
            if (top != null)
                MoveCardNow(FindTurnTakerController(deck.OwnerTurnTaker), top, deck.Trash ?? deck.OwnerTurnTaker.Trash, false, false, false, false, true, storedResults, cardSource, null);
            yield break;
        }

        public IEnumerator DiscardTopCards(HeroTurnTakerController decisionMaker, Location deck, int number, List<MoveCardAction> storedResults = null, Func<Card, bool> showCard = null, bool responsibleTurnTakerIsDecisionMaker = false, TurnTaker responsibleTurnTaker = null, List<IDecision> decisionSources = null, CardSource cardSource = null)
        {
            for (int i = 0; i < number; i++)
                ExhaustCoroutine(DiscardTopCard(deck, storedResults, showCard, responsibleTurnTaker, cardSource));
            yield break;
        }

        public IEnumerator DiscardTopCardsOfDecks(HeroTurnTakerController decisionMaker, Func<Location, bool> deckCriteria, int number, List<IDecision> decisionSources = null, List<MoveCardAction> storedResults = null, Func<Card, bool> showCard = null, List<Location> x6 = null, TurnTaker responsibleTurnTaker = null, CardSource cardSource = null)
        {
            var decks = Game.TurnTakers.SelectMany(t => new[] { t.Deck }.Concat(t.SubDecks)).Where(deckCriteria).ToList();
            foreach (Location deck in decks)
                ExhaustCoroutine(DiscardTopCards(decisionMaker, deck, number, storedResults, showCard, false, responsibleTurnTaker, null, cardSource));
            yield break;
        }

        // ---- Revealing and shuffling ----
        // Reveals cards from the top until enough match (or the location runs out); they wait in the owner's revealed area.
        public IEnumerator RevealCards(TurnTakerController revealer, Location location, Func<Card, bool> criteria, int numberOfMatches, List<RevealCardsAction> storedResults, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.Message, CardSource cardSource = null)
        {
            // In this stub the revealedCardDisplay mode is ignored, and the revealed cards are
            // only listed in one text line. The engine shows them to the players in the way that
            // mode asks.
            var reveal = new RevealCardsAction(cardSource, location);
            storedResults?.Add(reveal);
            Do(reveal, () =>
            {
                while (reveal.MatchingCards.Count < numberOfMatches && (location.IsDeck ? TopCardOfDeck(location) : location.TopCard) != null)
                {
                    Card top = location.TopCard;
                    Relocate(top, location.OwnerTurnTaker.Revealed, false, false);
                    reveal.RevealedCards.Add(top);
                    if (criteria == null || criteria(top))
                        reveal.MatchingCards.Add(top);
                }
                Say("Revealed from " + location.GetFriendlyName() + ": " + (reveal.RevealedCards.Count == 0 ? "nothing" : string.Join(", ", reveal.RevealedCards.Select(c => c.Title))) + ".");
            });
            yield break;
        }

        // Reveals the top cards of a location; they wait in the owner's revealed area.
        public IEnumerator RevealCards(TurnTakerController revealer, Location location, int numberOfCards, List<Card> storedResults, bool shuffleAfterwards = false, RevealedCardDisplay revealedCardDisplay = RevealedCardDisplay.Message, List<IDecision> decisionSources = null, CardSource cardSource = null)
        {
            var actions = new List<RevealCardsAction>();
            int count = 0;
            ExhaustCoroutine(RevealCards(revealer, location, c => count++ < numberOfCards, numberOfCards, actions, revealedCardDisplay, cardSource));
            storedResults?.AddRange(actions.SelectMany(a => a.RevealedCards));
            yield break;
        }

        public IEnumerator ShuffleLocation(Location location, IEnumerable<IDecision> decisionSources = null, CardSource cardSource = null)
        {
            location.Shuffle(Game.RNG);
            Say(location.GetFriendlyName() + " is shuffled.");
            yield break;
        }

        public IEnumerator ShuffleCardIntoLocation(HeroTurnTakerController decisionMaker, Card card, Location location, bool x3, bool x4 = false, CardSource cardSource = null)
        {
            MoveCardNow(decisionMaker, card, location, false, false, false, false, false, null, cardSource, null);
            ExhaustCoroutine(ShuffleLocation(location, null, cardSource));
            yield break;
        }

        // Reveals cards until enough match; the matching ones are played, put into play or taken into hand, the others go back.
        internal IEnumerator RevealCardsMoveMatchingReturnOthers(TurnTakerController revealer, Location location, bool playMatching, bool putMatchingIntoPlay, bool moveMatchingToHand, LinqCardCriteria criteria, int numberOfMatches, bool shuffleReturnedCards, CardSource cardSource)
        {
            var reveals = new List<RevealCardsAction>();
            ExhaustCoroutine(RevealCards(revealer, location, criteria.Criteria, numberOfMatches, reveals, RevealedCardDisplay.ShowMatchingCards, cardSource));
            RevealCardsAction reveal = reveals.FirstOrDefault();
            if (reveal == null)
                yield break;
            foreach (Card card in reveal.MatchingCards)
            {
                if (playMatching || putMatchingIntoPlay)
                    PlayCardNow(revealer, card, putMatchingIntoPlay, false, null, null, cardSource, null);
                else if (moveMatchingToHand && card.Owner is HeroTurnTaker hero)
                    MoveCardNow(revealer, card, hero.Hand, false, false, false, false, false, null, cardSource, null);
            }
            if (!reveal.FoundMatchingCards)
                Say("No matching card was found in " + location.GetFriendlyName() + ".");
            var others = reveal.RevealedCards.Where(c => c.Location == location.OwnerTurnTaker.Revealed).ToList();
            foreach (Card card in others)
                MoveCardNow(revealer, card, location, false, false, false, false, false, null, cardSource, null);
            if (shuffleReturnedCards)
                ExhaustCoroutine(ShuffleLocation(location, null, cardSource));
        }

        // ---- HP ----
        public IEnumerator GainHP(Card card, int? amount, Func<int> x2 = null, Func<int> x3 = null, CardSource cardSource = null)
        {
            GainHPNow(card, amount ?? 0, null, cardSource);
            yield break;
        }

        public IEnumerator GainHP(HeroTurnTakerController decisionMaker, Func<Card, bool> criteria, int amount, Func<int> x3 = null, bool optional = false, List<IDecision> x5 = null, Func<int> x6 = null, List<GainHPAction> storedResults = null, CardSource cardSource = null)
        {
            foreach (Card card in FindTargetsInPlay(criteria))
                GainHPNow(card, amount, storedResults, cardSource);
            yield break;
        }

        internal GainHPAction GainHPNow(Card card, int amount, List<GainHPAction> storedResults, CardSource cardSource)
        {
            if (card == null || !card.IsTarget || !card.IsInPlay || Game.IsGameOver)
                return null;
            var gain = new GainHPAction(cardSource, card, amount);
            storedResults?.Add(gain);
            Do(gain, () =>
            {
                int before = card.HitPoints.Value;
                card.HitPoints = Math.Min(card.MaximumHitPoints ?? before, before + Math.Max(0, gain.Amount));
                gain.AmountActuallyGained = card.HitPoints.Value - before;
                Game.Journal.Record(new GainHPJournalEntry { Card = card, Amount = gain.AmountActuallyGained });
                Say(card.Title + " regains " + gain.AmountActuallyGained + " HP (" + card.HitPoints + "/" + card.MaximumHitPoints + ").");
            });
            return gain;
        }

        public IEnumerator IncreaseHPGain(GainHPAction action, int amount, CardSource cardSource)
        {
            action.Amount += amount;
            yield break;
        }

        public IEnumerator ChangeMaximumHP(Card card, int newMaximum, bool alsoSetHP, CardSource cardSource)
        {
            card.MaximumHitPoints = newMaximum;
            if (alsoSetHP || card.HitPoints > newMaximum)
                card.HitPoints = newMaximum;
            Say(card.Title + "'s maximum HP is now " + newMaximum + " (" + card.HitPoints + "/" + newMaximum + ").");
            yield break;
        }

        // ---- Token pools ----
        public IEnumerator AddTokensToPool(TokenPool pool, int number, CardSource cardSource)
        {
            Do(new ModifyTokensAction(cardSource, pool, number), () =>
            {
                pool.CurrentValue += number;
                Say(number + " token(s) added to " + pool.Name + " (" + pool.CurrentValue + ").");
            });
            yield break;
        }

        public IEnumerator RemoveTokensFromPool(TokenPool pool, int number, List<ModifyTokensAction> storedResults = null, bool optional = false, GameAction gameAction = null, CardSource cardSource = null)
        {
            Do(new ModifyTokensAction(cardSource, pool, -number), () =>
            {
                int removed = Math.Min(number, pool.CurrentValue);
                pool.CurrentValue -= removed;
                Say(removed + " token(s) removed from " + pool.Name + " (" + pool.CurrentValue + ").");
            });
            yield break;
        }

        // ---- Status effects ----
        public IEnumerator AddStatusEffect(StatusEffect statusEffect, bool showMessage = true, CardSource cardSource = null)
        {
            // An effect that ends when a card leaves play is not started for a card already out of play.
            if (Game.IsGameOver || statusEffect.CardsThatEndItWhenTheyLeavePlay().Any(c => !c.IsInPlay))
                yield break;
            statusEffect.CreatedTurnIndex = Game.TurnIndex ?? 0;
            if (statusEffect.CardSource == null)
                statusEffect.CardSource = cardSource?.Card;
            ActiveStatusEffects.Add(statusEffect);
            if (statusEffect is MakeTargetStatusEffect makeTarget)
                foreach (Card card in Game.AllCards.Where(c => c.IsInPlay && !c.IsTarget && makeTarget.CardsToMakeTargets.Matches(c)))
                {
                    card.MaximumHitPoints = card.HitPoints = makeTarget.MaximumHitPoints;
                    card.MadeTargetBy = makeTarget;
                }
            if (showMessage)
                Say("Status effect: " + statusEffect.Description + ".");
        }

        internal void ExpireStatusEffects(Func<StatusEffect, bool> criteria)
        {
            foreach (StatusEffect effect in ActiveStatusEffects.Where(criteria).ToList())
                RemoveStatusEffect(effect);
        }

        private void RemoveStatusEffect(StatusEffect effect)
        {
            ActiveStatusEffects.Remove(effect);
            _statusEffectTriggers.Remove(effect);
            foreach (Card card in Game.AllCards.Where(c => c.MadeTargetBy == effect))
            {
                card.MadeTargetBy = null;
                card.MaximumHitPoints = card.HitPoints = card.Definition.Hitpoints;
            }
            Say("Status effect ends: " + effect.Description + ".");
        }

        // A status effect acts on damage: the change it makes, then one use of it is spent.
        internal void ApplyStatusEffect(StatusEffect effect, DealDamageAction dd)
        {
            switch (effect)
            {
                case IncreaseDamageStatusEffect increase:
                    ExhaustCoroutine(IncreaseDamage(dd, increase.Amount, null));
                    break;
                case ReduceDamageStatusEffect reduce:
                    ExhaustCoroutine(ReduceDamage(dd, reduce.Amount, null, null));
                    break;
                case ChangeDamageTypeStatusEffect change:
                    ExhaustCoroutine(ChangeDamageType(dd, change.DamageType, null));
                    break;
                case MakeDamageIrreducibleStatusEffect _:
                    ExhaustCoroutine(MakeDamageIrreducible(dd, null));
                    break;
                case ImmuneToDamageStatusEffect _:
                case CannotDealDamageStatusEffect _:
                    ExhaustCoroutine(CancelAction(dd, true, true, null, true, null));
                    break;
                case RedirectDamageStatusEffect redirect:
                    if (redirect.RedirectTarget != null)
                        ExhaustCoroutine(RedirectDamage(dd, redirect.RedirectTarget, false, null));
                    else
                    {
                        HeroTurnTakerController chooser = FindCardController(effect.CardSource)?.HeroTurnTakerController;
                        ExhaustCoroutine(SelectTargetAndRedirectDamage(chooser, c => redirect.RedirectableTargets.Matches(c), dd, true, null, null));
                    }
                    break;
                case OnDealDamageStatusEffect onDealDamage:
                    CardController target = FindCardController(onDealDamage.CardWithMethod);
                    var method = target.GetType().GetMethod(onDealDamage.MethodToExecute);
                    HeroTurnTaker hero = onDealDamage.DecisionMaker?.ToHero() ?? onDealDamage.CardWithMethod.Owner.ToHero();
                    ExhaustCoroutine((IEnumerator)method.Invoke(target, new object[] { dd, hero, effect, onDealDamage.PowerNumerals }));
                    break;
            }
            if (effect.NumberOfUses.HasValue)
            {
                effect.NumberOfUses--;
                if (effect.NumberOfUses <= 0)
                    RemoveStatusEffect(effect);
            }
        }
    }
}
