/*
 * Before the hero's human card uses its innate power, lets the player pull one ability or relic
 * card into play. The trigger runs SearchForAbilityOrRelic ahead of the power, so the fetched card
 * is already in play while the power resolves. The search is two decisions in order: first a
 * location, then at most one matching card from it. The constructor shows how many matching cards
 * are in the deck, trash and hand.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_AwakenPowerCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_AwakenPowerCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            base.SpecialStringMaker.ShowNumberOfCardsAtLocations(() => new Location[]
            {
                base.TurnTaker.Deck,
                base.TurnTaker.Trash,
                base.HeroTurnTaker.Hand
            }, this.abilityOrRelic, null);
        }
        public override void AddTriggers()
        {
            // The trigger runs only when CheckPowerCriteria holds, and its Before timing puts the
            // search ahead of the power itself.
            base.AddTrigger<UsePowerAction>
            (
                upa => CheckPowerCriteria(upa),
                upa => SearchForAbilityOrRelic(upa),
                TriggerType.SearchTrash,
                TriggerTiming.Before,
                ActionDescription.SelectTarget,
                false
            );
        }
        private IEnumerator SearchForAbilityOrRelic(UsePowerAction upa)
        {
            // Receives the location decision, because the coroutine cannot return it directly.
            List<SelectLocationDecision> storedLocation = new List<SelectLocationDecision>();
            IEnumerator promptForLocation = base.GameController.SelectLocation
            (
                this.DecisionMaker,
                new LocationChoice[]
                {
                    new LocationChoice(this.DecisionMaker.TurnTaker.Deck),
                    new LocationChoice(this.DecisionMaker.TurnTaker.Trash),
                    new LocationChoice(this.DecisionMaker.HeroTurnTaker.Hand)
                },
                SelectionType.MoveCardToHand,
                storedLocation,
                false,
                GetCardSource()
            );
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(promptForLocation);
            }
            else
            {
                base.GameController.ExhaustCoroutine(promptForLocation);
            }

            // No stored decision means there is nothing to search, so the method stops before
            // touching any location.
            if (storedLocation.Count == 0)
            {
                yield break;
            }

            Location origin = storedLocation[0].SelectedLocation.Location;
            // Only a deck origin gets shuffled after the search; picks from the trash or hand
            // leave the order alone.
            bool shuffle = origin.IsDeck;

            // From 0 to 1 matching cards move to the hero's play area, so the player may decline
            // even after picking a location.
            IEnumerator moveCard = base.GameController.SelectCardsFromLocationAndMoveThem
            (
                this.DecisionMaker,
                origin,
                0,
                1,
                abilityOrRelic,
                new MoveCardDestination[]
                {
                    new MoveCardDestination(this.DecisionMaker.HeroTurnTaker.PlayArea)
                },
                true,
                true,
                shuffle,
                true,
                null,
                null,
                false,
                false,
                false,
                null,
                false,
                false,
                null,
                null,
                GetCardSource()
            );
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(moveCard);
            }
            else
            {
                base.GameController.ExhaustCoroutine(moveCard);
            }
            yield break;
        }
        /// <summary>
        /// All three conditions must hold: this hero is using the power, the power is innate, and
        /// it comes from the human character card. Powers on other cards, or the dragon card's
        /// power, do not trigger the search.
        /// </summary>
        private bool CheckPowerCriteria(UsePowerAction upa)
        {
            return upa.HeroUsingPower == base.HeroTurnTakerController
                && upa.Power.IsInnatePower
                && upa.Power.CardSource.Card == this.HumanCharacterCard;
        }

        private LinqCardCriteria abilityOrRelic
        {
            get
            {
                // A new criteria object is built on each access. It tests IsRelic or the "ability"
                // keyword and does not check ownership.
                return new LinqCardCriteria(c => c.IsRelic || base.GameController.DoesCardContainKeyword(c, "ability"), ("ability or relic"));
            }
        }
    }
}
