/*
 * Tests for the Alesia Circus environment cards, each building a game with La Nocturna, the heroes
 * Zywen and Testman, and Alesia Circus, then checking where cards end up, logged messages and
 * journaled damage. Each test stacks chosen cards on the environment deck with "top", then
 * advances phases with GoTo until those cards have been played and their start- or end-of-turn
 * effects have run. Choose rewrites one answer of the game's decision hook, and Dealt reads the
 * damage journal so an amount can be checked per source, target and damage type.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class AlesiaCircusTests
    {
        /// <summary>
        /// Deck identifiers for Play, with the La Nocturna deck first, then the two hero decks,
        /// then the Alesia Circus deck that supplies every card these tests put on top.
        /// </summary>
        private static readonly string[] Decks = { "RalvoLia.LaNocturna", "RalvoLia.Zywen", "RalvoLia.Testman", "RalvoLia.AlesiaCircus" };

        // Goes on to that hero phase of that round.
        private static void GoTo(Play play, int round, string hero, Phase phase)
        {
            // Advances at most 100 phases and stops as soon as round, active turn taker name and
            // phase all match; the assertion after the loop checks only the round.
            for (int i = 0; i < 100 && !(play.Game.Game.Round == round && play.Game.ActiveTurnTaker?.Name == hero && play.Game.ActiveTurnPhase.Phase == phase); i++)
                play.Game.NextPhase();
            Assert.Equal(round, play.Game.Game.Round);
        }

        // The next decision whose prompt contains the text takes the choice that starts with the given words.
        private static void Choose(Play play, string prompt, string choice)
        {
            // The previous hook is kept so that every decision not matched here still gets its
            // usual answer.
            Func<Decision, int?> table = play.Game.DecisionHook;
            // Set on the first match so the wrapper answers one decision only; it stays installed
            // afterwards but hands everything to the saved hook.
            bool used = false;
            play.Game.DecisionHook = d =>
            {
                // FindIndex gives -1 when no choice text starts with the words, and that case also
                // falls back to the saved hook.
                int i = d.ChoiceTexts.ToList().FindIndex(t => t.StartsWith(choice));
                if (used || !d.Prompt.Contains(prompt) || i < 0)
                    return table(d);
                used = true;
                return i;
            };
        }

        /// <summary>
        /// Sums the amounts of every journaled damage entry with exactly this source card, target
        /// and type, so two hits of 1 give 2 and no matching hit gives 0.
        /// </summary>
        private static int Dealt(Play play, Card source, Card target, DamageType type)
            => play.Game.Game.Journal.QueryJournalEntries<DealDamageJournalEntry>(e => e.SourceCard == source && e.TargetCard == target && e.DamageType == type).Sum(e => e.Amount);

        [Fact]
        public void ItsShowtimeBringsAContestThatEarnsATicketAndAShowThatSpendsIt()
        {
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_SampleShow").Do("top VELRIVEX_SampleContest").Do("top VELRIVEX_ItsShowtime");
            GoTo(play, 2, "Zywen", Phase.PlayCard);

            TurnTaker zywen = play.TurnTaker("Zywen"), circus = play.TurnTaker("Alesia Circus");
            Card ticket = play.Game.Game.AllCards.Single(c => c.Identifier == "VELRIVEX_SampleContest");
            Assert.Equal(zywen.PlayArea, ticket.Location);
            Assert.True(ticket.IsFaceDown);
            Assert.Equal("Ticket", ticket.Title);
            // A face-down ticket shows no card text, so its special strings are expected to be
            // empty.
            Assert.Empty(play.Game.FindCardController(ticket).SpecialStringMaker.GetSpecialStrings());
            Assert.Contains("Zywen earned a ticket!", play.Log);
            Card show = play.InPlay("Sample Show").Single();
            Assert.Contains("Zywen has a ticket in their play area.", play.Game.FindCardController(show).SpecialStringMaker.GetSpecialStrings());
            Assert.Contains(circus.Trash.Cards, c => c.Title == "It's Showtime");

            // Leaving Testman's power phase is the step that triggers the show here; it spends
            // Zywen's ticket, draws 3 cards, and sends both the ticket and the show to the
            // environment trash, with the ticket face up again as Sample Contest.
            GoTo(play, 2, "Testman", Phase.UsePower);
            int hand = zywen.ToHero().NumberOfCardsInHand;
            play.Do("next");
            Assert.Equal(hand + 3, zywen.ToHero().NumberOfCardsInHand);
            Assert.Equal(circus.Trash, ticket.Location);
            Assert.Equal("Sample Contest", ticket.Title);
            Assert.Equal(circus.Trash, show.Location);
        }

        [Fact]
        public void TheAlesiaBestiarySucceededHealsThatHerosOtherTargetsAndHitsAVillainTarget()
        {
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_TheAlesiaBestiary").Do("top VELRIVEX_SampleContest").Do("top VELRIVEX_ItsShowtime");
            GoTo(play, 2, "Zywen", Phase.PlayCard);
            Card goblet = play.TurnTaker("Zywen").ToHero().Hand.Cards.First(c => c.Title == "Blood Goblet");
            play.Do("play Zywen Blood Goblet");
            GoTo(play, 2, "Testman", Phase.UsePower);
            // No hero deck here has a non-character target; an effect makes the goblet one (as Electrogeist's incapacitated ability does).
            GameController game = play.Game;
            // The goblet becomes a 3 HP target; the 2 melee below leaves it at 1, so the return to
            // 3 after the next phase shows the bestiary's healing.
            var target = new MakeTargetStatusEffect(3, false);
            target.CardsToMakeTargets.IsSpecificCard = goblet;
            game.ExhaustCoroutine(game.AddStatusEffect(target));
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, play.Card("Zywen")), goblet, 2, DamageType.Melee));
            Assert.Equal(1, goblet.HitPoints);
            Card bestiary = play.InPlay("The Alesia Bestiary").Single();
            play.Do("next");
            Assert.Equal(3, goblet.HitPoints);
            Card villain = play.Card("La Nocturna");
            // The bestiary deals La Nocturna one melee and one infernal damage; Dealt separates
            // the two by type.
            Assert.Equal(1, Dealt(play, bestiary, villain, DamageType.Melee));
            Assert.Equal(1, Dealt(play, bestiary, villain, DamageType.Infernal));
        }

        [Fact]
        public void ShowsFailWithNoTicketInPlay()
        {
            // Sample Show: each hero target is dealt 3 psychic.
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_SampleShow");
            GoTo(play, 2, "Testman", Phase.UsePower);
            Card show = play.InPlay("Sample Show").Single();
            play.Do("next");
            // With no ticket anywhere, Sample Show hits each hero target for 3 psychic and then
            // leaves play.
            Assert.Equal(3, Dealt(play, show, play.Card("Zywen"), DamageType.Psychic));
            Assert.Equal(3, Dealt(play, show, play.Card("Testman"), DamageType.Psychic));
            Assert.False(show.IsInPlay);

            // Explosion Extravaganza: a hero equipment is destroyed; with the environment deck empty, no ticket but a message.
            play = new Play(Decks).Start();
            play.Do("top VELRIVEX_ExplosionExtravaganza");
            GoTo(play, 1, "Zywen", Phase.PlayCard);
            Card goblet = play.TurnTaker("Zywen").ToHero().Hand.Cards.First(c => c.Title == "Blood Goblet");
            play.Do("play Zywen Blood Goblet");
            GoTo(play, 2, "Testman", Phase.UsePower);
            TurnTaker circus = play.TurnTaker("Alesia Circus");
            // Moving every card of the environment deck to its trash empties the deck, so
            // Explosion Extravaganza has no card to turn into a ticket.
            play.Game.ExhaustCoroutine(play.Game.MoveCards(play.Game.FindTurnTakerController(circus), circus.Deck.Cards, circus.Trash));
            play.Do("next");
            Assert.Equal(play.TurnTaker("Zywen").Trash, goblet.Location);
            Assert.Contains("The environment deck was empty, so no card could be moved.", play.Log);
            Assert.DoesNotContain(play.Game.Game.AllCards, c => c.Title == "Ticket");

            // Stiletto's Dancing Daggers with no villain target: a message.
            play = new Play(Decks).Start();
            play.Do("top VELRIVEX_StilettosDancingDaggers");
            GoTo(play, 2, "Testman", Phase.UsePower);
            TurnTaker villain = play.TurnTaker("La Nocturna");
            // Sending everything in La Nocturna's play area out of the game leaves no villain
            // target for the daggers.
            play.Game.ExhaustCoroutine(play.Game.MoveCards(play.Game.FindTurnTakerController(villain), villain.PlayArea.Cards, villain.OutOfGame));
            play.Do("next");
            Assert.Contains("There were no villain targets to deal the damage.", play.Log);
        }

        [Fact]
        public void TheGrandInfernoFailedBurnsHeroTargetsDealtDamageByOthersThanTheEnvironment()
        {
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_TheGrandInferno");
            // By round 3 The Grand Inferno has failed and left an OnDealDamageStatusEffect in
            // play.
            GoTo(play, 3, "Testman", Phase.PlayCard);
            Assert.Contains(play.Game.StatusEffects, e => e is OnDealDamageStatusEffect);
            Card zywen = play.Card("Zywen");
            int hp = zywen.HitPoints.Value;
            // Directs the Bank damage decision to Zywen so that a hero target is dealt damage by a
            // source other than the environment.
            Choose(play, "DealDamage (Bank)", "Zywen");
            play.Do("play Testman Bank", "no");
            // Zywen loses 3 in total: 1 from Bank plus 2 fire from the effect, which the journal
            // records with no source card.
            Assert.Equal(hp - 3, zywen.HitPoints);
            var fire = play.Game.Game.Journal.DealDamageEntriesThisTurn().Where(e => e.TargetCard == zywen && e.SourceCard == null);
            Assert.Equal(2, fire.Single().Amount);
            Assert.Equal(DamageType.Fire, fire.Single().DamageType);
        }

        [Fact]
        public void DartThrowingGivesTheTicketToTheHeroWhoDealtTheThirdDamageEvenWhenAnEnvironmentCardMadeThem()
        {
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_DartThrowing");
            GoTo(play, 2, "Zywen", Phase.PlayCard);
            GameController game = play.Game;
            Card zywen = play.Card("Zywen"), villain = play.Card("La Nocturna");
            // Two 3 melee hits on La Nocturna, then a third damage event whose card source is
            // Guessing Game while Zywen remains the damage source; the ticket still goes to Zywen.
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, zywen), villain, 3, DamageType.Melee));
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, zywen), villain, 3, DamageType.Melee));
            CardSource guessingGame = game.FindCardController(play.Card("Guessing Game")).GetCardSource();
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, zywen), zywen, 2, DamageType.Sonic, cardSource: guessingGame));
            Assert.Contains("Zywen earned a ticket!", play.Log);
        }

        [Fact]
        public void PunchingMachineBecomesATicketWhenAHeroTargetWouldDestroyIt()
        {
            var play = new Play(Decks).Start();
            play.Do("top VELRIVEX_PunchingMachine");
            GoTo(play, 2, "Zywen", Phase.PlayCard);
            GameController game = play.Game;
            Card machine = play.InPlay("Punching Machine").Single();
            // 5 melee from a hero is meant to destroy the machine, but the log shows its
            // destruction cancelled and the card becomes a ticket in Zywen's play area.
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, play.Card("Zywen")), machine, 5, DamageType.Melee));
            Assert.Contains("cancels the destruction of Punching Machine", play.Log);
            Assert.Equal(play.TurnTaker("Zywen").PlayArea, machine.Location);
            Assert.Equal("Ticket", machine.Title);

            // Destroyed by a villain, it deals the hero target with the highest HP 2 fire.
            play.Do("top VELRIVEX_PunchingMachine");
            GoTo(play, 3, "Zywen", Phase.PlayCard);
            Card other = play.InPlay("Punching Machine").Single();
            // Destroyed by La Nocturna, the second machine goes to the environment trash, and its
            // 2 fire lands on Testman as the hero target with the highest HP.
            game.ExhaustCoroutine(game.DealDamageToTarget(new DamageSource(game, play.Card("La Nocturna")), other, 5, DamageType.Melee));
            Assert.Equal(play.TurnTaker("Alesia Circus").Trash, other.Location);
            Assert.Equal(2, Dealt(play, other, play.Card("Testman"), DamageType.Fire));
        }
    }
}
