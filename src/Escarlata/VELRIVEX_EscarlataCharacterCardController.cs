/*
 * Implements a hero character card whose power deals fire damage and then draws a card, plus three
 * incapacitated abilities chosen by index. Every game action is built as an IEnumerator from
 * GameController and then either yielded through StartCoroutine or run to the end with
 * ExhaustCoroutine, depending on UseUnityCoroutines, so each step finishes before the next begins.
 * The second and third abilities keep decision and move results in lists that later steps read.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace RalvoLia.Escarlata
{
	public class VELRIVEX_EscarlataCharacterCardController : HeroCharacterCardController
	{
		public string str;
		public VELRIVEX_EscarlataCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		/// <summary>
		/// Index 0 lets a hero play a card, index 1 converts and boosts one hero target's damage,
		/// and index 2 discards deck tops and deals fire damage; any other index reaches the final
		/// yield break and does nothing.
		/// </summary>
		public override IEnumerator UseIncapacitatedAbility(int index)
		{
			if (index == 0)
			{
				IEnumerator selectHero = GameController.SelectHeroToPlayCard(DecisionMaker, false, true, false, null, null, null, false, true, GetCardSource());
				if (UseUnityCoroutines)
				{
					// IEnumerator we could start accessed via UseUnityCoroutines
					yield return GameController.StartCoroutine(selectHero);
				}
				else
				{
					GameController.ExhaustCoroutine(selectHero);
				}
				yield break;
			}
			if (index == 1)
			{
				// Select a hero target
				List<SelectCardDecision> SelectCardDecisions = new List<SelectCardDecision>();
				IEnumerator selectCard = GameController.SelectCardAndStoreResults(base.HeroTurnTakerController, SelectionType.ReturnToHand, new LinqCardCriteria((Card c) => c.IsHero && c.IsTarget && c.IsInPlay && !c.IsIncapacitated)
					, SelectCardDecisions, false, false, null, true
					, null);
				if (UseUnityCoroutines)
				{
					// IEnumerator we could start accessed via UseUnityCoroutines
					yield return GameController.StartCoroutine(selectCard);
				}
				else
				{
					GameController.ExhaustCoroutine(selectCard);
				}
				// The loop runs once for each stored decision, so if nothing was selected, no
				// status effects are added.
				foreach (SelectCardDecision selectCardDecision in SelectCardDecisions)
				{
					Card card = selectCardDecision.SelectedCard;

					// Damage dealt by this target becomes fire damage
					ChangeDamageTypeStatusEffect effect1 = new ChangeDamageTypeStatusEffect(DamageType.Fire);
					effect1.SourceCriteria.IsSpecificCard = card;
					effect1.UntilStartOfNextTurn(TurnTaker);
					IEnumerator addEffectResponse1 = base.AddStatusEffect(effect1, true);
					if (UseUnityCoroutines)
					{
						// IEnumerator we could start accessed via UseUnityCoroutines
						yield return GameController.StartCoroutine(addEffectResponse1);
					}
					else
					{
						GameController.ExhaustCoroutine(addEffectResponse1);
					}

					// Deals 1 damage higher
					IncreaseDamageStatusEffect effect2 = new IncreaseDamageStatusEffect(1);
					effect2.SourceCriteria.IsSpecificCard = card;
					// The +1 applies only to fire damage, which matches the conversion above, so
					// each hit from the chosen card becomes fire and gains 1; both effects end at
					// the start of this hero's next turn.
					effect2.DamageTypeCriteria.AddType(DamageType.Fire);
					effect2.UntilStartOfNextTurn(TurnTaker);

					IEnumerator addEffectResponse2 = base.AddStatusEffect(effect2, true);
					if (UseUnityCoroutines)
					{
						// IEnumerator we could start accessed via UseUnityCoroutines
						yield return GameController.StartCoroutine(addEffectResponse2);
					}
					else
					{
						GameController.ExhaustCoroutine(addEffectResponse2);
					}
				}
				yield break;
			}
			if (index == 2)
			{
				// Select a deck
				List<SelectLocationDecision> storedDecks = new List<SelectLocationDecision>();
				// Only villain-owned decks qualify; a sub-deck counts only if it is itself a
				// villain location, and decks of incapacitated, out-of-game or hidden turn takers
				// are excluded.
				Func<Location, bool> filter = (Location l) => IsVillain(l.OwnerTurnTaker) && (!l.IsSubDeck || l.IsVillain)
						&& !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame
						&& base.GameController.IsTurnTakerVisibleToCardSource(l.OwnerTurnTaker, base.GetCardSource());
				IEnumerator selectDeck = base.GameController.SelectADeck(base.DecisionMaker, SelectionType.RevealCardFromDeck, filter, storedDecks, true, null, base.GetCardSource(null));
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(selectDeck);
				}
				else
				{
					base.GameController.ExhaustCoroutine(selectDeck);
				}

				// The chosen villain decks are collected so deckCriteria can match them alongside
				// the hero decks.
				List<Location> selectedVillainDecks = new List<Location>();
				foreach (SelectLocationDecision decision in storedDecks)
				{
					selectedVillainDecks.Add(decision.SelectedLocation.Location);
				}

				// Discard the top card of each hero deck and the selected deck
				List<MoveCardAction> storedResultsOfCardsMoving = new List<MoveCardAction>();
				// Every hero deck matches, plus any selected villain deck, as long as its owner is
				// still in the game.
				Func<Location, bool> deckCriteria = (Location l) => !l.OwnerTurnTaker.IsIncapacitatedOrOutOfGame && ((l.IsDeck && l.IsHero) || selectedVillainDecks.Contains(l));
				// One card is discarded from each matching deck, and each move is recorded in
				// storedResultsOfCardsMoving so the damage step can count one-shots.
				IEnumerator discardTopCards = base.GameController.DiscardTopCardsOfDecks(base.DecisionMaker, deckCriteria, 1, null, storedResultsOfCardsMoving, (Card c) => c.IsOneShot, null, base.TurnTaker, base.GetCardSource(null));
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(discardTopCards);
				}
				else
				{
					base.GameController.ExhaustCoroutine(discardTopCards);
				}

				// The environment deals fire damage equal to the number of one-shots discarded
				Func<Card, int?> numberOfOneShotsDiscarded = (Card c) => storedResultsOfCardsMoving.Where(delegate (MoveCardAction mca)
				{
					return mca.CardToMove.IsOneShot;
				}).Count<MoveCardAction>();
				// The environment is the damage source, and () => 1 limits the selection to one
				// target.
				IEnumerator dealDamage = base.GameController.SelectTargetsAndDealDamage(base.DecisionMaker, new DamageSource(base.GameController, base.FindEnvironment(null).TurnTaker), numberOfOneShotsDiscarded, DamageType.Fire, () => 1, false, 1, false, false, null, null, null, null, null, false, null, null, true, false, base.GetCardSource(null));
				if (UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(dealDamage);
				}
				else
				{
					base.GameController.ExhaustCoroutine(dealDamage);
				}
			}
			yield break;
		}

		public override IEnumerator UsePower(int index = 0)
		{
			// Numeral 0 is the number of targets and numeral 1 is the damage amount; with both at
			// 1, one target takes 1 fire damage.
			int powerNumeral = GetPowerNumeral(0, 1);
			int powerNumeral2 = GetPowerNumeral(1, 1);
			// Deal fire damage
			IEnumerator dealOneFireDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, base.Card), powerNumeral2, DamageType.Fire, powerNumeral, false, powerNumeral);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(dealOneFireDamage);
			}
			else
			{
				GameController.ExhaustCoroutine(dealOneFireDamage);
			}
			// Draw a card
			IEnumerator drawACard = base.DrawCard(null, false, null, true);
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(drawACard);
			}
			else
			{
				GameController.ExhaustCoroutine(drawACard);
			}

			yield break;
		}
	}
}
