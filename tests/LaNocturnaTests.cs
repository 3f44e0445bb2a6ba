/*
 * Plays La Nocturna against Zywen and Testman with the Alesia Circus environment. The tests cover
 * setup and her turn, with the Criminal Deck and arrests; the Peace pool on The Criminal Record
 * running out as an alternate defeat; and her flip instead of destruction, which brings back The
 * Shadow Veil. They also cover The Criminal Record keeping itself and the cards under it in place,
 * her turn with no Criminals, and the Shadow Hand's damage prevention and return. Each test starts
 * a fresh game and checks HP, locations, the Peace pool and exact log lines.
 */
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Xunit;

namespace RalvoLia.Tests
{
    public class LaNocturnaTests
    {
        private static Play Start(params string[] heroes)
            => new Play(new[] { "RalvoLia.LaNocturna" }.Concat(heroes).Concat(new[] { "RalvoLia.AlesiaCircus" }).ToArray()).Start();

        /// <summary>
        /// The Peace pool lives on The Criminal Record card, not on La Nocturna.
        /// </summary>
        private static TokenPool Peace(Play play) => play.Card("The Criminal Record").FindTokenPool("PeaceTokenPool");

        /// <summary>
        /// Unlike the other test files' Hit helpers, the source and damage type are chosen by the
        /// caller.
        /// </summary>
        private static void Deal(Play play, Card source, Card target, int amount, DamageType type)
            => play.Game.ExhaustCoroutine(play.Game.DealDamageToTarget(new DamageSource(play.Game, source), target, amount, type));

        [Fact]
        public void HeroesFaceLaNocturnaAndArrestACriminal()
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            TurnTaker villain = play.TurnTaker("La Nocturna");
            Location criminals = villain.FindSubDeck("VELRIVEX_CriminalDeck");
            Assert.True(play.Card("The Shadow Veil").IsInPlay);
            Assert.Equal(5, Peace(play).CurrentValue);
            // Setup puts two Anarchists into play and leaves 10 cards in the Criminal sub-deck.
            // The Shadow Veil starts in play and is not shuffled into her main deck.
            Assert.Equal(2, play.InPlay("Anarchist").Count());
            Assert.Equal(10, criminals.NumberOfCards);
            Assert.DoesNotContain(villain.Deck.Cards, c => c.Title == "The Shadow Veil");

            // Her turn: a Criminal comes in, she hits the weakest for 1+1, the Shadow Hand finishes it for 3+1.
            play.GoTo("Zywen", Phase.PlayCard);
            // A 5-HP Anarchist takes 2 (5 to 3) and then 4 (3 to -1), costing one Peace token (5
            // to 4). A new Criminal arrives, so two Anarchists stay in play.
            Assert.Contains("La Nocturna deals Anarchist 2 Psychic damage (3/5)", play.Log);
            Assert.Contains("Shadow Hand deals Anarchist 4 Infernal damage (-1/5)", play.Log);
            Assert.Equal(4, Peace(play).CurrentValue);
            Assert.Equal(2, play.InPlay("Anarchist").Count());

            // Spirit Siphon at 3 (she would take 2), then Zywen arrests the Anarchist left at 2 HP.
            play.Do("play Zywen Spirit Siphon", "2").Do("next").Do("next", "0");
            Assert.Contains("Zywen: Select a Criminal to Arrest. -> Anarchist", play.Log);
            // The arrest gives the Peace token back (4 to 5), sends the Anarchist to the Criminal
            // trash, and leaves La Nocturna untouched at 40.
            Assert.Equal(5, Peace(play).CurrentValue);
            Assert.Single(play.InPlay("Anarchist"));
            Assert.Equal(2, criminals.Trash.NumberOfCards);
            Assert.Equal(40, play.Card("La Nocturna").HitPoints);
        }

