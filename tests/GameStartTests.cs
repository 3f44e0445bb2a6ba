/*
 * Checks the whole mod's wiring and basic turn flow. The first test loads all eight decks plus the
 * alternate character variants. It asserts that each card gets the controller class named after
 * its deck and identifier, and that no concrete controller in those namespaces goes unused except
 * the listed bases and helpers. It then plays one full round. The second test checks where play
 * continues when a hero is incapacitated during their play phase.
 */
using System;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class GameStartTests
    {
        private static readonly string[] AllDecks =
        {
            "RalvoLia.LaNocturna", "RalvoLia.Zywen", "RalvoLia.Escarlata", "RalvoLia.GoldDragon",
            "RalvoLia.Cyvaro", "RalvoLia.Electrogeist", "RalvoLia.Testman", "RalvoLia.AlesiaCircus"
        };

        [Fact]
        public void AllEightDecksStartWithTheirOwnControllersAndPlayAFullRound()
        {
            var play = new Play(AllDecks);
            // The mod's assembly is reached through one of its known types, so controllers can be
            // looked up by name.
            var mod = typeof(VELRIVEX_HelperFunctions).Assembly;
            var used = new System.Collections.Generic.HashSet<Type>();
            var variants = new[]
            {
                new Play("RalvoLia.LaNocturna", "RalvoLia.Escarlata:VELRIVEX_EscarlataInkblotCharacter", "RalvoLia.GoldDragon:VELRIVEX_GoldDragonInkblotHumanCharacter", "RalvoLia.Cyvaro:VELRIVEX_CyvaroTheGameIsRiggedCharacter", "RalvoLia.AlesiaCircus"),
                new Play("RalvoLia.LaNocturna", "RalvoLia.Escarlata:VELRIVEX_EscarlataFiredancerCharacter", "RalvoLia.AlesiaCircus")
            };
            foreach (Play game in variants.Concat(new[] { play }))
                foreach (Card card in game.Game.Game.AllCards)
                {
                    // Takes the segment after the first dot of the owner's identifier, for example
                    // "RalvoLia.Zywen" gives "Zywen", which doubles as the controller namespace.
                    string deck = card.Owner.Identifier.Split('.')[1];
                    // A null here means no class has that conventional name, and then any
                    // controller is accepted for the card.
                    Type expected = mod.GetType("RalvoLia." + deck + "." + card.PromoIdentifierOrIdentifier + "CardController");
                    Type actual = game.Game.FindCardController(card).GetType();
                    Assert.True(expected == null || expected == actual, card.Identifier + " got " + actual.Name);
                    used.Add(actual);
                }
            // Every concrete card controller of the eight decks is some card's controller, but the bases no card is.
            string[] bases = { "CyvaroCharacterBase", "SuitProviderCardController", "SuitUserCardController", "CyvaroCardController", "CyvaroSuggestionCardController" };
            // A class counts as unused only if it is concrete, derives from CardController, lives
            // in one of the eight deck namespaces, never showed up as a card's controller, and is
            // not one of the base or helper classes named here.
            var unused = mod.GetTypes().Where(t => typeof(CardController).IsAssignableFrom(t) && !t.IsAbstract && AllDecks.Any(d => t.Namespace == d) && !used.Contains(t) && !bases.Contains(t.Name)
                && !new[] { "VELRIVEX_PassionCardController", "VELRIVEX_TrickShotCardController", "ZywenOnDamageSelfCardController", "VELRIVEX_AlesiaCardController", "VELRIVEX_ShowCardController",
                            "VELRIVEX_GoldDragonCardController", "VELRIVEX_GoldDragonCharacterCardController", "VELRIVEX_CardControllerWithDragonExclusivePower", "VELRIVEX_OrbCardController",
                            "VELRIVEX_OrbMultiCardController", "VELRIVEX_GoldenGaleHelperCardController" }.Contains(t.Name)).Select(t => t.Name).ToList();
            Assert.Empty(unused);

            // Cards and controllers could be inspected before Start; starting now lays out the
            // villain's opening cards checked below.
            play.Start();
            TurnTaker villain = play.TurnTaker("La Nocturna");
            Assert.Contains(villain.PlayArea.Cards, c => c.Identifier == "VELRIVEX_TheCriminalRecord");
            Assert.Contains(villain.PlayArea.Cards, c => c.Identifier == "VELRIVEX_TheShadowVeil");
            foreach (HeroTurnTaker hero in play.Game.Game.HeroTurnTakers)
            {
                play.GoTo(hero.Name, Phase.UsePower);
                int hand = hero.NumberOfCardsInHand;
                // One phase after UsePower must add exactly one card to the hand, which is the
                // draw phase.
                play.Game.NextPhase();
                Assert.Equal(hand + 1, hero.NumberOfCardsInHand);
            }
            Assert.Equal(2, play.Game.Game.Round);
            // Put-into-play entries are excluded, so these are genuine plays from round 1: at
            // least one from La Nocturna's own deck and one environment card.
            var plays = play.Game.Game.Journal.QueryJournalEntries<PlayCardJournalEntry>(e => e.Round == 1 && !e.IsPutIntoPlay);
            Assert.Contains(plays, e => e.CardPlayed.Owner == villain && e.CardPlayed.NativeDeck == villain.Deck);
            Assert.Contains(plays, e => e.CardPlayed.IsEnvironment);
        }

        [Fact]
        public void AHeroIncapacitatedInTheirPlayPhaseSkipsToTheirEndOfTurn()
        {
            var play = new Play("RalvoLia.LaNocturna", "RalvoLia.Zywen", "RalvoLia.Testman", "RalvoLia.AlesiaCircus").Start().GoTo("Zywen", Phase.PlayCard);
            Card zywen = play.Card("Zywen");
            // 30 melee is more than Zywen's 20 HP, so she is incapacitated while in her play
            // phase.
            play.Game.ExhaustCoroutine(play.Game.DealDamageToTarget(new DamageSource(play.Game, play.Card("La Nocturna")), zywen, 30, DamageType.Melee));
            Assert.True(zywen.IsIncapacitated);
            // A single NextPhase lands on Testman's play phase, so Zywen's remaining phases pass
            // without a stop.
            play.Game.NextPhase();
            Assert.Equal("Testman", play.Game.ActiveTurnTaker.Name);
            Assert.Equal(Phase.PlayCard, play.Game.ActiveTurnPhase.Phase);
        }
    }
}
