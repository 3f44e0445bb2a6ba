/*
 * Adds a power that hits one target with infernal damage equal to the infernal damage the
 * character dealt to itself this turn. It then heals the character for half of the damage dealt,
 * rounded down. The damage amount is read from the game journal each time it is needed, and a
 * helper caps the total if it overflows.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.Zywen
{
    public class VELRIVEX_TheVeilsCurseCardController : CardController
    {
        public VELRIVEX_TheVeilsCurseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
			// Shows the player the running total of infernal damage the character has dealt to
			// itself, the value this power uses as its damage.
			SpecialStringMaker.ShowDamageDealt(new LinqCardCriteria(base.CharacterCard), new LinqCardCriteria(base.CharacterCard), new LinqDamageTypeCriteria((DamageType d) => d == DamageType.Infernal, "infernal"), true, () => true, null, false, true, null, true, null);
		}

		public override IEnumerator UsePower(int index = 0)
		{
			List<DealDamageAction> damageResults = new List<DealDamageAction>();
			// The damage amount comes from a method that receives the target card but does not use
			// it, so every target would take the same self-damage total.
			IEnumerator attackATarget = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), GetInfernalDamageZywenDealtHerselfThisTurn, DamageType.Infernal, () => 1, false, 1, false, false, null, null, damageResults, null, null, false, null, null, true, false,
				GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(attackATarget);
			}
			else
			{
				base.GameController.ExhaustCoroutine(attackATarget);
			}

			// Healing depends on the first damage result; if the damage was prevented or reduced
			// to zero, no HP is gained.
			if (DidDealDamage(damageResults))
            {
				// Rounds half the dealt amount down: 5 damage heals 2, and 1 damage heals 0.
				int? HPToRegain = (int)Math.Floor(damageResults.FirstOrDefault().Amount / 2.0);
				IEnumerator regainHP = GameController.GainHP(CharacterCard, HPToRegain, null, null, GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(regainHP);
				}
				else
				{
					base.GameController.ExhaustCoroutine(regainHP);
				}
			}
		}

		// Returns the infernal damage dealt by Zywen to herself so far this turn
		private int? GetInfernalDamageZywenDealtHerselfThisTurn(Card arg)
		{
			// Sums the Amount of the journal's infernal entries where this character card is both
			// source and target this turn; with no entries, the sum is 0.
			int? result;
			try
			{
				result = base.GameController.Game.Journal.DealDamageEntriesFromCardToCardThisTurn(base.CharacterCard, base.CharacterCard).Where((DealDamageJournalEntry e) => e.DamageType == DamageType.Infernal).Select((DealDamageJournalEntry e) => e.Amount).Sum();
			}
			catch (OverflowException ex)
			{
				// LINQ's int Sum is checked arithmetic, so a very large total throws; the total is
				// then capped at int.MaxValue instead of failing the power.
				Log.Warning("GetInfernalDamageZywenDealtHerselfThisTurn overflowed: " + ex.Message);
				result = int.MaxValue;
			}
			return result;
		}
	}
}