        [Fact]
        public void WhenThePeaceTokensRunOutTheHeroesLose()
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            // Optional decisions are declined and every other decision takes its first choice. The
            // 60-phase cap keeps the loop finite if the game never ends.
            play.Game.DecisionHook = d => d.IsOptional ? (int?)null : 0;
            for (int i = 0; i < 60 && !play.Game.Game.IsGameOver; i++)
                play.Game.NextPhase();
            Assert.Contains("Warning: There is only one token left in the Peace Pool.", play.Log);
            Assert.Equal(0, Peace(play).CurrentValue);
            Assert.True(play.Game.Game.IsGameOver);
            Assert.Equal(EndingResult.AlternateDefeat, play.Game.Game.EndingResult);
            Assert.StartsWith("Society has accepted La Nocturna's brutal methods", play.Game.Game.EndingMessage);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SheFlipsInsteadOfBeingDestroyedAndTheVeilComesBack(bool veilInDeck)
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            Card nocturna = play.Card("La Nocturna"), veil = play.Card("The Shadow Veil"), zywen = play.Card("Zywen");
            // The Veil starts in the trash, and in one case is then put on top of her deck, so
            // both places it can return from are covered.
            play.Game.ExhaustCoroutine(play.Game.DestroyCard(null, veil));
            Assert.True(veil.IsInTrash);
            if (veilInDeck)
                play.Do("top The Shadow Veil");

            Deal(play, zywen, nocturna, 50, DamageType.Radiant);
            // Lethal damage flips her instead of ending the game, and she restarts at 30 of 30 HP.
            Assert.True(nocturna.IsFlipped && nocturna.IsInPlay);
            Assert.False(play.Game.Game.IsGameOver);
            Assert.Equal(30, nocturna.MaximumHitPoints);
            Assert.Equal(30, nocturna.HitPoints);
            Assert.True(veil.IsInPlay);
            // The game start shuffled her deck once; a Veil taken from the deck shuffles it again.
            Assert.Equal(veilInDeck ? 3 : 2, play.Log.Split(new[] { "La Nocturna's deck is shuffled." }, System.StringSplitOptions.None).Length);
            // She countered Zywen for 2 (+1, the Veil is back), and only once this turn.
            Assert.Equal(17, zywen.HitPoints);
            Deal(play, zywen, nocturna, 3, DamageType.Radiant);
            Assert.Equal(17, zywen.HitPoints);

            // On her back side damage to her is reduced by 1 more; radiant gets past the Veil only.
            Assert.Equal(28, nocturna.HitPoints);
            Card testman = play.Card("Testman");
            Deal(play, testman, nocturna, 3, DamageType.Melee);
            // The same reductions turn 3 melee into 1 (28 to 27) and 3 radiant into 2 (27 to 25).
            Assert.Equal(27, nocturna.HitPoints);
            Deal(play, testman, nocturna, 3, DamageType.Radiant);
            Assert.Equal(25, nocturna.HitPoints);

