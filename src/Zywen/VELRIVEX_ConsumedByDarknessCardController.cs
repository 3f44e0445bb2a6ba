/*
 * A one-shot card that lets the hero destroy up to two ongoing or environment cards. The hero
 * character then takes infernal damage from itself equal to the number actually destroyed. Nothing
 * is dealt if no card was destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Zywen
{	
	internal class VELRIVEX_ConsumedByDarknessCardController : CardController
	{
		public VELRIVEX_ConsumedByDarknessCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator Play()
		{
			List<DestroyCardAction> destroyResults = new List<DestroyCardAction>();
			// destroyResults records each destruction, so the damage below counts only cards that
			// really left play, not selections that failed.
			IEnumerator selectAndDestroy = base.GameController.SelectAndDestroyCards(DecisionMaker, new LinqCardCriteria(c => c.IsOngoing || c.IsEnvironment, "ongoing or environment", true, false, null, null, false), 2, false, 0, null, destroyResults, null, false, null, null, null, GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(selectAndDestroy);
			}
			else
			{
				base.GameController.ExhaustCoroutine(selectAndDestroy);
			}
			// DidDestroyCards with 1 checks for at least one destroyed card. Example: destroying 2
			// cards deals 2 infernal damage to the character.
			if (base.DidDestroyCards(destroyResults, 1, null) )
			{
				IEnumerator dealSelfDamage = base.DealDamage(base.CharacterCard, base.CharacterCard, base.GetNumberOfCardsDestroyed(destroyResults), DamageType.Infernal, false, false, false, null, null, null, false, base.GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(dealSelfDamage);
				}
				else
				{
					base.GameController.ExhaustCoroutine(dealSelfDamage);
				}
			}
			yield break;
		}
	}
}
