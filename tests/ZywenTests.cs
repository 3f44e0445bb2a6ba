/*
 * These tests drive whole games through the Play harness. Each game holds La Nocturna, Zywen, any
 * extra hero decks and Alesia Circus, and is moved to Zywen's play phase. Cards are staged by
 * putting them on top of her deck, drawing them and playing them. Decisions are answered in order
 * with strings: choice indexes, or "no" to decline. The assertions then read hit points, actions
 * left, status effects and the damage journal.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class ZywenTests
    {
        /// <summary>
        /// The decks run in the order La Nocturna, Zywen, extra heroes, Alesia Circus. The
        /// one-argument Play constructor fixes the seed at 1, so shuffles repeat between runs. GoTo
        /// stops after 100 phases even if it never reaches Zywen's play phase.
        /// </summary>
        private static Play Start(params string[] heroes) =>
            new Play(new[] { "RalvoLia.LaNocturna", "RalvoLia.Zywen" }.Concat(heroes).Concat(new[] { "RalvoLia.AlesiaCircus" }).ToArray()).Start().GoTo("Zywen", Phase.PlayCard);

        // Puts the card on top of her deck, draws it and plays it, answering its choices.
        private static Play PlayCard(Play p, string title, params string[] answers) => p.Do("top " + title).Do("draw Zywen").Do("play Zywen " + title, answers);

        // The choice index of a target as the game lists targets now.
        private static string T(Play p, string title) => p.Game.FindTargetsInPlay().ToList().FindIndex(c => c.Title == title).ToString();

        // On to Zywen's next play phase, from her play or power phase.
        private static Play NextTurn(Play p) => p.Do("next").GoTo("Zywen", Phase.PlayCard);

        private static Card Zywen(Play p) => p.TurnTaker("Zywen").CharacterCard;
        /// <summary>
        /// This reads the first in-play card with that title. It throws if no such card is in play
        /// or the card has no hit points.
        /// </summary>
        private static int HP(Play p, string title) => p.InPlay(title).First().HitPoints.Value;
        /// <summary>
        /// The query covers the whole journal, not just this turn, so callers filter by round,
        /// source or causing card to single out the hits they mean.
        /// </summary>
        private static DealDamageJournalEntry[] Damage(Play p, System.Func<DealDamageJournalEntry, bool> which) => p.Game.Game.Journal.QueryJournalEntries(which).ToArray();

        [Fact]
        public void ZywenFeedsOnHerOwnBloodThroughTwoTurns()
        {
            Play p = Start();
            // "0" takes the first choice the Tome's power offers for The Veil's Blessing, which
            // was put on top of her deck just before.
            PlayCard(p, "Vampire's Tome").Do("next").Do("top The Veil's Blessing").Do("power Vampire's Tome", "0");
            // She dealt herself 2, the Blessing came into play with 2 more powers, and the Tome's power cost her 1 more.
            Assert.Single(p.InPlay("The Veil's Blessing"));
            Assert.Equal(17, Zywen(p).HitPoints);
            Assert.Equal(2, p.Game.ActiveTurnPhase.ActionsLeft);
            // T is evaluated as an argument, so it indexes the targets in play before the power
            // runs. Her HP is checked again below to show this power cost her nothing.
            p.Do("power Zywen", T(p, "Shadow Hand"));
            Assert.Equal(4, HP(p, "Shadow Hand"));
            Assert.Equal(17, Zywen(p).HitPoints);
            p.Do("power Vampire's Tome");
            Assert.Equal(1, p.Game.ActiveTurnPhase.ActionsLeft);

            NextTurn(p);
            PlayCard(p, "Blood Goblet").Do("next");
            Assert.Equal(3, p.Game.ActiveTurnPhase.ActionsLeft);
            int hp = Zywen(p).HitPoints.Value;
            // The HP is read just before the power, so the expected value below nets the Goblet's
            // 2 gained against 1 lost.
            p.Do("power Blood Goblet");
            Assert.Equal(hp + 2 - 1, Zywen(p).HitPoints);
        }

        [Fact]
        public void SelfInfernalDamageFeedsSymphonyBlackIronMaidenAndTheVeilsCurse()
        {
            Play p = Start();
            NextTurn(PlayCard(p, "Symphony of Agony"));
            NextTurn(PlayCard(p, "Black Iron Maiden"));
            // Soulsearching: draw another (1 infernal), then play The Veil's Curse (1 infernal); each time Symphony and the Maiden answer.
            PlayCard(p, "Soulsearching", "0", T(p, "La Nocturna"), T(p, "La Nocturna"), "0", "0", T(p, "La Nocturna"));
            Assert.Single(p.InPlay("The Veil's Curse"));
            Card symphony = p.InPlay("Symphony of Agony").First();
            var hits = Damage(p, e => e.CardThatCausedDamageToOccur == symphony);
            Assert.Equal(2, hits.Length);
            // Two hits on two distinct targets show that Symphony answered once for each infernal
            // self-hit.
            Assert.Equal(2, hits.Select(e => e.TargetCard).Distinct().Count());
            // Each of the Maiden's answers leaves one damage increase aimed at La Nocturna, so two
            // must be standing before the Curse uses them.
            Assert.Equal(2, p.Game.StatusEffects.OfType<IncreaseDamageStatusEffect>().Count(e => e.TargetCriteria.IsSpecificCard == p.Card("La Nocturna")));

            // The Curse: X = 2, +2 from the Maiden's effects, -1 from The Shadow Veil; she regains half of 3.
            int hp = Zywen(p).HitPoints.Value, lna = HP(p, "La Nocturna");
            p.Do("next").Do("power The Veil's Curse", T(p, "La Nocturna"));
            Assert.Equal(lna - 3, HP(p, "La Nocturna"));
            // She regains half of the 3 dealt, rounded down, which is 1.
            Assert.Equal(hp + 1, Zywen(p).HitPoints);
            // The Curse's hit consumes both increases.
            Assert.Empty(p.Game.StatusEffects.OfType<IncreaseDamageStatusEffect>());
        }

        [Fact]
        public void PsychicSelfDamageAndDeclinedSoulsearchingDoNotFireSymphony()
        {
            Play p = Start();
            NextTurn(PlayCard(p, "Symphony of Agony"));
            PlayCard(p, "Screaming Shadows").Do("next").Do("power Screaming Shadows", T(p, "Shadow Hand"));
            Assert.Equal(1, HP(p, "Shadow Hand"));
            Assert.Contains(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.TargetCard == Zywen(p) && e.DamageType == DamageType.Psychic);
            NextTurn(p);
            int hand = p.TurnTaker("Zywen").ToHero().NumberOfCardsInHand;
            // "1" takes the second option and "no" declines the self-damage. The hand check and
            // the absence of any hit on her show that the decline still lets her draw.
            PlayCard(p, "Soulsearching", "1", "no");
            Assert.Equal(hand + 2, p.TurnTaker("Zywen").ToHero().NumberOfCardsInHand);
            Assert.DoesNotContain(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.TargetCard == Zywen(p));
            // Symphony is checked across the whole journal, not just this turn. Psychic
            // self-damage in the earlier turn must not have fired it either.
            Assert.Empty(Damage(p, e => e.CardThatCausedDamageToOccur == p.InPlay("Symphony of Agony").First()));
        }

        [Fact]
        public void FormOfTheBatAbsorbsHerOngoingsReducesHerDamageAndPlaysThemBackOut()
        {
            Play p = Start();
            NextTurn(PlayCard(p, "Symphony of Agony"));
            PlayCard(p, "Form of the Bat");
            Card bat = p.Card("Form of the Bat");
            // Form of the Bat moves her ongoing in play beneath itself.
            Assert.Equal(new[] { "Symphony of Agony" }, bat.UnderLocation.Cards.Select(c => c.Title));
            p.Do("next").Do("power Zywen", T(p, "Zywen"));
            Assert.DoesNotContain(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.TargetCard == Zywen(p));
            // Her own power aimed at herself leaves no damage entry and her HP stays at 20.
            Assert.Equal(20, Zywen(p).HitPoints);

            NextTurn(p);
            int hp = Zywen(p).HitPoints.Value;
            PlayCard(p, "Screaming Shadows");
            // Screaming Shadows, played while the Bat is out, joins Symphony beneath it.
            Assert.Equal(2, bat.UnderLocation.Cards.Count());
            Assert.Equal(hp + 1, Zywen(p).HitPoints);
            p.Do("next").Do("power Form of the Bat");
            // Using the Bat's power sends it to her trash and puts both cards from beneath it back
            // into play.
            Assert.Contains(bat, p.TurnTaker("Zywen").Trash.Cards);
            Assert.Single(p.InPlay("Symphony of Agony"));
            Assert.Single(p.InPlay("Screaming Shadows"));
        }

        [Fact]
        public void ShadowHoldMakesDamageIrreducibleHurtsAtEndOfTurnAndGoesWithItsTarget()
        {
            Play p = Start();
            PlayCard(p, "Shadow Hold", T(p, "La Nocturna")).Do("next").Do("power Zywen", T(p, "La Nocturna"));
            // Shadow Hold on La Nocturna made her hit from Zywen's power land in full.
            Assert.Equal(39, HP(p, "La Nocturna"));
            NextTurn(p);
            // Restricting to round 1 keeps only the end-of-turn psychic hits. They arrive in the
            // order Zywen, then La Nocturna, 1 each.
            var atEnd = Damage(p, e => e.Round == 1 && e.SourceCard == Zywen(p) && e.DamageType == DamageType.Psychic);
            Assert.Equal(new[] { "Zywen", "La Nocturna" }, atEnd.Select(e => e.TargetCard.Title));
            Assert.All(atEnd, e => Assert.Equal(1, e.Amount));

            // A separate game checks that Shadow Hold leaves play together with its target.
            Play q = Start();
            PlayCard(q, "Shadow Hold", T(q, "Anarchist"));
            // Shadow Hold sits next to its target, so the owner of its location is the Anarchist
            // card.
            Card anarchist = q.InPlay("Shadow Hold").First().Location.OwnerCard;
            NextTurn(q);
            Assert.False(anarchist.IsInPlay);
            Assert.Empty(q.InPlay("Shadow Hold"));
        }

        [Fact]
        public void GothifyFindsAVeilCardMakesHerDamagePsychicPlusOneAndLeavesAtHerNextTurn()
        {
            Play p = Start();
            PlayCard(p, "Gothify", "0");
            // Gothify with "0" must leave two copies of The Veil's Curse in her hand.
            Assert.Equal(2, p.TurnTaker("Zywen").ToHero().Hand.Cards.Count(c => c.Title == "The Veil's Curse"));
            p.Do("next").Do("power Zywen", T(p, "Shadow Hand"));
            // Her power now deals psychic damage, and the +1 makes it 2.
            Assert.Contains(Damage(p, e => e.SourceCard == Zywen(p)), e => e.DamageType == DamageType.Psychic && e.Amount == 2);
            NextTurn(p);
            Assert.Empty(p.InPlay("Gothify"));
        }

        [Fact]
        public void HypnoticGazeReducesTheTargetsDamageUntilHerNextTurn()
        {
            Play p = Start();
            Card hand = p.InPlay("Shadow Hand").First();
            PlayCard(p, "Hypnotic Gaze", T(p, "Shadow Hand"));
            // Playing Hypnotic Gaze leaves Shadow Hand at 3 HP.
            Assert.Equal(3, hand.HitPoints);
            // The reduction is tied to Shadow Hand as the damage source.
            Assert.Single(p.Game.StatusEffects.OfType<ReduceDamageStatusEffect>(), e => e.SourceCriteria.IsSpecificCard == hand);
            NextTurn(p);
            Assert.NotEmpty(Damage(p, e => e.Round == 2 && e.SourceCard == hand));
            // Every hit Shadow Hand makes in round 2 is 3, so the reduction is still in force
            // then.
            Assert.All(Damage(p, e => e.Round == 2 && e.SourceCard == hand), e => Assert.Equal(3, e.Amount));
            // The effect is gone once her next turn begins.
            Assert.Empty(p.Game.StatusEffects.OfType<ReduceDamageStatusEffect>());
        }

        [Fact]
        public void VampiresTomeDiscardsTheCardWhenSheDeclinesTheDamage()
        {
            Play p = Start();
            // Answering "no" declines the Tome's damage, so the card from the top of her deck goes
            // to the trash and her HP stays at 20.
            PlayCard(p, "Vampire's Tome").Do("next").Do("top Spirit Siphon").Do("power Vampire's Tome", "no");
            Assert.Contains(p.TurnTaker("Zywen").Trash.Cards, c => c.Title == "Spirit Siphon");
            Assert.Equal(20, Zywen(p).HitPoints);
        }

        [Fact]
        public void BloodlustRaisesMaximumHPUntilConsumedByDarknessDestroysIt()
        {
            Play p = Start();
            PlayCard(p, "Bloodlust");
            Assert.Equal(30, Zywen(p).MaximumHitPoints);
            p.Do("next").Do("next").Do("next");
            // Bloodlust hits Zywen (2 melee) and the Anarchist at 1 HP, who is destroyed: she regains 1.
            p.Do("power Bloodlust", T(p, "Zywen"), T(p, "Anarchist"), "no");
            // Traced: 20 - 2 melee + 1 regained for the destroyed Anarchist = 19.
            Assert.Equal(19, Zywen(p).HitPoints);
            NextTurn(p);
            int hp = Zywen(p).HitPoints.Value;
            PlayCard(p, "Consumed by Darkness", "0", "0");
            Assert.Empty(p.InPlay("Bloodlust"));
            Assert.Empty(p.InPlay("The Shadow Veil"));
            // Destroying Bloodlust takes her maximum from 30 back to 20, and the card itself costs
            // her 2 HP.
            Assert.Equal(20, Zywen(p).MaximumHitPoints);
            Assert.Equal(hp - 2, Zywen(p).HitPoints);
        }

        [Fact]
        public void IncapacitatedZywenLetsAnotherHeroActForHer()
        {
            Play p = Start("RalvoLia.Testman");
            // Two Shadow Rush plays, each aimed at Zywen then La Nocturna, bring her to
            // incapacitation before the incapacitated-ability phase.
            NextTurn(PlayCard(p, "Shadow Rush", T(p, "Zywen"), T(p, "La Nocturna")));
            PlayCard(p, "Shadow Rush", T(p, "Zywen"), T(p, "La Nocturna")).Do("top Stiletto's Dancing Daggers").GoTo("Zywen", Phase.UseIncapacitatedAbility);
            Assert.True(Zywen(p).IsIncapacitated);
            Card testman = p.TurnTaker("Testman").CharacterCard;
            int hp = testman.HitPoints.Value;
            p.Do("incap Zywen 0", T(p, "Testman"));
            // Her incap ability makes Testman deal himself 1 fire, yet his HP below is unchanged.
            Assert.Contains(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.SourceCard == testman && e.TargetCard == testman && e.DamageType == DamageType.Fire && e.Amount == 1);
            Assert.Equal(hp, testman.HitPoints);
        }

        [Fact]
        public void PowerTakesTheCopyWhosePowerIsStillUnused()
        {
            Play p = Start();
            NextTurn(PlayCard(p, "Blood Goblet"));
            NextTurn(PlayCard(p, "Blood Goblet"));
            // Both copies of Blood Goblet have their powers used, so the second command must pick
            // the copy whose power is still unused. One action is left over.
            PlayCard(p, "The Veil's Blessing").Do("next").Do("power Blood Goblet").Do("power Blood Goblet");
            Assert.Equal(1, p.Game.ActiveTurnPhase.ActionsLeft);
        }

        [Fact]
        public void NoCardOfHersIsPlayedOnceTheTomeIncapacitatesHer()
        {
            Play p = Start("RalvoLia.Escarlata");
            PlayCard(p, "Vampire's Tome").Do("next").Do("top Spirit Siphon");
            // ExhaustCoroutine runs the 18 psychic damage to completion before the Tome's power is
            // used.
            p.Game.ExhaustCoroutine(p.Game.DealDamageToTarget(new DamageSource(p.Game, p.Card("La Nocturna")), Zywen(p), 18, DamageType.Psychic));
            p.Do("power Vampire's Tome", "0");
            Assert.True(Zywen(p).IsIncapacitated);
            // The log check shows the card taken by the Tome never entered play once she was
            // incapacitated.
            Assert.DoesNotContain("Spirit Siphon is put into play", p.Log);
            // Every non-character card of hers ends out of the game.
            Assert.All(p.TurnTaker("Zywen").GetCardsWhere(c => !c.IsCharacter), c => Assert.True(c.IsOutOfGame));
        }
    }
}
