using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    /// <summary>
    /// Each test plays Electrogeist and Testman against La Nocturna, with Alesia Circus as the
    /// environment.
    /// </summary>
    public class ElectrogeistTestmanTests
    {
        private const string E = "Electrogeist", T = "Testman";

        /// <summary>
        /// Unlike the Cyvaro tests, no phase is set here. Each test moves on to the one it needs.
        /// </summary>
        private static Play Start() => new Play("RalvoLia.LaNocturna", "RalvoLia.Electrogeist", "RalvoLia.Testman", "RalvoLia.AlesiaCircus").Start();

        // Puts a card of the deck on top, draws it and plays it in the play phase.
        private static Play PlayFromDeck(Play p, string title, params string[] answers)
            => p.Do("top " + title).Do("draw " + E).Do("play " + E + " " + title, answers);

        private static int Hand(Play p, string hero) => p.Hero(hero).HeroTurnTaker.NumberOfCardsInHand;

        // The hero is dealt enough damage to be incapacitated.
        private static void Incapacitate(Play p, string hero)
        {
            Card villain = p.Card("La Nocturna");
            // 40 infernal damage from the villain's character card.
            p.Game.ExhaustCoroutine(p.Game.DealDamageToTarget(new DamageSource(p.Game, villain), p.Hero(hero).CharacterCard, 40, DamageType.Infernal));
        }

        [Fact]
        public void ElectrogeistPutsExcaliboltIntoPlayAndStructuralBypassTurnsItIntoTheGhost()
        {
            Play p = Start().GoTo(E, Phase.UsePower).Do("top Excalibolt Sword").Do("power Electrogeist", "0");
            Assert.True(p.Card("Excalibolt Sword").IsInPlay);

            p.GoTo(E, Phase.PlayCard);
            // Alesia Circus has exactly one card in play here; Structural Bypass must send it to
            // the trash.
            Card contest = p.TurnTaker("Alesia Circus").PlayArea.Cards.Single();
            PlayFromDeck(p, "Structural Bypass", "0");

            Assert.True(p.Card("Excalibolt Ghost").IsInPlay);
            Assert.True(p.Card("Excalibolt Sword").IsInDeck);
            Assert.True(contest.IsInTrash);
        }

        [Fact]
        public void TestmansPowerPlaysBankWhichDealsIrreducibleDamageAndDrawsACard()
        {
            Play p = Start().GoTo(T, Phase.UsePower);
            int hand = Hand(p, T);
            // Bank from hand; La Nocturna; no more targets; Testman draws (yes).
            p.Do("power Testman", "0", "0", "no", "1", "0");

            Assert.Equal(39, p.Card("La Nocturna").HitPoints);
            // The hand size is unchanged: Bank left the hand and Testman drew one card.
            Assert.Equal(hand, Hand(p, T));
            Assert.Single(p.TurnTaker(T).Trash.Cards);
        }

        [Fact]
        public void TransformationSwapsTheExcaliboltInPlayEitherWayAndLeavesThemAloneWhenNoneIsInPlay()
        {
            Play p = Start().GoTo(E, Phase.PlayCard);
            PlayFromDeck(p, "Electromagnetic Barrage", "0");
            Assert.Empty(p.InPlay("Excalibolt Ghost").Concat(p.InPlay("Excalibolt Sword")));
            // With no Excalibolt in play, only the damage type changes, to Fire.
            Assert.Contains("Electrogeist: DamageType -> Fire", p.Log);

            p.GoTo(E, Phase.UsePower).Do("top Excalibolt Ghost").Do("power Electrogeist", "0");
            p.GoTo(E, Phase.PlayCard);
            // Ghost becomes Sword; one equipment in play, so one target: La Nocturna.
            PlayFromDeck(p, "Electromagnetic Barrage", "1", "0");
            Assert.True(p.Card("Excalibolt Sword").IsInPlay);
            Assert.True(p.Card("Excalibolt Ghost").IsInDeck);
            Assert.Equal(39, p.Card("La Nocturna").HitPoints);
            Assert.Contains("Excalibolt Ghost transforms into Excalibolt Sword.", p.Log);

            // The Sword takes the Ghost's place, wherever that was.
            p.Do("next").GoTo(E, Phase.PlayCard);
            // The Ghost's location is read before the play, since the Sword must end up there.
            Location ghostPlace = p.Card("Excalibolt Ghost").Location;
            PlayFromDeck(p, "Electrical Possession");
            Assert.True(p.Card("Excalibolt Ghost").IsInPlay);
            Assert.Equal(ghostPlace, p.Card("Excalibolt Sword").Location);
        }

        [Fact]
        public void ElectricalPossessionOnlyActsWhenItDestroysTheGhostAndThePowerFindsItInTheTrash()
        {
            Play p = Start().GoTo(E, Phase.PlayCard);
            PlayFromDeck(p, "Electrical Possession");
            p.GoTo(E, Phase.UsePower).Do("power Electrical Possession");
            // The Ghost was not destroyed, so no function choice may be offered.
            Assert.DoesNotContain("SelectFunction", p.Log);
            Assert.True(p.Card("The Shadow Veil").IsInPlay);

            p.GoTo(E, Phase.PlayCard);
            PlayFromDeck(p, "Excalibolt Ghost");
            // Destroy an ongoing card: The Shadow Veil.
            p.GoTo(E, Phase.UsePower).Do("power Electrical Possession", "0", "0");
            Assert.True(p.Card("Excalibolt Ghost").IsInTrash);
            Assert.True(p.Card("The Shadow Veil").IsInTrash);

            // The Sword on top of the deck, the Ghost in the trash: the Ghost is taken.
            p.Do("next").GoTo(E, Phase.UsePower).Do("top Excalibolt Sword").Do("power Electrogeist", "1");
            Assert.True(p.Card("Excalibolt Ghost").IsInPlay);
            Assert.True(p.Card("Excalibolt Sword").IsInDeck);
        }

        [Fact]
        public void BankDrawsNothingWhenPlayedFromThePlayPhaseOrByAnotherCard()
        {
            Play p = Start().GoTo(E, Phase.PlayCard);
            int hand = Hand(p, T);
            // Fix in a Jiffy: nothing to take back; Testman plays Bank and declines every target.
            PlayFromDeck(p, "Fix in a Jiffy", "1", "0", "no");
            // Testman is one card down for Bank, with no draw. Played again from his play phase
            // below, he is two down.
            Assert.Equal(hand - 1, Hand(p, T));
            Assert.Single(p.TurnTaker(T).Trash.Cards);

            p.GoTo(T, Phase.PlayCard).Do("play Testman Bank", "no");
            Assert.Equal(hand - 2, Hand(p, T));
            Assert.DoesNotContain("DrawCard (Bank)", p.Log);
        }

        [Fact]
        public void TacticalBriefingKeepsOneDiscardsTheOtherOrPutsALoneCardBack()
        {
            Play p = Start().GoTo(E, Phase.PlayCard);
            PlayFromDeck(p, "Hack the System");
            TurnTaker villain = p.TurnTaker("La Nocturna");

            // One card left in La Nocturna's deck: her trash (The Shadow Veil) is shuffled in for the second.
            p.Do("next").GoTo(E, Phase.PlayCard);
            int hand = Hand(p, E);
            p.Do("play Electrogeist Tactical Briefing", "0", "0", "no");
            Assert.Contains("Revealed from La Nocturna's deck: Shadow Hand, The Shadow Veil.", p.Log);
            Assert.Equal(p.Card("The Shadow Veil"), villain.Deck.Cards.Single());
            Assert.Equal("Shadow Hand", villain.Trash.Cards.Single().Title);
            // One card kept and one discarded from La Nocturna's deck; Electrogeist's hand is down
            // one, for the played Briefing.
            Assert.Equal(hand - 1, Hand(p, E));

            // She has played The Shadow Veil; only the Shadow Hand in her trash is left to reveal.
            p.Do("next").GoTo(E, Phase.PlayCard);
            hand = Hand(p, E);
            p.Do("play Electrogeist Tactical Briefing", "0", "0");
            Assert.Contains("Shadow Hand is the only card in La Nocturna's deck.", p.Log);
            Assert.Equal("Shadow Hand", villain.Deck.Cards.Single().Title);
            Assert.Empty(villain.Revealed.Cards);
            // Electrogeist's hand size is unchanged even though Briefing left it.
            Assert.Equal(hand, Hand(p, E));
        }

        [Fact]
        public void IncapacitatedHeroesUseTheirAbilities()
        {
            Play p = Start();
            Incapacitate(p, T);
            p.GoTo(T, Phase.UseIncapacitatedAbility).Do("incap Testman 2");
            // Incapacitated ability indexes start at 0, so 2 is Testman's third ability.
            Assert.Contains(p.Game.Game.Journal.QueryJournalEntries<UseIncapacitatedAbilityJournalEntry>(), e => e.AbilityIndex == 2);

            // A fresh game, so Testman's incapacitation above plays no part here.
            p = Start();
            Incapacitate(p, E);
            int hand = Hand(p, T);
            // Testman uses his power: Bank, no targets; its Trick Shot draws (yes).
            p.GoTo(E, Phase.UseIncapacitatedAbility).Do("incap Electrogeist 0", "0", "0", "no", "0");
            Assert.Equal(hand, Hand(p, T));
            Assert.Single(p.TurnTaker(T).Trash.Cards);

            p.Do("next").GoTo(E, Phase.UseIncapacitatedAbility).Do("incap Electrogeist 1");
            // Electrogeist's second incapacitated ability destroyed The Shadow Veil.
            Assert.True(p.Card("The Shadow Veil").IsInTrash);
        }
    }
}
