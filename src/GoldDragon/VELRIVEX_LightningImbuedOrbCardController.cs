/*
 * Orb variant that passes lightning damage and a deal-damage trigger type to its base; its orb
 * effect lets the hero choose a single other target for lightning damage from the character card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_LightningImbuedOrbCardController : VELRIVEX_OrbCardController
    {
		public VELRIVEX_LightningImbuedOrbCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, 
			DamageType.Lightning, TriggerType.DealDamage)
		{ }

		/// <summary>
		/// The amount follows the triggering damage: a 3-damage hit gives 2 lightning damage, and a
		/// 1-damage hit gives 0. The target hit by the triggering damage cannot be chosen.
		/// </summary>
		protected override IEnumerator PerformOrbDamageEffect(GameAction gameAction)
		{
			//deal another target lightning damage 1 less than the damage that triggered the orb
			IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(
				HeroTurnTakerController,
				new DamageSource(GameController, CharacterCard),
				(Card c) => DamageThatTriggeredOrb.Amount - 1,
				DamageType.Lightning,
				() => 1,
				false,
				1,
				false,
				false,
				(Card card) => card != DamageThatTriggeredOrb.Target,
				null,
				null,
				null,
				null,
				false,
				null,
				null,
				true,
				false,
				GetCardSource());

			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(dealDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(dealDamage);
			}
		}
	}
}
