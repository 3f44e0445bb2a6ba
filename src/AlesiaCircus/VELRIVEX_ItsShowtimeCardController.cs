/*
 * Four card controllers for one deck, each running its card's effect through engine coroutines and
 * the inherited EarnTicket helper. It's Showtime pulls a "contest" card and then a "show" card out
 * of the deck. It then hands a hero whose character is below half health to EarnTicket, or
 * destroys itself if there is no such hero. Punching Machine steps in before its own destruction:
 * a hit from a hero target becomes a ticket for that hero, and any other cause becomes fire
 * damage. Obstacle Course watches hero card plays, and Stiletto's Dancing Daggers supplies a
 * show's success and failure outcomes.
 */
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using RalvoLia.Electrogeist;
using System;

namespace RalvoLia.AlesiaCircus {
	class VELRIVEX_ItsShowtimeCardController : VELRIVEX_AlesiaCardController {
		public VELRIVEX_ItsShowtimeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}
		/// <summary>
		/// Steps run strictly in order, so both deck searches finish before hit points are checked.
		/// </summary>
		public override IEnumerator Play() {
			IEnumerator findContest = RevealCards_MoveMatching_ReturnNonMatchingCards(TurnTakerController, TurnTaker.Deck, false, true, false, new LinqCardCriteria((Card c) => GameController.DoesCardContainKeyword(c, "contest")), 1);
			// UseUnityCoroutines chooses between yielding the step to the engine's runner and
			// exhausting it inline; every effect in these files repeats this pattern, so each step
			// completes before the next begins.
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(findContest);
			} else {
				GameController.ExhaustCoroutine(findContest);
			}
			// This is the same search as above, but for the "show" keyword; this call also passes
			// two further arguments that the contest search leaves at their defaults.
			IEnumerator findShow = RevealCards_MoveMatching_ReturnNonMatchingCards(TurnTakerController, TurnTaker.Deck, false, true, false, new LinqCardCriteria((Card c) => GameController.DoesCardContainKeyword(c, "show")), 1, null, true);
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(findShow);
			} else {
				GameController.ExhaustCoroutine(findShow);
			}
			// Half uses integer division, so a character with 29 maximum hit points gives 29 / 2 =
			// 14: 13 hit points qualifies and 14 does not. A hero counts if any one of its
			// character cards is below that line.
			IEnumerable<TurnTaker> heroesWithLessThanHalfHP = GameController.FindTurnTakersWhere((TurnTaker tt) => tt.IsHero && tt.CharacterCards.Any((Card c) => c.HitPoints < c.MaximumHitPoints / 2));
			if (heroesWithLessThanHalfHP.Any()) {
				List<SelectTurnTakerDecision> selectTurnTakerResults = new List<SelectTurnTakerDecision>();
				// The choice reuses the same below-half test, so only heroes counted above can be
				// picked.
				IEnumerator selectTurnTaker = GameController.SelectTurnTaker(DecisionMaker, SelectionType.EarnTicket, selectTurnTakerResults, false, false, (TurnTaker tt) => tt.IsHero && tt.CharacterCards.Any((Card c) => c.HitPoints < c.MaximumHitPoints / 2), null, null, false, true, false, GetCardSource(null));
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(selectTurnTaker);
				} else {
					GameController.ExhaustCoroutine(selectTurnTaker);
				}
				TurnTaker turnTaker = GetSelectedTurnTaker(selectTurnTakerResults);
				// No ticket is given if the selection stored no turn taker.
				if (turnTaker != null) {
					if (UseUnityCoroutines) {
						yield return GameController.StartCoroutine(this.EarnTicket(turnTaker.ToHero()));
					} else {
						GameController.ExhaustCoroutine(this.EarnTicket(turnTaker.ToHero()));
					}
				}
			} else {
				// With no hero under half health, the card removes itself instead of handing out a
				// ticket.
				IEnumerator destroySelf = GameController.DestroyCard(DecisionMaker, Card, false, null, null, null, null, null, null, null, null, GetCardSource(null));
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(destroySelf);
				} else {
					GameController.ExhaustCoroutine(destroySelf);
				}
			}
			yield break;
		}
	}
	class VELRIVEX_PunchingMachineCardController : VELRIVEX_AlesiaCardController {
		public VELRIVEX_PunchingMachineCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}
		public override void AddTriggers() {
			// The trigger runs before any destruction of this card, so the response can still
			// cancel it; the listed trigger types announce the cancel and the damage that may
			// replace it.
			AddTrigger<DestroyCardAction>(DestructionCriteria, this.OnDestruction, new TriggerType[2] { TriggerType.CancelAction, TriggerType.DestroyTarget }, TriggerTiming.Before);
		}
		private bool DestructionCriteria(DestroyCardAction dca) {
			// The trigger fires only when this controller is the card being destroyed and that
			// card's title is not "Ticket".
			return dca.CardToDestroy == this && dca.CardToDestroy.Card.Title != "Ticket";
		}
		private IEnumerator OnDestruction(DestroyCardAction dca) {
			// Only destruction caused by damage from a hero target counts as a hit; destruction
			// from any other cause, including non-damage effects, takes the else branch.
			if (dca.DealDamageAction != null && dca.DealDamageAction.DamageSource.IsHero && dca.DealDamageAction.DamageSource.IsTarget) {
				// Cancelling first keeps the card in play; the ticket then goes to the owner of
				// the card that dealt the damage.
				IEnumerator cancelAction = GameController.CancelAction(dca);
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(cancelAction);
				} else {
					GameController.ExhaustCoroutine(cancelAction);
				}
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(this.EarnTicket(dca.DealDamageAction.DamageSource.Card.Owner.ToHero()));
				} else {
					GameController.ExhaustCoroutine(this.EarnTicket(dca.DealDamageAction.DamageSource.Card.Owner.ToHero()));
				}
			} else {
				// Otherwise the machine deals 2 fire damage to the single hero target with the
				// highest hit points.
				IEnumerator dealDamage = DealDamageToHighestHP(Card, 1, (Card c) => c.IsHero && c.IsTarget, (Card c) => 2, DamageType.Fire);
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(dealDamage);
				} else {
					GameController.ExhaustCoroutine(dealDamage);
				}
			}
		}
	}
	class VELRIVEX_ObstacleCourseCardController : VELRIVEX_AlesiaCardController {
		public VELRIVEX_ObstacleCourseCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
			foreach (HeroTurnTaker htt in GameController.AllHeroes) {
				// Adds one special string per hero present at construction, and each string
				// recounts the plays whenever it is shown.
				SpecialStringMaker.ShowSpecialString(() => {
					int cardsPlayed = CountCardsPlayedThisTurn(htt);
					return htt.Name + " has played " + cardsPlayed + (cardsPlayed == 1 ? " card " : " cards ") + "this turn.";
				});
			}
		}
		public override void AddTriggers() {
			// The trigger fires after a hero's card play that was not a put-into-play. The count
			// must equal exactly 3, so the third card played in a turn earns the ticket, and a
			// fourth or later play does not satisfy the check again.
			AddTrigger<PlayCardAction>((PlayCardAction pca) => !pca.IsPutIntoPlay && pca.TurnTakerController.IsHero && CountCardsPlayedThisTurn(pca.ResponsibleTurnTaker) == 3, (PlayCardAction pca) => EarnTicket(pca.ResponsibleTurnTaker.ToHero()), TriggerType.Other, TriggerTiming.After);
		}
		private int CountCardsPlayedThisTurn(TurnTaker tt) {
			// Counts this turn's journal entries where this turn taker was responsible, skipping
			// cards that were put into play rather than played.
			return base.Journal.PlayCardEntriesThisTurn().Where((PlayCardJournalEntry pcje) => pcje.ResponsibleTurnTaker == tt && !pcje.IsPutIntoPlay).Count();
		}
	}
	class VELRIVEX_StilettosDancingDaggersCardController : VELRIVEX_ShowCardController {
		public VELRIVEX_StilettosDancingDaggersCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) {
		}
		/// <summary>
		/// On success, this card itself deals 2 radiant damage to every villain the criteria match.
		/// </summary>
		public override IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket) {
			IEnumerator environmentDamagesVillains = DealDamage(Card, (Card c) => c.IsVillain, 2, DamageType.Radiant, true);
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(environmentDamagesVillains);
			} else {
				GameController.ExhaustCoroutine(environmentDamagesVillains);
			}
		}
		public override IEnumerator HeroesFailedShow() {
			List<Card> highestVillainResult = new List<Card>();
			// Looks up the one villain target with the most hit points to serve as the damage
			// source.
			IEnumerator findHighestHPVillain = GameController.FindTargetWithHighestHitPoints(1, (Card c) => c.IsVillainTarget, highestVillainResult, null, null, false, false, null, false, GetCardSource(null));
			if (UseUnityCoroutines) {
				yield return GameController.StartCoroutine(findHighestHPVillain);
			} else {
				GameController.ExhaustCoroutine(findHighestHPVillain);
			}
			Card damageSource = highestVillainResult.FirstOrDefault();
			// With no villain target found, only a message is sent and no damage is dealt.
			if (damageSource == null) {
				IEnumerator sendMessageAction = GameController.SendMessageAction("There were no villain targets to deal the damage.", Priority.Low, GetCardSource(null), null, false);
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(sendMessageAction);
				} else {
					GameController.ExhaustCoroutine(sendMessageAction);
				}
			} else {
				// The chosen villain deals 2 radiant damage to each hero card the criteria match.
				IEnumerator villainDamagesHeroes = DealDamage(damageSource, (Card c) => c.IsHero, 2, DamageType.Radiant, true);
				if (UseUnityCoroutines) {
					yield return GameController.StartCoroutine(villainDamagesHeroes);
				} else {
					GameController.ExhaustCoroutine(villainDamagesHeroes);
				}
			}
			yield break;
		}
	}
}
