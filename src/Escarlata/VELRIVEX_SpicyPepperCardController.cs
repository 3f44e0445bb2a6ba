/*
 * Lets Escarlata destroy Spicy Pepper at the start of her turn in exchange for a burst of power.
 * As it is destroyed, she takes Fire damage equal to half her hand, rounded down. She then draws
 * three cards and gains +1 Fire damage against non-heroes until her next turn. The payoff is
 * attached as a before-destroy action only for the duration of that self-destruction.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_SpicyPepperCardController : CardController
    {
        public VELRIVEX_SpicyPepperCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The card shows the hand size because that count sets the self-damage.
            base.SpecialStringMaker.ShowNumberOfCardsAtLocation(this.HeroTurnTaker.Hand);
        }

        public override void AddTriggers()
        {
            // The trigger fires only at the start of this card's own turn taker's turn.
            base.AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyToDrawResponse, new TriggerType[] { TriggerType.DestroySelf, TriggerType.DrawCard, TriggerType.DealDamage, TriggerType.CreateStatusEffect }, null, false);
        }

        private IEnumerator DestroyToDrawResponse(PhaseChangeAction phase)
        {
            // The returned delegate is kept so the exact action can be removed after the
            // destruction.
            Func<GameAction, IEnumerator> action = AddBeforeDestroyAction(this.DamageDrawAndBoost);
            IEnumerator coroutine = base.GameController.DestroyCard(this.DecisionMaker, base.Card, true, null, null, null, null, null, null, null, null, GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(coroutine);
            }
            else
            {
                base.GameController.ExhaustCoroutine(coroutine);
            }
            // Removing the action here means the payoff runs only when the card destroys itself
            // through this trigger. If the card is destroyed any other way, the action is not
            // registered and nothing happens.
            base.RemoveDestroyAction(BeforeOrAfter.Before, action);
            yield break;
        }

        private IEnumerator DamageDrawAndBoost(GameAction action)
        {
            // The amount is the hand size halved and rounded down. It is read while the damage
            // resolves, before the draw below, so 5 cards give 2 damage and 1 card gives 0.
            Func<Card, int?> amountOfDamage = (Card c) => Convert.ToInt32(Math.Floor(this.HeroTurnTaker.NumberOfCardsInHand / 2.0));
            IEnumerator dealSelfDamage = base.DealDamage(base.CharacterCard, (Card c) => c == base.CharacterCard, amountOfDamage, DamageType.Fire, false, false, null, null, null, false, null, null, false, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(dealSelfDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(dealSelfDamage);
            }
            // The three cards are drawn after the damage, so they do not add to it.
            IEnumerator drawThreeCards = base.DrawCards(this.HeroTurnTakerController, 3, false, false, null, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(drawThreeCards);
            }
            else
            {
                base.GameController.ExhaustCoroutine(drawThreeCards);
            }
            // This is the same +1 Fire boost that Heat Modulator's first option gives: from her
            // character card to non-hero targets, until the start of her next turn.
            IncreaseDamageStatusEffect damageStatusEffect = new IncreaseDamageStatusEffect(1);
            damageStatusEffect.SourceCriteria.IsSpecificCard = CharacterCard;
            damageStatusEffect.DamageTypeCriteria.AddType(DamageType.Fire);
            damageStatusEffect.TargetCriteria.IsHero = false;
            damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
            IEnumerator applyDamageBuff = base.AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(applyDamageBuff);
            }
            else
            {
                base.GameController.ExhaustCoroutine(applyDamageBuff);
            }
            yield break;

        }
    }
}
