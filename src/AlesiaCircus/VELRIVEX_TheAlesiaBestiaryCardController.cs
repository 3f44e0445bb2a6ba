/*
 * On success, the non-character targets in the play area of the hero who destroyed the ticket
 * regain 3 HP. Then one chosen villain target takes 2 melee and 2 infernal damage from this card.
 * On failure, every card matching the hero test takes three separate 1-point hits of melee, toxic
 * and sonic damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
	internal class VELRIVEX_TheAlesiaBestiaryCardController : VELRIVEX_ShowCardController
	{
		public VELRIVEX_TheAlesiaBestiaryCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
		{
			// Character cards are excluded, so the hero's own character card does not heal, and
			// only targets lying in that hero's play area count.
			IEnumerator regainHP = GameController.GainHP(heroThatDestroyedTicket, (Card c) => !c.IsCharacter && c.IsTarget && c.Location == heroThatDestroyedTicket.TurnTaker.PlayArea, 3, null, false, null, null, null, GetCardSource());
			if (UseUnityCoroutines) yield return GameController.StartCoroutine(regainHP); else GameController.ExhaustCoroutine(regainHP);

			// Both actions leave the target null; the selection fills in one villain target, which
			// then takes both 2-point hits in turn.
			IEnumerator ghostLions = SelectTargetAndDealMultipleInstancesOfDamage(new List<DealDamageAction>
			{
				new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 2, DamageType.Melee, false),
				new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 2, DamageType.Infernal, false),
			},
			(Card c) => c.IsVillainTarget);
			if (UseUnityCoroutines) yield return GameController.StartCoroutine(ghostLions); else GameController.ExhaustCoroutine(ghostLions);
		}

		public override IEnumerator HeroesFailedShow()
		{
			List<DealDamageAction> damageInstances = new List<DealDamageAction>();
			// Three separate instances mean a reduction of 1 per instance cancels all of them,
			// while a 1-point increase turns the total from 3 into 6.
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Melee, false));
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Toxic, false));
			damageInstances.Add(new DealDamageAction(GetCardSource(), new DamageSource(GameController, Card), null, 1, DamageType.Sonic, false));

			Func<Card, bool> isHero = (Card c) => c.IsHero;
			IEnumerator damageAllHeroes = DealMultipleInstancesOfDamage(damageInstances, isHero);
			if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(damageAllHeroes); else GameController.ExhaustCoroutine(damageAllHeroes);
		}
	}
}
