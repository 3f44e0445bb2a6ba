/*
 * Defines a hero character card whose power marks one non-hero target in play and whose three
 * incapacitated abilities help other heroes. Every engine step is an IEnumerator that is either
 * yielded to StartCoroutine or run at once with ExhaustCoroutine, chosen by UseUnityCoroutines, so
 * each step finishes before the next one reads its results. The power and the discard option both
 * collect the player's choices into lists that later steps read back.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Linq;
using Handelabra;

namespace RalvoLia.Escarlata
{
    public class VELRIVEX_EscarlataInkblotCharacterCardController : HeroCharacterCardController
    {
        public VELRIVEX_EscarlataInkblotCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

        }

        /// <summary>
        /// Runs the incapacitated option chosen by index 0, 1 or 2; any other index ends the
        /// coroutine without doing anything.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {

            switch (index)
            {
                case 0:
                    {
                        // One player may play a card now.
                        IEnumerator playCard = GameController.SelectHeroToPlayCard(base.DecisionMaker, false, true, false, null, null, null, false, true, GetCardSource());
                        if (this.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(playCard);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(playCard);
                        }

                        break;
                    }

                case 1:
                {
                    // One player may discard a card to draw 2 cards.
                    List<DiscardCardAction> discardCards = new List<DiscardCardAction>();
                    // The selection fills discardCards with whatever discards happen, so the draw
                    // below knows both whether a discard occurred and which hero made it.
                    IEnumerator selectHero = base.GameController.SelectHeroToDiscardCard(DecisionMaker, false, true, false, null, null, null, discardCards, null, SelectionType.DiscardCard, GetCardSource());
                    if (this.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(selectHero);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(selectHero);
                    }
                    // If the player declined or could not discard, nothing is drawn; otherwise the
                    // first recorded discard names the hero who draws 2, so the player who
                    // discarded is the one who gets the cards.
                    if (base.DidDiscardCards(discardCards, null, false))
                    {
                        IEnumerator drawTwoCards = base.GameController.DrawCards(discardCards.FirstOrDefault<DiscardCardAction>().HeroTurnTakerController, 2, false, false, null, true, null, GetCardSource());
                        if (this.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(drawTwoCards);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(drawTwoCards);
                        }
                    }


                    break;
                }

                case 2:
                {
                    // Select a hero target and increase the next damage it deals.
                    IEnumerator increaseDamage = base.GameController.SelectTargetAndIncreaseNextDamage(DecisionMaker, 2, 1, new LinqCardCriteria((Card c) => c.IsHero && c.IsTarget, null, true, false, null, null, false), GetCardSource());
                    if (this.UseUnityCoroutines)
                    {
                        yield return base.GameController.StartCoroutine(increaseDamage);
                    }
                    else
                    {
                        base.GameController.ExhaustCoroutine(increaseDamage);
                    }

                    break;
                } 

                default:
                    yield break;
            }

        }

        /// <summary>
        /// Lets the player pick one non-hero target in play, then adds two status effects tied to
        /// that pick; if nothing is picked, no effect is added.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectCardDecision> selectCardDecisions = new List<SelectCardDecision>();
            // The lambda keeps only non-hero targets that are in play, so hero cards and cards
            // outside play can never be chosen.
            IEnumerator chooseTarget = base.GameController.SelectCardAndStoreResults(DecisionMaker, SelectionType.ReducedDamage, new LinqCardCriteria((Card c) => c.IsTarget && !c.IsHero && c.IsInPlay, null, true, false, null, null, false), selectCardDecisions, false, false, null, true, GetCardSource());
            if (this.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(chooseTarget);
            }
            else
            {
                base.GameController.ExhaustCoroutine(chooseTarget);
            }
            if (DidSelectCard(selectCardDecisions))
            {
                Card selectedTarget = selectCardDecisions.First().SelectedCard;
                // The boost uses the power's first numeral, 1 by default: damage this card deals
                // to the chosen target goes up by it, so a 2 damage hit becomes 3.
                IncreaseDamageStatusEffect increaseDamageStatus = new IncreaseDamageStatusEffect(GetPowerNumeral(0, 1));
                // It lasts until the end of this hero's next turn, or ends earlier if this card is
                // destroyed, through the expiry criteria set below.
                increaseDamageStatus.UntilEndOfNextTurn(TurnTaker);
                increaseDamageStatus.TargetCriteria.IsSpecificCard = selectedTarget;
                increaseDamageStatus.SourceCriteria.IsSpecificCard = Card;
                increaseDamageStatus.CardDestroyedExpiryCriteria.Card = Card;
                IEnumerator addBoost = GameController.AddStatusEffect(increaseDamageStatus, true, GetCardSource());
                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(addBoost);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(addBoost);
                }
                // The second numeral, also 1 by default, reduces damage this card deals to every
                // other non-hero target, so after one target is picked a 3 damage hit on a
                // different non-hero target drops to 2.
                ReduceDamageStatusEffect reduceDamageStatus = new ReduceDamageStatusEffect(GetPowerNumeral(1, 1));
                reduceDamageStatus.UntilEndOfNextTurn(TurnTaker);
                reduceDamageStatus.TargetCriteria.IsNotSpecificCard = selectedTarget;
                // Together with IsNotSpecificCard, this keeps hero targets and the chosen target
                // out of the reduction.
                reduceDamageStatus.TargetCriteria.IsHero = false;
                reduceDamageStatus.SourceCriteria.IsSpecificCard = Card;
                reduceDamageStatus.CardDestroyedExpiryCriteria.Card = Card;
                IEnumerator addReduction = GameController.AddStatusEffect(reduceDamageStatus, true, GetCardSource());
                if (this.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(addReduction);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(addReduction);
                }
            }
            yield break;
        }
    }
}
