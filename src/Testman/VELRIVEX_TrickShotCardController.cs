/*
 * A base for cards that get a bonus when played through a power of their own player. A trigger set
 * at game start runs TrickShotBonusEffect after such a play. Subclasses supply the bonus and its
 * trigger types, as the Bank card does with a card draw.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Testman
{
    class VELRIVEX_TrickShotCardController : CardController
    {
        public VELRIVEX_TrickShotCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Subclasses override the getter to declare what their bonus does. Without an override,
        /// the private setter leaves it unset.
        /// </summary>
        protected virtual TriggerType[] TrickShotTriggerTypes { get; private set; }

        public override void AddStartOfGameTriggers()
        {
            // It is registered at game start so that it exists before the card is in play and can
            // react to the card's own play.
            AddTrigger((PlayCardAction c) => WasPlayedByYourPower(c), TrickShotBonusEffect, TrickShotTriggerTypes, TriggerTiming.After);
        }

        private bool WasPlayedByYourPower(PlayCardAction c)
        {
            // Every condition must hold: this exact card, actually played, with a power as its
            // source, and that power's controller is this card's own player.
            return c.CardToPlay == base.Card && c.WasCardPlayed && c.CardSource != null && c.CardSource.PowerSource != null && c.CardSource.PowerSource.TurnTakerController == this.TurnTakerController;
        }

        /// <summary>
        /// By default there is no bonus. Subclasses override it.
        /// </summary>
        protected virtual IEnumerator TrickShotBonusEffect(PlayCardAction arg)
        {
            yield return null;
        }
    }
}
