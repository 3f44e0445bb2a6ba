// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the start of the game, turns and phases,
// powers, activated and incapacitated abilities, and what the host (a player) does in a phase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public partial class GameController
    {
        private readonly List<Tuple<Card, int>> _powersUsedThisTurn = new List<Tuple<Card, int>>();
        private readonly Dictionary<Phase, int> _extraActionsThisTurn = new Dictionary<Phase, int>();
        private int _turnTakerIndex;
        private List<Phase> _phases = new List<Phase>();
        private int _phaseIndex;

        // ---- Start of game ----
        // Sets the game up; the first turn begins with the first NextPhase.
        public void StartGame()
        {
            foreach (TurnTaker tt in Game.TurnTakers)
            {
                tt.Deck.Shuffle(Game.RNG);
                foreach (Location sub in tt.SubDecks)
                    sub.Shuffle(Game.RNG);
            }
            foreach (CardController cc in _cardControllers.Values.ToList())
            {
                cc.AddingStartOfGameTriggers = true;
                cc.AddStartOfGameTriggers();
                cc.AddingStartOfGameTriggers = false;
            }
            foreach (Card card in Game.AllCards.Where(c => c.IsInPlayAndHasGameText).ToList())
                AddCardTriggers(FindCardController(card));
            foreach (TurnTakerController ttc in TurnTakerControllers)
                ExhaustCoroutine(ttc.StartGame());
            foreach (HeroTurnTaker hero in Game.HeroTurnTakers)
                for (int i = 0; i < 4; i++)
                    DrawCardNow(hero, false, null, null);
            Say("The game is set up; the first round begins with " + Game.TurnTakers[0].Name + "'s turn.");
        }

        // ---- Turns and phases ----
        private TurnTaker TurnTakerInTurn => Game.TurnTakers[_turnTakerIndex];

        private static List<Phase> PhasesOf(TurnTaker tt)
        {
            if (!tt.IsHero)
                return new List<Phase> { Phase.Start, Phase.PlayCard, Phase.End };
            if (tt.IsIncapacitated)
                return new List<Phase> { Phase.Start, Phase.UseIncapacitatedAbility, Phase.End };
            return new List<Phase> { Phase.Start, Phase.PlayCard, Phase.UsePower, Phase.DrawCard, Phase.End };
        }

        private static bool WaitsForPlayer(TurnPhase phase) => phase.TurnTaker.IsHero && (phase.IsPlayCard || phase.IsUsePower || phase.Phase == Phase.UseIncapacitatedAbility);

        private void BeginTurn()
        {
            _phases = PhasesOf(TurnTakerInTurn);
            _phaseIndex = 0;
            _powersUsedThisTurn.Clear();
            _extraActionsThisTurn.Clear();
            EnterPhase(_phases[0]);
        }

        // Ends the current phase: the game goes on (villain and environment turns run by themselves) to the next phase where a hero acts.
        public void NextPhase()
        {
            if (Game.IsGameOver)
                return;
            if (Game.ActiveTurnPhase == null)
            {
                Game.Round = 1;
                Game.TurnIndex = 0;
                _turnTakerIndex = 0;
                BeginTurn();
            }
            else
                AdvanceOnePhase();
            RunUntilPlayerActs();
        }

        private void AdvanceOnePhase()
        {
            _phaseIndex++;
            // A hero incapacitated during their turn plays, uses powers and draws no more this turn.
            while (_phaseIndex < _phases.Count - 1 && TurnTakerInTurn.IsIncapacitated && _phases[_phaseIndex] != Phase.UseIncapacitatedAbility)
                _phaseIndex++;
            if (_phaseIndex >= _phases.Count)
            {
                _turnTakerIndex = (_turnTakerIndex + 1) % Game.TurnTakers.Count;
                if (_turnTakerIndex == 0)
                    Game.Round++;
                Game.TurnIndex++;
                BeginTurn();
            }
            else
                EnterPhase(_phases[_phaseIndex]);
        }

        private void RunUntilPlayerActs()
        {
            while (!Game.IsGameOver && !WaitsForPlayer(Game.ActiveTurnPhase))
                AdvanceOnePhase();
        }

        private void EnterPhase(Phase phase)
        {
            TurnTaker tt = TurnTakerInTurn;
            TurnPhase from = Game.ActiveTurnPhase;
            var to = new TurnPhase(tt, phase) { PhaseActionCount = phase == Phase.Start || phase == Phase.End ? 0 : 1 };
            if (_extraActionsThisTurn.TryGetValue(phase, out int extra))
                to.PhaseActionCount += extra;
            Game.ActiveTurnTaker = tt;
            Game.ActiveTurnPhase = to;
            Say("== Round " + Game.Round + ", " + tt.Name + ": " + PhaseName(phase) + " ==");
            if (phase == Phase.Start)
                ExpireStatusEffects(e => e.StartOfNextTurnOf == tt && e.CreatedTurnIndex < Game.TurnIndex);
            Do(new PhaseChangeAction(null, from, to), () => { });
            TurnTakerController ttc = FindTurnTakerController(tt);
            if (phase == Phase.PlayCard && !tt.IsHero)
                ExhaustCoroutine(PlayTopCardOfLocation(ttc, tt.Deck, false, to.PhaseActionCount));
            else if (phase == Phase.DrawCard)
                for (int i = 0; i < to.PhaseActionCount; i++)
                    DrawCardNow(tt.ToHero(), false, null, null);
            else if (phase == Phase.End)
                ExpireStatusEffects(e => e.EndOfThisTurn || (e.EndOfNextTurnOf == tt && e.CreatedTurnIndex < Game.TurnIndex));
        }

        private static string PhaseName(Phase phase)
        {
            switch (phase)
            {
                case Phase.Start: return "start of turn";
                case Phase.PlayCard: return "play phase";
                case Phase.UsePower: return "power phase";
                case Phase.DrawCard: return "draw phase";
                case Phase.UseIncapacitatedAbility: return "incapacitated ability";
                default: return "end of turn";
            }
        }

        internal IEnumerator ChangePhaseActionCount(TurnPhase phase, int number)
        {
            phase.PhaseActionCount += number;
            Say(phase.TurnTaker.Name + " may now take " + phase.ActionsLeft + " more action(s) in this " + PhaseName(phase.Phase) + ".");
            yield break;
        }

        public IEnumerator ReducePhaseActionCount(TurnPhase phase, int number, CardSource cardSource = null) => ChangePhaseActionCount(phase, -number);

        internal IEnumerator AdditionalPhaseActionThisTurn(TurnTaker turnTaker, Phase phase, int number)
        {
            if (turnTaker != ActiveTurnTaker)
                yield break;
            if (ActiveTurnPhase.Phase == phase)
                ExhaustCoroutine(ChangePhaseActionCount(ActiveTurnPhase, number));
            else if (_phases.IndexOf(phase) > _phaseIndex)
                _extraActionsThisTurn[phase] = (_extraActionsThisTurn.TryGetValue(phase, out int n) ? n : 0) + number;
        }

        // ---- Powers ----
        // The powers on a card in play: those printed on it, and those other cards give a hero character card.
        public IEnumerable<Power> GetAllPowersForCardController(CardController cardController, List<Card> x1 = null, bool x2 = false)
        {
            Card card = cardController.Card;
            var powers = new List<Power>();
            if (!card.IsInPlayAndHasGameText || card.IsIncapacitated || !(card.Owner is HeroTurnTaker))
                return powers;
            HeroTurnTakerController owner = cardController.HeroTurnTakerController;
            var texts = card.Definition.Powers ?? new List<string>();
            for (int i = 0; i < texts.Count; i++)
                powers.Add(new Power(owner, cardController, texts[i], null, i, null, cardController.GetCardSource()));
            if (card.IsHeroCharacterCard)
                foreach (CardController contributor in _cardControllers.Values.Where(c => c.IsPowerContributor && c.Card.IsInPlayAndHasGameText).ToList())
                    powers.AddRange(contributor.AskIfContributesPowersToCardController(cardController) ?? Enumerable.Empty<Power>());
            return powers;
        }

        private static bool SamePower(Power a, Power b) => a.CardController == b.CardController && a.Index == b.Index;

        public bool WasUsedThisTurn(Power power) => _powersUsedThisTurn.Contains(Tuple.Create(power.CardController.Card, power.Index));

        public IEnumerable<Power> GetUsablePowersThisTurn(HeroTurnTakerController hero, bool x1 = false, bool x2 = false, bool x3 = false, bool x4 = false)
        {
            if (hero == null || hero.IsIncapacitated)
                return new List<Power>();
            return hero.TurnTaker.AllCards.Where(c => c.IsInPlayAndHasGameText).SelectMany(c => GetAllPowersForCardController(FindCardController(c))).Where(p => !WasUsedThisTurn(p)).ToList();
        }

        /// <summary>
        /// In this stub only incapacitation stops a hero from using powers. In the game, card
        /// effects can also forbid heroes from using powers, and this check does not look at them.
        /// </summary>
        public bool CanUsePowers(HeroTurnTakerController hero, CardSource cardSource = null, bool x2 = false) => hero != null && !hero.IsIncapacitated;

        internal UsePowerAction UsePowerNow(Power power, HeroTurnTakerController hero, List<UsePowerAction> storedResults)
        {
            var action = new UsePowerAction(power.CardSource, power, hero);
            storedResults?.Add(action);
            _powersUsedThisTurn.Add(Tuple.Create(power.CardController.Card, power.Index));
            Do(action, () =>
            {
                CardController cc = power.CardController;
                Say(hero?.TurnTaker.Name + " uses a power of " + cc.Card.Title + ": " + power.Description);
                Game.Journal.Record(new UsePowerJournalEntry { CardWithPower = cc.Card, PowerIndex = power.Index, PowerUser = hero?.TurnTaker });
                Power saved = cc.CurrentPower;
                cc.CurrentPower = power;
                try
                {
                    ExhaustCoroutine(power.Coroutine ?? cc.UsePower(power.Index));
                }
                finally
                {
                    cc.CurrentPower = saved;
                }
            });
            return action;
        }

        public IEnumerator UsePowerOnCard(HeroTurnTakerController hero, Card card, int index, CardSource cardSource)
        {
            Power power = GetAllPowersForCardController(FindCardController(card)).ElementAtOrDefault(index);
            if (power != null)
                UsePowerNow(power, hero, null);
            yield break;
        }

        // ---- Activated abilities ----
        public IEnumerator ActivateAbility(ActivatableAbility ability, CardSource cardSource)
        {
            var action = new ActivateAbilityAction(cardSource, ability);
            Do(action, () =>
            {
                Game.Journal.Record(new ActivateAbilityJournalEntry { Card = ability.CardController.Card, AbilityKey = ability.AbilityKey });
                Say(ability.CardController.Card.Title + " activates its " + ability.AbilityKey + " text: " + ability.Description);
                ExhaustCoroutine(ability.CardController.ActivateAbility(ability.AbilityKey));
            });
            yield break;
        }

        // ---- What a player does in a phase ----
        private bool Refuse(string why)
        {
            Say(why);
            return false;
        }

        // In that hero's play phase, plays a card from their hand.
        public bool PlayCardFromHand(HeroTurnTakerController hero, Card card)
        {
            TurnPhase phase = ActiveTurnPhase;
            if (Game.IsGameOver || phase == null || phase.TurnTaker != hero.TurnTaker || !phase.IsPlayCard)
                return Refuse("It is not " + hero.TurnTaker.Name + "'s play phase.");
            if (phase.ActionsLeft <= 0)
                return Refuse(hero.TurnTaker.Name + " may not play more cards this phase.");
            if (card.Location != hero.HeroTurnTaker.Hand)
                return Refuse(card.Title + " is not in " + hero.TurnTaker.Name + "'s hand.");
            phase.ActionsTaken++;
            PlayCardNow(hero, card, false, false, null, hero.TurnTaker, null, null);
            return true;
        }

        public IEnumerable<Power> PowersOn(Card card) => GetAllPowersForCardController(FindCardController(card));

        // In that hero's power phase, uses power n (from 0) of one of their cards.
        public bool UsePowerInPhase(Card card, int index)
        {
            TurnPhase phase = ActiveTurnPhase;
            HeroTurnTakerController hero = FindTurnTakerController(card.Owner)?.ToHero();
            if (Game.IsGameOver || hero == null || phase == null || phase.TurnTaker != hero.TurnTaker || !phase.IsUsePower)
                return Refuse("It is not the power phase of " + card.Owner.Name + ".");
            if (phase.ActionsLeft <= 0)
                return Refuse(hero.TurnTaker.Name + " may not use more powers this phase.");
            Power power = PowersOn(card).ElementAtOrDefault(index);
            if (power == null)
                return Refuse(card.Title + " has no power " + index + " to use now.");
            if (WasUsedThisTurn(power))
                return Refuse("That power was already used this turn.");
            phase.ActionsTaken++;
            UsePowerNow(power, hero, null);
            return true;
        }

        // In an incapacitated hero's turn, uses one of their incapacitated abilities.
        public bool UseIncapacitatedAbility(HeroTurnTakerController hero, int index)
        {
            TurnPhase phase = ActiveTurnPhase;
            if (Game.IsGameOver || phase == null || phase.TurnTaker != hero.TurnTaker || phase.Phase != Phase.UseIncapacitatedAbility)
                return Refuse(hero.TurnTaker.Name + " cannot use an incapacitated ability now.");
            if (phase.ActionsLeft <= 0)
                return Refuse(hero.TurnTaker.Name + " already used an incapacitated ability this turn.");
            Card card = hero.TurnTaker.CharacterCard;
            int count = card.Definition.IncapacitatedAbilities?.Count ?? 0;
            if (index < 0 || index >= count)
                return Refuse(card.Title + " has no incapacitated ability " + index + ".");
            phase.ActionsTaken++;
            Game.Journal.Record(new UseIncapacitatedAbilityJournalEntry { CardWithAbility = card, AbilityIndex = index });
            Say(hero.TurnTaker.Name + " uses incapacitated ability " + index + ": " + card.Definition.IncapacitatedAbilities[index]);
            ExhaustCoroutine(((HeroCharacterCardController)FindCardController(card)).UseIncapacitatedAbility(index));
            return true;
        }
    }
}
