/*
 * Tests for the Cyvaro hero deck: suit effects, equipment powers, redirection and prevention
 * cards, and incapacitated and variant character abilities. Start builds a game with La Nocturna,
 * Cyvaro, Zywen and Alesia Circus and moves to Cyvaro's play phase. Answer swaps the decision hook
 * for a queue of answers and restores it afterwards; Put and Hit wrap it to play a card or deal
 * melee damage. Shown reads the first special string, which on Cyvaro's character card lists the
 * active suits. HP checks count down from 28 for Cyvaro, 20 for Zywen and 40 for La Nocturna.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class CyvaroTests
    {
        /// <summary>
        /// The optional identifier lets a test load a character variant with the "deck:card" form
        /// used by the Game Is Rigged test.
        /// </summary>
        private static Play Start(string cyvaro = "RalvoLia.Cyvaro")
            => new Play("RalvoLia.LaNocturna", cyvaro, "RalvoLia.Zywen", "RalvoLia.AlesiaCircus").Start().GoTo("Cyvaro", Phase.PlayCard);

        // Runs an action of the game with these answers to its decisions (then the first choice).
        private static void Answer(Play p, Func<IEnumerator> action, params int?[] answers)
        {
            // Answers are used in order; once the queue is empty each further decision gets 0, the
            // first choice.
            var queue = new Queue<int?>(answers);
            Func<Decision, int?> hook = p.Game.DecisionHook;
            p.Game.DecisionHook = d => queue.Count > 0 ? queue.Dequeue() : 0;
            p.Game.ExhaustCoroutine(action());
            // Putting the saved hook back keeps these answers from reaching later steps of the
            // test.
            p.Game.DecisionHook = hook;
        }

        // Puts a card that is not in play into play, as an effect would.
        private static Card Put(Play p, string title, params int?[] answers)
        {
            // Takes the first card with this title that is not in play, so a second call with the
            // same title brings in another copy; First throws if none is left.
            Card card = p.Game.Game.AllCards.First(c => c.Title == title && !c.IsInPlay);
            // The card is played through its owner's controller, as it would be by a card effect
            // rather than from the play phase.
            Answer(p, () => p.Game.PlayCard(p.Game.FindTurnTakerController(card.Owner), card), answers);
            return card;
        }

        /// <summary>
        /// Damage dealt here is always melee.
        /// </summary>
        private static void Hit(Play p, Card source, Card target, int amount, params int?[] answers)
            => Answer(p, () => p.Game.DealDamageToTarget(new DamageSource(p.Game, source), target, amount, DamageType.Melee), answers);

        /// <summary>
        /// Only the first special string is read.
        /// </summary>
        private static string Shown(Play p, Card card) => p.Game.FindCardController(card).SpecialStringMaker.GetSpecialStrings().First();

        private static Card Cyvaro(Play p) => p.TurnTaker("Cyvaro").CharacterCard;
        private static Card Zywen(Play p) => p.TurnTaker("Zywen").CharacterCard;

        [Fact]
        public void CargoPantsDigsTheNextEquipmentIntoPlayAndAllFourSuitsShow()
        {
            // Cargo Pants' power is used with the first choice at each decision; Tank Top, put on
            // top of the deck, ends in play, the card taken from hand ends in the deck, and all
            // four suits become active.
            Play p = Start().Do("top Cargo Pants").Do("draw Cyvaro").Do("play Cyvaro Cargo Pants").Do("next").Do("top Tank Top");
            Card given = p.TurnTaker("Cyvaro").ToHero().Hand.Cards.First();

            p.Do("power Cargo Pants", "0", "0", "0");

            Assert.Single(p.InPlay("Tank Top"));
            Assert.True(given.IsInDeck);
            Assert.Equal("Cyvaro's active suits: {heart}, {spade}, {diamond}, {club}", Shown(p, Cyvaro(p)));
        }

        [Fact]
        public void CargoPantsOnAnotherHeroShufflesThatHerosDeckAndLeavesCyvarosAlone()
        {
            Play p = Start().Do("top Cargo Pants").Do("draw Cyvaro").Do("play Cyvaro Cargo Pants").Do("next");
            var cyvaroDeck = p.TurnTaker("Cyvaro").Deck.Cards.ToList();
            HeroTurnTaker zywen = p.TurnTaker("Zywen").ToHero();
            int deck = zywen.Deck.NumberOfCards;

            // Answer 1 aims the power at Zywen; Cyvaro's deck order is unchanged, Zywen's deck is
            // shuffled and keeps its size, no card is left revealed, and Cargo Pants goes to
            // Zywen's hand.
            p.Do("power Cargo Pants", "1", "0", "1");

            Assert.Equal(cyvaroDeck, p.TurnTaker("Cyvaro").Deck.Cards);
            Assert.Contains(zywen.Hand.Cards, c => c.DoKeywordsContain("equipment"));
            Assert.Equal(deck, zywen.Deck.NumberOfCards);
            Assert.Empty(zywen.Revealed.Cards);
            Assert.Contains("Zywen's deck is shuffled.", p.Log);
            Assert.Contains("Zywen: MoveCard (Cargo Pants) -> Zywen's hand", p.Log);
        }

        [Fact]
        public void SuitsLastWhileTheirCardIsInPlayAndTheWandGivesTheSuitLastChosen()
        {
            Play p = Start();
            Assert.Equal("Cyvaro does not have any active suits.", Shown(p, Cyvaro(p)));

            // Choosing 0 when the wand is played gives the heart.
            p.Do("top Magic Wand").Do("draw Cyvaro").Do("play Cyvaro Magic Wand", "0");
            Assert.Equal("Cyvaro's active suit: {heart}", Shown(p, Cyvaro(p)));

            // The wand's first power with answer 3 switches the suit to club, and both the
            // character card and the wand show it.
            p.Do("next").Do("power Magic Wand 0", "3");
            Card wand = p.InPlay("Magic Wand").Single();
            Assert.Equal("Cyvaro's active suit: {club}", Shown(p, Cyvaro(p)));
            Assert.Equal("Selected suit: {club}", Shown(p, wand));

            // Destroying the wand takes its suit away, so Cyvaro is back to no active suits.
            Answer(p, () => p.Game.DestroyCard(null, wand));
            Assert.Equal("Cyvaro does not have any active suits.", Shown(p, Cyvaro(p)));
        }

        [Fact]
        public void IsThisYourCardWithHeartLetsEachPlayerChooseWhetherToDraw()
        {
            Play p = Start();
            // Put answers every decision with its first choice.
            Put(p, "Cargo Pants");
            HeroTurnTaker cyvaro = p.TurnTaker("Cyvaro").ToHero(), zywen = p.TurnTaker("Zywen").ToHero();
            p.Do("top Is This Your Card").Do("draw Cyvaro");
            int hand = cyvaro.NumberOfCardsInHand, zywenHand = zywen.NumberOfCardsInHand;

            // Cyvaro's hand drops by the played card; Zywen's hand size is unchanged and one card
            // ends in Zywen's trash.
            p.Do("play Cyvaro Is This Your Card", "0", "1", "0", "no", "0");

            Assert.Equal(hand - 1, cyvaro.NumberOfCardsInHand);
            Assert.Equal(zywenHand, zywen.NumberOfCardsInHand);
            Assert.Single(zywen.Trash.Cards);
        }

        [Fact]
        public void GaryDrawsOnlyOnTheFirstReligaliaPowerEachTurnAndComesBackFromTheTrash()
        {
            Play p = Start().Do("top Gary the Snake").Do("draw Cyvaro").Do("play Cyvaro Gary the Snake").Do("next").GoTo("Cyvaro", Phase.PlayCard);
            p.Do("top Magic Wand").Do("draw Cyvaro").Do("play Cyvaro Magic Wand", "2").Do("next");
            HeroTurnTaker cyvaro = p.TurnTaker("Cyvaro").ToHero(), zywen = p.TurnTaker("Zywen").ToHero();
            int cyvaroHand = cyvaro.NumberOfCardsInHand, zywenHand = zywen.NumberOfCardsInHand;

            // The wand's second power uses its first (spade stays chosen): both heroes have even HP and may draw, once.
            p.Do("power Magic Wand 1", "0", "2", "0", "0");

            Assert.Equal(cyvaroHand + 1, cyvaro.NumberOfCardsInHand);
            Assert.Equal(zywenHand + 1, zywen.NumberOfCardsInHand);
            // Exactly one log line starts with Gary's text, so the draw is offered only for the
            // first religalia power of the turn.
            Assert.Single(p.Log.Split('\n'), l => l.StartsWith("Gary the Snake allows"));

            Card gary = p.InPlay("Gary the Snake").Single();
            Answer(p, () => p.Game.DestroyCard(null, gary));
            Assert.True(gary.IsInTrash);
            // Tank Top coming into play is enough to bring Gary back from the trash.
            Put(p, "Tank Top");
            Assert.True(gary.IsInPlay);
        }

        [Fact]
        public void ShibaKarikiHitsBackOnceEachTurnWithDiamondAndMakesDamageIrreducibleWithClub()
        {
            Play p = Start();
            Put(p, "Shiba Kariki");
            Card anarchist = p.InPlay("Anarchist").First();
            Card nocturna = p.TurnTaker("La Nocturna").CharacterCard;

            Hit(p, anarchist, Zywen(p), 1);
            // The 1 damage to Zywen makes Shiba Kariki hit the Anarchist back, which ends at 5 HP.
            Assert.Equal(5, anarchist.HitPoints);

            Put(p, "Tank Top");
            Hit(p, anarchist, Zywen(p), 1);
            Hit(p, anarchist, Zywen(p), 1);
            // Two more hits in the same turn leave the Anarchist at 3.
            Assert.Equal(3, anarchist.HitPoints);

            Hit(p, Cyvaro(p), nocturna, 2);
            // With Tank Top in play, all 2 of Cyvaro's damage lands: La Nocturna goes from 40 to
            // 38.
            Assert.Equal(38, nocturna.HitPoints);
        }

        [Fact]
        public void DivertAttentionRedirectsToItsHeroAndGoesAtCyvarosTurnOrWhenItsHeroLeaves()
        {
            Play p = Start();
            Put(p, "Bow Tie");
            Card divert = Put(p, "Divert Attention");
            Card anarchist = p.InPlay("Anarchist").First();
            // Divert Attention goes next to Zywen's character card.
            Assert.Equal(Zywen(p).NextToLocation, divert.Location);

            Hit(p, anarchist, Cyvaro(p), 2);
            // The 2 damage aimed at Cyvaro is redirected: Cyvaro stays at 28 and Zywen drops from
            // 20 to 18.
            Assert.Equal(28, Cyvaro(p).HitPoints);
            Assert.Equal(18, Zywen(p).HitPoints);

            HeroTurnTaker zywen = p.TurnTaker("Zywen").ToHero();
            p.Do("next");
            int hand = zywen.NumberOfCardsInHand;
            // By Cyvaro's next play phase Divert Attention is in the trash, and Zywen's hand is
            // expected to be the recorded size plus 1 plus 2.
            p.Do("next").GoTo("Cyvaro", Phase.PlayCard);
            Assert.True(divert.IsInTrash);
            Assert.Equal(hand + 1 + 2, zywen.NumberOfCardsInHand);

            Card second = Put(p, "Divert Attention");
            // Moving Zywen's character card out of the game also sends the second Divert Attention
            // to the trash.
            Answer(p, () => p.Game.MoveCard(p.Hero("Zywen"), Zywen(p), zywen.OutOfGame));
            Assert.True(second.IsInTrash);
        }

        [Fact]
        public void SmokeAndMirrorsPreventsOrRedirectsWithDiamondAndOnlyPreventsWithout()
        {
            Play p = Start();
            Card anarchist = p.InPlay("Anarchist").First();
            Card nocturna = p.TurnTaker("La Nocturna").CharacterCard;
            Put(p, "Smoke and Mirrors");

            // Without a diamond, damage to Zywen is unaffected and goes from 20 to 18.
            Hit(p, anarchist, Zywen(p), 2);
            Assert.Equal(18, Zywen(p).HitPoints);
            // An explicit array holding one null is needed because a bare null would bind as the
            // whole params array, and a null queue source throws; the null answer lets Cyvaro take
            // the 2 (28 to 26).
            Hit(p, anarchist, Cyvaro(p), 2, new int?[] { null });
            Assert.Equal(26, Cyvaro(p).HitPoints);
            // Answer 0 prevents the damage, and Smoke and Mirrors then leaves play.
            Hit(p, anarchist, Cyvaro(p), 2, 0);
            Assert.Equal(26, Cyvaro(p).HitPoints);
            Assert.Empty(p.InPlay("Smoke and Mirrors"));

            Put(p, "Jumper");
            Put(p, "Smoke and Mirrors");
            // Once Jumper is in play, answer 2 lets Zywen take the 2 (18 to 16), and answer 1
            // prevents the next hit.
            Hit(p, anarchist, Zywen(p), 2, 2);
            Assert.Equal(16, Zywen(p).HitPoints);
            Hit(p, anarchist, Zywen(p), 2, 1);
            Assert.Equal(16, Zywen(p).HitPoints);

            Put(p, "Smoke and Mirrors");
            // Answers 0, 0 keep Cyvaro at 26 and send the damage to La Nocturna, who ends at 39.
            Hit(p, anarchist, Cyvaro(p), 2, 0, 0);
            Assert.Equal(26, Cyvaro(p).HitPoints);
            Assert.Equal(39, nocturna.HitPoints);
            Assert.Empty(p.InPlay("Smoke and Mirrors"));
        }

        [Fact]
        public void WinTheCrowdPreventsItsTargetsDamageToHeroesAndWithClubMayRedirectIt()
        {
            Play p = Start();
            Card machine = Put(p, "Punching Machine");
            Card nocturna = p.TurnTaker("La Nocturna").CharacterCard;
            Put(p, "Win the Crowd");

            Hit(p, machine, Cyvaro(p), 2);
            // Win the Crowd prevents the machine's 2 damage to Cyvaro, who stays at 28.
            Assert.Equal(28, Cyvaro(p).HitPoints);

            Put(p, "Tank Top");
            Hit(p, machine, Zywen(p), 2);
            Assert.Equal(20, Zywen(p).HitPoints);
            // With Tank Top in play, Zywen stays at 20, and answer 0 redirects the machine's 3
            // damage away from Cyvaro to La Nocturna, leaving her at 38.
            Hit(p, machine, Cyvaro(p), 3, 0);
            Assert.Equal(28, Cyvaro(p).HitPoints);
            Assert.Equal(38, nocturna.HitPoints);
        }

        [Fact]
        public void IncapacitatedCyvaroShieldsAHeroButNotTwoTurnsInARow()
        {
            Play p = Start();
            // 28 damage takes Cyvaro from 28 to 0 and incapacitates him.
            Hit(p, Cyvaro(p), Cyvaro(p), 28);
            Assert.True(Cyvaro(p).IsIncapacitated);
            p.GoTo("Cyvaro", Phase.UseIncapacitatedAbility).Do("incap Cyvaro 2");

            Card anarchist = p.InPlay("Anarchist").First();
            int hp = anarchist.HitPoints.Value;
            Hit(p, Zywen(p), anarchist, 2);
            Hit(p, anarchist, Zywen(p), 2);
            // After the ability, neither the 2 from Zywen nor the 2 to Zywen changes any HP.
            Assert.Equal(hp, anarchist.HitPoints);
            Assert.Equal(20, Zywen(p).HitPoints);

            p.Do("next").GoTo("Cyvaro", Phase.UseIncapacitatedAbility);
            // The effect has ended by Cyvaro's next turn, and using the same ability again adds
            // none and logs the refusal.
            Assert.Empty(p.Game.StatusEffects);
            p.Do("incap Cyvaro 2");
            Assert.Empty(p.Game.StatusEffects);
            Assert.Contains("cannot use this incapacitated ability two turns in a row", p.Log);
        }

        [Fact]
        public void TheGameIsRiggedPlaysOneOfTheTopThreeAtRandomAfterSomeGoToTheBottom()
        {
            Play p = Start("RalvoLia.Cyvaro:VELRIVEX_CyvaroTheGameIsRiggedCharacter").Do("next");
            Location deck = p.TurnTaker("Zywen").Deck;
            // Records the top four cards of Zywen's deck before the power moves any of them.
            var top = deck.GetTopCards(4).ToList();

            p.Do("power Cyvaro", "1", "0", "no");

            Card played = p.Game.Game.Journal.QueryJournalEntries<PlayCardJournalEntry>(e => e.CardPlayed.Owner.Name == "Zywen").Single().CardPlayed;
            // The played card is among the second to fourth recorded cards, never the first;
            // because the pick is random, the log is checked with a pattern that accepts any of
            // the three positions.
            Assert.Contains(played, top.Skip(1));
            Assert.Matches("Cyvaro plays the (first|second|third) card from the top of Zywen's deck!", p.Log);
        }

        [Fact]
        public void GaryInTheTrashLetsNoOneDrawUntilAReligaliaCardBringsHimBack()
        {
            Play p = Start();
            Card gary = Put(p, "Gary the Snake");
            Put(p, "Jumper");
            // With Gary in the trash, Jumper's power gives no Gary draw until Tank Top brings him
            // back into play.
            Answer(p, () => p.Game.DestroyCard(null, gary));
            p.Do("next").Do("power Jumper");
            Assert.DoesNotContain("Gary the Snake allows", p.Log);
            Put(p, "Tank Top");
            Assert.True(gary.IsInPlay);
        }
    }
}
