/*
 * A card that raises every HP gain of its hero character by 1 and also registers the base class's
 * triggers. Its power heals the character by a power numeral defaulting to 1.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Zywen
{
    internal class VELRIVEX_BloodGobletCardController : ZywenOnDamageSelfCardController
	{
	public VELRIVEX_BloodGobletCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, TriggerType.DealDamage)
	{
		
	}

	public override void AddTriggers()
	{
		// The trigger fires before any GainHPAction on the character card, including the heal from
		// this card's own power. The default power therefore restores 2 HP.
		base.AddTrigger<GainHPAction>((GainHPAction gh) => gh.HpGainer == base.CharacterCard, (GainHPAction gh) => base.GameController.IncreaseHPGain(gh, 1, base.GetCardSource(null)), new TriggerType[]
		{
			TriggerType.IncreaseHPGain
		}, TriggerTiming.Before, null, false, true, null, false, null, null, false, false);
		base.AddTriggers();
	}

	public override IEnumerator UsePower(int i = 0)
	{
		
			// The amount comes from power numeral 0 with a default of 1, so effects that change
			// power numerals change the heal.
			IEnumerator regainHP = base.GameController.GainHP(base.CharacterCard, base.GetPowerNumeral(0, 1), null, null, base.GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(regainHP);
			}
			else
			{
				base.GameController.ExhaustCoroutine(regainHP);
			}
			yield break;
	}
}
}
