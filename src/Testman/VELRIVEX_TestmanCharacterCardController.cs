/*
 * A hero character card whose power lets the player play a card from hand. Its incapacitated
 * abilities yield once and do nothing.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Testman
{
    public class VELRIVEX_TestmanCharacterCardController : HeroCharacterCardController
    {
        public VELRIVEX_TestmanCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            yield return null;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // The card is played under this power's card source, and the trick-shot check reads
            // that source through PowerSource.
            IEnumerator playCard = GameController.SelectAndPlayCardFromHand(DecisionMaker, true, null, null, false, false, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playCard);
            }
            else
            {
                GameController.ExhaustCoroutine(playCard);
            }
        }
    }
}
