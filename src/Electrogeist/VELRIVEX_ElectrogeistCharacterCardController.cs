/*
 * Controller for Electrogeist's hero character card: it shows where the player's "excalibolt"
 * cards are, defines three incapacitated abilities, and offers a power that fetches an excalibolt
 * card. The power relies on two properties that look up the two excalibolt cards through
 * ElectrogeistHelperFunctions and report whether either is in the deck or the trash. Those answers
 * decide which locations the search covers. Incapacitated abilities are chosen by index 0 to 2,
 * and any other index does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	public class VELRIVEX_ElectrogeistCharacterCardController : HeroCharacterCardController
    {
        public VELRIVEX_ElectrogeistCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Lists the locations of cards owned by this turn taker whose keywords include
            // "excalibolt".
            SpecialStringMaker.ShowLocationOfCards(new LinqCardCriteria((Card c) => c.Owner == TurnTaker && GameController.DoesCardContainKeyword(c, "excalibolt", false, false)));
        }
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        // Index 0: a player picks a hero to use a power.
                        IEnumerator coroutine = GameController.SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, null, true, true, GetCardSource(null));
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine);
                        }
                        break;
                    }
                case 1:
                    {
                        // Index 1: destroys one ongoing card chosen by the decision maker.
                        IEnumerator coroutine2 = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing", true, false, null, null, false), false, null, null, GetCardSource(null));
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine2);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine2);
                        }
                        break;
                    }
                case 2:
                    {
                        List<SelectCardDecision> selectCardResults = new List<SelectCardDecision>();
                        // Index 2: picks one equipment card that is in play and not under another
                        // card. The selection type only labels the choice, and this call moves
                        // nothing to a hand.
                        IEnumerator coroutine3 = GameController.SelectCardAndStoreResults(DecisionMaker, SelectionType.MoveCardToHand, new LinqCardCriteria((Card c) => c.IsInPlayAndNotUnderCard && GameController.IsEquipment(c), "equipment", true, false, null, null, false), selectCardResults, false, false, null, true, null);
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(coroutine3);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(coroutine3);
                        }
                        // Everything after the choice is skipped if no decision was stored.
                        if (selectCardResults.Any())
                        {
                            // The status effect makes the chosen card a target with 3 hit points,
                            // lasting until the start of this turn taker's next turn.
                            MakeTargetStatusEffect makeTargetEffect = new MakeTargetStatusEffect(3, false);
                            makeTargetEffect.CardsToMakeTargets.IsSpecificCard = selectCardResults.FirstOrDefault().SelectedCard;
                            makeTargetEffect.UntilStartOfNextTurn(TurnTaker);
                            // The effect is added before the damage, so the card is already a
                            // target when it acts as the damage source.
                            IEnumerator coroutine4 = GameController.AddStatusEffect(makeTargetEffect, true, GetCardSource(null));
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine4);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine4);
                            }
                            // The chosen card then deals 1 energy damage to exactly one target
                            // picked by the decision maker.
                            coroutine4 = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, selectCardResults.FirstOrDefault().SelectedCard), 1, DamageType.Energy, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource(null));
                            if (UseUnityCoroutines)
                            {
                                yield return GameController.StartCoroutine(coroutine4);
                            }
                            else
                            {
                                GameController.ExhaustCoroutine(coroutine4);
                            }
                        }
                        break;
                    }
            }
            yield break;
        }
        public override IEnumerator UsePower(int index = 0)
        {
            // Only a hero turn taker is treated as having a deck and trash to search; otherwise
            // the power just posts a message.
            if (TurnTaker.IsHero)
            {
                // Asks for one excalibolt card, searching the deck and the trash only where the
                // two properties below report an excalibolt card.
                IEnumerator coroutine = this.SearchForCards(DecisionMaker, this.ShouldSearchDeck, this.ShouldSearchTrash, 1, 1, new LinqCardCriteria((Card c) => GameController.DoesCardContainKeyword(c, "excalibolt", false, false), "excalibolt", true, false, null, null, false), true, false, false, false, null, false, null, null);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            else
            {
                IEnumerator coroutine2 = GameController.SendMessageAction(Card.Title + " has no deck or trash to search.", Priority.Medium, GetCardSource(null), null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine2);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine2);
                }
            }
            yield break;
        }
        /// <summary>
        /// True when either the ghost or the sword lookup is found in this turn taker's deck. For
        /// example, with the ghost in the trash and the sword in play, this is false and
        /// ShouldSearchTrash is true, so only the trash is searched.
        /// </summary>
        private bool ShouldSearchDeck
        {
            get
            {
                return ElectrogeistHelperFunctions.GetExcaliboltGhost(GameController).IsInLocation(this.TurnTaker.Deck) || ElectrogeistHelperFunctions.GetExcaliboltSword(GameController).IsInLocation(this.TurnTaker.Deck);
            }
        }
        /// <summary>
        /// Same check against the trash; if both cards are elsewhere, such as in play, both
        /// properties are false and neither location is searched.
        /// </summary>
        private bool ShouldSearchTrash
        {
            get
            {
                return ElectrogeistHelperFunctions.GetExcaliboltGhost(GameController).IsInLocation(this.TurnTaker.Trash) || ElectrogeistHelperFunctions.GetExcaliboltSword(GameController).IsInLocation(this.TurnTaker.Trash);
            }
        }
    }
}
