/*
 * Supplies the two outcomes of a show card, each run as an engine coroutine. On success, the hero
 * who destroyed the ticket first searches their own deck for an Equipment card to take into hand,
 * and only after that move finishes do the other heroes draw. On failure, every active hero picks
 * one of two discard options for themselves. Each step is yielded through StartCoroutine when
 * Unity coroutines are in use and exhausted in place otherwise, so every step completes before the
 * next one starts.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.AlesiaCircus
{
	class VELRIVEX_AlesiasWitchingHourCardController : VELRIVEX_ShowCardController
	{
		public VELRIVEX_AlesiasWitchingHourCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
        public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
        {
            //Heroes Succeeded:
            //- The player who destroyed this ticket
            //  may reveal an Equipment card from deck and put it into hand.
			IEnumerator searchForEquipment = GameController.SelectCardFromLocationAndMoveIt(heroThatDestroyedTicket, heroThatDestroyedTicket.TurnTaker.Deck, new LinqCardCriteria(ci=>GameController.IsEquipment(ci), null, true), new MoveCardDestination[] { new MoveCardDestination(heroThatDestroyedTicket.HeroTurnTaker.Hand) }, cardSource: GetCardSource());
			if(UseUnityCoroutines) {
				yield return GameController.StartCoroutine(searchForEquipment);
			} else {
				GameController.ExhaustCoroutine(searchForEquipment);
			}

            //- Each other player draws a card.
			IEnumerator everyoneElseDraws = GameController.DrawCard(DecisionMaker, new LinqTurnTakerCriteria((tt) => tt.IsHero && !(tt == heroThatDestroyedTicket.TurnTaker)), cardSource: GetCardSource());
			if(UseUnityCoroutines) {
				yield return GameController.StartCoroutine(everyoneElseDraws);
			} else {
				GameController.ExhaustCoroutine(everyoneElseDraws);
			}
        }

        public override IEnumerator HeroesFailedShow()
        {
            //Heroes Failed: Heroes choose 1:
            // discard equipment card or discard 2 cards.
            Func<HeroTurnTakerController, IEnumerable<Function>> functions = (httc) => new[]{
                new Function(httc, "Discard equipment card", SelectionType.DiscardCard, () => SelectAndDiscardCards(httc, 1, false, null, null, false, null, null, new LinqCardCriteria((c)=>GameController.IsEquipment(c))), httc.HeroTurnTaker.Hand.Cards.Count( c=>GameController.IsEquipment( c ) ) >= 1),
                new Function(httc, "Discard 2 cards", SelectionType.DiscardCard, () => SelectAndDiscardCards(httc, 2))
            };
            // Incapacitated or out-of-game heroes are skipped, so they make no choice and discard
            // nothing.
            Func<HeroTurnTakerController, bool> includeHeroTurnTaker = (HeroTurnTakerController h) => h.IsHero && !h.HeroTurnTaker.IsIncapacitatedOrOutOfGame;

            IEnumerator chooseAndDiscard = base.EachPlayerSelectsFunction(
                                                includeHeroTurnTaker, 
                                                functions);
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(chooseAndDiscard);
            } else {
                GameController.ExhaustCoroutine(chooseAndDiscard);
            }
        }
    }
}
