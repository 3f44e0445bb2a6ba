using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using RalvoLia.Example;

namespace RalvoLia.Tests
{
    // A game set up as the example sets it up; the player's commands and answers are given as lines.
    public class Play
    {
        private readonly StringWriter _log = new StringWriter();
        private readonly Queue<string> _answers = new Queue<string>();

        /// <summary>
        /// A fixed seed makes each game, and so each log, repeat exactly.
        /// </summary>
        public Play(params string[] decks) : this(1, decks)
        {
        }

        public Play(int seed, params string[] decks)
        {
            Game = new GameController(decks, seed);
            Table = new Table(Game, new AnswerReader(_answers), _log);
        }

        public GameController Game { get; }
        public Table Table { get; }
        public string Log => _log.ToString();

        public Play Start()
        {
            Game.StartGame();
            return this;
        }

        // Runs a command as a player types it; the answers are given to the decisions it asks, in order.
        public Play Do(string command, params string[] answers)
        {
            foreach (string answer in answers)
                _answers.Enqueue(answer);
            Table.Run(command);
            return this;
        }

        public HeroTurnTakerController Hero(string name) => Game.TurnTakerControllers.OfType<HeroTurnTakerController>().First(h => h.TurnTaker.Name == name);
        public TurnTaker TurnTaker(string name) => Game.Game.TurnTakers.First(t => t.Name == name);
        public Card Card(string title) => Game.Game.AllCards.First(c => c.Title == title);
        public IEnumerable<Card> InPlay(string title) => Game.Game.AllCards.Where(c => c.Title == title && c.IsInPlay);

        // Goes on to the phase of that turn taker.
        public Play GoTo(string turnTaker, Phase phase)
        {
            // Does nothing if already there; after 100 phases it stops wherever the game is,
            // without failing.
            for (int i = 0; i < 100 && !(Game.ActiveTurnTaker?.Name == turnTaker && Game.ActiveTurnPhase?.Phase == phase); i++)
                Game.NextPhase();
            return this;
        }

        private class AnswerReader : TextReader
        {
            private readonly Queue<string> _answers;
            public AnswerReader(Queue<string> answers) => _answers = answers;
            /// <summary>
            /// Null is the usual end-of-input from ReadLine when no answer is left.
            /// </summary>
            public override string ReadLine() => _answers.Count > 0 ? _answers.Dequeue() : null;
        }
    }
}
