/*
 * A villain character card that cannot be destroyed on its front side. A destroy attempt flips it
 * instead. When it flips, it sets its maximum HP to 30 and, if The Shadow Veil is in the trash or
 * deck, puts it into play, shuffling the deck if it came from there. On either side it counters
 * damage dealt to it with 2 psychic damage. The front side deals psychic damage at the end of its
 * turn, and the back side reduces damage it takes by 1.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.LaNocturna
{
    public class VELRIVEX_LaNocturnaCharacterCardController : VillainCharacterCardController
    {
        public VELRIVEX_LaNocturnaCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Destruction is allowed only after the flip. Before that, DestroyAttempted turns every
        /// attempt into a flip.
        /// </summary>
        public override bool CanBeDestroyed => base.CharacterCard.IsFlipped;

        public override IEnumerator DestroyAttempted(DestroyCardAction destroyCard)
        {
            // On the back side nothing is done here, so the destruction goes ahead as
            // CanBeDestroyed permits.
            if (!Card.IsFlipped)
            {
                IEnumerator flipInstead = GameController.FlipCard(this, false, false, destroyCard.ActionSource, null, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(flipInstead);
                }
                else
                {
                    GameController.ExhaustCoroutine(flipInstead);
                }
            }
        }

        public override IEnumerator AfterFlipCardImmediateResponse()
        {
            // The base flip handling finishes before the HP change and the card fetch below.
            IEnumerator respondToFlip = base.AfterFlipCardImmediateResponse();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(respondToFlip);
            }
            else
            {
                GameController.ExhaustCoroutine(respondToFlip);
            }
            IEnumerator restoreToFull = GameController.ChangeMaximumHP(Card, 30, true, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(restoreToFull);
            }
            else
            {
                GameController.ExhaustCoroutine(restoreToFull);
            }
            // The card is looked up by its identifier. Its Location object is stored before the
            // play, so the deck check further down still sees where the card came from.
            Card shadowVeil = GameController.FindCardController("VELRIVEX_TheShadowVeil").Card;
            Location location = shadowVeil.Location;
            // If The Shadow Veil is already in play or anywhere else, nothing is fetched.
            if (location.Name == LocationName.Trash || location.Name == LocationName.Deck)
            {
                IEnumerator playShadowVeil = GameController.PlayCard(TurnTakerController, shadowVeil, true, null, false, null, null, false, null, null, null, false, false, true, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(playShadowVeil);
                }
                else
                {
                    GameController.ExhaustCoroutine(playShadowVeil);
                }
                // Only a deck is shuffled afterward, so no card order is revealed. A card taken
                // from the trash needs no shuffle.
                if (location.Name == LocationName.Deck)
                {
                    IEnumerator shuffleDeck = ShuffleDeck(DecisionMaker, TurnTaker.Deck, false);
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(shuffleDeck);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(shuffleDeck);
                    }
                }
            }
        }

        public override void AddTriggers()
        {
            // The 2 psychic counter-damage is added only when this villain's own character card is
            // the one dealt damage.
            AddCounterDamageTrigger((DealDamageAction dda) => dda.Target == CharacterCard, () => CharacterCard, () => CharacterCard, true, 2, DamageType.Psychic);
        }

        public override void AddSideTriggers()
        {
            if (!Card.IsFlipped)
            {
                // Side triggers differ by face: the end-of-turn attack exists only while the card
                // is unflipped.
                AddSideTrigger(AddEndOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, HitCriminalOrHero, TriggerType.DealDamage));
            }
            else
            {
                // Once flipped, the attack is replaced by a 1-point reduction to damage dealt to
                // this card.
                AddSideTrigger(AddReduceDamageTrigger((Card c) => c == Card, 1));
            }
        }

        /// <summary>
        /// Criminals take priority. If any criminal target is in play, the lowest-HP one is hit;
        /// otherwise the highest-HP hero is. The damage is H - 1, so with 4 heroes it is 3 psychic.
        /// </summary>
        private IEnumerator HitCriminalOrHero(PhaseChangeAction arg)
        {
            // This placeholder is always replaced by one of the two branches below.
            IEnumerator dealDamage = DoNothing();
            if (GameController.FindTargetsInPlay(IsCriminal).Any())
                dealDamage = DealDamageToLowestHP(Card, 1, IsCriminal, c => Game.H - 1, DamageType.Psychic, false, false, null, 1);
            else
                dealDamage = DealDamageToHighestHP(Card, 1, c => c.IsHero, c => Game.H - 1, DamageType.Psychic);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }
        }

        private bool IsCriminal(Card c)
        {
            // A criminal is identified only by its keyword, so any card with "criminal" counts,
            // whatever its type.
            return(GameController.DoesCardContainKeyword(c, "criminal"));
        }
    }
}
