/*
 * Implements a hero character card's power and three incapacitated abilities on the Sentinels
 * engine. The power reveals cards from a chosen hero's deck, gives one revealed Equipment to that
 * hero's hand, then returns the other revealed cards and shuffles the deck. The abilities let a
 * player draw a card, recover Equipment from a trash, or lock one hero out of dealing and taking
 * damage for a turn. Each engine action is built as a coroutine and then either yielded under
 * Unity or exhausted at once, so effects resolve in the written order either way. The third
 * ability checks the journal through DidUseVanishLastTurn before it does anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_CyvaroCharacterCardController : CyvaroCharacterBase
    {
        public VELRIVEX_CyvaroCharacterCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The index picks the ability: 0, 1 or 2. Any other value reaches the default case and
        /// does nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    //One player may draw a card now.
                    var drawCard = GameController.SelectHeroToDrawCard(HeroTurnTakerController, false, true, false, cardSource: GetCardSource());
                    // Under Unity the coroutine is yielded to the engine; otherwise
                    // ExhaustCoroutine runs it to completion on the spot. The same pattern follows
                    // every action in this class.
                    if (UseUnityCoroutines)
                    {
						yield return GameController.StartCoroutine(drawCard);
					}
					else
					{
						GameController.ExhaustCoroutine(drawCard);
					}
					break;
                case 1:
                    //One player may put an Equipment card from their trash into their hand.
                    var moveCardFromTrash = GameController.SelectHeroToMoveCardFromTrash(DecisionMaker, heroTurnTaker => heroTurnTaker.HeroTurnTaker.Hand, false, false, false, false, false, true, null, new LinqCardCriteria(c => GameController.IsEquipment(c), "equipment"), GetCardSource());
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(moveCardFromTrash);
                    else
                        GameController.ExhaustCoroutine(moveCardFromTrash);
                    break;
                case 2:
                    //Until the start of Cyvaro’s next turn, one hero can’t deal damage and is immune to damage.
                    if (DidUseVanishLastTurn())
                    {
                        //Cannot use this two turns in a row.
                        var showMessage = GameController.SendMessageAction(Card.Title + " cannot use this incapacitated ability two turns in a row.", Priority.High, GetCardSource(), null, true);
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(showMessage);
                        else
                            GameController.ExhaustCoroutine(showMessage);
                    }
                    else
                    {
                        var chosenHeroDecision = new List<SelectCardDecision>();
                        // The selection fills chosenHeroDecision, which stays without a selected
                        // card if no hero is chosen. DidSelectCard guards that case before any
                        // effect is built.
                        var chooseHero = GameController.SelectHeroCharacterCard(DecisionMaker, SelectionType.CannotDealDamage, chosenHeroDecision, false, false, GetCardSource());
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(chooseHero);
                        else
                            GameController.ExhaustCoroutine(chooseHero);

                        if (DidSelectCard(chosenHeroDecision))
                        {
                            var chosenHero = chosenHeroDecision.FirstOrDefault().SelectedCard;
                            var cannotDealDamageStatusEffect = new CannotDealDamageStatusEffect();
                            var immuneToDamageStatusEffect = new ImmuneToDamageStatusEffect();

                            // Both effects end at the start of this card's turn taker's next turn.
                            // The cannot-deal effect matches the hero as a damage source, and the
                            // immunity matches it as a damage target.
                            cannotDealDamageStatusEffect.UntilStartOfNextTurn(TurnTaker);
                            cannotDealDamageStatusEffect.SourceCriteria.IsSpecificCard = chosenHero;
                            immuneToDamageStatusEffect.UntilStartOfNextTurn(TurnTaker);
                            immuneToDamageStatusEffect.TargetCriteria.IsSpecificCard = chosenHero;
                            // Only the immunity also ends early when the chosen hero leaves play.
                            // The cannot-deal effect has just the turn expiry.
                            immuneToDamageStatusEffect.UntilTargetLeavesPlay(chosenHero);
                            
                            var addCannotDealStatus = GameController.AddStatusEffect(cannotDealDamageStatusEffect, true, GetCardSource());
                            var addImmuneStatus = GameController.AddStatusEffect(immuneToDamageStatusEffect, true, GetCardSource());
                            
                            if (UseUnityCoroutines)
                            {
                                // The cannot-deal effect is added before the immunity, in both
                                // execution modes.
                                yield return GameController.StartCoroutine(addCannotDealStatus);
                                yield return GameController.StartCoroutine(addImmuneStatus);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(addCannotDealStatus);
                                GameController.ExhaustCoroutine(addImmuneStatus);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            yield break;
        }

        private bool DidUseVanishLastTurn()
        {
            // Counts this card's uses of ability index 2 recorded in the round just before the
            // current one. For example, in round 5 an entry from round 4 blocks the ability, but
            // one from round 3 does not.
            var entries = Journal.QueryJournalEntries<UseIncapacitatedAbilityJournalEntry>(iaj => iaj.CardWithAbility == Card && iaj.Round == Game.Round-1 && iaj.AbilityIndex == 2);
            if (entries.Any())
            {
                return true;
            }
            return false;
        }

        public override IEnumerator UsePower(int index = 0)
        {
            //Reveal the top 7 cards of a hero deck. Put one of the Equipment cards among them into that hero's hand, then shuffle the rest back into that deck.
            var selectTakerDecision = new List<SelectTurnTakerDecision>();
            // If no hero is selected, DidSelectTurnTaker fails and the power ends without
            // revealing anything.
            var selectHero = GameController.SelectHeroTurnTaker(DecisionMaker, SelectionType.SearchLocation, false, false, selectTakerDecision, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(selectHero);
            else
                GameController.ExhaustCoroutine(selectHero);

            if (DidSelectTurnTaker(selectTakerDecision))
            {
                var chosenHero = GetSelectedTurnTaker(selectTakerDecision).ToHero();
                var chosenHeroController = GameController.FindHeroTurnTakerController(chosenHero);                          
                var revealedCards = new List<Card>();
                // GetPowerNumeral(0, 7) yields 7 unless the power's numeral is changed. The
                // revealed cards are gathered in revealedCards, and shuffling is skipped here
                // because the deck is shuffled once at the end.
                var revealCardCoroutine = GameController.RevealCards(DecisionMaker, chosenHero.Deck, GetPowerNumeral(0, 7), revealedCards, shuffleAfterwards: false, revealedCardDisplay: RevealedCardDisplay.ShowRevealedCards, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(revealCardCoroutine);
                else
                    GameController.ExhaustCoroutine(revealCardCoroutine);
                
                // This is a lazy query over revealedCards. The selection below evaluates it before
                // revealedCards is changed, so every revealed Equipment stays eligible.
                var revealedEquipments = revealedCards.Where(GameController.IsEquipment);
                if (revealedEquipments.Any())
                {
                    var moveCardActions = new List<MoveCardAction>();
                    // The chosen hero's controller picks exactly one card, with minimum and
                    // maximum both 1. The card comes from that hero's Revealed location and goes
                    // to their hand.
                    var selectAndMoveCardCoroutine = GameController.SelectCardsFromLocationAndMoveThem(chosenHeroController, chosenHero.Revealed, 1, 1, new LinqCardCriteria(c => revealedEquipments.Contains(c), "equipment"), new MoveCardDestination[] { new MoveCardDestination(chosenHero.Hand) }, false, true, cardSource: GetCardSource(), moveCardActions: moveCardActions, selectionType: SelectionType.MoveCardToHandFromDeck);
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(selectAndMoveCardCoroutine);
                    else
                        GameController.ExhaustCoroutine(selectAndMoveCardCoroutine);
                    // The moved card is removed from revealedCards so the bulk move does not send
                    // it back to the deck. If no move was recorded, every revealed card returns.
                    if (moveCardActions.Any())
                    {
                        var card = moveCardActions.FirstOrDefault().CardToMove;
                        revealedCards.Remove(card);
                    }

                }
                else
                {
                    var showMessageCoro = GameController.SendMessageAction("There were no revealed Equipment cards.", Priority.Medium, GetCardSource());
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(showMessageCoro);
                    else
                        GameController.ExhaustCoroutine(showMessageCoro);
                }

                // Sends the remaining revealed cards back into the hero's deck, both non-Equipment
                // and any Equipment not taken.
                var moveBulkCards = GameController.BulkMoveCards(chosenHeroController, revealedCards, chosenHero.Deck, false, true, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(moveBulkCards);
                else
                    GameController.ExhaustCoroutine(moveBulkCards);

                // The shuffle runs after the return, so the returned cards do not keep their
                // revealed order.
                var shuffle = GameController.ShuffleLocation(chosenHero.Deck, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(shuffle);
                else
                    GameController.ExhaustCoroutine(shuffle);
                yield break;
            } 
                
            yield break;
        } 
    }
}
