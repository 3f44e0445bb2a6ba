/*
 * Goes next to another player's hero character and pulls damage aimed at hero targets onto that
 * hero. It is destroyed at the start of its owner's turn, or when that hero leaves play. On
 * destruction it draws two cards for that hero's player, but only while spade is active.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_DivertAttentionCardController : SuitUserCardController
    {
        public VELRIVEX_DivertAttentionCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        protected override List<string> SuitsUsed => new List<string> { SPADE };

        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // The chosen card must be a hero character target owned by someone other than the
            // deciding player, so the owner cannot place it on their own hero.
            IEnumerator selectMoveLocation = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((c) => c.IsTarget && c.IsHeroCharacterCard && c.Owner != DecisionMaker.TurnTaker, "hero character"), storedResults, isPutIntoPlay, decisionSources);
            // Each nested step runs through the engine: it is yielded as a coroutine when Unity
            // coroutines are in use, and otherwise run to completion at once.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectMoveLocation);
            }
            else
            {
                GameController.ExhaustCoroutine(selectMoveLocation);
            }
            yield break;
        }
        public override void AddTriggers()
        {
            //redirect damage dealt to hero targets to the hero this card is next to
            AddRedirectDamageTrigger((DealDamageAction d) => d.Target.IsHero && d.Target.IsTarget, () => GetCardThisCardIsNextTo());
            //"At the start of your turn, destroy this card."
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroySelf);
            //"When this card is destroyed, if {SpadeSuit} is active, draw 2 cards. "
            AddWhenDestroyedTrigger((DestroyCardAction dca) => DrawTwoCards(), TriggerType.DrawCard);

            //When the target this card is next to leaves play, destroy this card
            AddIfTheTargetThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();

        }

        private IEnumerator DrawTwoCards()
        {
            // Spade is checked at the moment of destruction, not when the card entered play.
            if(HasSpade)
            {
                // The drawing player is found from the owner of the card this one is next to, so
                // the draw depends on that card still being found at this point.
                IEnumerator drawCards = DrawCards(GameController.FindHeroTurnTakerController(GetCardThisCardIsNextTo().Owner.ToHero()), 2);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(drawCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(drawCards);
                }
                yield break;
            } else
            {
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(DoNothing());
                }
                else
                {
                    GameController.ExhaustCoroutine(DoNothing());
                }
                yield break;
            }
        }
    }
}
