/*
 * Orb variant that passes cold damage and a reduce-damage trigger type to its base, and whose orb
 * effect weakens the target hit by the damage that triggered the orb.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoLia.GoldDragon
{
	class VELRIVEX_FrostImbuedOrbCardController : VELRIVEX_OrbCardController
	{
		public VELRIVEX_FrostImbuedOrbCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, 
			DamageType.Cold, TriggerType.ReduceDamage)
		{ }

		protected override IEnumerator PerformOrbDamageEffect(GameAction gameAction)
		{
			//reduce damage dealt by the damaged target by 1 until the start of your next turn
			IEnumerator reduceDamage = ReduceDamageDealtByThatTargetUntilTheStartOfYourNextTurnResponse(DamageThatTriggeredOrb, 1);

			// Unity runs the effect as a coroutine; otherwise the engine drains it at once.
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(reduceDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(reduceDamage);
			}
		}
	}
}
