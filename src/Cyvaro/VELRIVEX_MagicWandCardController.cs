/*
 * Makes this card a suit source whose suit the player chooses. It starts with no fixed suits.
 * Playing it, or using its first power, asks for a suit, and the choice is stored as a journal
 * decision answer rather than in a field. GetMostRecentlySelectedSuit reads the latest answer
 * back. That result feeds both the on-card special string and AskIfActivatesEffect, which reports
 * the suit as active for this card's owner. The second power uses up to two powers on religalia
 * cards, then destroys this card.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{

    public class VELRIVEX_MagicWandCardController : SuitProviderCardController
    {
        /// <summary>
        /// The empty array means the card provides no suits by default; its active suit comes only
        /// from the recorded choice.
        /// </summary>
        public VELRIVEX_MagicWandCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new string[0])
        {
            SpecialStringMaker.ShowSpecialString(() => "Selected suit: " + GetMostRecentlySelectedSuit());
        }

        public override IEnumerator Play()
        {
            IEnumerator chooseSuit = ChooseSuit();
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(chooseSuit);
            else GameController.ExhaustCoroutine(chooseSuit);
        }

        /// <summary>
        /// Index 0 re-picks the suit, index 1 uses religalia powers and then destroys this card,
        /// and any other index does nothing.
        /// </summary>
        public override IEnumerator UsePower(int index = 0)
        {
            switch (index)
            {
                case 0:
                    IEnumerator chooseSuit = ChooseSuit();
                    if (UseUnityCoroutines) yield return GameController.StartCoroutine(chooseSuit);
                    else GameController.ExhaustCoroutine(chooseSuit);
                    break;

                case 1:
                    // Optional, limited to powers on cards with the religalia keyword, with 2 as
                    // the number of powers.
                    IEnumerator useReligaliaPowers = GameController.SelectAndUsePower(DecisionMaker, true
                           , (Power p) => GameController.DoesCardContainKeyword(p.CardController.Card, "religalia"), 2
                           , true, null, false, false, true, true, null, false, false, GetCardSource());
                    if (UseUnityCoroutines) yield return GameController.StartCoroutine(useReligaliaPowers);
                    else GameController.ExhaustCoroutine(useReligaliaPowers);

                    IEnumerator destroySelf = GameController.DestroyCard(DecisionMaker, Card, false, null, null, null, null, null, null, null, null, GetCardSource());
                    if (UseUnityCoroutines) yield return GameController.StartCoroutine(destroySelf);
                    else GameController.ExhaustCoroutine(destroySelf);
                    break;

            }
        }

        private IEnumerator ChooseSuit()
        {
            // Suits this card already provides are removed from the words offered.
            List<string> suitsExcludingCurrent = allSuits;
            suitsExcludingCurrent.RemoveAll((string s) => SuitsProvided.Contains(s));

            List<SelectWordDecision> suitSelection = new List<SelectWordDecision>();
            IEnumerator selectSuit = GameController.SelectWord(DecisionMaker, suitsExcludingCurrent, SelectionType.Custom, suitSelection, false, null, GetCardSource());
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(selectSuit);
            else GameController.ExhaustCoroutine(selectSuit);
            string selectedSuit = GetSelectedWord(suitSelection);
            // The index of the chosen word is recorded under "SelectedMagicWandSuit" with this
            // card as the selected card, which is exactly what GetMostRecentlySelectedSuit filters
            // on.
            Journal.RecordDecisionAnswer("SelectedMagicWandSuit", HeroTurnTaker, suitsExcludingCurrent.FindIndex((string s) => s == selectedSuit), false, false, TurnTaker, Card, Card);

        }

        private string GetMostRecentlySelectedSuit()
        {
            // Only entries for this card with that identifier match; Last is taken as the newest
            // choice, and its index is looked up in allSuits.
            IEnumerable<DecisionAnswerJournalEntry> storedEntries = Journal.DecisionAnswerEntries((DecisionAnswerJournalEntry dcaje) => dcaje.SelectedCard == Card && dcaje.DecisionIdentifier == "SelectedMagicWandSuit");
            if (storedEntries.Any())
            {
                return allSuits[storedEntries.Last().AnswerIndex.Value];
            };

            // Until any choice is recorded, the suit reads "None".
            return "None";
        }

        public override bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey)
        {
            // Answers true only to this card's own turn taker and only for an effect key equal to
            // the stored suit; returning null leaves the question to other cards.
            if (turnTakerController == base.TurnTakerController && effectKey == GetMostRecentlySelectedSuit()) return true;
            else return null;
        }
    }
}
