/*
 * Keeps a Peace token pool on this card that decides whether the heroes lose. Criminals are played
 * from the VELRIVEX_CriminalDeck sub-deck at the start of this turn taker's turn. At the end of
 * each hero turn, that hero may move one Criminal with 2 or fewer HP to the trash, which adds a
 * token. Each destroyed Criminal removes a token, and a pool at zero or below ends the game in an
 * alternate defeat.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.LaNocturna
{
	public class VELRIVEX_TheCriminalRecordCardController : CardController
	{
        public const string PeaceTokenPoolIdentifier = "PeaceTokenPool";

		public VELRIVEX_TheCriminalRecordCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
            // The pool is always looked up by PeaceTokenPoolIdentifier, the same identifier that
            // every token read and change below uses.
            base.SpecialStringMaker.ShowTokenPool(base.Card.FindTokenPool(PeaceTokenPoolIdentifier));
            // This registration works with AskIfCardIsIndestructible, which answers true only for
            // this card.
            base.AddThisCardControllerToList(CardControllerListType.MakesIndestructible);
        }

        /// <summary>
        /// A new criteria object is built on each read. A card qualifies if it has the criminal
        /// keyword, is in play with game text, and is a target with at most 2 HP. For example, a
        /// Criminal at 2 HP qualifies and one at 3 HP does not.
        /// </summary>
        private LinqCardCriteria arrestableCriminalCriteria
        {
            get
            {
                return new LinqCardCriteria(delegate(Card c)
                {
                    return base.GameController.DoesCardContainKeyword(c, "criminal") && c.IsInPlayAndHasGameText && c.IsTarget && c.HitPoints <= 2;
                }, "arrestable criminal", true, false, null, null, false);
            }
        }

        public override void AddTriggers()
        {
            // This card and the cards under it can't be moved away.
            AddTrigger<MoveCardAction>(delegate (MoveCardAction m)
            {
                // Any move of this card is canceled, whatever its destination.
                if (m.CardToMove == base.Card)
                {
                    return true;
                }
                // A card leaving the under location is canceled unless it goes to this turn
                // taker's play area. Putting it into play still works, but moving it to a trash or
                // deck does not.
                if (m.Origin == base.Card.UnderLocation && m.Destination != base.TurnTaker.PlayArea)
                {
                    return true;
                }
                return false;
            }, (MoveCardAction m) => base.CancelAction(m, true, true, null, false), TriggerType.CancelAction, TriggerTiming.Before, ActionDescription.Unknown, false, true, null, false, null, null, false, false);

            // At the start of the environment turn, play a Criminal.
            AddStartOfTurnTrigger((TurnTaker tt) =>
                tt == TurnTaker,
                PlayCriminal, TriggerType.PlayCard);

            // At the end of each hero turn, that hero may choose a Criminal with 2 or fewer HP. Put it in its trash and add a Peace token.
            AddEndOfTurnTrigger((TurnTaker tt) => tt.IsHero, 
                CheckForArrest, TriggerType.MoveCard);

            // Whenever a Criminal is destroyed, remove a Peace token. If there are no Peace Tokens remaining, the heroes lose.
            AddTrigger<DestroyCardAction>((DestroyCardAction dca) => GameController.DoesCardContainKeyword(dca.CardToDestroy.Card, "criminal"), 
                RemovePeaceToken, TriggerType.ModifyTokens, TriggerTiming.After);
        }

        /// <summary>
        /// Runs after any destruction of a criminal-keyword card, arrestable or not. The pool is
        /// read again after the removal, so the checks see the new count. For example, from 2 a
        /// destruction leaves 1 and shows the warning, and the next one leaves 0 and ends the game.
        /// </summary>
        private IEnumerator RemovePeaceToken(DestroyCardAction dca)
        {
            IEnumerator removeToken = GameController.RemoveTokensFromPool(Card.FindTokenPool(PeaceTokenPoolIdentifier), 1,
                cardSource: GetCardSource());

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(removeToken);
            }
            else
            {
                GameController.ExhaustCoroutine(removeToken);
            }

            // The defeat message is sent before GameOver, and the same text is passed to GameOver
            // as its ending message.
            if(Card.FindTokenPool(PeaceTokenPoolIdentifier).CurrentValue <= 0)
            {
                string defeatString = "Society has accepted La Nocturna's brutal methods of fighting crime. The world of superheroes has become a dark and violent one.";

                IEnumerator showDefeat = GameController.SendMessageAction(defeatString, Priority.High, cardSource: GetCardSource());

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showDefeat);
                }
                else
                {
                    GameController.ExhaustCoroutine(showDefeat);
                }


                IEnumerator loseGame = GameController.GameOver(EndingResult.AlternateDefeat, defeatString, cardSource: GetCardSource());

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(loseGame);
                }
                else
                {
                    GameController.ExhaustCoroutine(loseGame);
                }
            }
            else if(Card.FindTokenPool(PeaceTokenPoolIdentifier).CurrentValue == 1)
            {
                // This warning only informs the players; it changes nothing in the game.
                string message = "Warning: There is only one token left in the Peace Pool. If another token is removed, the heroes will lose the game.";

                IEnumerator showMessage = GameController.SendMessageAction(message, Priority.Low, GetCardSource(), null, true);

                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                }
            }
        }

        /// <summary>
        /// Every SelectCardDecision passed here gets arrest wording, with variants for the chooser,
        /// for onlookers and for voting. Returning null keeps the default text for other decisions.
        /// </summary>
        public override CustomDecisionText GetCustomDecisionText(IDecision decision)
        {
            if (decision is SelectCardDecision)
            {
                return new CustomDecisionText("Select a Criminal to Arrest.", base.TurnTaker.Name + " is selecting a criminal to Arrest.",
                    "Vote on which criminal to Arrest.", "Select a Criminal to Arrest.");
            }

            return null;
        }

        /// <summary>
        /// The prompt is skipped when no card meets arrestableCriminalCriteria. Otherwise the hero
        /// whose turn is ending chooses, and the choice is stored in selectedCardDecisions.
        /// </summary>
        private IEnumerator CheckForArrest(PhaseChangeAction arg)
        {
            IEnumerable<Card> criminalsWith2OrFewerHP = GameController.FindCardsWhere(arrestableCriminalCriteria, true);

            if(criminalsWith2OrFewerHP.Any())
            {
                List<SelectCardDecision> selectedCardDecisions = new List<SelectCardDecision>();

                IEnumerator chooseCriminalToArrest = GameController.SelectCardAndStoreResults(GameController.ActiveTurnTakerController.ToHero(),
                    SelectionType.DestroyCard, arrestableCriminalCriteria, selectedCardDecisions, true,
                    false, null, true, GetCardSource());

                if(UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(chooseCriminalToArrest);
                }
                else
                {
                    GameController.ExhaustCoroutine(chooseCriminalToArrest);
                }

                // Nothing happens if no card was chosen. An arrest moves the Criminal to the trash
                // of its native deck instead of destroying it, so RemovePeaceToken does not fire.
                if(DidSelectCard(selectedCardDecisions))
                {
                    Card selectedCriminal = selectedCardDecisions.FirstOrDefault().SelectedCard;

                    IEnumerator moveCriminalToTrash = GameController.MoveCard(TurnTakerController,
                        selectedCriminal,
                        FindTrashFromDeck(selectedCriminal.NativeDeck));

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(moveCriminalToTrash);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(moveCriminalToTrash);
                    }

                    // One token is added per arrest, and only after the move has finished.
                    IEnumerator addPeaceToken = GameController.AddTokensToPool(base.Card.FindTokenPool(PeaceTokenPoolIdentifier), 1, 
                        GetCardSource());

                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(addPeaceToken);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(addPeaceToken);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the top card of the sub-deck returned by CriminalDeck, which is looked up by
        /// identifier on each call.
        /// </summary>
        private IEnumerator PlayCriminal(PhaseChangeAction arg)
        {
            IEnumerator playCard = GameController.PlayTopCardOfLocation(TurnTakerController, CriminalDeck(), false, cardSource: GetCardSource());

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(playCard);

            else
                GameController.ExhaustCoroutine(playCard);
        }

        public override bool AskIfCardIsIndestructible(Card card)
        {
            return card == base.Card; 
        }

        private Location CriminalDeck()
        {
            return base.TurnTaker.FindSubDeck("VELRIVEX_CriminalDeck");
        }
    }
}
