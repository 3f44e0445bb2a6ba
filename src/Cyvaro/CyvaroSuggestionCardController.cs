/*
 * A base for cards that attach next to another player's hero character target and react to damage
 * involving that hero. DeterminePlayLocation chooses the hero. AddTriggers watches each damage
 * action that hits or comes from that hero, depending on TriggerOnIncomingDamage. After such
 * damage, AddStatusEffect asks the decision maker whether to destroy this card. If they say yes,
 * AddSuggestionStatusEffect runs as part of that destruction. Subclasses supply the flag, the
 * trigger type and the effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class CyvaroSuggestionCardController : SuitUserCardController
    {
        public CyvaroSuggestionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            AllowFastCoroutinesDuringPretend = false;
            RunModifyDamageAmountSimulationForThisCard = false;
        }

        /// <summary>
        /// The trigger in AddTriggers reads this flag: true reacts when the attached hero is dealt
        /// damage, false when that hero is the damage source. The private setter keeps it false
        /// unless a subclass overrides the getter.
        /// </summary>
        protected virtual bool TriggerOnIncomingDamage { get; private set; }

        protected virtual TriggerType MyTriggerType { get; private set; }

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // The owner check means the card can never be placed next to its own decision maker's
            // hero.
            IEnumerator selectMoveLocation = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget && c.IsHeroCharacterCard && c.Owner != DecisionMaker.TurnTaker, "hero character"), storedResults, isPutIntoPlay, decisionSources);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectMoveLocation);
            }
            else
            {
                GameController.ExhaustCoroutine(selectMoveLocation);
            }
        }

        public override void AddTriggers()
        {
            // It runs after the damage resolves, so a yes/no offer only ever follows damage that
            // actually happened.
            AddTrigger((DealDamageAction dda) => (TriggerOnIncomingDamage && dda.Target == GetCardThisCardIsNextTo()) || (!TriggerOnIncomingDamage && dda.DamageSource.Card == GetCardThisCardIsNextTo()), AddStatusEffect, MyTriggerType, TriggerTiming.After);
        }

        private IEnumerator AddStatusEffect(DealDamageAction dealDamage)
        {
            List<YesNoCardDecision> storedResults = new List<YesNoCardDecision>();
            IEnumerator willAddStatus = GameController.MakeYesNoCardDecision(DecisionMaker, SelectionType.AddStatusEffect, Card, dealDamage, storedResults);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(willAddStatus);
            }
            else
            {
                GameController.ExhaustCoroutine(willAddStatus);
            }
            if (DidPlayerAnswerYes(storedResults))
            {
                // The effect is registered only around this one destruction and removed right
                // after it. Destroying the card any other way never applies the effect.
                Func<GameAction, IEnumerator> action = AddBeforeDestroyAction(AddSuggestionStatusEffect);
                IEnumerator destroyThisCard = GameController.DestroyCard(DecisionMaker, Card, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyThisCard);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyThisCard);
                }
                RemoveDestroyAction(BeforeOrAfter.Before, action);
            }
        }

        /// <summary>
        /// By default there is no effect. Subclasses override this to add the actual status effect.
        /// </summary>
        protected virtual IEnumerator AddSuggestionStatusEffect(GameAction gameAction)
        {
            yield return null;
        }
    }
}
