/*
 * Base for these environment cards: holds a shared test for heroes whose play area contains a card
 * titled "Ticket", and a coroutine that hands this card to a hero as an earned ticket. Each engine
 * call is run with the same two-way pattern: under Unity it is started and yielded until done,
 * otherwise it is exhausted at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
    internal class VELRIVEX_AlesiaCardController : CardController
    {

        /// <summary>
        /// True for a hero turn taker with at least one card titled "Ticket" in its play area; it
        /// matches on the title only.
        /// </summary>
        protected readonly Func<TurnTaker, bool> HeroesWithTickets = (TurnTaker tt) => tt.IsHero && tt.PlayArea.Cards.Any(c => c.Title == "Ticket");

        public VELRIVEX_AlesiaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Moves this card into the given hero's play area, then posts a high-priority message
        /// naming the hero. The move finishes before the message is sent.
        /// </summary>
        protected IEnumerator EarnTicket(HeroTurnTaker player)
        {
            IEnumerator getThisCard = base.GameController.MoveCard(base.TurnTakerController, base.Card, player.PlayArea, false, false, false, null, false, null, null, null, false, true, null, false, false, false, false, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(getThisCard);
            }
            else
            {
                base.GameController.ExhaustCoroutine(getThisCard);
            }

            IEnumerator showMessage = base.GameController.SendMessageAction(player.Name + " earned a ticket!", Priority.High, base.GetCardSource(null), new Card[] { base.Card }, false);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(showMessage);

            }
            else
            {
                base.GameController.ExhaustCoroutine(showMessage);
            }

            yield break;
        }

    }
}
