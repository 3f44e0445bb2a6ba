/*
 * Runs Escarlata's hero character card, which offers two powers and three incapacitated abilities.
 * Each action starts engine coroutines in sequence and waits for each to finish before the next
 * begins. Decisions come back through result lists that the method creates, hands to the engine
 * and reads afterwards. One power and one incapacitated ability first select another active hero
 * and then act on that hero's deck or on a chosen trash card. The second power works with the
 * passion card controller, calling its InitiatePassionText before the card goes back into
 * Escarlata's deck.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RalvoLia.Escarlata
{
    public class VELRIVEX_EscarlataFiredancerCharacterCardController : HeroCharacterCardController
    {
        public VELRIVEX_EscarlataFiredancerCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The index picks one of three incapacitated abilities, 0 to 2; any other index matches no
        /// case and the method ends without doing anything.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        //One player may play a card now.
                        IEnumerator playCard = base.GameController.SelectHeroToPlayCard(base.DecisionMaker, false, true, false, null, null, null, false, true, GetCardSource());
                        // Under Unity the step is yielded so the engine can animate it; otherwise
                        // it runs to completion at once. Either way it finishes before the next
                        // step reads its results.
                        if (base.UseUnityCoroutines)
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
                        //The environment deals 1 target 2 fire damage.
                        IEnumerator envDamage = base.GameController.SelectTargetsAndDealDamage(this.HeroTurnTakerController, new DamageSource(base.GameController, FindEnvironment().TurnTaker), 2, DamageType.Fire, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource(null));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(envDamage);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(envDamage);
                        }

                        break;
                    }
                case 2:
                    {
                        //Another hero discards the top 4 cards of their deck and may play a one-shot discarded this way.
                        List<SelectTurnTakerDecision> selectPlayerDecisions = new List<SelectTurnTakerDecision>();
                        // The criteria leave out Escarlata's own turn taker and any hero that is
                        // incapacitated or out of the game. The chosen hero is stored in
                        // selectPlayerDecisions.
                        IEnumerator chooseHero = GameController.SelectHeroTurnTaker(HeroTurnTakerController, SelectionType.PlayCard, false, false, selectPlayerDecisions, new LinqTurnTakerCriteria(tt => tt != TurnTaker && !tt.IsIncapacitatedOrOutOfGame));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(chooseHero);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(chooseHero);
                        }
                        // Only the first decision is read, and its hero's deck is the one
                        // discarded from. Escarlata's controller still makes the discard decision.
                        TurnTaker selectedTurnTaker = selectPlayerDecisions.FirstOrDefault().SelectedTurnTaker;
                        List<MoveCardAction> moveCardActions = new List<MoveCardAction>();
                        // moveCardActions records every card moved off the deck, so the loop below
                        // can see what was discarded.
                        IEnumerator discardCards = base.GameController.DiscardTopCards(base.HeroTurnTakerController, selectedTurnTaker.Deck, 4, moveCardActions, (Card c) => c.IsOneShot, false, null, null, GetCardSource(null));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(discardCards);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(discardCards);
                        }
                        bool oneShotExists = false;
                        List<Card> cardOptions = new List<Card>();
                        // Only one-shot cards become options. For example, if the four cards are
                        // two one-shots and two ongoings, cardOptions holds the two one-shots.
                        foreach(MoveCardAction cardAction in moveCardActions)
                        {
                            if (cardAction.CardToMove.IsOneShot)
                            {
                                cardOptions.Add(cardAction.CardToMove);
                                oneShotExists = true;
                            }
                        }
                        // With no one-shot among the discards, the play step is skipped.
                        if (oneShotExists)
                        {
                            // The chosen hero's own controller picks from cardOptions, so only
                            // cards discarded by this ability can be played.
                            IEnumerator selectAndPlay = base.GameController.SelectAndPlayCard(base.GameController.FindHeroTurnTakerController(selectedTurnTaker.ToHero()), cardOptions, true, false, null, GetCardSource(null), false);
                            if (base.UseUnityCoroutines)
                            {
                                yield return base.GameController.StartCoroutine(selectAndPlay);
                            }
                            else
                            {
                                base.GameController.ExhaustCoroutine(selectAndPlay);
                            }
                        }
                        break;
                    }
            }
            yield break;
        }

        /// <summary>
        /// Index 0 is the discard power and index 1 is the passion power. Any other index does
        /// nothing.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            switch (index)
            {
                case 0:
                    {
                        // This is the power's first numeral, which defaults to 4.
                        int cardsToDiscard = base.GetPowerNumeral(0, 4);
                        // Cards come from Escarlata's own deck. No result list is passed, so the
                        // discarded cards are not inspected afterwards.
                        IEnumerator discardCards = base.GameController.DiscardTopCards(HeroTurnTakerController, TurnTaker.Deck, cardsToDiscard, null, null, false, null, null, GetCardSource(null));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(discardCards);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(discardCards);
                        }
                        break;
                    }
                case 1:
                    {
                        List<SelectCardDecision> selectCardDecisions = new List<SelectCardDecision>();
                        List<SelectTurnTakerDecision> selectPlayerDecisions = new List<SelectTurnTakerDecision>();
                        // Candidates are cards in a trash that have an activatable ability named
                        // "passion". The choice lands in selectCardDecisions.
                        IEnumerator searchForPassion = base.GameController.SelectCardAndStoreResults(base.HeroTurnTakerController, SelectionType.Custom,
                            new LinqCardCriteria(c => c.HasActivatableAbility("passion") && c.IsInTrash, null, true, false, null, null, false), selectCardDecisions, false, false, null, true, GetCardSource(null));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(searchForPassion);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(searchForPassion);
                        }
                        // This uses the same hero criteria as incapacitated ability 2: any active
                        // hero other than Escarlata.
                        IEnumerator chooseHero = GameController.SelectHeroTurnTaker(HeroTurnTakerController, SelectionType.PlayCard, false, false, selectPlayerDecisions, new LinqTurnTakerCriteria(tt => tt != TurnTaker && !tt.IsIncapacitatedOrOutOfGame));
                        if (base.UseUnityCoroutines)
                        {
                            yield return base.GameController.StartCoroutine(chooseHero);
                        }
                        else
                        {
                            base.GameController.ExhaustCoroutine(chooseHero);
                        }
                        // Nothing more happens unless both selections produced a decision.
                        if (selectCardDecisions.Count > 0 && selectPlayerDecisions.Count > 0)
                        {
                            foreach (SelectCardDecision cardDecision in selectCardDecisions)
                            {
                                CardController cardController = base.FindCardController(cardDecision.SelectedCard);
                                // Only a card run by VELRIVEX_PassionCardController can start its
                                // passion text. Any other selected card stays where it is.
                                if (cardController is VELRIVEX_PassionCardController)
                                {
                                    foreach (SelectTurnTakerDecision playerDecision in selectPlayerDecisions)
                                    {
                                        HeroTurnTakerController heroController = base.GameController.FindHeroTurnTakerController(playerDecision.SelectedTurnTaker.ToHero());
                                        // The passion text runs for the chosen other hero's
                                        // controller, not for Escarlata.
                                        IEnumerator beginPassiontext = ((VELRIVEX_PassionCardController)cardController).InitiatePassionText(heroController, null, true);
                                        if (base.UseUnityCoroutines)
                                        {
                                            yield return base.GameController.StartCoroutine(beginPassiontext);
                                        }
                                        else
                                        {
                                            base.GameController.ExhaustCoroutine(beginPassiontext);
                                        }
                                        // After its text, the passion card is shuffled back into
                                        // Escarlata's deck. It therefore leaves the trash and
                                        // cannot be picked again until it is discarded once more.
                                        IEnumerator shuffleCard = base.GameController.ShuffleCardIntoLocation(base.HeroTurnTakerController, cardDecision.SelectedCard, HeroTurnTaker.Deck, false, false, GetCardSource(null));
                                        if (base.UseUnityCoroutines)
                                        {
                                            yield return base.GameController.StartCoroutine(shuffleCard);
                                        }
                                        else
                                        {
                                            base.GameController.ExhaustCoroutine(shuffleCard);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            yield break;
        }
    }
}
