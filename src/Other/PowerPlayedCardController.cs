/*
 * While in play, the card adds 1 to damage dealt by its owner's character card. From the start of
 * the game it watches for plays of itself made through a power belonging to its own player, and
 * then runs a bonus effect that does nothing here. WasCardPlayedByPower gives a journal-based test
 * of the same idea.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels;

namespace RalvoLia.Other
{
    class PowerPlayedCardController : CardController
    {
        public PowerPlayedCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        private TriggerType MyTriggerType;

        public override void AddTriggers()
        {
            // Every hit from this deck's character card is raised by 1, so 2 damage becomes 3.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(this.CharacterCard), 1);
        }

        public override IEnumerator Play()
        {
            return base.Play();
        }

        public override void AddStartOfGameTriggers()
        {
            // The trigger is registered at game start so that it exists before the card is in play
            // and can catch the play of the card itself.
            AddTrigger<CompletedCardPlayAction>((CompletedCardPlayAction c) => c.CardPlayed == Card && c.PlayCardAction.WasCardPlayed && c.PlayCardAction.CardSource.PowerSource != null && c.PlayCardAction.CardSource.PowerSource.TurnTakerController == TurnTakerController, PowerPlayedBonusEffect, MyTriggerType, TriggerTiming.After);
        }

        private IEnumerator PowerPlayedBonusEffect(CompletedCardPlayAction arg)
        {
            yield break;
        }

        /// <summary>
        /// The test reads this turn's journal. It finds this card's play entry, then requires that
        /// the entry's source has powers, belongs to this turn taker, and used a power this turn.
        /// </summary>
        private bool WasCardPlayedByPower()
        {
            var play = from pcje in base.Journal.PlayCardEntriesThisTurn()
                       where pcje.CardPlayed == Card
                       select pcje;
            // If the card was not played this turn, the result is false.
            if (play.Count() < 1)
            {
                return false;
            }
            // Only the first play this turn is considered, even if the card was played more than
            // once.
            PlayCardJournalEntry thisCardEntry = play.FirstOrDefault();
            return thisCardEntry.CardSource != null && thisCardEntry.CardSource.HasPowers && thisCardEntry.CardSource.Owner == base.TurnTaker && base.Journal.UsePowerEntriesThisTurn().Any((UsePowerJournalEntry upe) => upe.CardWithPower == thisCardEntry.CardSource);
        }
    }
}
