/*
 * Sets up La Nocturna's side at game start by playing VELRIVEX_TheShadowVeil, shuffling the deck,
 * then playing from the top of the VELRIVEX_CriminalDeck sub-deck. Each step runs to completion
 * before the next, either yielded as a Unity coroutine or exhausted synchronously, so the three
 * actions happen strictly in that order.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.LaNocturna
{
    public class LaNocturnaTurnTakerController : TurnTakerController
    {
        public LaNocturnaTurnTakerController(TurnTaker turnTaker, GameController gameController)
            : base(turnTaker, gameController)
        {
        }


        public override IEnumerator StartGame()
        {
            Card theShadowVeil = TurnTaker.GetCardByIdentifier("VELRIVEX_TheShadowVeil");

            // Building these enumerators does nothing yet, so the shuffle cannot start until The
            // Shadow Veil is in play.
            IEnumerator playShadowVeil = GameController.PlayCard(this, theShadowVeil, true, cardSource: new CardSource(CharacterCardController));
            IEnumerator shuffle = GameController.ShuffleLocation(TurnTaker.Deck, cardSource: new CardSource(CharacterCardController));

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playShadowVeil);
                yield return GameController.StartCoroutine(shuffle);
            }
            else
            {
                GameController.ExhaustCoroutine(playShadowVeil);
                GameController.ExhaustCoroutine(shuffle);
            }

            IEnumerator playCriminals = GameController.PlayTopCardOfLocation(this, TurnTaker.FindSubDeck("VELRIVEX_CriminalDeck"), false, GameController.Game.H);

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(playCriminals);
            else
                GameController.ExhaustCoroutine(playCriminals);



        }
    }
}
