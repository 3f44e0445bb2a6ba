/*
 * Human-form character card for a shapeshifting hero whose power and third incapacitated ability
 * swap this card for the dragon character card. The power only swaps when the turn taker's
 * character card has the shared identifier GoldDragonInkblotCharacter. Any other character instead
 * gets the next message from a rotating list and stays human. The incapacitated abilities let a
 * player draw a card, shield one hero target from the next damage, or switch to the dragon card.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//In general follows the template for Human Character controllers of shapeshifting characters.

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonInkblotHumanCharacterCardController : VELRIVEX_GoldDragonCharacterCardController
	{
		/// <summary>
		/// Index of the next refusal message; it lasts as long as the controller and advances only
		/// when a message is shown.
		/// </summary>
		private int antiGuiseMessageCounter = 0;
		private List<string> antiGuiseMessages = new List<string> { "\"Look,\" Gold Dragon says. \"I like you and " +
			"all, but if you turn into a dragon in this battle, my lawyers will be on you faster than a speeding bullet.\"",
			"\"Please stop,\" says Gold Dragon.",};

		public VELRIVEX_GoldDragonInkblotHumanCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public override IEnumerator UsePower(int index = 0)
		{
			if (TurnTakerController.CharacterCard.SharedIdentifier != "GoldDragonInkblotCharacter")
			{
				IEnumerator showMessage = GameController.SendMessageAction(antiGuiseMessages[antiGuiseMessageCounter], Priority.Medium, GetCardSource(), null, true);
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(showMessage);
				}
				else
				{
					GameController.ExhaustCoroutine(showMessage);
				}
				// Wraps modulo the list length: with two messages the index runs 0, 1, 0, 1, so
				// each message is shown on alternate refusals.
				antiGuiseMessageCounter = (antiGuiseMessageCounter + 1) % antiGuiseMessages.Count();
			}
			else
			{
				// Swaps CardWithoutReplacements for DragonCharacterCard, with this card as the
				// source.
				IEnumerator switchToDragon = GameController.SwitchCards(CardWithoutReplacements, DragonCharacterCard, false, false, false,
					GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(switchToDragon);
				}
				else
				{
					GameController.ExhaustCoroutine(switchToDragon);
				}
			}
			yield break;
		}
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			// Indices 0 to 2 map to the three abilities; any other index does nothing.
			switch (index)
			{
				case 0:
					{
						//one player may draw a card

						IEnumerator drawCard = GameController.SelectHeroToDrawCard(HeroTurnTakerController, additionalCriteria:
							null, cardSource: GetCardSource());

						if (UseUnityCoroutines)
						{
							yield return GameController.StartCoroutine(drawCard);
						}
						else
						{
							GameController.ExhaustCoroutine(drawCard);
						}
						break;
					}
				case 1:
					{
						//select a hero target. Reduce the next damage dealt to it by 1
						
						//select target
						List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
						// Candidates are hero cards in play that are targets; the decision goes
						// into storedResults so the chosen card can be read after the coroutine
						// finishes.
						IEnumerator selectCard = GameController.SelectCardAndStoreResults(HeroTurnTakerController, SelectionType.RedirectDamageTarget, 
							new LinqCardCriteria(c => c.IsHero && c.IsInPlay && c.IsTarget), storedResults, cardSource: GetCardSource());

						if (UseUnityCoroutines)
						{
							yield return GameController.StartCoroutine(selectCard);
						}
						else
						{
							GameController.ExhaustCoroutine(selectCard);
						}

						//add stationary DR
						SelectCardDecision selectCardDecision = storedResults.FirstOrDefault();
						// If no card was chosen, no status effect is added.
						if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
						{
							Card selectedCard = selectCardDecision.SelectedCard;
							if (selectedCard != null)
							{
								//construct status effect: reduce damage dealt to selectedCard, 1 use.
								ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(1);
								// Tying the effect to the chosen card and giving it one use means
								// only the next damage dealt to that card is reduced by 1.
								damageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard;
								damageStatusEffect.NumberOfUses = 1;

								IEnumerator addReduceDamage = AddStatusEffect(damageStatusEffect);

								if (UseUnityCoroutines)
								{
									yield return GameController.StartCoroutine(addReduceDamage);
								}
								else
								{
									GameController.ExhaustCoroutine(addReduceDamage);
								}
							}
						}
						break;
					}
				case 2:
					{
						//flip to dragon
						IEnumerator switchToDragon = GameController.SwitchCards(CardWithoutReplacements, DragonCharacterCard, false, false, false,
							GetCardSource());

						if (UseUnityCoroutines)
						{
							yield return GameController.StartCoroutine(switchToDragon);
						}
						else
						{
							GameController.ExhaustCoroutine(switchToDragon);
						}
						break;
					}
			}
			yield break;
		}
	}
}
