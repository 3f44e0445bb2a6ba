/*
 * A guessing contest run at the start of each environment turn while this card is in play. The
 * players choose a hero, and that hero picks the word "contest" or "show". The top card of this
 * card's deck is then discarded and checked for that word as a keyword. A match earns the hero
 * this card as a ticket; a miss damages the hero and destroys this card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
    internal class VELRIVEX_GuessingGameCardController : VELRIVEX_AlesiaCardController
    {
        public VELRIVEX_GuessingGameCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // Fires at the start of any environment turn, not just this deck's own turn.
            AddStartOfTurnTrigger(tt => tt.IsEnvironment, BeginContest, new[] { TriggerType.Hidden, TriggerType.DestroySelf });
        }


        /// <summary>
        /// Each step waits for the one before it, because the guessed word must exist before the
        /// discard is checked and the discard must exist before its keyword can be read.
        /// </summary>
        private IEnumerator BeginContest(PhaseChangeAction arg)
        {
            List<SelectTurnTakerDecision> selectHeroResult = new List<SelectTurnTakerDecision>();


            IEnumerator selectHero = base.GameController.SelectTurnTaker(base.DecisionMaker, SelectionType.OpenHeroCloseHero, selectHeroResult, false, false, (TurnTaker tt) => tt.IsHero, null, null, false, true, false, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectHero);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectHero);
            }

            // The hero's controller is looked up from the chosen turn taker, so that the guesser,
            // not the players as a whole, makes the word choice below.
            HeroTurnTakerController guesser = base.GameController.FindHeroTurnTakerController(selectHeroResult.First().SelectedTurnTaker.ToHero());

            List<SelectWordDecision> guess = new List<SelectWordDecision>();

            // The choice is limited to these two words, which are compared as keywords against the
            // discarded card.
            IEnumerator selectWord = base.GameController.SelectWord(guesser, new[] { "contest", "show" }, SelectionType.OpenHeroCloseHero, guess, false, null, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectWord);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectWord);
            }

            List<MoveCardAction> discardCardResults = new List<MoveCardAction>();

            // Every card passes the filter, so the discard is simply whatever is on top of this
            // card's deck; the move result is kept to learn which card it was.
            IEnumerator discardTopCard = base.GameController.DiscardTopCard(base.TurnTaker.Deck, discardCardResults, (Card c) => true, base.TurnTaker, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(discardTopCard);
            }
            else
            {
                base.GameController.ExhaustCoroutine(discardTopCard);
            }

            // If nothing was discarded, the null-conditional passes a null card. For example, a
            // guess of "show" that meets a discarded card with the keyword show takes the ticket
            // branch.
            if (base.GameController.DoesCardContainKeyword(discardCardResults.FirstOrDefault()?.CardToMove, guess.FirstOrDefault().SelectedWord, false, false))
            {
                if (base.UseUnityCoroutines)
                {
                    // On a correct guess this card leaves play into the guesser's area and is not
                    // destroyed, so it goes on counting as that hero's ticket.
                    yield return base.GameController.StartCoroutine(this.EarnTicket(guesser.HeroTurnTaker));
                }
                else
                {
                    base.GameController.ExhaustCoroutine(this.EarnTicket(guesser.HeroTurnTaker));
                }
            }
            else
            {
                // The predicate limits the 2 sonic damage to the guesser's own character cards,
                // which deal it to themselves.
                IEnumerator selfDamage = base.GameController.DealDamageToSelf(guesser.FindDecisionMaker(), (Card c) => guesser.CharacterCards.Contains(c), 2, DamageType.Sonic, false, null, false, null, null, base.GetCardSource(null));

                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selfDamage);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selfDamage);
                }

                // Destroyed only after a wrong guess, once the damage has been dealt.
                IEnumerator destroySelf = base.GameController.DestroyCard(base.DecisionMaker, base.Card, false, null, null, null, null, null, null, null, null, base.GetCardSource(null));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(destroySelf);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(destroySelf);
                }
            }

            yield break;

        }




    }
}
