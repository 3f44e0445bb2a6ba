/*
 * Gives one Cyvaro character variant a power and three incapacitated abilities, two of which hand
 * a draw or a power to another player. The power and the third ability share one flow. A player
 * picks a hero deck that has cards and reveals up to three cards from it. The power alone lets any
 * of those cards go to the bottom of the deck, and the rest are put back on the deck. A random
 * position among the deck's top three cards is then announced, the card at that position is
 * captured, the deck is shuffled, and the captured card is played. Every engine action is created
 * as a coroutine and then either yielded or exhausted, depending on UseUnityCoroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_CyvaroTheGameIsRiggedCharacterCardController : CyvaroCharacterBase
    {
        public VELRIVEX_CyvaroTheGameIsRiggedCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        /// <summary>
        /// The index selects the ability: 0 hands a draw to a player, 1 hands a power use to a
        /// hero, and 2 runs the random play. The switch has no default, so any other index does
        /// nothing.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // One player may draw a card now.
                        IEnumerator drawCard = GameController.SelectHeroToDrawCard(HeroTurnTakerController, false, true, false, null, null, null, GetCardSource());
                        // Under Unity the coroutine is yielded to the engine's scheduler.
                        // Otherwise ExhaustCoroutine runs it to completion before the next
                        // statement, so the steps keep their order in both modes.
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(drawCard);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(drawCard);
                        }

                        break;
                    }
                    
                case 1:
                    {
                        // One hero may use a power now.
                        IEnumerator usePower = GameController.SelectHeroToUsePower(DecisionMaker,
                            false, true, false, null, null, null,
                            true, true, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(usePower);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(usePower);
                        }

                        break;
                    }

                // This runs the same steps as UsePower, except that no revealed card can be moved
                // to the bottom. All revealed cards go back before the random pick.
                case 2:
                    {
                        //choose a deck to retrieve from
                        List<SelectLocationDecision> chosenDeckDecisions = new List<SelectLocationDecision>();
                        // Only hero decks holding at least one card can be picked. The given text
                        // is the message for when no deck qualifies.
                        IEnumerator chooseDeck = GameController.SelectADeck(DecisionMaker, SelectionType.RevealOrShuffleDeck, (Location l) => l.IsHero && l.HasCards, chosenDeckDecisions, false, "All hero decks are empty! What happened?!", GetCardSource());
                        if (UseUnityCoroutines) { yield return GameController.StartCoroutine(chooseDeck); }
                        else { GameController.ExhaustCoroutine(chooseDeck); }
                        // If no deck was selected, the ability ends here with no further effect.
                        if (DidSelectLocation(chosenDeckDecisions))
                        {
                            Location chosenDeck = chosenDeckDecisions.FirstOrDefault().SelectedLocation.Location;
                            //reveal three cards from that deck
                            List<Card> revealedCards = new List<Card>();
                            List<RevealCardsAction> revealCardActions = new List<RevealCardsAction>();
                            // The reveal takes at most three cards and fewer if the deck is
                            // smaller. The found cards are collected from the returned actions so
                            // that they can be moved back.
                            IEnumerator revealTopThree = GameController.RevealCards(DecisionMaker, chosenDeck, (Card c) => true, 3, revealCardActions, RevealedCardDisplay.ShowMatchingCards, GetCardSource());
                            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(revealTopThree); }
                            else { GameController.ExhaustCoroutine(revealTopThree); }
                            foreach (RevealCardsAction rca in revealCardActions)
                            {
                                revealedCards.AddRange(rca.RevealedCards);
                            }

                            //place the three cards back
                            IEnumerator replaceTopThree = GameController.BulkMoveCards(DecisionMaker, revealedCards, chosenDeck, false, true, null, false, GetCardSource());
                            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(replaceTopThree); }
                            else { GameController.ExhaustCoroutine(replaceTopThree); }

                            //play a random card from that deck
                            int randomNumber = Game.RNG.Next(Math.Min(3, chosenDeck.NumberOfCards));
                            string nth = "";
                            // The draw range is capped at three, so only 0, 1 or 2 can occur, and
                            // each maps to an ordinal word for the message.
                            switch (randomNumber)
                            {
                                case (0):
                                    {
                                        nth = "first";
                                        break;
                                    }
                                case (1):
                                    {
                                        nth = "second";
                                        break;
                                    }
                                case (2):
                                    {
                                        nth = "third";
                                        break;
                                    }
                            }
                            string message = CharacterCard.Title + " plays the " + nth + " card from the top of " + chosenDeck.GetFriendlyName() + "!";
                            IEnumerator showMessage = GameController.SendMessageAction(message, Priority.High, GetCardSource(), null, true);
                            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(showMessage); }
                            else { GameController.ExhaustCoroutine(showMessage); }
                            
                            // GetTopCards(randomNumber + 1).LastOrDefault() takes the card at that
                            // position. For example, randomNumber 1 takes the top two cards and
                            // keeps the second. The card is captured before the shuffle, so the
                            // shuffle changes the deck order but not which card is played.
                            Card selectedCard = chosenDeck.GetTopCards(randomNumber + 1).LastOrDefault();
                            //shuffle the deck before playing the card
                            IEnumerator shuffleDeck = GameController.ShuffleLocation(chosenDeck, null, GetCardSource());
                            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(shuffleDeck); }
                            else { GameController.ExhaustCoroutine(shuffleDeck); }
                            // The card is played through the controller of its owner, looked up
                            // from selectedCard.Owner, not through Cyvaro's controller.
                            IEnumerator playCard = GameController.PlayCard(GameController.FindTurnTakerController(selectedCard.Owner), selectedCard, false, null, false, null, null, false, null, null, null, false, false, true, GetCardSource());
                            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(playCard); }
                            else { GameController.ExhaustCoroutine(playCard); }
                        }
                        break;
                    }
            }
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectLocationDecision> chosenDeckDecisions = new List<SelectLocationDecision>();
            // Only hero decks that still have cards can be chosen, the same filter the third
            // incapacitated ability uses.
            IEnumerator chooseDeck = GameController.SelectADeck(DecisionMaker, SelectionType.RevealOrShuffleDeck, (Location l) => l.IsHero && l.HasCards, chosenDeckDecisions, false, "All hero decks are empty! What happened?!", GetCardSource());
            if (UseUnityCoroutines) { yield return GameController.StartCoroutine(chooseDeck); }
            else { GameController.ExhaustCoroutine(chooseDeck); }
            // If no deck was chosen, the power ends without revealing or playing anything.
            if (DidSelectLocation(chosenDeckDecisions))
            {
                Location chosenDeck = chosenDeckDecisions.FirstOrDefault().SelectedLocation.Location;
                //reveal three cards from that deck
                List<Card> revealedCards = new List<Card>();
                List<RevealCardsAction> revealCardActions = new List<RevealCardsAction>();
                IEnumerator revealTopThree = GameController.RevealCards(DecisionMaker, chosenDeck, (Card c) => true, 3, revealCardActions, RevealedCardDisplay.ShowMatchingCards, GetCardSource());
                if (UseUnityCoroutines) { yield return GameController.StartCoroutine(revealTopThree); }
                else { GameController.ExhaustCoroutine(revealTopThree); }
                
                //gather the cards that were revealed
                if (revealCardActions.Any())
                {
                    foreach (RevealCardsAction rca in revealCardActions)
                    {
                        revealedCards.AddRange(rca.RevealedCards);
                    }
                    //any of the revealed cards may be put on the bottom of the deck first
                    List<MoveCardAction> moveToBottomActions = new List<MoveCardAction>();
                    // The player may pick from zero to three cards, limited to cards that are
                    // still in the deck owner's Revealed location. Each picked card moves to the
                    // chosen deck, and moveToBottomActions records every move that happened.
                    IEnumerator moveToBottom = GameController.SelectCardsFromLocationAndMoveThem(
                        DecisionMaker,
                        chosenDeck.OwnerTurnTaker.Revealed,
                        0,
                        3,
                        new LinqCardCriteria(c => chosenDeck.OwnerTurnTaker.Revealed.Cards.Contains(c)),
                        new List<MoveCardDestination> { new MoveCardDestination(chosenDeck, true) },
                        false,
                        true,
                        false,
                        false,
                        null,
                        moveToBottomActions,
                        false,
                        false,
                        false,
                        null,
                        false,
                        false,
                        null,
                        SelectionType.MoveCardOnDeck,
                        GetCardSource()
                        );
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(moveToBottom); }
                    else { GameController.ExhaustCoroutine(moveToBottom); }
                    //remove any card that was moved to the bottom from the list of cards that need to be replaced.
                    if (moveToBottomActions.Any())
                    {
                        List<Card> cardsMovedToBottom = new List<Card>();
                        foreach (MoveCardAction m in moveToBottomActions)
                        {
                            cardsMovedToBottom.Add(m.CardToMove);
                        }
                        // The cards that were moved are removed from the list so the next bulk
                        // move does not bring them back. For example, if A, B and C are revealed
                        // and B goes to the bottom, only A and C are put back.
                        revealedCards.RemoveAll(c => cardsMovedToBottom.Contains(c));
                    }
                    //replace those cards
                    IEnumerator replaceOthers = GameController.BulkMoveCards(DecisionMaker, revealedCards, chosenDeck, false, true, TurnTaker, false, GetCardSource());
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(replaceOthers); }
                    else { GameController.ExhaustCoroutine(replaceOthers); }

                    //play a random card from that deck
                    int randomNumber = Game.RNG.Next(Math.Min(3, chosenDeck.NumberOfCards));
                    string nth = "";
                    switch (randomNumber)
                    {
                        case (0):
                            {
                                nth = "first";
                                break;
                            }
                        case (1):
                            {
                                nth = "second";
                                break;
                            }
                        case (2):
                            {
                                nth = "third";
                                break;
                            }
                    }
                    string message = CharacterCard.Title + " plays the " + nth + " card from the top of " + chosenDeck.GetFriendlyName() + "!";
                    IEnumerator showMessage = GameController.SendMessageAction(message, Priority.High, GetCardSource(), null, true);
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(showMessage); }
                    else { GameController.ExhaustCoroutine(showMessage); }
                    
                    // The card is picked before the shuffle below. The shuffle reorders the deck,
                    // but the chosen card is still the one that is played.
                    Card selectedCard = chosenDeck.GetTopCards(randomNumber + 1).LastOrDefault();
                    //shuffle the deck before playing the card
                    IEnumerator shuffleDeck = GameController.ShuffleLocation(chosenDeck, null, GetCardSource());
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(shuffleDeck); }
                    else { GameController.ExhaustCoroutine(shuffleDeck); }
                    IEnumerator playCard = GameController.PlayCard(GameController.FindTurnTakerController(selectedCard.Owner), selectedCard, false, null, false, null, null, false, null, null, null, false, false, true, GetCardSource());
                    if (UseUnityCoroutines) { yield return GameController.StartCoroutine(playCard); }
                    else { GameController.ExhaustCoroutine(playCard); }
                }
            }
        }
    }
}
