/*
 * Provides a card that supplies the spade and club suits and has one power. The power has the
 * hero's character card deal projectile damage. It then lets another hero's player discard a card
 * and, if a card was discarded, has that hero play a card from hand. The discard step records the
 * chosen hero and the discard in local lists that the play step reads, so the two steps must run
 * in this order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_BowTieCardController : SuitProviderCardController
    {
        public VELRIVEX_BowTieCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, new string[] { "{spade}", "{club}" })
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Numeral 0 (default 1) is both the target count and the required count, and numeral 1
            // (default 2) is the amount, so by default it deals 2 projectile damage to 1 target.
            int powerNumber = GetPowerNumeral(0, 1);
            int powerNumber2 = GetPowerNumeral(1, 2);
            IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(base.GameController, base.CharacterCard), powerNumber2, DamageType.Projectile, powerNumber, false, powerNumber, cardSource: GetCardSource());
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealDamage);
            }
            List<SelectTurnTakerDecision> playerChosenAction = new List<SelectTurnTakerDecision>();
            List<DiscardCardAction> playerDiscardAction = new List<DiscardCardAction>();
            // The criteria excludes the power user's own turn taker, so only other heroes can be
            // picked.
            IEnumerator selectHeroToDiscard = base.GameController.SelectHeroToDiscardCard(DecisionMaker, true, true, false, new LinqTurnTakerCriteria(tt => tt != DecisionMaker.TurnTaker), null, playerChosenAction, playerDiscardAction, null, SelectionType.DiscardCard, GetCardSource());
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectHeroToDiscard);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectHeroToDiscard);
            }
            if (base.DidDiscardCards(playerDiscardAction))
            { 
                // The hero who plays is the one stored in the first turn-taker decision from the
                // discard step.
                IEnumerator playCard = base.GameController.SelectAndPlayCardFromHand(base.GameController.FindHeroTurnTakerController(playerChosenAction.FirstOrDefault().SelectedTurnTaker.ToHero()), false, null, null, false, false, true, GetCardSource());
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(playCard);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(playCard);
                }
            }
            yield break;
        }
    }
}
