/*
 * Tracks how many times each hero character card has dealt damage this turn and gives that card's
 * owner a ticket through the base class's EarnTicket when the third instance lands. Counts are
 * recomputed from this turn's journal entries rather than kept in fields, so nothing needs
 * resetting between turns. The constructor adds one on-card status line per active hero character
 * card in play, and each line recounts whenever it is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
	internal class VELRIVEX_DartThrowingCardController : VELRIVEX_AlesiaCardController
	{
		public VELRIVEX_DartThrowingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			// The set of hero cards is fixed when the controller is built; only the counts inside
			// each string are refreshed later.
			foreach (Card c in FindCardsWhere((Card c) => c.IsActive && c.IsHeroCharacterCard && c.IsInPlayAndNotUnderCard))
			{
				SpecialStringMaker.ShowSpecialString(() =>
				{
					int damagesDealt = CountDamageInstances(c);
					return c.Title + " has dealt damage " + damagesDealt + (damagesDealt == 1 ? " time " : " times ") + "this turn.";
				});
			}
		}

		public override void AddTriggers()
		{
			// Matching exactly 3 rather than 3 or more lets the trigger match at most once per
			// card per turn, since the count only grows; the null check skips damage whose source
			// has no card.
			AddTrigger<DealDamageAction>((DealDamageAction dda) => dda.DamageSource.Card != null && dda.DamageSource.Card.IsHeroCharacterCard && CountDamageInstances(dda.DamageSource.Card) == 3, (DealDamageAction dda) => EarnTicket(dda.DamageSource.Card.Owner.ToHero()), TriggerType.GainTokens, TriggerTiming.After);
		}

		private IEnumerator CheckForTicket(DealDamageAction dda)
		{
			if (CountDamageInstances(dda.DamageSource.Card) == 3)
			{
				if (base.UseUnityCoroutines) yield return GameController.StartCoroutine(this.EarnTicket(dda.DamageSource.Card.Owner.ToHero()));
				else GameController.ExhaustCoroutine(this.EarnTicket(dda.DamageSource.Card.Owner.ToHero()));
			}
		}

		private int CountDamageInstances(Card c)
		{
			// Example: a hero character card that has hit twice this turn returns 2.
			return Journal.DealDamageEntriesThisTurn().Where((DealDamageJournalEntry ddje) => ddje.SourceCard != null && ddje.SourceCard == c).Count();
		}
	}
}
