/*
 * Plays a card that always has its player draw two cards and then, depending on which suits it
 * has, adds further effects. A heart lets one other hero draw two cards, and a club gives each
 * hero who drew so far one optional discard that, if taken, draws them a card. The draw results
 * gathered in the first two steps are the list the club step walks, so those steps must run in
 * this order. Each step is a coroutine, run through Unity or exhausted directly depending on
 * UseUnityCoroutines.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.Cyvaro
{
    internal class VELRIVEX_AceUpMySleeveCardController : SuitUserCardController
    {
		public VELRIVEX_AceUpMySleeveCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		/// <summary>
		/// Names the suits this card checks, heart and club; HasHeart and HasClub below are the
		/// gates for the extra steps.
		/// </summary>
		protected override List<string> SuitsUsed
		{
			get
			{
				return new List<string>()
				{
					HEART,
					CLUB,
				};
			}
		}

		public override IEnumerator Play()
		{
			// Gathers every draw action of this play; the club step below only reaches heroes who
			// appear in this list.
			List<DrawCardAction> storedResults = new List<DrawCardAction>();
			IEnumerator drawTwo = base.DrawCards(DecisionMaker, 2, false, false, storedResults, true, null);
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(drawTwo);
			}
			else
			{
				base.GameController.ExhaustCoroutine(drawTwo);
			}
			// With a heart, one hero other than this card's owner is chosen to draw two cards.
			if (HasHeart)
			{
				List<DrawCardAction> storedOtherPlayerResults = new List<DrawCardAction>();
				IEnumerator otherPlayerDrawTwo = base.GameController.SelectHeroToDrawCards(DecisionMaker, 2, false, true, null, false, null,
					new LinqTurnTakerCriteria((TurnTaker tt) => tt != TurnTaker), null, storedOtherPlayerResults, GetCardSource());
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(otherPlayerDrawTwo);
				}
				else
				{
					base.GameController.ExhaustCoroutine(otherPlayerDrawTwo);
				}
				// Only the first of that hero's draw actions is kept, because the club step needs
				// just one entry per hero to find them.
				if (storedOtherPlayerResults.Any())
				{
					storedResults.Add(storedOtherPlayerResults.FirstOrDefault());
				}

			}
			if (HasClub)
			{
				// List of heroes that have taken a discard action
				List<HeroTurnTaker> heroesWhoHaveTakenAction = new List<HeroTurnTaker>();

				// For each draw action taken so far...
				foreach (DrawCardAction dca in storedResults)
				{
					// Because the first draw usually leaves two entries for the same hero, this
					// check makes sure each hero gets at most one discard chance.
					if (!heroesWhoHaveTakenAction.Contains(dca.HeroTurnTaker))
					{
						// Give them a chance to discard for the draw again power...
						List<DiscardCardAction> discardCards = new List<DiscardCardAction>();
						// The discarding hero makes their own choice; it is optional, so nothing
						// else happens if they keep their hand.
						IEnumerator optionalDiscard = GameController.SelectAndDiscardCard(GameController.FindHeroTurnTakerController(dca.HeroTurnTaker), true, null, discardCards, SelectionType.RevealAndDiscardCardDrawCardPower, null, null, false, null, GetCardSource());
						if (base.UseUnityCoroutines)
						{
							yield return base.GameController.StartCoroutine(optionalDiscard);
						}
						else
						{
							base.GameController.ExhaustCoroutine(optionalDiscard);
						}

						// If they discard...
						if (DidDiscardCards(discardCards))
						{
							// ...draw a card
							IEnumerator drawExtraCard = GameController.DrawCard(discardCards.FirstOrDefault().HeroTurnTakerController.HeroTurnTaker, false, null, true, null, GetCardSource());
							if (UseUnityCoroutines)
							{
								yield return base.GameController.StartCoroutine(drawExtraCard);
							}
							else
							{
								base.GameController.ExhaustCoroutine(drawExtraCard);
							}
						}

						// Add them to the list of heroes who have taken this action
						heroesWhoHaveTakenAction.Add(dca.HeroTurnTaker);


					}
				}
			}

		}
	}
}
