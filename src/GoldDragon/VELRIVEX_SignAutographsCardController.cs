/*
 * When IsDragon is false, draws 2 cards, gives the next damage dealt by Gold Dragon's character
 * +1, then lets this player play a card from hand; when IsDragon is true play ends at once. The
 * card's status text shows which of the two cases applies.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_SignAutographsCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_SignAutographsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(() =>
            {
                if (IsDragon)
                    return "Gold Dragon is in his Dragon form. This card will have no effect.";
                return "This card's effects are available.";
            });
        }

        public override IEnumerator Play()
        {
            if (this.IsDragon)
            {
                DoNothing();
                yield break;
            }
            IEnumerator drawCards = DrawCards(HeroTurnTakerController, 2);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(drawCards);
            else
                GameController.ExhaustCoroutine(drawCards);

            // Added before the play step, so the +1 is already in place for any damage from the
            // character caused by the card played from hand.
            IncreaseDamageStatusEffect damageStatusEffect = new IncreaseDamageStatusEffect(1);
            damageStatusEffect.SourceCriteria.IsSpecificCard = CharacterCard;
            // One use: the first damage from the character uses it up, e.g. a 2 becomes 3 and the
            // following hit is not raised.
            damageStatusEffect.NumberOfUses = 1;
            IEnumerator boostDamage = AddStatusEffect(damageStatusEffect);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(boostDamage);
            else
                GameController.ExhaustCoroutine(boostDamage);

            IEnumerator playCard = SelectAndPlayCardFromHand(HeroTurnTakerController);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(playCard);
            else
                GameController.ExhaustCoroutine(playCard);

            yield break;
        }
    }
}
