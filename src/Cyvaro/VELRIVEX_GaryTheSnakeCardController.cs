/*
 * Rewards Religalia powers by letting players draw, and can return itself from the trash. While in
 * the trash, it watches for Religalia cards being played and may play itself again if no card with
 * its identifier is in its owner's play area. In play, the first power this hero uses on a
 * Religalia card while the flag is clear lets players draw according to which of heart and spade
 * are active. The response then sets the flag, and leaving play clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_GaryTheSnakeCardController : SuitUserCardController
    {
        //==============================================================
        // Flag recording whether this card has already let players draw cards this turn.
        //==============================================================
        public const string DRAWNCARDS_KEY = "GaryDrawHasTriggeredThisTurn";

        public VELRIVEX_GaryTheSnakeCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            //Show whether the card has already let players draw cards this turn.
            SpecialStringMaker.ShowHasBeenUsedThisTurn(DRAWNCARDS_KEY, "{0} has already let players draw cards this turn.", "{0} has not yet let players draw cards this turn.");
        }

        /// <summary>
        /// Only heart and spade change this card's effect, so the status text reports just these
        /// two.
        /// </summary>
        protected override List<string> SuitsUsed => new List<string> { HEART, SPADE };

        public override void AddStartOfGameTriggers()
        {
            // Start-of-game triggers are registered from the start, and the out-of-play flag lets
            // this one fire while the card sits in the trash. It needs a real play, not a
            // put-into-play, and the identifier check stops it when a card with the same
            // identifier is already in the play area.
            AddTrigger((CardEntersPlayAction p) => p.IsSuccessful && !p.IsPutIntoPlay && GameController.DoesCardContainKeyword(p.CardEnteringPlay, "religalia") && Card.Location.IsTrash && !TurnTaker.PlayArea.Cards.Any((Card c) => c.Identifier == Card.Identifier), (CardEntersPlayAction d) => PlayFromTrashResponse(), new TriggerType[]
            {
                TriggerType.PlayCard,
                TriggerType.HiddenLast
            }, TriggerTiming.After, isConditional: true, isActionOptional: true, isOutOfPlayTrigger: true);
        }
        private IEnumerator PlayFromTrashResponse()
        {
            // Plays this card itself, with the card source set to this card.
            IEnumerator playSelf = GameController.PlayCard(TurnTakerController, Card, true, null, true, null, null, false, null, null, null, false, false, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playSelf);
            }
            else
            {
                GameController.ExhaustCoroutine(playSelf);
            }
            yield break;
        }
        /// <summary>
        /// The draw trigger fires after a power use, only while the flag is clear, only when this
        /// hero uses the power, and only when the power comes from a card with the Religalia
        /// keyword.
        /// </summary>
        public override void AddTriggers()
        {
            //When this hero uses a power on a Religalia card for the first time this turn, players draw cards depending on the active suits.
            AddTrigger((UsePowerAction p) => !IsPropertyTrue(DRAWNCARDS_KEY) && GameController.DoesCardContainKeyword(p.Power.CardSource.Card, "religalia") && p.HeroUsingPower == HeroTurnTakerController, CheckPlayersToDrawCardsResponse, TriggerType.DrawCard, TriggerTiming.After, isActionOptional: true, isOutOfPlayTrigger: true);
            //When this card leaves play, reset the flag.
            AddAfterLeavesPlayAction((GameAction ga) => ResetFlagAfterLeavesPlay(DRAWNCARDS_KEY), TriggerType.HiddenLast);
        }
        public IEnumerator CheckPlayersToDrawCardsResponse(UsePowerAction usePowerAction)
	    {
            // With both suits, every player with a character card draws; spade alone limits
            // drawing to players with an even-HP character card, and heart alone to players with
            // none. For example, a single hero at 15 HP gives 15 % 2 = 1, so that player draws
            // under heart but not under spade.
            if(HasSpade && HasHeart)
	        {
                IEnumerator showMessage = GameController.SendMessageAction(Card.Title + " allows each player to draw a card.", Priority.Low, GetCardSource(), null, true);
                IEnumerator drawCards = EachPlayerDrawsACard((htt) => htt.CharacterCards.Any(), true, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                    yield return GameController.StartCoroutine(drawCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                    GameController.ExhaustCoroutine(drawCards);
                }
            }
            else if(HasSpade)
            {
                IEnumerator showMessage = GameController.SendMessageAction(Card.Title + " allows each player with an even HP hero to draw a card.", Priority.Low, GetCardSource(), null, true);
                IEnumerator drawCards = EachPlayerDrawsACard((htt) => htt.CharacterCards.Any((Card c) => c.HitPoints % 2 == 0), true, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                    yield return GameController.StartCoroutine(drawCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                    GameController.ExhaustCoroutine(drawCards);
                }
            }
            else if (HasHeart)
            {
                IEnumerator showMessage = GameController.SendMessageAction(Card.Title + " allows each player without an even HP hero to draw a card.", Priority.Low, GetCardSource(), null, true);
                IEnumerator drawCards = EachPlayerDrawsACard((htt) => !htt.CharacterCards.Any((Card c) => c.HitPoints % 2 == 0), true, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                    yield return GameController.StartCoroutine(drawCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                    GameController.ExhaustCoroutine(drawCards);
                }
            }
            else
            {
                IEnumerator showMessage = DoNothing();
                IEnumerator drawCards = DoNothing();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                    yield return GameController.StartCoroutine(drawCards);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                    GameController.ExhaustCoroutine(drawCards);
                }
            }
            // The flag is set after every branch, including when neither suit is active, so that
            // use still counts against the flag check.
            SetCardPropertyToTrueIfRealAction(DRAWNCARDS_KEY);
            yield break;
	    }
    }
}
