/*
 * Runs a "show" at the start of its own deck's turn that spends a ticket held by a hero. A hero
 * that has a card titled "Ticket" in play is picked. If one is found, a ticket in that hero's play
 * area is destroyed and the success hook runs; if none is found, the failure hook runs. Either way
 * the card then destroys itself. While the card is in play, one status line per hero reports that
 * hero's current ticket count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.AlesiaCircus
{
    internal class VELRIVEX_ShowCardController : VELRIVEX_AlesiaCardController
    {
        public VELRIVEX_ShowCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The foreach variable is fresh on each pass, so each lambda keeps its own hero. The
            // count is worked out when the line is shown, not once here.
            foreach (HeroTurnTaker htt in base.GameController.AllHeroes)
            {
                base.SpecialStringMaker.ShowSpecialString(() => this.BuildTicketString(htt));
            }
        }

        /// <summary>
        /// Counts by title in the hero's play area, the same test the base class uses.
        /// </summary>
        private int GetNumberOfTickets(HeroTurnTaker htt)
        {
            return htt.PlayArea.Cards.Count(c => c.Title == "Ticket");
        }

        /// <summary>
        /// Picks the wording by count: 0 gives "no tickets", 1 gives "a ticket", and 3 gives "has 3
        /// tickets".
        /// </summary>
        private string BuildTicketString(HeroTurnTaker htt)
        {
            switch(this.GetNumberOfTickets(htt))
            {
                case 0:
                    return $"{htt.Name} has no tickets in their play area.";

                case 1:
                    return $"{htt.Name} has a ticket in their play area.";

                default:
                    // The count is taken a second time here to fill in the number.
                    return $"{htt.Name} has {this.GetNumberOfTickets(htt).ToString()} tickets in their play area.";
            }
        }

        public override void AddTriggers()
        {
            // Fires only at the start of this card's own deck's turn.
            AddStartOfTurnTrigger(tt => tt == base.TurnTaker, this.StartShow, new [] { TriggerType.Hidden, TriggerType.DestroySelf });
        }


        private IEnumerator StartShow(PhaseChangeAction phaseChangeAction)
        {
            List<SelectTurnTakerDecision> selectHeroResult = new List<SelectTurnTakerDecision>();


            // Only heroes passing the ticket test can be chosen, under the PickRandomHero
            // selection type; with no ticket holders nothing is selected.
            IEnumerator selectHero = base.GameController.SelectTurnTaker(base.DecisionMaker, SelectionType.PickRandomHero, selectHeroResult, true, true, this.HeroesWithTickets, null, null, false, true, false, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectHero);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectHero);
            }

            // Whether a hero was picked decides success or failure, so a show with no ticket
            // holders always ends in the failure hook.
            if (base.DidSelectTurnTaker(selectHeroResult))
            {
                TurnTaker ticketHolder = base.GetSelectedTurnTaker(selectHeroResult);
                List<DestroyCardAction> destroyTicketResult = new List<DestroyCardAction> { };

                // The criteria limit the choice to tickets in the picked hero's play area, so the
                // ticket spent is always that hero's.
                IEnumerator selectAndDestroyTicket = base.GameController.SelectAndDestroyCard(base.DecisionMaker, new LinqCardCriteria((Card c) => c.Title == "Ticket" && c.IsInLocation(ticketHolder.PlayArea), null, true, false, null, null, false), false, destroyTicketResult, base.Card, base.GetCardSource(null));
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(selectAndDestroyTicket);
                }
                else
                {
                    base.GameController.ExhaustCoroutine(selectAndDestroyTicket);
                }

                if (base.UseUnityCoroutines)
                {
                    // The hook gets the picked hero's controller, looked up from the chosen turn
                    // taker.
                    yield return base.GameController.StartCoroutine(this.HeroesSucceededShow(base.GameController.FindHeroTurnTakerController(ticketHolder.ToHero())));
                }
                else
                {
                    base.GameController.ExhaustCoroutine(this.HeroesSucceededShow(base.GameController.FindHeroTurnTakerController(ticketHolder.ToHero())));
                }

            } 
            else
            {
                if (base.UseUnityCoroutines)
                {
                    yield return base.GameController.StartCoroutine(this.HeroesFailedShow());
                }
                else
                {
                    base.GameController.ExhaustCoroutine(this.HeroesFailedShow());
                }
            }

            // Reached after both branches, so the card leaves play once each show is over.
            IEnumerator destroySelf = base.GameController.DestroyCard(base.DecisionMaker, base.Card, false, null, null, null, null, null, null, null, null, base.GetCardSource(null));
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(destroySelf);
            }
            else
            {
                base.GameController.ExhaustCoroutine(destroySelf);
            }

            yield break;
        }

        /// <summary>
        /// Override point for a successful show; this version yields one null and does nothing
        /// else.
        /// </summary>
        public virtual IEnumerator HeroesSucceededShow(HeroTurnTakerController heroThatDestroyedTicket)
        {
            yield return null;
        }

        /// <summary>
        /// Override point for a failed show, run when no hero had a ticket; it also only yields
        /// null here.
        /// </summary>
        public virtual IEnumerator HeroesFailedShow()
        {
            yield return null;
        }

    }
}
