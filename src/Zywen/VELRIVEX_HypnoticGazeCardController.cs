/*
 * Has the hero's character card hit one target with two 1-damage instances, Infernal then Psychic.
 * The first time each target is hit, it also adds an effect reducing damage that target deals
 * until the start of this player's next turn. A list shared between Play and the callback records
 * which targets already got the reduction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    public class VELRIVEX_HypnoticGazeCardController : CardController
    {
        public VELRIVEX_HypnoticGazeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // This list is captured by the callback below and lives only for this one play. That
            // keeps the reduction to one per target even though each target is hit twice.
            var damagedTargets = new List<Card>();

            // The two actions are left without a target and dealt in list order. The callback is
            // called with each resulting DealDamageAction.
            IEnumerator dealDamageTwice = base.SelectTargetsAndDealMultipleInstancesOfDamage(new List<DealDamageAction>() {
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Infernal),
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, 1, DamageType.Psychic) },
                null, null, 1, 1, true, dealsDamageRepeated: (dd) => AddReduceDamageStatusEffect(dd, damagedTargets));

            if (base.UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(dealDamageTwice);
            else
                base.GameController.ExhaustCoroutine(dealDamageTwice);

            yield break;
        }

        private IEnumerator AddReduceDamageStatusEffect(DealDamageAction dda, List<Card> damagedTargets)
        {
            // A target already in the list is skipped. For example, one target hit by both the
            // Infernal and the Psychic instance gets only one 1-point reduction.
            if (!(damagedTargets.Contains(dda.Target)))
            {
                if (UseUnityCoroutines)
                    yield return ReduceDamageDealtByThatTargetUntilTheStartOfYourNextTurnResponse(dda, 1);
                else
                    GameController.ExhaustCoroutine(ReduceDamageDealtByThatTargetUntilTheStartOfYourNextTurnResponse(dda, 1));
                // The target is recorded only after its reduction response has run.
                damagedTargets.Add(dda.Target);
            }
            yield break;
        }
    }
}
