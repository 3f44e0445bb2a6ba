/*
 * Adds a power that reveals the top card of its owner's deck and then calls for self-inflicted
 * infernal damage. The revealed card is played if that damage landed on the character, and
 * discarded if not. The reveal comes first, so the outcome of the damage decides what happens to a
 * card already shown.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.Zywen
{
    public class VELRIVEX_VampiresTomeCardController : CardController
    {
        public VELRIVEX_VampiresTomeCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
        }

		public override IEnumerator UsePower(int index = 0)
		{
			// The damage defaults to 2, and other effects can change it through the power numeral
			// at index 0.
			int amountOfDamage = GetPowerNumeral(0, 2);
			List<Card> storedResults = new List<Card>();
            IEnumerator revealCard = GameController.RevealCards(TurnTakerController, TurnTaker.Deck, 1, storedResults, false, RevealedCardDisplay.Message, null, GetCardSource());
			if (base.UseUnityCoroutines)
            {
				yield return base.GameController.StartCoroutine(revealCard);
			} 
			else
            {
				base.GameController.ExhaustCoroutine(revealCard);
			}
            List<DealDamageAction> dealDamageResult = new List<DealDamageAction>();
            // Both source and target are this hero's character card; the result list records
            // whether any damage actually landed.
            IEnumerator dealOptionalDamage = base.DealDamage(CharacterCard, CharacterCard, amountOfDamage, DamageType.Infernal, false, true, false, null, dealDamageResult, null, false, GetCardSource());
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(dealOptionalDamage);
			}
			else
			{
				base.GameController.ExhaustCoroutine(dealOptionalDamage);
			}

			// An empty deck reveals nothing, so only the damage step takes effect.
			if (storedResults.Any())
            {
				Card cardToMove = storedResults.First();
                IEnumerator moveCard;
				// Counts only damage dealt to the character card; declined, prevented or zero
				// damage means the revealed card is discarded.
				if (DidDealDamage(dealDamageResult, CharacterCard))
                {
					moveCard = base.GameController.PlayCard(DecisionMaker, cardToMove, true, null, false, null, null, false, null, null, null, false, false, true, GetCardSource());
				} else
                {
					moveCard = base.GameController.DiscardCard(DecisionMaker, cardToMove, null, null, null, GetCardSource());
				}

				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(moveCard);
				}
				else
				{
					base.GameController.ExhaustCoroutine(moveCard);
				}
			}
		}
	}
}
