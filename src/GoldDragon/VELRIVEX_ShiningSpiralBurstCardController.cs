/*
 * Deals 3 energy damage from the character card to one chosen target. In dragon form, a temporary
 * +2 increase is added first, making the damage 5, and it is removed once the damage resolves.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.GoldDragon
{
	class VELRIVEX_ShiningSpiralBurstCardController : VELRIVEX_GoldDragonCardController
	{
		public VELRIVEX_ShiningSpiralBurstCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			if (IsDragon)
			{
				// Matches only damage whose card source is this controller, so other damage dealt
				// meanwhile is not increased.
				AddToTemporaryTriggerList(AddIncreaseDamageTrigger((DealDamageAction d) => d.CardSource.CardController == this, 2));
			}
			IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(base.DecisionMaker, new DamageSource(base.GameController, base.CharacterCard), 3, DamageType.Energy, 1, optional: false, 1, cardSource: GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamage);
			}
			if (IsDragon)
			{
				// Clearing the temporary trigger here keeps the +2 from outliving this play.
				RemoveTemporaryTriggers();
			}
		}
	}
}
