using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Escarlata
{
    /// <summary>
    /// Passion card: playing it heals and may trigger its passion text. The passion text can also
    /// be started by other effects.
    /// </summary>
    internal class VELRIVEX_RekindledResolveCardController : VELRIVEX_PassionCardController
    {

        public VELRIVEX_RekindledResolveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Draws 2 for whichever hero uses the passion text, which need not be this card's owner.
        /// The other parameters are not used here.
        /// </summary>
        public override IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null, bool FromFiredancerPower = false)
        {
            IEnumerator drawTwoCards = base.GameController.DrawCards(HeroUsingPassionText, 2, false, false, null, true, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawTwoCards);
            }
            else
            {
                GameController.ExhaustCoroutine(drawTwoCards);
            }
        }

        public override IEnumerator Play()
        {
            // The heal comes before the discard, so it happens even if the player discards
            // nothing.
            IEnumerator regainTwoHP = GameController.GainHP(CharacterCard, 2, null, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(regainTwoHP);
            }
            else
            {
                GameController.ExhaustCoroutine(regainTwoHP);
            }

            List<DiscardCardAction> discardForPassionText = new List<DiscardCardAction>();
            // The discard is optional. The result list tells the code whether the passion text
            // should follow.
            IEnumerator selectAndDiscard = GameController.SelectAndDiscardCard(this.DecisionMaker, true, null, discardForPassionText, SelectionType.DiscardCard, null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDiscard);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDiscard);
            }

            if (DidDiscardCards(discardForPassionText, null, false))
            {
                // The passion text starts only after a real discard, and this card's owner is the
                // one using it.
                IEnumerator beginPassiontext = InitiatePassionText(HeroTurnTakerController, null, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(beginPassiontext);
                }
                else
                {
                    GameController.ExhaustCoroutine(beginPassiontext);
                }
            }
            yield break;
        }

    }
}
