/*
 * Plays a contest card that grants a ticket at once: FindHeroWithFewestCardsInPlay collects a turn
 * taker, which is then passed to EarnTicket as a hero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
    class VELRIVEX_SampleContestCardController : VELRIVEX_AlesiaCardController
    {
		public VELRIVEX_SampleContestCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
        {
            List<TurnTaker> selectHeroResults = new List<TurnTaker>();
            IEnumerator selectHero = FindHeroWithFewestCardsInPlay(selectHeroResults);
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(selectHero);
            } else {
                GameController.ExhaustCoroutine(selectHero);
            }

            // First() needs the search to have added at least one turn taker. If it added several,
            // only the first one earns the ticket.
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(EarnTicket(selectHeroResults.First().ToHero()));
            } else {
                GameController.ExhaustCoroutine(EarnTicket(selectHeroResults.First().ToHero()));
            }
        }
    }
}
