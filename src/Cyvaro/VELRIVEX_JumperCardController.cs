/*
 * Power that grants one-use damage immunity lasting until the start of this hero's next turn. The
 * player first selects another hero target in play. Immunity is then always added for the
 * character card, and for the selected target only if a selection was stored. A message naming the
 * protected cards is sent last. Selecting before adding effects lets the message include the
 * chosen card's title. PreventDamage cancels a given damage action as a prevention.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_JumperCardController : SuitProviderCardController
    {
        public VELRIVEX_JumperCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, new string[] { "{spade}", "{diamond}" }) { }

        public override IEnumerator UsePower(int index = 0)
        {
            // Holds the selection so later steps can test whether a hero target was actually
            // chosen.
            List<SelectCardDecision> selectCardActions = new List<SelectCardDecision>();
            // The criteria exclude the character card, so the two immunity effects always land on
            // different cards. The result is still checked with DidSelectCards, which covers cases
            // where nothing was stored, such as no other hero target being in play.
            IEnumerator chooseHero = GameController.SelectCardAndStoreResults
                      (DecisionMaker,
                       SelectionType.CardToPutIntoPlay,
                       new LinqCardCriteria(c => c.IsHero && c.IsTarget && c != CharacterCard && c.IsInPlayAndNotUnderCard, "hero target", true, false),
                       storedResults: selectCardActions,
                       optional: false,
                       allowAutoDecide: false,
                       gameAction: null,
                       allowAnyCard: true, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(chooseHero);
            }
            else
            {
                GameController.ExhaustCoroutine(chooseHero);
            }

            // immune cyvaro effect
            ImmuneToDamageStatusEffect preventDamageToCyvaro = new ImmuneToDamageStatusEffect();
            // This is one use, applied before damage and ending at the start of this hero's next
            // turn. Only the first damage to the character card in that window is stopped.
            preventDamageToCyvaro.TargetCriteria.IsSpecificCard = CharacterCard;
            preventDamageToCyvaro.BeforeOrAfter = BeforeOrAfter.Before;
            preventDamageToCyvaro.NumberOfUses = 1;
            preventDamageToCyvaro.UntilStartOfNextTurn(HeroTurnTaker);
            IEnumerator addCyvaroPrevention = GameController.AddStatusEffect(preventDamageToCyvaro, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(addCyvaroPrevention);
            }
            else
            {
                GameController.ExhaustCoroutine(addCyvaroPrevention);
            }

            // Starts empty and is always replaced in one of the two branches below.
            string message = "";

            // optional immune chosen hero effect
            if (DidSelectCards(selectCardActions, 1))
            {
                // DidSelectCards with a count of 1 has confirmed a selection, so the first stored
                // decision carries the chosen card.
                Card selectedHero = selectCardActions.FirstOrDefault().SelectedCard;
                ImmuneToDamageStatusEffect preventDamageToChosenHero = new ImmuneToDamageStatusEffect();
                preventDamageToChosenHero.TargetCriteria.IsSpecificCard = selectedHero;
                preventDamageToChosenHero.BeforeOrAfter = BeforeOrAfter.Before;
                preventDamageToChosenHero.NumberOfUses = 1;
                preventDamageToChosenHero.UntilStartOfNextTurn(HeroTurnTaker);
                IEnumerator addOtherPrevention = GameController.AddStatusEffect(preventDamageToChosenHero, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(addOtherPrevention);
                }
                else
                {
                    GameController.ExhaustCoroutine(addOtherPrevention);
                }

                // The wording depends on the branch: two titles when a target was chosen, only the
                // character card otherwise.
                message = "Prevent the next damage dealt to " + CharacterCard.Title + " and the next damage dealt to " + selectedHero.Title + " before the start of your next turn.";
            }
            else
            {
                message = "Prevent the next damage dealt to " + CharacterCard.Title + " before the start of your next turn.";
            }

            IEnumerator showMessage = GameController.SendMessageAction(message, Priority.High, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(showMessage);
            }
            else
            {
                GameController.ExhaustCoroutine(showMessage);
            }
        }

        /// <summary>
        /// Cancels the damage with isPreventEffect set, so it counts as prevented damage. The hero,
        /// effect and powerNumerals parameters are not read.
        /// </summary>
        public IEnumerator PreventDamage(DealDamageAction dd, HeroTurnTaker hero, StatusEffect effect, int[] powerNumerals = null)
        {
            IEnumerator coroutine = CancelAction(dd, isPreventEffect: true);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
