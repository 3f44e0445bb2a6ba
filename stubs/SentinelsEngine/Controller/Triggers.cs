// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: triggers, and status effects seen as triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public interface ITrigger
    {
        CardController CardController { get; }
        TriggerType[] Types { get; }
        TriggerTiming Timing { get; }
        bool IsStartOfGame { get; }
        bool IsActive { get; }
        bool Matches(GameAction action);
        IEnumerator Respond(GameAction action);
    }

    public class Trigger<T> : ITrigger where T : GameAction
    {
        private readonly Func<T, bool> _criteria;
        private readonly Func<T, IEnumerator> _response;

        internal Trigger(CardController cardController, Func<T, bool> criteria, Func<T, IEnumerator> response, TriggerType[] types, TriggerTiming timing, bool isStartOfGame, bool isOutOfPlay)
        {
            CardController = cardController;
            _criteria = criteria;
            _response = response;
            Types = types ?? new TriggerType[0];
            Timing = timing;
            IsStartOfGame = isStartOfGame;
            IsOutOfPlay = isOutOfPlay;
        }

        public CardController CardController { get; }
        public TriggerType[] Types { get; }
        public TriggerTiming Timing { get; }
        public bool IsStartOfGame { get; }
        public bool IsOutOfPlay { get; }
        public bool IsActive => IsStartOfGame || IsOutOfPlay || CardController.Card.IsInPlayAndHasGameText;
        public bool Matches(GameAction action) => action is T t && _criteria(t);
        public IEnumerator Respond(GameAction action) => _response((T)action);
        public override string ToString() => CardController.Card.Title + " (" + string.Join(", ", Types) + ")";
    }

    // A status effect that acts on damage, looked at as the engine looks at triggers.
    internal class StatusEffectTrigger : ITrigger
    {
        private readonly GameController _gameController;

        internal StatusEffectTrigger(GameController gameController, StatusEffect effect)
        {
            _gameController = gameController;
            Effect = effect;
        }

        internal StatusEffect Effect { get; }
        public CardController CardController => Effect.CardSource != null ? _gameController.FindCardController(Effect.CardSource) : null;
        public bool IsStartOfGame => false;
        public bool IsActive => _gameController.ActiveStatusEffects.Contains(Effect);

        public TriggerType[] Types
        {
            get
            {
                switch (Effect)
                {
                    case ChangeDamageTypeStatusEffect _: return new[] { TriggerType.ChangeDamageType };
                    case MakeDamageIrreducibleStatusEffect _: return new[] { TriggerType.MakeDamageIrreducible };
                    case RedirectDamageStatusEffect _: return new[] { TriggerType.RedirectDamage };
                    case IncreaseDamageStatusEffect _: return new[] { TriggerType.IncreaseDamage };
                    case ReduceDamageStatusEffect _: return new[] { TriggerType.ReduceDamage };
                    case ImmuneToDamageStatusEffect _:
                    case CannotDealDamageStatusEffect _: return new[] { TriggerType.ImmuneToDamage };
                    case OnDealDamageStatusEffect o: return o.TriggerTypes;
                    default: return new TriggerType[0];
                }
            }
        }

        public TriggerTiming Timing => Effect is OnDealDamageStatusEffect o && o.BeforeOrAfter == BeforeOrAfter.After ? TriggerTiming.After : TriggerTiming.Before;

        public bool Matches(GameAction action)
        {
            if (!(action is DealDamageAction dd) || !Effect.MatchesDamage(dd))
                return false;
            if (Effect is OnDealDamageStatusEffect o)
                return o.DamageAmountCriteria.Matches(dd.Amount) && (Timing == TriggerTiming.Before || dd.DidDealDamage);
            if (Effect is RedirectDamageStatusEffect r && r.RedirectTarget != null)
                return r.RedirectTarget != dd.Target && r.RedirectTarget.IsTarget && r.RedirectTarget.IsInPlay;
            return true;
        }

        public IEnumerator Respond(GameAction action)
        {
            _gameController.ApplyStatusEffect(Effect, (DealDamageAction)action);
            yield break;
        }

        public override string ToString() => Effect.Description;
    }
}
