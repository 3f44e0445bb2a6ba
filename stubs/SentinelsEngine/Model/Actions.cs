// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: game actions, the records that triggers see.
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;

namespace Handelabra.Sentinels.Engine.Model
{
    public abstract class GameAction
    {
        protected GameAction(CardSource cardSource)
        {
            CardSource = cardSource;
        }

        public CardSource CardSource { get; internal set; }
        public bool IsCancelled { get; internal set; }
        public bool IsPrevented { get; internal set; }
        internal bool Performed { get; set; }
        public bool IsSuccessful => Performed && !IsCancelled;
    }

    public class DealDamageAction : GameAction
    {
        private readonly Func<Card, int?> _amountFunction;

        public DealDamageAction(CardSource cardSource, DamageSource damageSource, Card target, int amount, DamageType damageType, bool isIrreducible = false, bool? isCounterDamage = null, Card originalTarget = null, Func<DealDamageAction, IEnumerable<Card>> targetsAllowed = null, bool ignoreBattleZone = false)
            : base(cardSource)
        {
            DamageSource = damageSource;
            Target = target;
            OriginalTarget = target;
            Amount = amount;
            OriginalAmount = amount;
            DamageType = damageType;
            OriginalDamageType = damageType;
            IsIrreducible = isIrreducible;
            IsCounterDamage = isCounterDamage == true;
        }

        public DealDamageAction(CardSource cardSource, DamageSource damageSource, Card target, Func<Card, int?> amount, DamageType damageType, bool isIrreducible = false)
            : this(cardSource, damageSource, target, 0, damageType, isIrreducible)
        {
            _amountFunction = amount;
        }

        internal int AmountFor(Card target) => _amountFunction != null ? _amountFunction(target) ?? 0 : OriginalAmount;

        public DamageSource DamageSource { get; internal set; }
        public Card Target { get; internal set; }
        public Card OriginalTarget { get; internal set; }
        public int Amount { get; internal set; }
        public int OriginalAmount { get; internal set; }
        public DamageType DamageType { get; internal set; }
        public DamageType OriginalDamageType { get; }
        public bool IsIrreducible { get; internal set; }
        public bool IsCounterDamage { get; }
        public bool IsRedirectable { get; internal set; } = true;
        public bool DidDestroyTarget { get; internal set; }
        internal bool Dealt { get; set; }
        // Damage is dealt when it is neither cancelled nor prevented and is above 0; this reads the same before and after the damage.
        public bool DidDealDamage => !IsCancelled && !IsPrevented && Amount > 0 && (Dealt || !Performed);

        internal DealDamageAction CopyFor(Card target, CardSource cardSource)
        {
            var copy = new DealDamageAction(cardSource ?? CardSource, DamageSource, target, AmountFor(target), DamageType, IsIrreducible);
            return copy;
        }

        public override string ToString() => DamageSource + " deals " + Target?.Title + " " + Amount + " " + DamageType + " damage";
    }

    public class GainHPAction : GameAction
    {
        internal GainHPAction(CardSource cardSource, Card hpGainer, int amount) : base(cardSource)
        {
            HpGainer = hpGainer;
            Amount = amount;
        }

        public Card HpGainer { get; }
        public int Amount { get; internal set; }
        public int AmountActuallyGained { get; internal set; }
    }

    public class PlayCardAction : GameAction
    {
        internal PlayCardAction(CardSource cardSource, TurnTakerController turnTakerController, Card cardToPlay, bool isPutIntoPlay, TurnTaker responsibleTurnTaker) : base(cardSource)
        {
            TurnTakerController = turnTakerController;
            CardToPlay = cardToPlay;
            IsPutIntoPlay = isPutIntoPlay;
            ResponsibleTurnTaker = responsibleTurnTaker;
        }

        public TurnTakerController TurnTakerController { get; }
        public Card CardToPlay { get; }
        public bool IsPutIntoPlay { get; }
        public TurnTaker ResponsibleTurnTaker { get; }
        public bool WasCardPlayed { get; internal set; }
        public Location Origin { get; internal set; }
    }

    public class CardEntersPlayAction : GameAction
    {
        internal CardEntersPlayAction(CardSource cardSource, Card card, bool isPutIntoPlay) : base(cardSource)
        {
            CardEnteringPlay = card;
            IsPutIntoPlay = isPutIntoPlay;
        }

        public Card CardEnteringPlay { get; }
        public bool IsPutIntoPlay { get; }
    }

    public class CompletedCardPlayAction : GameAction
    {
        internal CompletedCardPlayAction(CardSource cardSource, PlayCardAction playCardAction) : base(cardSource)
        {
            PlayCardAction = playCardAction;
        }

        public PlayCardAction PlayCardAction { get; }
        public Card CardPlayed => PlayCardAction.CardToPlay;
    }

    public class MoveCardAction : GameAction
    {
        internal MoveCardAction(CardSource cardSource, TurnTakerController decisionMaker, Card cardToMove, Location destination, bool toBottom) : base(cardSource)
        {
            TurnTakerController = decisionMaker;
            CardToMove = cardToMove;
            Origin = cardToMove.Location;
            Destination = destination;
            ToBottom = toBottom;
        }

