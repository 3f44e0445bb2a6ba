// The game's part for the RalvoLia mod: starts a game from the mod's decks and lets a player act, one command a line.
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int seed = 1;
            var decks = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length)
                    seed = int.Parse(args[++i]);
                else
                    decks.Add(args[i]);
            }
            if (decks.Count == 0)
            {
                Console.WriteLine("usage: [--seed N] RalvoLia.LaNocturna <hero deck>... RalvoLia.AlesiaCircus");
                return 1;
            }
            var game = new GameController(decks, seed);
            // The table is built before StartGame, so the game's output and decision hook already
            // point at it when the game starts.
            var table = new Table(game, Console.In, Console.Out);
            game.StartGame();
            table.Print();
            string line;
            // The loop runs until the game is over or input ends; ReadLine gives null at end of
            // input.
            while (!game.Game.IsGameOver && (line = Console.ReadLine()) != null)
            {
                // Blank lines must not reach Run, which reads words[0] and so needs at least one
                // word.
                if (line.Trim().Length == 0)
                    continue;
                // Echoing each command keeps the transcript readable when commands come from a
                // file.
                Console.WriteLine("> " + line.Trim());
                table.Run(line.Trim());
                table.Print();
            }
            return 0;
        }
    }

    // Shows the game and carries out the player's commands; answers the game's decisions from the same input.
    public class Table
    {
        private readonly GameController _game;
        private readonly System.IO.TextReader _in;
        private readonly System.IO.TextWriter _out;

        /// <summary>
        /// Points the game's output, the static log output and the decision hook at this table, so
        /// the last table built receives all three. Ask then reads from the same reader as the
        /// command loop in Main, and decisions take their answers from the next input lines.
        /// </summary>
        public Table(GameController game, System.IO.TextReader input, System.IO.TextWriter output)
        {
            _game = game;
            _in = input;
            _out = output;
            game.Output = output.WriteLine;
            Handelabra.Log.Output = output.WriteLine;
            game.DecisionHook = Ask;
        }

        /// <summary>
        /// Lists the choices numbered from 0, then reads lines until one answer is valid. "no" in
        /// any case is accepted only for an optional decision and gives null, and an integer in
        /// range gives its index. With choices A and B, " 1 " gives 1, while "2", or "no" on a
        /// required decision, prints the hint and asks again. At end of input it answers 0, the
        /// first choice.
        /// </summary>
        private int? Ask(Decision decision)
        {
            _out.WriteLine(decision.Prompt + (decision.IsOptional ? " (or no)" : ""));
            for (int i = 0; i < decision.ChoiceTexts.Count; i++)
                _out.WriteLine("  " + i + ": " + decision.ChoiceTexts[i]);
            while (true)
            {
                string answer = _in.ReadLine();
                if (answer == null)
                    return 0;
                answer = answer.Trim();
                _out.WriteLine("> " + answer);
                if (decision.IsOptional && answer.Equals("no", StringComparison.OrdinalIgnoreCase))
                    return null;
                if (int.TryParse(answer, out int index) && index >= 0 && index < decision.ChoiceTexts.Count)
                    return index;
                _out.WriteLine("Answer with a number" + (decision.IsOptional ? " or no." : "."));
            }
        }

        public void Run(string line)
        {
            // Splitting drops repeated spaces. rest is every word after the command, joined with
            // single spaces, so "play  X   Y" gives rest "X Y".
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0].ToLowerInvariant())
            {
                case "next":
                    _game.NextPhase();
                    break;
                case "play":
                    // The card is looked up only in that hero's hand. The helpers print their own
                    // message when a lookup fails, so nothing more is written here.
                    if (SplitHero(rest, out HeroTurnTakerController hero, out string cardName))
                    {
                        Card card = FindCard(cardName, hero.HeroTurnTaker.Hand.Cards);
                        if (card != null)
                            _game.PlayCardFromHand(hero, card);
                    }
                    break;
                case "power":
                    {
                        int index = 0;
                        // A final word that parses as a number is taken as the power index only
                        // when a card name comes before it. "power Big Gun 1" uses index 1 of Big
                        // Gun, while "power Big Gun" uses index 0.
                        if (words.Length > 2 && int.TryParse(words.Last(), out int n))
                        {
                            index = n;
                            rest = string.Join(" ", words.Skip(1).Take(words.Length - 2));
                        }
                        // Of the cards of that name, one whose power n can still be used this turn comes first.
                        Card card = FindCard(rest, _game.Game.AllCards.Where(c => c.IsInPlayAndHasGameText).OrderBy(c => _game.PowersOn(c).ElementAtOrDefault(index) is Power p && !_game.WasUsedThisTurn(p) ? 0 : 1));
                        if (card != null)
                            _game.UsePowerInPhase(card, index);
                        break;
                    }
                case "incap":
                    // This needs a hero name followed by a trailing number. The number is passed
                    // on as given, with no range check here.
                    if (words.Length > 2 && int.TryParse(words.Last(), out int ability) && FindHero(string.Join(" ", words.Skip(1).Take(words.Length - 2)), out HeroTurnTakerController incapacitated))
                        _game.UseIncapacitatedAbility(incapacitated, ability);
                    else
                        _out.WriteLine("usage: incap <hero> <n>");
                    break;
                case "top":
                    {
                        // Candidates are cards that are not in play, not out of the game, not set
                        // aside and not character cards. The sort picks, in order, a deck card
                        // that is not on top, then the current top card, then a trash card, then a
                        // card anywhere else. So with one copy on top and another deeper in the
                        // deck, the deeper copy is moved.
                        Card card = FindCard(rest, _game.Game.AllCards.Where(c => !c.IsInPlay && !c.IsOutOfGame && !c.IsOffToTheSide && !c.IsCharacter).OrderBy(c => c.IsInDeck ? (c.Location.TopCard == c ? 1 : 0) : c.IsInTrash ? 2 : 3));
                        if (card != null)
                            _game.PutOnTopOfDeck(card);
                        break;
                    }
                case "draw":
                    if (FindHero(rest, out HeroTurnTakerController drawer))
                        _game.ExhaustCoroutine(_game.DrawCard(drawer.HeroTurnTaker));
                    break;
                default:
                    _out.WriteLine("Commands: play <hero> <card>, power <card> [n], incap <hero> <n>, next, top <card>, draw <hero>");
                    break;
            }
        }

        /// <summary>
        /// Matching is exact after trimming and ignores case, against any of the given strings.
        /// Null candidates, such as a card with no promo identifier, are skipped.
        /// </summary>
        private static bool Named(string name, params string[] names) => names.Any(n => n != null && string.Equals(n, name.Trim(), StringComparison.OrdinalIgnoreCase));

        private bool FindHero(string name, out HeroTurnTakerController hero)
        {
            // A hero matches by name, by full identifier, or by the part of the identifier after
            // its first dot, so "Mod.Hero" also matches "hero". With no dot, IndexOf gives -1, so
            // the whole identifier is used. The first match in controller order wins.
            hero = _game.TurnTakerControllers.OfType<HeroTurnTakerController>().FirstOrDefault(h =>
                Named(name, h.TurnTaker.Name, h.TurnTaker.Identifier, h.TurnTaker.Identifier.Substring(h.TurnTaker.Identifier.IndexOf('.') + 1)));
            if (hero == null)
                _out.WriteLine("No hero named " + name + ".");
            return hero != null;
        }

        // "<hero> <card>": the hero is the longest leading part of the words that names one.
        private bool SplitHero(string text, out HeroTurnTakerController hero, out string rest)
        {
            string[] words = text.Split(' ');
            // Prefixes are tried from all words but the last down to the first word alone, so at
            // least one word is always left for the card. For example, "Big Hero Card" tries "Big
            // Hero" and then "Big". A single word never enters the loop and gives the usage
            // message.
            for (int i = words.Length - 1; i >= 1; i--)
            {
                string name = string.Join(" ", words.Take(i));
                hero = _game.TurnTakerControllers.OfType<HeroTurnTakerController>().FirstOrDefault(h =>
                    Named(name, h.TurnTaker.Name, h.TurnTaker.Identifier, h.TurnTaker.Identifier.Substring(h.TurnTaker.Identifier.IndexOf('.') + 1)));
                if (hero != null)
                {
                    rest = string.Join(" ", words.Skip(i));
                    return true;
                }
            }
            _out.WriteLine("usage: play <hero> <card>");
            hero = null;
            rest = null;
            return false;
        }

        private Card FindCard(string name, IEnumerable<Card> cards)
        {
            // The first matching card in the given order is returned, which is why callers sort
            // their candidates before calling this.
            Card card = cards.FirstOrDefault(c => Named(name, c.Identifier, c.PromoIdentifier, c.Title));
            if (card == null)
                _out.WriteLine("No card named " + name + " there.");
            return card;
        }

        /// <summary>
        /// For each turn taker, this writes every card in its play area, with the cards next to and
        /// under it and its special strings flattened to one line each. It then writes the hand for
        /// heroes, the deck size, the trash titles and each sub-deck with its trash. Last come the
        /// status effects and either the result or whose phase it is.
        /// </summary>
        public void Print()
        {
            Game game = _game.Game;
            _out.WriteLine("---------------- table ----------------");
            foreach (TurnTaker tt in game.TurnTakers)
            {
                // A turn taker that is neither hero nor villain is labelled environment.
                _out.WriteLine((tt.IsHero ? "[Hero] " : tt.IsVillain ? "[Villain] " : "[Environment] ") + tt.Name + (tt.IsIncapacitated ? " (incapacitated)" : ""));
                foreach (Card card in tt.PlayArea.Cards)
                {
                    _out.WriteLine("  " + Describe(card));
                    foreach (Card next in card.NextToLocation.Cards)
                        _out.WriteLine("    next to it: " + Describe(next));
                    foreach (Card under in card.UnderLocation.Cards)
                        _out.WriteLine("    under it: " + under.Title);
                    foreach (string text in _game.FindCardController(card).SpecialStringMaker.GetSpecialStrings())
                        _out.WriteLine("    * " + text.Replace(Environment.NewLine, "; "));
                }
                if (tt is HeroTurnTaker hero)
                    _out.WriteLine("  Hand: " + string.Join(", ", hero.Hand.Cards.Select(c => c.Title)));
                _out.WriteLine("  Deck: " + tt.Deck.NumberOfCards + ", trash: " + string.Join(", ", tt.Trash.Cards.Select(c => c.Title))
                    + string.Concat(tt.SubDecks.Select(s => "; " + s.GetFriendlyName() + ": " + s.NumberOfCards + ", " + s.Trash.GetFriendlyName() + ": " + s.Trash.NumberOfCards)));
            }
            foreach (StatusEffect effect in _game.StatusEffects)
                _out.WriteLine("Effect: " + effect.Description);
            // No active phase means the first round has not begun yet.
            TurnPhase phase = game.ActiveTurnPhase;
            if (game.IsGameOver)
                _out.WriteLine("Game over: " + game.EndingResult);
            else if (phase != null)
                _out.WriteLine("Now: " + phase.TurnTaker.Name + ", " + phase.Phase + " (" + phase.ActionsLeft + " left)");
            else
                _out.WriteLine("Now: set up; next starts the first round.");
            _out.WriteLine("---------------------------------------");
        }

        private static string Describe(Card card)
        {
            string text = card.Title;
            // Incapacitation is checked first, so an incapacitated character card shows only that
            // tag even when it is flipped.
            if (card.IsCharacter && card.IsIncapacitated)
                text += " (incapacitated)";
            else if (card.IsFlipped && card.IsCharacter)
                text += " (flipped)";
            if (card.IsTarget)
                text += " " + card.HitPoints + "/" + card.MaximumHitPoints + " HP";
            // Each token pool is shown through its own string form.
            foreach (TokenPool pool in card.TokenPools)
                text += " [" + pool + "]";
            return text;
        }
    }
}
