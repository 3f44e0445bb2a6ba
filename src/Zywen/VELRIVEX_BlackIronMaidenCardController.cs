/*
 * Adds a one-use +1 damage increase to a single target that the player chooses from every target
 * in play. The work is done in OnSelfDamageEffect, which the shared Zywen base class overrides. It
 * runs a target-selection decision, reads back the stored choice, and adds a status effect that
 * applies only to that card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    class VELRIVEX_BlackIronMaidenCardController : ZywenOnDamageSelfCardController
    {
        /// <summary>
        /// Hands the base class TriggerType.IncreaseDamage, which matches the effect this card
        /// creates.
        /// </summary>
        public VELRIVEX_BlackIronMaidenCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, TriggerType.IncreaseDamage)
        {
        }

        protected override IEnumerator OnSelfDamageEffect(GameAction gameAction)
        {
            var storedResults = new List<SelectTargetDecision>();
            // The choice comes from every target currently in play. The decision is written into
            // storedResults rather than returned, so it has to be read back after the coroutine
            // finishes.
            IEnumerator selectTarget = GameController.SelectTargetAndStoreResults(DecisionMaker, GameController.FindTargetsInPlay(), storedResults, cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(selectTarget);
            else
                GameController.ExhaustCoroutine(selectTarget);
            SelectTargetDecision selectTargetDecision = storedResults.FirstOrDefault();
            // If no decision was stored or no card was chosen, nothing is added.
            if (selectTargetDecision != null && selectTargetDecision.SelectedCard != null)
            {
                var damageStatusEffect = new IncreaseDamageStatusEffect(1);
                // Builds the identifier from the chosen card's string form and this card's
                // identifier, so the effect can be told apart per target and per source card.
                damageStatusEffect.Identifier = "IncreaseNextDamageDealtTo" + selectTargetDecision.SelectedCard + "ThanksTo" + Card.Identifier;
                damageStatusEffect.TargetCriteria.IsSpecificCard = selectTargetDecision.SelectedCard;
                // Sets a single use, so the +1 applies to one damage instance to that target and
                // is then used up.
                damageStatusEffect.NumberOfUses = 1;
                IEnumerator increaseDamage = GameController.AddStatusEffect(damageStatusEffect, true, GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(increaseDamage);
                else
                    GameController.ExhaustCoroutine(increaseDamage);
            }
            yield break;
        }
    }
}
