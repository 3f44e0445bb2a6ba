/*
 * Handles a card whose play effect works only while IsDragon is false. It pairs Gold Dragon's
 * character with one other active hero character in play: both regain 2 HP, both of their players
 * draw 2 cards, and damage to the chosen hero is redirected to Gold Dragon's character until the
 * start of this player's next turn. When IsDragon is true, play ends at once and the card's status
 * text says the card has no effect. Each step is a coroutine that runs through Unity when
 * UseUnityCoroutines is set and is otherwise exhausted immediately, so the steps finish in the
 * order written.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;
using System.Linq;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_ExpensiveDinnerCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_ExpensiveDinnerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The special string is a lambda, so IsDragon is read each time the text is shown
            // rather than once at construction.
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

            List<SelectCardDecision> heroChoices = new List<SelectCardDecision>();
            // Candidates exclude this card's own character card and anything out of play or
            // inactive; if nothing ends up selected the list stays empty and every later step is
            // skipped.
            IEnumerator chooseHero = GameController.SelectCardAndStoreResults(HeroTurnTakerController, SelectionType.HeroToPlayCard, new LinqCardCriteria(c => c.IsHeroCharacterCard && c != CharacterCard && c.IsInPlay && c.IsActive), heroChoices, false, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(chooseHero);
            else
                GameController.ExhaustCoroutine(chooseHero);

            if (heroChoices.Count > 0)
            {
                SelectCardDecision heroChoice = heroChoices.FirstOrDefault();
                Card otherHeroCharacter = heroChoice.SelectedCard;
                // The chosen card's owner is looked up through its controller because the draw
                // step below filters by turn taker, not by card.
                HeroTurnTaker otherPlayer = FindCardController(otherHeroCharacter).HeroTurnTaker;

                IEnumerator regainHP_GD = GameController.GainHP(CharacterCard, 2, cardSource: GetCardSource());
                IEnumerator regainHP_Other = GameController.GainHP(otherHeroCharacter, 2, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(regainHP_GD);
                    yield return GameController.StartCoroutine(regainHP_Other);
                }
                else
                {
                    GameController.ExhaustCoroutine(regainHP_GD);
                    GameController.ExhaustCoroutine(regainHP_Other);
                }

                // One call covers both players: each turn taker matching the criteria draws 2, so
                // this player and the chosen hero's player each gain 2 cards.
                IEnumerator drawTwoCards = GameController.DrawCards(new LinqTurnTakerCriteria(tt => tt == HeroTurnTaker || tt == otherPlayer), 2, cardSource: this.GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(drawTwoCards);
                else
                    GameController.ExhaustCoroutine(drawTwoCards);

                // Added last, after the healing and draws; from here until the start of this
                // player's next turn, damage aimed at the chosen hero goes to Gold Dragon's
                // character instead.
                RedirectDamageStatusEffect damageStatusEffect = new RedirectDamageStatusEffect();
                damageStatusEffect.RedirectTarget = CharacterCard;
                damageStatusEffect.TargetCriteria.IsSpecificCard = otherHeroCharacter;
                damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
                damageStatusEffect.TargetRemovedExpiryCriteria = new TargetRemovedExpiryCriteria();
                IEnumerator redirectDamageToGD = AddStatusEffect(damageStatusEffect);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(redirectDamageToGD);
                else
                    GameController.ExhaustCoroutine(redirectDamageToGD);

                yield break;
            }
            yield break;
        }
    }
}
