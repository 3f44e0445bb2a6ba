/*
 * Gives a show card its two outcomes, each a single engine action. Each action is run through
 * StartCoroutine when Unity coroutines are in use and exhausted in place otherwise.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.AlesiaCircus
{
	class VELRIVEX_SampleShowCardController : VELRIVEX_ShowCardController
    {
		public VELRIVEX_SampleShowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
        public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
        {
            //Heroes Succeeded: The last hero to destroy a ticket draws 3 cards.
            IEnumerator drawThreeCards = GameController.DrawCards(heroThatDestroyedTicket, 3);
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(drawThreeCards);
            } else {
                GameController.ExhaustCoroutine(drawThreeCards);
            }
        }

        public override IEnumerator HeroesFailedShow()
        {
            //Heroes Failed: All hero targets take 3 Psychic damage.
            IEnumerator damageAllHeroes = DealDamage(this.Card, (c) => c.IsHero, 3, DamageType.Psychic);
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(damageAllHeroes);
            } else {
                GameController.ExhaustCoroutine(damageAllHeroes);
            }
        }
    }
}
