/*
 * A Sword-mode transformation card whose after-transformation effect scales with Equipment. The
 * player picks Fire, Psychic or Lightning, then the hero character card deals 2 damage of that
 * type to as many targets as there are Equipment cards in play. The constructor adds a display
 * string showing that same Equipment count.
 */
using Handelabra.Sentinels.Engine.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalvoLia;
using RalvoLia.Electrogeist;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	public class VELRIVEX_ElectromagneticBarrageCardController : ExcaliboltTransformationCardController
	{
		public override ExcaliboltTransformationCardController.EXCALIBOLT_MODE ModeToChangeTo()
		{
			return ExcaliboltTransformationCardController.EXCALIBOLT_MODE.SWORD;
		}
		public VELRIVEX_ElectromagneticBarrageCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(GameController.IsEquipment, "Equipment"));
		}
		public override IEnumerator AfterTransformationPlayEffect()
		{
			List<SelectDamageTypeDecision> damageTypeDecisions = new List<SelectDamageTypeDecision>();
			IEnumerator selectDamageType = base.GameController.SelectDamageType(DecisionMaker, damageTypeDecisions, new List<DamageType>() { DamageType.Fire, DamageType.Psychic, DamageType.Lightning });
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(selectDamageType);
			}
			else
			{
				base.GameController.ExhaustCoroutine(selectDamageType);
			}
			DamageType damageType = damageTypeDecisions.First((SelectDamageTypeDecision d) => d.Completed).SelectedDamageType.Value;

			Func<Card, int?> amountOfDamage = (c) => 2;
			// Counted through a delegate, so the number reflects play when targets are chosen;
			// with 3 Equipment in play, 3 targets take 2 each, and with none, no targets are
			// chosen.
			Func<int> numberOfTargets = () => FindCardsWhere((c) => c.IsInPlay && GameController.IsEquipment(c)).Count();

			IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), amountOfDamage, damageType, numberOfTargets, optional: false, 0);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamage);
			}
		}
	}
}
