using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldenGaleHelperCardController : CardController
	{
		//whether this card is active
		public bool IsActive;

		//if this card is active, prevent damage of 1 dealt to heroes
		public override bool CanOrderAffectOutcome(GameAction action)
		{
			// Order only matters for damage to heroes while active, because the prevention trigger
			// below can change that damage.
			return action is DealDamageAction && (action as DealDamageAction).Target.IsHero && IsActive;
		}

		public VELRIVEX_GoldenGaleHelperCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// Prevents only damage of exactly 1 to heroes, so 2 or more goes through unchanged.
			// IsActive is read as each damage resolves.
			AddPreventDamageTrigger(dd => dd.Target.IsHero && dd.Amount == 1 && IsActive, null, null, true);
		}
	}
}
