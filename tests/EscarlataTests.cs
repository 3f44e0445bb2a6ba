/*
 * Plays scripted games with Escarlata against La Nocturna and the Alesia Circus environment,
 * covering her cards, the Firedancer and Inkblot character variants and her incapacitated
 * abilities. Each test builds a game with Game, moves it with Play commands and phase jumps, and
 * answers each decision with strings passed after the command. It then checks hit points, card
 * locations, token pools, status effects and journal entries. Fetch places a named card in her
 * hand. Target and InHand turn a card into the index a decision expects, and Passions counts
 * journal ability entries keyed "passion".
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class EscarlataTests
    {
        /// <summary>
        /// The villain comes first, then Escarlata, then any extra heroes, then the environment.
        /// The escarlata argument may carry a ':'-separated character identifier, as the Firedancer
        /// and Inkblot tests pass.
        /// </summary>
        private static Play Game(string escarlata = "RalvoLia.Escarlata", params string[] others)
            => new Play(new[] { "RalvoLia.LaNocturna", escarlata }.Concat(others).Concat(new[] { "RalvoLia.AlesiaCircus" }).ToArray()).Start();

        private static HeroTurnTaker Esc(Play p) => p.Hero("Escarlata").HeroTurnTaker;

        // Puts a copy of the card into Escarlata's hand (the example's "top" then "draw").
        private static Card Fetch(Play p, string title)
        {
            p.Do("top " + title).Do("draw Escarlata");
            // The card just drawn is taken to be the last one in the hand, which is how callers
            // keep a reference to it.
            return Esc(p).Hand.Cards.Last();
        }

        /// <summary>
        /// Steps one phase with "next" before GoTo, so a caller already in the wanted phase reaches
        /// that phase in her next turn.
        /// </summary>
        private static Play NextTurn(Play p, Phase phase = Phase.PlayCard) => p.Do("next").GoTo("Escarlata", phase);

        /// <summary>
        /// Gives the card's position among all targets in play as a string, the form a target
        /// decision takes; a card not found gives "-1" from IndexOf.
        /// </summary>
        private static string Target(Play p, Card c) => p.Game.FindTargetsInPlay().ToList().IndexOf(c).ToString();
        private static string InHand(Play p, Card c) => Esc(p).Hand.Cards.ToList().IndexOf(c).ToString();
        /// <summary>
        /// Counts over the whole journal, not just this turn, so counts add up across turns within
        /// a test.
        /// </summary>
        private static int Passions(Play p) => p.Game.Game.Journal.ActivateAbilityEntries().Count(e => e.AbilityKey == "passion");

        /// <summary>
        /// The target is also the damage source, so every hit is self-inflicted melee.
        /// ExhaustCoroutine runs the engine coroutine to the end before the test goes on.
        /// </summary>
        private static void Hit(Play p, Card target, int amount)
            => p.Game.ExhaustCoroutine(p.Game.DealDamageToTarget(new DamageSource(p.Game, target), target, amount, DamageType.Melee));

        [Fact]
        public void SingeAwaysPassionPlaysSupernovaWhichGainsATokenAndBurnsThemAll()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Card me = Esc(p).CharacterCard, singe = Fetch(p, "Singe Away"), nova = Fetch(p, "Supernova"), fodder = Esc(p).Hand.Cards.First();
            // Target herself, discard the first card, then play Supernova (one place up once the fodder is gone).
            p.Do("play Escarlata Singe Away", Target(p, me), "0", (int.Parse(InHand(p, nova)) - 2).ToString());
            Assert.Equal(26, me.HitPoints);
            Assert.True(fodder.IsInTrash && singe.IsInTrash && nova.IsInPlay);
            Assert.Contains(p.Game.StatusEffects, e => e is MakeDamageIrreducibleStatusEffect && e.TargetCriteria.IsSpecificCard == me);
            // Her one passion here is the Singe Away discard; the Supernova it played gains the
            // first token.
            Assert.Equal(1, Passions(p));
            Assert.Equal(1, nova.FindTokenPool("SupernovaPool").CurrentValue);

            // Supernova's power uses up its one token: 2 more damage to her (26 to 24), the card
            // goes to the trash, and the pool reads 0 again.
            p.Do("next").Do("power Supernova", Target(p, me));
            Assert.Equal(24, me.HitPoints);
            Assert.True(nova.IsInTrash);
            Assert.Equal(0, nova.FindTokenPool("SupernovaPool").CurrentValue);
        }

        [Fact]
        public void NoDiscardNoPassionAndSupernovaStartsEmpty()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Card nova = Fetch(p, "Supernova");
            // The pool is preloaded with 3 tokens so the next assertion shows that playing
            // Supernova empties it.
            p.Game.ExhaustCoroutine(p.Game.AddTokensToPool(nova.FindTokenPool("SupernovaPool"), 3, null));
            NextTurn(p.Do("play Escarlata Supernova"));
            Assert.Equal(0, nova.FindTokenPool("SupernovaPool").CurrentValue);
            Card flames = Fetch(p, "Scarlet Flames");
            NextTurn(p.Do("play Escarlata Scarlet Flames"));
            Card me = Esc(p).CharacterCard;
            Fetch(p, "Rekindled Resolve");
            int hand = Esc(p).NumberOfCardsInHand, hp = me.HitPoints.Value;
            // "no" declines the optional discard. Only the played card leaves the hand, no passion
            // is logged and Supernova gains nothing.
            p.Do("play Escarlata Rekindled Resolve", "no");
            Assert.Equal(0, Passions(p));
            Assert.Equal(hand - 1, Esc(p).NumberOfCardsInHand);
            Assert.Equal(0, nova.FindTokenPool("SupernovaPool").CurrentValue);

            // With a discard, Scarlet Flames deals 1 fire and Supernova gains a token.
            NextTurn(p);
            Fetch(p, "Rekindled Resolve");
            hand = Esc(p).NumberOfCardsInHand;
            // "0" discards the first card in hand, and the target answer aims the Scarlet Flames
            // damage at herself.
            p.Do("play Escarlata Rekindled Resolve", "0", Target(p, me));
            Assert.Equal(1, Passions(p));
            Assert.Equal(hand, Esc(p).NumberOfCardsInHand); // played one, discarded one, drew 2
            Assert.Equal(1, nova.FindTokenPool("SupernovaPool").CurrentValue);
            Assert.Contains(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.CardThatCausedDamageToOccur == flames && e.TargetCard == me);
        }

        [Fact]
        public void CrimsonValkyrieGivesAPlayOnlyInATurnWithPassionAndItsPowerEndsIt()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Card valkyrie = Fetch(p, "The Crimson Valkyrie");
            p.Do("play Escarlata The Crimson Valkyrie");
            // Playing the Valkyrie itself uses the turn's only play.
            Assert.Equal(0, p.Game.ActiveTurnPhase.ActionsLeft);
            NextTurn(p);
            Assert.Equal(1, p.Game.ActiveTurnPhase.ActionsLeft);
            Card heel = Fetch(p, "Burning Heel"), me = Esc(p).CharacterCard;
            Fetch(p, "Scorch the Earth");
            // Burning Heel with a discard ("0") is a passion turn: her HP ends at 23 and one play
            // is still left afterwards, per the test name from the Valkyrie.
            p.Do("play Escarlata Burning Heel", Target(p, me), "0");
            Assert.Equal(23, me.HitPoints);
            Assert.Equal(1, p.Game.ActiveTurnPhase.ActionsLeft);
            // Both optional choices are declined; she still takes 2 (23 to 21).
            p.Do("play Escarlata Scorch the Earth", Target(p, me), "no", "no");
            Assert.Equal(21, me.HitPoints);

            // The Valkyrie's power costs her 2 more (21 to 19) and sends the card to the trash;
            // the next turn then starts with the usual single play.
            p.Do("next").Do("power The Crimson Valkyrie");
            Assert.Equal(6, Esc(p).NumberOfCardsInHand);
            Assert.True(valkyrie.IsInTrash);
            Assert.Equal(19, me.HitPoints);
            NextTurn(p);
            Assert.Equal(1, p.Game.ActiveTurnPhase.ActionsLeft);
        }

        [Fact]
        public void WingsOfFireUsesAPowerNow()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Card me = Esc(p).CharacterCard;
            Fetch(p, "Wings of Fire");
            int hand = Esc(p).NumberOfCardsInHand;
            // Discard, then use Wings of Fire's own power on herself.
            p.Do("play Escarlata Wings of Fire", "0", "1", Target(p, me));
            Assert.Equal(25, me.HitPoints);
            // The hand shrinks by two: the card played and the card discarded.
            Assert.Equal(hand - 2, Esc(p).NumberOfCardsInHand);
            Assert.Contains(p.Game.Game.Journal.UsePowerEntriesThisTurn(), e => e.CardWithPower.Title == "Wings of Fire");
        }

        [Fact]
        public void SpicyPepperAndHeatModulatorAtTheStartOfHerTurn()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Fetch(p, "Heat Modulator");
            NextTurn(p.Do("play Escarlata Heat Modulator"));
            Card me = Esc(p).CharacterCard;
            Fetch(p, "Spicy Pepper");
            NextTurn(p.Do("play Escarlata Spicy Pepper"));
            // Unanswered, each choice takes its first option: turn up the heat, and yes, destroy the pepper.
            var burns = p.Game.Game.Journal.DealDamageEntriesThisTurn().Where(e => e.SourceCard == me && e.TargetCard == me).Select(e => e.Amount).ToList();
            // Two self-burns are expected: a fixed 2, then half of what is left of her hand after
            // 3, rounded down by integer division. For example, 9 cards gives (9 - 3) / 2 = 3.
            Assert.Equal(new[] { 2, (Esc(p).NumberOfCardsInHand - 3) / 2 }, burns);
            Assert.Empty(p.InPlay("Spicy Pepper"));
            // The first option makes two separate damage increases on her against non-hero
            // targets.
            Assert.Equal(2, p.Game.StatusEffects.OfType<IncreaseDamageStatusEffect>().Count(e => e.SourceCriteria.IsSpecificCard == me && e.TargetCriteria.IsHero == false));
        }

        [Fact]
        public void FiredancerLendsBurningHeelsPassionToAnotherHeroAndDiscardsHerTopCards()
        {
            Play p = Game("RalvoLia.Escarlata:VELRIVEX_EscarlataFiredancerCharacter", "RalvoLia.Zywen").GoTo("Escarlata", Phase.PlayCard);
            Card heel = Fetch(p, "Burning Heel"), zywen = p.Hero("Zywen").CharacterCard;
            // Declining the discard keeps this play from counting as a passion, so the later count
            // of 1 comes from Firedancer alone.
            p.Do("play Escarlata Burning Heel", Target(p, Esc(p).CharacterCard), "no");
            // Burning Heel is the only Passion card in her trash, and Zywen the only other hero: both are chosen by themselves.
            p.Do("next").Do("power Firedancer Escarlata 1", Target(p, zywen));
            // Zywen starts at 20 and deals herself 3 fire through the lent passion (20 to 17).
            // Burning Heel is then put back into the deck, not the trash.
            Assert.Equal(17, zywen.HitPoints);
            Assert.Contains(p.Game.Game.Journal.DealDamageEntriesThisTurn(), e => e.SourceCard == zywen && e.Amount == 3 && e.DamageType == DamageType.Fire);
            Assert.Equal(1, Passions(p));
            Assert.True(heel.IsInDeck);

            NextTurn(p, Phase.UsePower);
            int deck = Esc(p).Deck.NumberOfCards, trash = Esc(p).Trash.NumberOfCards;
            p.Do("power Firedancer Escarlata 0");
            // Power 0 moves exactly four cards from the top of her deck to her trash.
            Assert.Equal(new[] { deck - 4, trash + 4 }, new[] { Esc(p).Deck.NumberOfCards, Esc(p).Trash.NumberOfCards });
        }

        [Fact]
        public void InkblotMarksATargetUntilSheIsIncapacitated()
        {
            Play p = Game("RalvoLia.Escarlata:VELRIVEX_EscarlataInkblotCharacter", "RalvoLia.Zywen").GoTo("Escarlata", Phase.UsePower);
            Card me = Esc(p).CharacterCard;
            // Foes leaves out La Nocturna, but the decision lists every non-hero target in play,
            // so the pick is converted to its index in that full list.
            var foes = p.Game.FindCardsWhere(c => c.IsTarget && !c.IsHero && c.IsInPlay && c.Title != "La Nocturna").ToList();
            var all = p.Game.FindCardsWhere(c => c.IsTarget && !c.IsHero && c.IsInPlay).ToList();
            p.Do("power Inkblot Escarlata", all.IndexOf(foes[0]).ToString());
            foreach (Card foe in foes.Take(2))
                p.Game.ExhaustCoroutine(p.Game.DealDamageToTarget(new DamageSource(p.Game, me), foe, 2, DamageType.Fire));
            // The same 2 fire comes out as 3 on the marked foe and as 1 on the second foe.
            Assert.Equal(new[] { 3, 1 }, p.Game.Game.Journal.DealDamageEntriesThisTurn().Where(e => e.SourceCard == me).Select(e => e.Amount));
            Hit(p, me, 40);
            Assert.True(me.IsIncapacitated);
            // Once she is incapacitated, no status effect with her as the specific source card
            // remains.
            Assert.DoesNotContain(p.Game.StatusEffects, e => e.SourceCriteria.IsSpecificCard == me);
        }

        [Fact]
        public void IncapacitatedEscarlataTurnsAHerosDamageToFireAndBurnsWithDiscardedOneShots()
        {
            Play p = Game("RalvoLia.Escarlata", "RalvoLia.Zywen").GoTo("Escarlata", Phase.PlayCard);
            Card me = Esc(p).CharacterCard, zywen = p.Hero("Zywen").CharacterCard;
            Hit(p, me, 40);
            // Incapacitated ability 1 with "0" picks the first listed hero.
            p.GoTo("Escarlata", Phase.UseIncapacitatedAbility).Do("incap Escarlata 1", "0");
            int hp = zywen.HitPoints.Value;
            Hit(p, zywen, 1);
            // Zywen's 1 melee to herself lands as 2 fire.
            Assert.Equal(hp - 2, zywen.HitPoints);
            Assert.Equal(DamageType.Fire, p.Game.Game.Journal.DealDamageEntriesThisTurn().Last().DamageType);

            // Shadow Rush is put on top of the deck so incapacitated ability 2 has a known card to
            // discard. "no" then declines the optional choice, and the target answer aims the
            // damage at Zywen for 1.
            NextTurn(p, Phase.UseIncapacitatedAbility).Do("top Shadow Rush");
            hp = zywen.HitPoints.Value;
            p.Do("incap Escarlata 2", "no", Target(p, zywen));
            Assert.True(p.Card("Shadow Rush").IsInTrash);
            Assert.Equal(hp - 1, zywen.HitPoints);
        }

        [Fact]
        public void SingeAwayStartsNoIrreducibleEffectOnATargetItDestroyed()
        {
            Play p = Game().GoTo("Escarlata", Phase.PlayCard);
            Card hand = p.InPlay("Shadow Hand").First();
            // The 3 fire first weakens the Shadow Hand, so Singe Away destroys it.
            p.Game.ExhaustCoroutine(p.Game.DealDamageToTarget(new DamageSource(p.Game, Esc(p).CharacterCard), hand, 3, DamageType.Fire));
            Fetch(p, "Singe Away");
            p.Do("play Escarlata Singe Away", Target(p, hand), "no");
            Assert.False(hand.IsInPlay);
            // With the target gone, no irreducible-damage effect is created at all.
            Assert.DoesNotContain(p.Game.StatusEffects, e => e is MakeDamageIrreducibleStatusEffect);
        }
    }
}