            Deal(play, testman, nocturna, 40, DamageType.Radiant);
            // A second lethal hit on the flipped side ends the game as a villain-destroyed
            // victory.
            Assert.True(play.Game.Game.IsGameOver);
            Assert.Equal(EndingResult.VillainDestroyedVictory, play.Game.Game.EndingResult);
        }

        [Fact]
        public void TheCriminalRecordAndWhatIsUnderItStay()
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            TurnTaker villain = play.TurnTaker("La Nocturna");
            TurnTakerController ttc = play.Game.FindTurnTakerController(villain);
            Card record = play.Card("The Criminal Record");

            play.Game.ExhaustCoroutine(play.Game.DestroyCard(null, record));
            // Destruction is refused, and moves to her trash or her deck leave the card in her
            // play area.
            Assert.Contains("The Criminal Record is indestructible", play.Log);
            play.Game.ExhaustCoroutine(play.Game.MoveCard(ttc, record, villain.Trash));
            play.Game.ExhaustCoroutine(play.Game.BulkMoveCards(ttc, new[] { record }, villain.Deck));
            Assert.Equal(villain.PlayArea, record.Location);

            Card[] anarchists = villain.FindSubDeck("VELRIVEX_CriminalDeck").GetTopCards(2).ToArray();
            play.Game.ExhaustCoroutine(play.Game.MoveCards(ttc, anarchists, record.UnderLocation));
            Assert.Equal(2, record.UnderLocation.NumberOfCards);
            // An Anarchist under The Criminal Record stays there when moved to its trash or to her
            // deck, and each cancel is logged.
            play.Game.ExhaustCoroutine(play.Game.MoveCard(ttc, anarchists[0], anarchists[0].NativeTrash));
            play.Game.ExhaustCoroutine(play.Game.MoveCard(ttc, anarchists[0], villain.Deck));
            Assert.Equal(record.UnderLocation, anarchists[0].Location);
            Assert.Contains("The Criminal Record cancels moving Anarchist.", play.Log);

            // Into her play area is not "away": it comes into play.
            play.Game.ExhaustCoroutine(play.Game.MoveCard(ttc, anarchists[1], villain.PlayArea));
            Assert.True(anarchists[1].IsInPlay);
        }

        [Fact]
        public void WithNoCriminalsSheAndTheShadowHandTurnOnTheHeroes()
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            TurnTaker villain = play.TurnTaker("La Nocturna");
            TurnTakerController ttc = play.Game.FindTurnTakerController(villain);
            // Every Anarchist is moved out of the game, so her Criminal Deck has nothing to play
            // on her turn.
            foreach (Card anarchist in villain.GetCardsByIdentifier("VELRIVEX_Anarchist"))
                play.Game.ExhaustCoroutine(play.Game.MoveCard(ttc, anarchist, villain.OutOfGame));

            play.GoTo("Zywen", Phase.PlayCard);
            Assert.Contains("La Nocturna's Criminal Deck has no cards to play.", play.Log);
            // Testman has the most HP: she deals him H-1 (+1 Veil); Zywen has the least: the Shadow Hand deals her 3 (+1).
            Assert.Contains("La Nocturna deals Testman 2 Psychic damage (23/25)", play.Log);
            Assert.Contains("Shadow Hand deals Zywen 4 Infernal damage (16/20)", play.Log);
            // No Criminal is hurt, so the Peace pool stays at 5.
            Assert.Equal(5, Peace(play).CurrentValue);
        }

        [Fact]
        public void TheVeilBringsAShadowHandBackWhichShrugsOffMeleeAndLeavesOtherDamageAlone()
        {
            var play = Start("RalvoLia.Zywen", "RalvoLia.Testman");
            play.GoTo("Zywen", Phase.PlayCard);
            // Damage from a turn taker (no card) is not the Veil's to increase.
            Card zywen = play.Card("Zywen");
            // Testman's 25 to 23 and Zywen's 20 to 16 above include the Veil's +1, but this 2 fire
            // with a turn taker source lands unchanged (20 to 18).
            play.Game.ExhaustCoroutine(play.Game.DealDamageToTarget(new DamageSource(play.Game, play.TurnTaker("Alesia Circus")), zywen, 2, DamageType.Fire));
            Assert.Equal(18, zywen.HitPoints);

            Card hand = play.InPlay("Shadow Hand").Single();
            // Bloodlust's power with "1" and "no" hits the Shadow Hand in melee; it prevents 2 and
            // ends at 5 HP.
            play.Do("top Bloodlust").Do("draw Zywen").Do("play Zywen Bloodlust").Do("next").Do("power Bloodlust", "1", "no");
            Assert.Equal(5, hand.HitPoints);
            Assert.Contains("Shadow Hand prevents 2 Melee damage to Shadow Hand.", play.Log);

            Deal(play, zywen, hand, 5, DamageType.Fire);
            // The 5 fire is not prevented and destroys the Hand. By Zywen's next play phase the
            // Veil has put it back into play.
            Assert.True(hand.IsInTrash);
            play.GoTo("Zywen", Phase.PlayCard);
            Assert.Contains("Shadow Hand is put into play.", play.Log);
            Assert.True(hand.IsInPlay);
        }
    }
}
