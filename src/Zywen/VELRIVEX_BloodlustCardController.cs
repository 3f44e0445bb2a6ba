/*
 * A card that sets its hero character's maximum HP to 30 when played and changes it to 20 before
 * the card leaves play. Its power lets the hero deal 2 melee damage to up to three targets. The
 * character then regains 1 HP for each target that damage destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Zywen
{
    internal class VELRIVEX_BloodlustCardController : ZywenOnDamageSelfCardController
	{
	public VELRIVEX_BloodlustCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, TriggerType.DealDamage)
	{
		
	}

	public override IEnumerator Play()
	{
		// The maximum HP is set to a fixed 30 rather than increased, so the result is 30 whatever
		// the character's current maximum is.
		IEnumerator setMaxHP = base.GameController.ChangeMaximumHP(base.CharacterCard, 30, false, base.GetCardSource(null));
		if (base.UseUnityCoroutines)
		{
			yield return base.GameController.StartCoroutine(setMaxHP);
		}
		else
		{
			base.GameController.ExhaustCoroutine(setMaxHP);
		}
		yield break;
	}

	
	public override void AddTriggers()
	{
		// A before-leaves-play action is used so that the maximum HP is changed while the card is
		// still in play, whatever removes it.
		AddBeforeLeavesPlayActions(RestoreMaxHPAction);
	}

	private IEnumerator RestoreMaxHPAction(GameAction arg)
	{
		// This sets a fixed value of 20; it does not undo the earlier change, so any other change
		// to the maximum made meanwhile is overwritten.
		IEnumerator setMaxHP = base.GameController.ChangeMaximumHP(base.CharacterCard, 20, false, base.GetCardSource(null));
		if (base.UseUnityCoroutines)
		{
			yield return base.GameController.StartCoroutine(setMaxHP);
		}
		else
		{
			base.GameController.ExhaustCoroutine(setMaxHP);
		}
		yield break;
	}

	public override IEnumerator UsePower(int index = 0)
	{
		List<DealDamageAction> damageResults = new List<DealDamageAction>();
		// The arguments give 2 melee damage to up to 3 targets, and damageResults collects one
		// action per damage dealt for the count below.
		IEnumerator hitThreeThings = base.GameController.SelectTargetsAndDealDamage(base.DecisionMaker, new DamageSource(base.GameController, base.CharacterCard), 2, DamageType.Melee, 3, false, 0, false, false, false, null, null, damageResults, null, null, false, null, null, false, null, base.GetCardSource(null));
		if (base.UseUnityCoroutines)
		{
			yield return base.GameController.StartCoroutine(hitThreeThings);
		}
		else
		{
			base.GameController.ExhaustCoroutine(hitThreeThings);
		}
		// Example: if two of the three hits destroy their targets, targetsKilled is 2 and the
		// character regains 2 HP. No kills means no heal.
		int targetsKilled = damageResults.Count((DealDamageAction dda) => dda.DidDestroyTarget);
		if (targetsKilled > 0)
		{
			IEnumerator regainHP = base.GameController.GainHP(base.CharacterCard, targetsKilled, null, null, base.GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(regainHP);
			}
			else
			{
				base.GameController.ExhaustCoroutine(regainHP);
			}
			regainHP = null;
		}
		yield break;
	}
}
}
