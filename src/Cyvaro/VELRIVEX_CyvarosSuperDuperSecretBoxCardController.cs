/*
 * Uses the heart suit as a card that, when played, has each hero player in turn choose between two
 * options. The first option sends the player's whole hand into their deck, shuffles it, and draws
 * one card for each card that was actually moved. The second option does nothing. GenerateOptions
 * builds the two choices for each player, and ReturnCards carries out the first one.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.Cyvaro
{
    internal class VELRIVEX_CyvarosSuperDuperSecretBoxCardController : SuitUserCardController
    {
        public VELRIVEX_CyvarosSuperDuperSecretBoxCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Heart is the only suit this card declares.
        /// </summary>
        protected override List<string> SuitsUsed { get => new List<string>() { HEART }; }

        public override IEnumerator Play()
        {
            // Every hero player is eligible to choose.
            System.Func<HeroTurnTakerController, bool> selectable = (HeroTurnTakerController h) => true;
            IEnumerator showOptions = EachPlayerSelectsFunction(
                selectable,
                GenerateOptions,
                null,
                null,
                null,
                true,
                true
                );
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(showOptions); }
            else { GameController.ExhaustCoroutine(showOptions); }
        }

        private IEnumerable<Function> GenerateOptions(HeroTurnTakerController player)
        {
            // The return option receives the player's HasCardsInHand flag as its condition. The
            // do-nothing option has no condition.
            List<Function> functions = new List<Function>
            {
                new Function(DecisionMaker, "Return your hand to your deck and draw that many cards.", SelectionType.MoveCardToDrawPile, () => ReturnCards(player), player.HeroTurnTaker.HasCardsInHand),
                new Function(DecisionMaker, "Do nothing.", SelectionType.None, () => DoNothing())
            };
            return functions;
        }

        private IEnumerator ReturnCards(HeroTurnTakerController player)
        {
            List<MoveCardAction> moveCardResults = new List<MoveCardAction>();
            // All hand cards are moved to the player's own deck, and moveCardResults records each
            // move so that the draw count can be taken from it.
            IEnumerator moveEntireHand = GameController.MoveCards(player, player.HeroTurnTaker.Hand.Cards, player.HeroTurnTaker.Deck, false, false, true, null, false, false, moveCardResults, GetCardSource());
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(moveEntireHand); }
            else { GameController.ExhaustCoroutine(moveEntireHand); }

            IEnumerator shuffleDeck = GameController.ShuffleLocation(player.HeroTurnTaker.Deck, null, GetCardSource());
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(shuffleDeck); }
            else { GameController.ExhaustCoroutine(shuffleDeck); }

            // The draw count is the number of cards actually moved, not the original hand size.
            // For example, if four cards were in hand and one move failed, three cards are drawn.
            IEnumerator drawXCards = DrawCards(
                player,
                GetNumberOfCardsMoved(moveCardResults)
                );
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(drawXCards); }
            else { GameController.ExhaustCoroutine(drawXCards); }

            if (this.HasHeart)
            {
                IEnumerator showMessage = GameController.SendMessageAction(
                    "Hero variant swapping not supported yet. Sorry about that!",
                    Priority.High,
                    GetCardSource()
                    );
                if (UseUnityCoroutines) { yield return GameController.StartCoroutine(showMessage); }
                else { GameController.ExhaustCoroutine(showMessage); }
            }

            yield break;
        }
    }
}