        public TurnTakerController TurnTakerController { get; }
        public Card CardToMove { get; }
        public Location Origin { get; }
        public Location Destination { get; internal set; }
        public bool ToBottom { get; }
        public bool IsDiscard { get; internal set; }
        internal bool FlipFaceDown { get; set; }
        internal BulkMoveCardsAction BulkMove { get; set; }
    }

    public class DiscardCardAction : MoveCardAction
    {
        internal DiscardCardAction(CardSource cardSource, HeroTurnTakerController hero, Card card, Location trash) : base(cardSource, hero, card, trash, false)
        {
            HeroTurnTakerController = hero;
            IsDiscard = true;
        }

        public HeroTurnTakerController HeroTurnTakerController { get; }
    }

    public class BulkMoveCardsAction : GameAction
    {
        internal BulkMoveCardsAction(CardSource cardSource, IEnumerable<Card> cards, Location destination) : base(cardSource)
        {
            CardsToMove = cards.ToList();
            Destination = destination;
        }

        public List<Card> CardsToMove { get; }
        public Location Destination { get; }
    }

    public class DrawCardAction : GameAction
    {
        internal DrawCardAction(CardSource cardSource, HeroTurnTaker hero) : base(cardSource)
        {
            HeroTurnTaker = hero;
        }

        public HeroTurnTaker HeroTurnTaker { get; }
        public Card DrawnCard { get; internal set; }
        public bool DidDrawCard => DrawnCard != null;
    }

    public class DestroyCardAction : GameAction
    {
        internal DestroyCardAction(CardSource cardSource, CardController cardToDestroy, GameAction actionSource, DealDamageAction dealDamageAction, TurnTakerController responsible) : base(cardSource)
        {
            CardToDestroy = cardToDestroy;
            ActionSource = actionSource;
            DealDamageAction = dealDamageAction;
            ResponsibleTurnTakerController = responsible;
        }

        public CardController CardToDestroy { get; }
        public GameAction ActionSource { get; }
        public DealDamageAction DealDamageAction { get; }
        public TurnTakerController ResponsibleTurnTakerController { get; }
        public bool WasCardDestroyed { get; internal set; }
    }

    public class UsePowerAction : GameAction
    {
        internal UsePowerAction(CardSource cardSource, Power power, HeroTurnTakerController heroUsingPower) : base(cardSource)
        {
            Power = power;
            HeroUsingPower = heroUsingPower;
        }

        public Power Power { get; }
        public HeroTurnTakerController HeroUsingPower { get; }
    }

    public class ActivateAbilityAction : GameAction
    {
        internal ActivateAbilityAction(CardSource cardSource, ActivatableAbility ability) : base(cardSource)
        {
            ActivatableAbility = ability;
        }

        public ActivatableAbility ActivatableAbility { get; }
    }

    public class SwitchCardsAction : GameAction
    {
        internal SwitchCardsAction(CardSource cardSource, Card first, Card second) : base(cardSource)
        {
            FirstCard = first;
            SecondCard = second;
        }

        public Card FirstCard { get; }
        public Card SecondCard { get; }
    }

    public class FlipCardAction : GameAction
    {
        internal FlipCardAction(CardSource cardSource, CardController cardToFlip) : base(cardSource)
        {
            CardToFlip = cardToFlip;
        }

        public CardController CardToFlip { get; }
    }

    public class CancelAction : GameAction
    {
        internal CancelAction(CardSource cardSource, GameAction actionToCancel, bool isPreventEffect) : base(cardSource)
        {
            ActionToCancel = actionToCancel;
            IsPreventEffect = isPreventEffect;
        }

        public GameAction ActionToCancel { get; }
        public bool IsPreventEffect { get; }
    }

    public class PhaseChangeAction : GameAction
    {
        internal PhaseChangeAction(CardSource cardSource, TurnPhase fromPhase, TurnPhase toPhase) : base(cardSource)
        {
            FromPhase = fromPhase;
            ToPhase = toPhase;
        }

        public TurnPhase FromPhase { get; }
        public TurnPhase ToPhase { get; }
    }

    public class RevealCardsAction : GameAction
    {
        internal RevealCardsAction(CardSource cardSource, Location source) : base(cardSource)
        {
            SearchLocation = source;
        }

        public Location SearchLocation { get; }
        public List<Card> RevealedCards { get; } = new List<Card>();
        public List<Card> MatchingCards { get; } = new List<Card>();
        public bool FoundMatchingCards => MatchingCards.Count > 0;
    }

    public class ModifyTokensAction : GameAction
    {
        internal ModifyTokensAction(CardSource cardSource, TokenPool pool, int amount) : base(cardSource)
        {
            TokenPool = pool;
            Amount = amount;
        }

        public TokenPool TokenPool { get; }
        public int Amount { get; }
    }

    public class MessageAction : GameAction
    {
        internal MessageAction(CardSource cardSource, string message, Priority priority) : base(cardSource)
        {
            Message = message;
            Priority = priority;
        }

        public string Message { get; }
        public Priority Priority { get; }
    }
}
