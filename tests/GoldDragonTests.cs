/*
 * Tests Gold Dragon's human and dragon character cards: switching forms, the time limit that
 * forces him back, powers only the dragon has, damage redirection and prevention, and the Inkblot
 * variant. It also covers his human power used through another hero's controller, his
 * incapacitated abilities and the lightning orb. Game wraps the engine's decision hook so that
 * answers queued in _picks are matched by text against each decision's choices. Do and Hit enqueue
 * their picks, run one action, then clear the queue, so unused answers never reach a later
 * decision.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using RalvoLia.GoldDragon;
using Xunit;

namespace RalvoLia.Tests
{
    public class GoldDragonTests
    {
        /// <summary>
        /// Titles of the human and dragon character cards, used for lookups and in commands.
        /// </summary>
        private const string GD = "Gold Dragon", Dragon = "Gold Dragon (Dragon Form)";
        /// <summary>
        /// The ':' suffix picks the Inkblot character variant in place of the base one.
        /// </summary>
        private const string Base = "RalvoLia.GoldDragon", Inkblot = Base + ":VELRIVEX_GoldDragonInkblotHumanCharacter";
        /// <summary>
        /// Shared by the hook and the Do and Hit helpers. xUnit creates a fresh class instance per
        /// test, so each test starts with an empty queue.
        /// </summary>
        private readonly Queue<string> _picks = new Queue<string>();

        // A game as the example sets it up; a pick answers the next decision that has a choice containing it ("no" declines).
        private Play Game(string goldDragon = Base, bool zywen = false)
        {
            var decks = new List<string> { "RalvoLia.LaNocturna", goldDragon };
            if (zywen)
                decks.Add("RalvoLia.Zywen");
            decks.Add("RalvoLia.AlesiaCircus");
            var play = new Play(decks.ToArray()).Start();
            // The previous hook is kept as the fallback once no queued pick applies.
            var ask = play.Game.DecisionHook;
            play.Game.DecisionHook = d =>
            {
                // Picks are used in order. A pick that matches no choice text is thrown away and
                // the next one is tried, so a pick meant for a decision that never comes is
                // skipped, not misapplied.
                while (_picks.Count > 0)
                {
                    string pick = _picks.Dequeue();
                    // "no" declines only an optional decision; on a mandatory one it falls through
                    // to a text match like any other pick.
                    if (pick == "no" && d.IsOptional)
                        return null;
                    // Substring match, and the first matching choice wins. For example, "Gold
                    // Dragon (Gold" selects whichever choice text contains that fragment.
                    int i = d.ChoiceTexts.ToList().FindIndex(t => t.Contains(pick));
                    if (i >= 0)
                        return i;
                }
                return ask(d);
            };
            return play;
        }

        private void Do(Play play, string command, params string[] picks)
        {
            foreach (string pick in picks)
                _picks.Enqueue(pick);
            play.Do(command);
            // Clearing after the command keeps picks for this action from answering decisions in
            // later steps.
            _picks.Clear();
        }

        /// <summary>
        /// Titles are drawn in the order given, one at a time, from the top of the deck.
        /// </summary>
        private static void Hand(Play play, string hero, params string[] titles)
        {
            foreach (string title in titles)
                play.Do("top " + title).Do("draw " + hero);
        }

        private static void NextTurn(Play play, Phase phase)
        {
            // Advances a phase before GoTo, so callers already in the wanted phase reach it in
            // Gold Dragon's next turn.
            play.Game.NextPhase();
            play.GoTo(GD, phase);
        }

        private void Hit(Play play, Card target, int amount, params string[] picks)
        {
            foreach (string pick in picks)
                _picks.Enqueue(pick);
            // The target deals itself psychic damage, with any queued picks answering decisions
            // the damage raises.
            play.Game.ExhaustCoroutine(play.Game.DealDamageToTarget(new DamageSource(play.Game, target), target, amount, DamageType.Psychic));
            _picks.Clear();
        }

        [Fact]
        public void FormsSwitchKeepingHpAndTheTimeLimitSwitchesBack()
        {
            var play = Game();
            Card human = play.Card(GD), dragon = play.Card(Dragon);
            TokenPool pool = dragon.FindTokenPool("TimeLimitPool");
            Assert.True(human.IsInPlay && dragon.IsOffToTheSide && play.Card("Gold Dragon Instructions").IsInPlay);
            Hand(play, GD, "Shining Spiral Burst");
            play.GoTo(GD, Phase.PlayCard);
            int hp = human.HitPoints.Value;
            // Shining Spiral Burst costs the human form 3 HP; the pick chooses the option naming
            // his Gold form.
            Do(play, "play Gold Dragon Shining Spiral Burst", "Gold Dragon (Gold");
            Assert.Equal(hp - 3, human.HitPoints);
            play.GoTo(GD, Phase.UsePower).Do("power Gold Dragon");
            Assert.True(dragon.IsInPlay && human.IsOffToTheSide);
            Assert.Equal(dragon, play.TurnTaker(GD).CharacterCard);
            // The dragon inherits the human's current HP (hp - 3), and the turn taker's character
            // card becomes the dragon.
            Assert.Equal(hp - 3, dragon.HitPoints);
            Assert.Equal(3, pool.CurrentValue);
            Assert.Contains("Time Limit: 3", play.Game.FindCardController(play.Card("Gold Dragon Instructions")).SpecialStringMaker.GetSpecialStrings());
            NextTurn(play, Phase.PlayCard);
            // The time limit drops by one at each of his turns: 3, then 2, and after two more
            // turns 0, when he reverts to human form.
            Assert.Equal(2, pool.CurrentValue);
            Assert.Contains("Tokens remaining: 2.", play.Log);
            NextTurn(play, Phase.PlayCard);
            NextTurn(play, Phase.PlayCard);
            Assert.Equal(0, pool.CurrentValue);
            Assert.Contains("he reverts to Human Form", play.Log);
            Assert.True(human.IsInPlay && dragon.IsOffToTheSide);
        }

        [Fact]
        public void TridentBlastAndGoldenGalePowersAreTheDragons()
        {
            var play = Game();
            Hand(play, GD, "Trident Blast", "Golden Gale");
            play.GoTo(GD, Phase.PlayCard).Do("play Gold Dragon Trident Blast").GoTo(GD, Phase.UsePower);
            // The human form shows one power only, so "power 1" is rejected with a log message
            // while "power 0" switches forms.
            Assert.Single(play.Game.PowersOn(play.Card(GD)));
            play.Do("power Gold Dragon 1");
            Assert.Contains("has no power 1", play.Log);
            play.Do("power Gold Dragon");
            NextTurn(play, Phase.PlayCard);
            play.Do("play Gold Dragon Golden Gale").GoTo(GD, Phase.UsePower);
            Card dragon = play.Card(Dragon);
            // In dragon form he has three powers in this order: his own, Trident Blast's and
            // Golden Gale's. Power 1 is therefore Trident Blast and power 2 is Golden Gale.
            Assert.Equal(new[] { Dragon, "Trident Blast", "Golden Gale" }, play.Game.PowersOn(dragon).Select(p => p.CardController.Card.Title));
            int hands = play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value);
            Do(play, "power Gold Dragon (Dragon Form) 1", "Shadow Hand");
            // Trident Blast takes 3 off the combined HP of the Shadow Hands in play.
            Assert.Equal(hands - 3, play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value));
            NextTurn(play, Phase.UsePower);
            play.Do("power Gold Dragon (Dragon Form) 2");
            int hp = dragon.HitPoints.Value;
            Hit(play, dragon, 1);
            Assert.Equal(hp, dragon.HitPoints);
            // Golden Gale prevents 1 on the first hit only: a hit of 1 leaves HP unchanged, and
            // the next hit of 2 lands in full.
            Assert.Contains("Golden Gale prevents 1", play.Log);
            Hit(play, dragon, 2);
            Assert.Equal(hp - 2, dragon.HitPoints);
        }

        [Fact]
        public void AerialManeuversRedirectsOnlyForTheDragon()
        {
            var play = Game();
            Hand(play, GD, "Aerial Maneuvers", "Natural Talent");
            play.GoTo(GD, Phase.PlayCard).Do("play Gold Dragon Aerial Maneuvers").GoTo(GD, Phase.UsePower).Do("power Aerial Maneuvers");
            Card human = play.Card(GD), dragon = play.Card(Dragon);
            int hp = human.HitPoints.Value;
            // In human form the power sets up nothing: the 2 damage lands on him, the log explains
            // why, and no status effect exists.
            Hit(play, human, 2);
            Assert.Equal(hp - 2, human.HitPoints);
            Assert.Contains("was not a dragon, so Aerial Maneuvers could not redirect", play.Log);
            Assert.Empty(play.Game.StatusEffects);
            NextTurn(play, Phase.PlayCard);
            play.Do("play Gold Dragon Natural Talent").GoTo(GD, Phase.UsePower).Do("power Gold Dragon").Do("power Aerial Maneuvers");
            hp = dragon.HitPoints.Value;
            int hands = play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value);
            // As the dragon, the first hit of 2 is redirected to the picked Shadow Hand, and his
            // HP is unchanged. The second hit below is not redirected and costs him 2.
            Hit(play, dragon, 2, "Shadow Hand");
            Assert.Equal(hp, dragon.HitPoints);
            Assert.Equal(hands - 2, play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value));
            Hit(play, dragon, 2);
            Assert.Equal(hp - 2, dragon.HitPoints);
        }

        [Fact]
        public void DivingSaveTakesHeroDamageForTheTurnInBasicControl()
        {
            var play = Game(zywen: true);
            Hand(play, GD, "Diving Save", "Diving Save");
            Card human = play.Card(GD), zywen = play.Card("Zywen");
            play.GoTo(GD, Phase.PlayCard);
            // "Basic Control" picks the card's mode and "Draw a card" answers the follow-up
            // choice.
            Do(play, "play Gold Dragon Diving Save", "Basic Control", "Draw a card");
            int hp = human.HitPoints.Value, zywenHp = zywen.HitPoints.Value;
            Hit(play, play.InPlay("Anarchist").First(), 1);
            // Damage to a villain target raises no rescue decision.
            Assert.DoesNotContain("RescueTarget", play.Log);
            Hit(play, zywen, 2, "yes");
            Hit(play, zywen, 1);
            // Both hits on Zywen, 2 after a "yes" and then 1, are taken by the human form instead
            // (hp - 3), and Diving Save is no longer in play afterwards.
            Assert.Equal(zywenHp, zywen.HitPoints);
            Assert.Equal(hp - 3, human.HitPoints);
            Assert.Empty(play.InPlay("Diving Save"));
            NextTurn(play, Phase.PlayCard);
            Do(play, "play Gold Dragon Diving Save", "Draw a card");
            Assert.Single(play.InPlay("Diving Save"));
            // Without a "Basic" pick the second Diving Save stays in play, and the log shows Basic
            // Control chosen only once across both plays.
            Assert.Equal(1, play.Log.Split('\n').Count(l => l.StartsWith("Gold Dragon: SelectFunction (Diving Save) -> Basic")));
        }

        [Fact]
        public void InkblotSwitchesByPowerAndIsKnockedBackByThree()
        {
            var play = Game(Inkblot);
            Card human = play.Card(GD), dragon = play.Card(Dragon);
            Assert.IsType<VELRIVEX_GoldDragonInkblotDragonCharacterCardController>(play.Game.FindCardController(dragon));
            Hand(play, GD, "Natural Talent", "Dragonic Regeneration");
            play.GoTo(GD, Phase.PlayCard).Do("play Gold Dragon Natural Talent").GoTo(GD, Phase.UsePower).Do("power Gold Dragon");
            Assert.True(dragon.IsInPlay && human.IsOffToTheSide);
            // The Inkblot dragon switches without filling the time limit pool, which stays at 0.
            Assert.Equal(0, dragon.FindTokenPool("TimeLimitPool").CurrentValue);
            Hit(play, dragon, 2);
            // The dragon's power uses a power on the picked Dragonic Regeneration, and "yes"
            // accepts its optional step. He ends at 30 HP with the card in the trash.
            Do(play, "power Gold Dragon (Dragon Form)", "Dragonic Regeneration", "yes");
            Assert.Contains("Gold Dragon uses a power of Dragonic Regeneration", play.Log);
            Assert.Equal(30, dragon.HitPoints);
            Assert.True(play.Card("Dragonic Regeneration").IsInTrash);
            Hit(play, dragon, 2);
            Assert.True(dragon.IsInPlay);
            // A hit of 2 leaves the Inkblot dragon in place; a hit of 3 knocks him back to human
            // form, which comes back at 25 HP.
            Hit(play, dragon, 3);
            Assert.Contains("Gold Dragon had the dragon knocked out of him!", play.Log);
            Assert.True(human.IsInPlay && dragon.IsOffToTheSide);
            Assert.Equal(25, human.HitPoints);
        }

        [Theory]
        [InlineData(Base)]
        [InlineData(Inkblot)]
        public void HumanPowerThroughAnotherHeroGetsTheLawyers(string deck)
        {
            var play = Game(deck, zywen: true);
            Card human = play.Card(GD);
            TurnTakerController zywen = play.Game.FindTurnTakerController(play.TurnTaker("Zywen"));
            // Builds a human character controller for Gold Dragon's card but under Zywen's turn
            // taker controller, the case where another hero uses his power.
            CardController copy = deck.Contains("Inkblot")
                ? new VELRIVEX_GoldDragonInkblotHumanCharacterCardController(human, zywen)
                : (CardController)new VELRIVEX_GoldDragonHumanCharacterCardController(human, zywen);
            for (int i = 0; i < 3; i++)
                play.Game.ExhaustCoroutine(copy.UsePower(0));
            // Over three uses the "lawyers" line is logged twice and "Please stop" appears. No
            // form switch happens, and the time limit pool stays 0.
            Assert.Equal(2, play.Log.Split('\n').Count(l => l.Contains("my lawyers will be on you")));
            Assert.Contains("\"Please stop,\" says Gold Dragon.", play.Log);
            Assert.True(human.IsInPlay);
            Assert.Equal(0, play.Card(Dragon).FindTokenPool("TimeLimitPool").CurrentValue);
        }

        [Theory]
        [InlineData(Base)]
        [InlineData(Inkblot)]
        public void IncapacitatedHeUsesBothFormsAbilities(string deck)
        {
            var play = Game(deck, zywen: true);
            Card human = play.Card(GD), dragon = play.Card(Dragon), zywen = play.Card("Zywen");
            play.GoTo(GD, Phase.PlayCard);
            Hit(play, human, 40);
            // 40 damage incapacitates both character cards at once, leaves the dragon off to the
            // side and takes the instructions card out of the game.
            Assert.True(human.IsIncapacitated && dragon.IsIncapacitated && dragon.IsOffToTheSide);
            Assert.True(play.Card("Gold Dragon Instructions").IsOutOfGame);
            NextTurn(play, Phase.UseIncapacitatedAbility);
            play.Do("incap Gold Dragon 2");
            // Incapacitated ability 2 makes the dragon card his character card; ability 0 later
            // brings the human card back into play.
            Assert.Equal(dragon, play.TurnTaker(GD).CharacterCard);
            NextTurn(play, Phase.UseIncapacitatedAbility);
            play.Do("incap Gold Dragon 0");
            Assert.True(human.IsInPlay && dragon.IsOffToTheSide);
            int hp = zywen.HitPoints.Value;
            Hit(play, zywen, 6);
            // After ability 0, a hit of 6 on Zywen costs her only 1 HP.
            Assert.Equal(hp - 1, zywen.HitPoints);
        }

        [Fact]
        public void LightningOrbChangesEnergyAndStrikesOnWhenDestroyed()
        {
            var play = Game();
            Hand(play, GD, "Lightning Imbued Orb");
            play.GoTo(GD, Phase.PlayCard).Do("play Gold Dragon Lightning Imbued Orb").GoTo(GD, Phase.UsePower).Do("power Gold Dragon");
            NextTurn(play, Phase.UsePower);
            int hands = play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value);
            // Picks in order: the Shadow Hand for the power, "yes" twice for the orb's optional
            // steps, then a Shadow Hand for the orb's strike. That is 3 + 3 off the Hands'
            // combined HP, and the orb leaves play.
            Do(play, "power Gold Dragon (Dragon Form)", "Shadow Hand", "yes", "yes", "Shadow Hand");
            Assert.Equal(hands - 3 - 3, play.InPlay("Shadow Hand").Sum(c => c.HitPoints.Value));
            Assert.Empty(play.InPlay("Lightning Imbued Orb"));
        }

        [Fact]
        public void AnOrbWorksFromTheDamageThatFiredItEachTime()
        {
            var play = Game();
            Card nocturna = play.TurnTaker("La Nocturna").CharacterCard;
            Hand(play, GD, "Lightning Imbued Orb");
            play.GoTo(GD, Phase.PlayCard).Do("play Gold Dragon Lightning Imbued Orb").GoTo(GD, Phase.UsePower).Do("power Gold Dragon");
            NextTurn(play, Phase.UsePower);
            // The first time, "no" declines the orb's last step, so the orb stays for the next
            // turn.
            Do(play, "power Gold Dragon (Dragon Form)", "La Nocturna", "yes", "no");
            NextTurn(play, Phase.UsePower);
            int hp = nocturna.HitPoints.Value;
            Do(play, "power Gold Dragon (Dragon Form)", "Shadow Hand", "yes", "yes", "La Nocturna");
            Assert.Empty(play.InPlay("Lightning Imbued Orb"));
            // In the next turn the orb strikes La Nocturna for 2 and then leaves play.
            Assert.Equal(hp - 2, nocturna.HitPoints);
        }
    }
}
