/*
 * Has the character card deal 2 Infernal damage to one target as its effect. Any target already
 * damaged this turn by an action this card caused is excluded, checked against the game journal.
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
    class VELRIVEX_SymphonyOfAgonyCardController : ZywenOnDamageSelfCardController
    {
        /// <summary>
        /// Hands the base class TriggerType.DealDamage, which matches the damage this effect deals.
        /// </summary>
        public VELRIVEX_SymphonyOfAgonyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, TriggerType.DealDamage)
        {
        }

        protected override IEnumerator OnSelfDamageEffect(GameAction gameAction)
        {
            // The true flag makes the damage optional. The extra criterion filters out targets
            // already hit through this card this turn.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), 2, DamageType.Infernal, 1, true, 1, additionalCriteria: (Card c) => CardWasNotDealtDamageThisWayThisTurn(c), cardSource: GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealDamage);
            else
                GameController.ExhaustCoroutine(dealDamage);
            yield break;
        }

        /// <summary>
        /// Returns false for any card that has a journal entry this turn naming this card as the
        /// cause and that card as the target.
        /// </summary>
        private bool CardWasNotDealtDamageThisWayThisTurn(Card c)
        {
            IEnumerable<DealDamageJournalEntry> ddTargets = Game.Journal.DealDamageEntriesThisTurn();
            // Compares against this card itself, so damage caused by other cards, even from the
            // same character, does not exclude a target.
            return !ddTargets.Any(dda => dda.CardThatCausedDamageToOccur == Card && dda.TargetCard == c);
        }
    }
}
