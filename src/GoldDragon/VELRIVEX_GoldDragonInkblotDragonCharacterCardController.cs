/*
 * Drives one hero's character card. Its power plays an "ability" card from the hand and may then
 * use that card's power and destroy it. A damage trigger swaps this card for the inherited
 * HumanCharacterCard, and each incapacitated ability ends with the same swap. Every engine step is
 * an IEnumerator that is started with StartCoroutine under Unity and run to the end with
 * ExhaustCoroutine otherwise, so the steps finish in the order they are written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.GoldDragon

{
	public class VELRIVEX_GoldDragonInkblotDragonCharacterCardController : VELRIVEX_GoldDragonCharacterCardController
    {
		/// <summary>
		/// Passes the card and its turn taker controller to the base controller and adds no state
		/// of its own.
		/// </summary>
		public VELRIVEX_GoldDragonInkblotDragonCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		/// <summary>
		/// Ignores index, so every power index does the same thing. The power is a chain of steps,
		/// and each step reads the result list filled by the step before it.
		/// </summary>
		public override IEnumerator UsePower(int index = 0)
		{
			//"Play an ability",
			List<PlayCardAction> playCardResults = new List<PlayCardAction>();
			// Offers only hand cards with the "ability" keyword, and records any play in
			// playCardResults so the later steps can find the card.
			IEnumerator playAbility = base.SelectAndPlayCardFromHand(base.HeroTurnTakerController, false, playCardResults, new LinqCardCriteria((Card c) => c.DoKeywordsContain("ability"), "ability", true, false, null, null, false), false, false, true, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(playAbility);
			}
			else
			{
				base.GameController.ExhaustCoroutine(playAbility);
			}
			// The power ends here when nothing was played, for example when the hand holds no
			// ability card.
			if (base.DidPlayCards(playCardResults, null))
			{
				// The list is known to hold an entry here, so the first entry gives the card that
				// was just played.
				Card cardPlayed = playCardResults.FirstOrDefault<PlayCardAction>().CardToPlay;
				// The player is only asked when the played card's controller has at least one
				// power.
				if (GameController.GetAllPowersForCardController(base.GameController.FindCardController(cardPlayed), null, false).Any<Power>())
				{
					List<YesNoCardDecision> yesNoResults = new List<YesNoCardDecision>();
					IEnumerator promptForPower = base.GameController.MakeYesNoCardDecision(base.HeroTurnTakerController, SelectionType.UsePower, cardPlayed, null, yesNoResults, null, base.GetCardSource(null));
					if (base.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(promptForPower);
					}
					else
					{
						base.GameController.ExhaustCoroutine(promptForPower);
					}
					bool? useCardPower = yesNoResults.FirstOrDefault<YesNoCardDecision>().Answer;
					// Answer is nullable, and only an explicit yes goes on; no or null leaves the
					// played card in play with its power unused.
					if (useCardPower == true)
					{
						// Uses the played card's first power (index 0) and then destroys that
						// card.
						IEnumerator usePower = base.UsePowerOnOtherCard(cardPlayed, 0, true);
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(usePower);
						}
						else
						{
							base.GameController.ExhaustCoroutine(usePower);
						}
						// Destroys the card after its power, so an ability card that has its power
						// used this way leaves play straight after.
						IEnumerator destroyCard = base.GameController.DestroyCard(DecisionMaker, cardPlayed, false, null, null, null, null, null, null, null, null, GetCardSource(null));
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(destroyCard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(destroyCard);
						}
					}
				}
			}
		}

		public override void AddTriggers()
		{
			// Fires in the Before phase when damage aimed at this card has Amount of at least 3
			// and DidDealDamage holds. For example, 3 or 4 damage fires it and 2 does not.
			this.AddTrigger<DealDamageAction>((DealDamageAction dd) => dd.DidDealDamage && dd.Target == base.Card && dd.Amount >= 3, (DealDamageAction dd) => this.ChangeToHumanResponse(), new TriggerType[]
			{
				TriggerType.GainHeroTurnTakerUsePower,
				TriggerType.WouldBeDealtDamage
			}, TriggerTiming.Before, ActionDescription.NegativeEffectDescription, false, true, null, false, null, null, false, false);
			// Keeps whatever triggers the base controller registers as well as this one.
			base.AddTriggers();
		}

		/// <summary>
		/// Sends the message first and then swaps this card for HumanCharacterCard.
		/// </summary>
		private IEnumerator ChangeToHumanResponse()
		{
			IEnumerator sendMessage = base.GameController.SendMessageAction("Gold Dragon had the dragon knocked out of him!", Priority.High, GetCardSource(null), null, true);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(sendMessage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(sendMessage);
			}
			IEnumerator switchToHuman = base.GameController.SwitchCards(base.Card, this.HumanCharacterCard, false, false, false, GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(switchToHuman);
			}
			else
			{
				base.GameController.ExhaustCoroutine(switchToHuman);
			}
		}

		/// <summary>
		/// Each case does its effect and then leaves the switch. The swap to HumanCharacterCard
		/// below runs after every index, including any index outside 0 to 2.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			switch (index)
			{
				case 0:
					List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
					// Lets this hero pick any hero target that is in play.
					IEnumerator selectCard = GameController.SelectCardAndStoreResults(HeroTurnTakerController, SelectionType.ReduceDamageTaken,
						new LinqCardCriteria((Card c) => c.IsHero && c.IsInPlay && c.IsTarget, (Func<string>)null, true), storedResults, false, false, null, true, GetCardSource());
					if (UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(selectCard);
					}
					else
					{
						base.GameController.ExhaustCoroutine(selectCard);
					}
					SelectCardDecision selectCardDecision = storedResults.FirstOrDefault<SelectCardDecision>();
					if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
					{
						Card selectedCard = selectCardDecision.SelectedCard;
						if (selectedCard != null)
						{
							// Reduces damage to the chosen card by 5, and the effect is used up
							// after one use.
							ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(5);
							damageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard;
							damageStatusEffect.NumberOfUses = 1;
							IEnumerator addReduceDamage = AddStatusEffect(damageStatusEffect, true);
							if (UseUnityCoroutines)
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
				case 1:
					List<SelectTurnTakerDecision> storedHeroResults = new List<SelectTurnTakerDecision>();
					// Offers only hero turn takers that are neither incapacitated nor out of the
					// game.
					IEnumerator selectHero = GameController.SelectHeroTurnTaker(HeroTurnTakerController, SelectionType.TargetNonSelf, false, false, storedHeroResults,
					new LinqTurnTakerCriteria((TurnTaker tt) => tt.IsHero && !tt.ToHero().IsIncapacitatedOrOutOfGame, "active heroes"),
						null, false, null, null, true, null, GetCardSource());
					if (GameController.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(selectHero);
					}
					else
					{
						base.GameController.ExhaustCoroutine(selectHero);
					}
					// Nothing more happens when no hero was chosen.
					TurnTaker selectedTurnTaker = GameController.GetSelectedTurnTaker(storedHeroResults);
					if (selectedTurnTaker != null)
					{
						Handelabra.Sentinels.Engine.Controller.HeroTurnTakerController selectedHero = GameController.FindTurnTakerController(selectedTurnTaker).ToHero();
						List<Card> storedCharacter = new List<Card>();
						// Resolves the chosen hero's character card, which then becomes the source
						// of the damage.
						IEnumerator findCharacterCard = GameController.FindCharacterCard(selectedHero, selectedHero.TurnTaker, SelectionType.TargetNonSelf, storedCharacter, true, null, null, null);
						if (GameController.UseUnityCoroutines)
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
							// The damage type is chosen before the targets, and the damage step is
							// skipped when no type comes back.
							IEnumerator getDamageType = GameController.SelectDamageType(DecisionMaker, typeStoredResults, null, null, SelectionType.DealDamage, GetCardSource());
							if (base.UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(getDamageType);
							}
							else
							{
								base.GameController.ExhaustCoroutine(getDamageType);
							}
							DamageType? selectedDamageType = GetSelectedDamageType(typeStoredResults);
							if (selectedDamageType != null)
							{
								// The chosen hero's character card deals 4 damage of the chosen
								// type to one target, and this hero picks that target.
								IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(HeroTurnTakerController, new DamageSource(GameController, selectedCharacterCard), 4, selectedDamageType.Value, 1, false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
								if (GameController.UseUnityCoroutines)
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
				case 2:
					// Builds both destroy selections first. The ongoing card is always chosen and
					// destroyed before the environment card.
					IEnumerator destroyOngoing = GameController.SelectAndDestroyCards(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), 1, false, 0, null, null, null, false, null, null, null, GetCardSource());
					IEnumerator destroyEnvironment = GameController.SelectAndDestroyCards(HeroTurnTakerController, new LinqCardCriteria((Card c) => c.IsEnvironment, "environment"), 1, false, 0, null, null, null, false, null, null, null, GetCardSource());
					if (GameController.UseUnityCoroutines)
					{
						yield return base.GameController.StartCoroutine(destroyOngoing);
						yield return base.GameController.StartCoroutine(destroyEnvironment);
						// This break skips the non-Unity calls below but still reaches the swap
						// after the switch.
						break;
					}
					GameController.ExhaustCoroutine(destroyOngoing);
					GameController.ExhaustCoroutine(destroyEnvironment);
					break;
			}
			// Swaps CardWithoutReplacements, not Card, for HumanCharacterCard.
			IEnumerator switchToHuman = GameController.SwitchCards(CardWithoutReplacements, HumanCharacterCard, false, false, false, GetCardSource());
			if (GameController.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(switchToHuman);
			}
			else
			{
				base.GameController.ExhaustCoroutine(switchToHuman);
			}
			yield break;
		}
	}
}
