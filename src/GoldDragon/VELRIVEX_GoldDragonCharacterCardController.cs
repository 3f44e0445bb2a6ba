/*
 * Holds what the human and dragon forms of this hero share: lookups of both form cards by
 * identifier within the same turn taker, the token pool kept on the dragon card, and a removal
 * step that first flips the sibling cards. The properties search each time they are read, since
 * nothing is cached.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonCharacterCardController : HeroCharacterCardController
	{
		public VELRIVEX_GoldDragonCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{

		}

        public Card HumanCharacterCard
        {
            get
            {
                return this.TurnTaker.FindCard("VELRIVEX_GoldDragonHumanCharacter");
            }
        }

        public Card DragonCharacterCard
        {
            get
            {
                return this.TurnTaker.FindCard("VELRIVEX_GoldDragonDragonCharacter");
            }
        }

        /// <summary>
        /// The pool lives on the dragon card, so both forms read and add to the same count through
        /// this property.
        /// </summary>
        public TokenPool TimeLimitPool
        {
            get
            {
                return this.DragonCharacterCard.FindTokenPool("TimeLimitPool");
            }
        }

        protected override IEnumerator RemoveCardsFromGame(IEnumerable<Card> cards)
        {
            // Only a card that is in play with active game text flips its siblings; otherwise
            // removal goes straight to the base behaviour.
            if (this.Card.IsInPlayAndHasGameText)
            {
                // Siblings are the other cards whose non-null SharedIdentifier equals this card's,
                // which leaves this card itself out.
                IEnumerable<Card> cardsToFlip = FindCardsWhere((Card c) => c != this.Card && c.SharedIdentifier != null && c.SharedIdentifier == this.Card.SharedIdentifier, false, null, false);
                foreach (Card card in cardsToFlip)
                {
                    if (!card.IsIncapacitated)
                    {
                        IEnumerator flipCard = GameController.FlipCard(base.FindCardController(card), false, false, null, null, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(flipCard);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(flipCard);
                        }
                    }
                }
            }
            // Base removal runs only after every sibling flip has completed.
            IEnumerator removeCardsFromGame = base.RemoveCardsFromGame(cards);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(removeCardsFromGame);
            }
            else
            {
                GameController.ExhaustCoroutine(removeCardsFromGame);
            }

            yield break;
        }
    }
}
