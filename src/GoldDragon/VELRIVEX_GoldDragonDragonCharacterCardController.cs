/*
 * Runs Gold Dragon's dragon form: a power that deals energy damage, a time limit that shrinks each
 * turn, and the incapacitated abilities. The constructor shows the time limit pool on the card. At
 * the end of this deck's own turn, while the card is not flipped, one token is removed from the
 * pool. When the pool reaches 0, a message is sent and the card switches back to the human
 * character card. Using any incapacitated ability also ends with a switch to the human card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonDragonCharacterCardController : VELRIVEX_GoldDragonCharacterCardController
	{
		public VELRIVEX_GoldDragonDragonCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			base.SpecialStringMaker.ShowTokenPool(TimeLimitPool);
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Index 0 is the target count (default 1) and index 1 is the damage amount (default
			// 2), so by default one target takes 2 energy damage.
			int powerNumeral1 = GetPowerNumeral(0, 1);
			int powerNumeral2 = GetPowerNumeral(1, 2);
			// The target count is also passed as the required number of targets, so the player
			// cannot pick fewer targets than that count.
			IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(base.DecisionMaker, new DamageSource(base.GameController, base.Card), powerNumeral2, DamageType.Energy, powerNumeral1, optional: false, powerNumeral1, cardSource: GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealDamage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealDamage);
			}
		}

		public override void AddTriggers()
		{
			// Fires only at the end of this deck's own turn, and only while this card is not
			// flipped.
			base.AddEndOfTurnTrigger((TurnTaker tt) => tt == base.TurnTaker && !base.Card.IsFlipped, RemoveTokensAndChangeToHumanResponse, TriggerType.RemoveTokensFromPool);
			// The base class's triggers are registered alongside this one.
			base.AddTriggers();
		}

		private IEnumerator RemoveTokensAndChangeToHumanResponse(PhaseChangeAction phaseChange)
		{
			// One token is removed per turn. For example, a pool at 2 drops to 1 and reports 1
			// remaining; on the next turn it drops to 0 and the switch happens.
			IEnumerator removeToken = base.GameController.RemoveTokensFromPool(TimeLimitPool, 1, cardSource: GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(removeToken);
			}
			else
			{
				base.GameController.ExhaustCoroutine(removeToken);
			}
			// The check runs after the removal, so the switch happens on the same turn the last
			// token is taken.
			if (TimeLimitPool.CurrentValue == 0)
			{
				IEnumerator sendMessage = base.GameController.SendMessageAction("Gold Dragon's Time Limit Pool is empty - he reverts to Human Form.", Priority.Medium, base.GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(sendMessage);
				}
				else
				{
					base.GameController.ExhaustCoroutine(sendMessage);
				}
				// Replaces this dragon card with the human character card.
				IEnumerator switchToHuman = base.GameController.SwitchCards(base.Card, HumanCharacterCard, false, false, false, GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(switchToHuman);
				}
				else
				{
					base.GameController.ExhaustCoroutine(switchToHuman);
				}
			}
			else
			{
				IEnumerator sendMessage = base.GameController.SendMessageAction("Removed a token from Gold Dragon's Time Limit Pool. Tokens remaining: " + (TimeLimitPool.CurrentValue).ToString() + ".", Priority.Medium, base.GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(sendMessage);
				}
				else
				{
					base.GameController.ExhaustCoroutine(sendMessage);
				}
			}
		}

		/// <summary>
		/// Every branch falls through to the switch below, so any index reaches it; an index
		/// outside 0 to 2 goes straight to the switch.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					{
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						// Only hero cards that are targets and currently in play can be chosen.
						IEnumerator selectCard = base.GameController.SelectCardAndStoreResults(base.HeroTurnTakerController, SelectionType.DealDamageDirect, new LinqCardCriteria((Card c) => c.IsHero && c.IsInPlay && c.IsTarget), storedResults, false, false, null, true, GetCardSource());
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(selectCard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(selectCard);
						}
						SelectCardDecision selectCardDecision = storedResults.FirstOrDefault();
						// Nothing is applied if no card was selected.
						if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
						{
							Card selectedCard = selectCardDecision.SelectedCard;
							if (selectedCard != null)
							{
								// Reduces the next damage to the chosen card by 5, then expires
								// after one use; for example, 7 damage becomes 2.
								ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(5);
								damageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard;
								damageStatusEffect.NumberOfUses = 1;
								IEnumerator addReduceDamage = base.AddStatusEffect(damageStatusEffect, true);
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(addReduceDamage);
								}
								else
								{
									base.GameController.ExhaustCoroutine(addReduceDamage);
								}
							}
						}
						break;
					}
				case 1:
					{
						List<SelectTurnTakerDecision> storedHeroResults = new List<SelectTurnTakerDecision>();
						// Chooses among heroes that are neither incapacitated nor out of the game.
						IEnumerator selectHero = base.GameController.SelectHeroTurnTaker(base.HeroTurnTakerController, SelectionType.UseCard, false, false, storedHeroResults, new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"), null, false, null, null, true, null, GetCardSource());
						if (base.GameController.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(selectHero);
						}
						else
						{
							base.GameController.ExhaustCoroutine(selectHero);
						}
						TurnTaker selectedTurnTaker = base.GameController.GetSelectedTurnTaker(storedHeroResults);
						if (selectedTurnTaker != null)
						{
							HeroTurnTakerController selectedHero = base.GameController.FindTurnTakerController(selectedTurnTaker).ToHero();
							List<Card> storedCharacter = new List<Card>();
							// If the chosen hero has several character cards, one is picked here,
							// and it becomes the damage source below.
							IEnumerator findCharacterCard = base.GameController.FindCharacterCard(selectedHero, selectedHero.TurnTaker, SelectionType.UseCard, storedCharacter, true, null, null, null);
							if (base.GameController.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(findCharacterCard);
							}
							else
							{
								base.GameController.ExhaustCoroutine(findCharacterCard);
							}
							Card selectedCharacterCard = storedCharacter.FirstOrDefault<Card>();
							if (selectedCharacterCard != null)
							{
								List<SelectDamageTypeDecision> typeStoredResults = new List<SelectDamageTypeDecision>();
								// The chosen type is used for the 4 damage dealt by that character
								// card; if no type comes back, no damage is dealt.
								IEnumerator getDamageType = base.GameController.SelectDamageType(base.DecisionMaker, typeStoredResults, null, null, SelectionType.PreventDamage, base.GetCardSource());
								if (base.UseUnityCoroutines)
								{
									yield return base.GameController.StartCoroutine(getDamageType);
								}
								else
								{
									base.GameController.ExhaustCoroutine(getDamageType);
								}
								DamageType? selectedDamageType = base.GetSelectedDamageType(typeStoredResults);
								if (selectedDamageType != null)
								{
									// Exactly one target is chosen for 4 damage of the selected
									// type.
									IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(base.HeroTurnTakerController, new DamageSource(base.GameController, selectedCharacterCard), 4, selectedDamageType.Value, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
									if (base.GameController.UseUnityCoroutines)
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
						break;
					}
				case 2:
					{
						// Both coroutines are built first but run in order, with the ongoing
						// destruction before the environment destruction. Each destroys at most
						// one card, and with 0 required decisions the player may destroy none.
						IEnumerator destroyOngoing = base.GameController.SelectAndDestroyCards(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), 1, false, 0, null, null, null, false, null, null, null, GetCardSource());
						IEnumerator destroyEnvironment = base.GameController.SelectAndDestroyCards(base.HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), 1, false, 0, null, null, null, false, null, null, null, GetCardSource());
						if (base.GameController.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyOngoing);
							yield return base.GameController.StartCoroutine(destroyEnvironment);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyOngoing);
							base.GameController.ExhaustCoroutine(destroyEnvironment);
						}
						break;
					}
			}
			// Built from CardWithoutReplacements rather than Card, and run after whichever index
			// was used.
			IEnumerator switchToHuman = base.GameController.SwitchCards(base.CardWithoutReplacements, HumanCharacterCard, false, false, false, base.GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(switchToHuman);
			}
			else
			{
				base.GameController.ExhaustCoroutine(switchToHuman);
			}
		}
	}
}
