/*
 * Destroys environment cards and, while Club is active, protects this card's own play from being
 * stopped. Play destroys a non-target environment card and, with Spade, an environment or ongoing
 * card. Two start-of-game triggers back the Club rule. One answers card-sourced cancellations of
 * playing this card. The other watches this hero's phase changes: when a play phase begins with
 * the card in hand and playing blocked, the player is offered a play anyway.
 * AskIfCardMayPreventAction adds a further check by refusing play prevention outright.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_EscapeArtistCardController : SuitUserCardController
    {

        public VELRIVEX_EscapeArtistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        protected override List<string> SuitsUsed => new List<string>() { SPADE, CLUB };

        public override void AddStartOfGameTriggers()
        {
            // Fires only while Club is active, only for cancellations that come from a card, and
            // only when the cancelled action is a PlayCardAction for this very card;
            // CancelResponse runs before the cancellation resolves.
            AddTrigger<CancelAction>((CancelAction c) => HasClub && c.CardSource != null && c.ActionToCancel is PlayCardAction && ((PlayCardAction)c.ActionToCancel).CardToPlay == Card, CancelResponse, TriggerType.Hidden, TriggerTiming.Before);

            AddPhaseChangeTrigger((TurnTaker tt) => tt == TurnTaker, (Phase p) => true
                , CheckPhaseChange, PlayEscapeArtistAnyway, new TriggerType[] { TriggerType.PlayCard }, TriggerTiming.Before, false);
        }

        public override bool AskIfCardMayPreventAction<T>(TurnTakerController ttc, CardController preventer)
        {
            // Returns false only for PlayCardAction while Club is active; every other action type,
            // or any action without Club, may still be prevented.
            return !HasClub || typeof(T) != typeof(PlayCardAction);
        }

        private bool HasPlayedEscapeArtistThisTurn()
        {
            // The match is by Identifier, so a play of any card with this card's identifier this
            // turn counts.
            return Journal.PlayCardEntriesThisTurn().Any((PlayCardJournalEntry entry) => entry.CardPlayed.Identifier == Card.Identifier);
        }

        private bool CheckPhaseChange(PhaseChangeAction pca)
        {
            // All conditions must hold: the card is in hand, it hasn't been played this turn, the
            // upcoming phase is a play phase, something blocks playing cards, playing from hand or
            // this card specifically, and Club is active.
            return Card.IsInLocation(HeroTurnTaker.Hand) &&
                !HasPlayedEscapeArtistThisTurn() &&
                pca.ToPhase.IsPlayCard &&
                (!CanPlayCards(DecisionMaker) ||
                !CanPlayCardsFromHand(DecisionMaker) ||
                !AskIfCardCanBePlayed(this))
                && HasClub;
        }

        private IEnumerator PlayEscapeArtistAnyway(PhaseChangeAction arg)
        {
            IEnumerator showMessage = GameController.SendMessageAction($"Escape Artist can be played regardless of other effects.", Priority.High, GetCardSource(), null, true);
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(showMessage);
            else GameController.ExhaustCoroutine(showMessage);

            List<YesNoCardDecision> yesNoCardDecisions = new List<YesNoCardDecision>();
            IEnumerator askToPlay = GameController.MakeYesNoCardDecision(DecisionMaker, SelectionType.PlayCard, Card, null, yesNoCardDecisions, null, GetCardSource());
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(askToPlay);
            else GameController.ExhaustCoroutine(askToPlay);

            // Only a yes answer plays the card; otherwise the phase starts as usual.
            if (yesNoCardDecisions.FirstOrDefault().Answer == true)
            {
                // The card is played directly from the trigger, bypassing the block, and the
                // phase's remaining play count is then lowered by 1.
                IEnumerator playCard = GameController.PlayCard(DecisionMaker, Card, false, null, false, null, null, false, null, null);
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(playCard);
                else GameController.ExhaustCoroutine(playCard);

                //Still count as a play.
                IEnumerator reducePlays = GameController.ReducePhaseActionCount(arg.ToPhase, 1, GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(reducePlays);
                else GameController.ExhaustCoroutine(reducePlays);
            }
        }

        /// <summary>
        /// Both destructions are optional, and the Spade one may take any environment card, targets
        /// included, or any ongoing card.
        /// </summary>
        public override IEnumerator Play()
        {
            //Destroy any non-target environment.
            IEnumerator destroyNonTargetEnvironment = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment && !c.IsTarget, null), true, null, Card, GetCardSource());
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(destroyNonTargetEnvironment);
            else GameController.ExhaustCoroutine(destroyNonTargetEnvironment);

            if (HasSpade)
            {
                //Destroy an environment or ongoing card.
                IEnumerator destroyEnvironmentOrOngoing = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((Card c) => c.IsEnvironment || c.IsOngoing, null), true, null, Card, GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(destroyEnvironmentOrOngoing);
                else GameController.ExhaustCoroutine(destroyEnvironmentOrOngoing);
            }
        }
    }
}
