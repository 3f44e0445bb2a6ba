/*
 * Resolves the card's play effect in three ordered steps. First every player looks at the top card
 * of their deck and keeps it there or trashes it. Then, only when heart is present, each player
 * may draw a card. Last, the decision maker selects a card from hand to play.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_IsThisYourCardCardController : SuitUserCardController
    {
        public VELRIVEX_IsThisYourCardCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Heart is the only suit this card reads, matching the single HasHeart check in Play.
        /// </summary>
        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>
                {
                    HEART
                };
            }
        }

        public override IEnumerator Play()
        {
            // Each player looks at the top card of their deck, then places it on top or puts it into their trash.
            IEnumerator everyoneSurveils = EachPlayerLooksAtTheTopCardOfTheirDeckThenReplacesItOrDiscardsIt(TurnTakerController);
            // Each step uses the same branch. Under Unity the coroutine is started and yielded;
            // otherwise ExhaustCoroutine drains it synchronously. Either way the step finishes
            // before the next begins.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(everyoneSurveils);
            }
            else
            {
                GameController.ExhaustCoroutine(everyoneSurveils);
            }


            // Heart: 
            // Each player may draw a card.
            if (HasHeart)
            {
                IEnumerator everyoneDraws = EachPlayerDrawsACard();
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(everyoneDraws);
                }
                else
                {
                    GameController.ExhaustCoroutine(everyoneDraws);
                }
            }

            // play a card
            IEnumerator playACard = SelectAndPlayCardFromHand(DecisionMaker);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playACard);
            }
            else
            {
                GameController.ExhaustCoroutine(playACard);
            }
        }

    }
}
