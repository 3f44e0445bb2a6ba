/*
 * Lets another hero act through this card. Without Diamond, a hero other than the decision maker
 * uses a power. With Diamond, the player picks another hero, who gets up to two rounds, each a
 * choice between playing a card from hand and using a power. The playedCard and usedPower flags
 * are shared by the option lambdas and the loop. They let each option be taken at most once, so
 * the hero can do one of each but never the same thing twice. Declining, or having nothing
 * available, ends the loop early.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{

    class VELRIVEX_LovelyAssistantCardController : SuitUserCardController
    {

        public VELRIVEX_LovelyAssistantCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        protected override List<string> SuitsUsed => new List<string>() { DIAMOND };

        public override IEnumerator Play()
        {
            if (HasDiamond)
            {
                List<SelectTurnTakerDecision> selectPlayerDecisions = new List<SelectTurnTakerDecision>();

                // The criteria exclude the decision maker's own turn taker, so only other heroes
                // can be picked.
                IEnumerator selectPlayer = GameController.SelectHeroTurnTaker(DecisionMaker, SelectionType.RevealCards, false, false
                    , selectPlayerDecisions, new LinqTurnTakerCriteria((TurnTaker tt) => tt != DecisionMaker.TurnTaker), cardSource: GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(selectPlayer);
                else GameController.ExhaustCoroutine(selectPlayer);

                // With no hero selected, the Diamond branch does nothing more.
                if (selectPlayerDecisions.Any())
                {
                    TurnTaker assistant = selectPlayerDecisions.FirstOrDefault().SelectedTurnTaker;
                    HeroTurnTakerController assistantTTC = GameController.FindHeroTurnTakerController(selectPlayerDecisions.FirstOrDefault().SelectedTurnTaker.ToHero());

                    bool playedCard = false;
                    bool usedPower = false;
                    List<SelectFunctionDecision> storedFunction = new List<SelectFunctionDecision>();

                    // Builds the text shown when neither option can be taken; it is invoked once
                    // per round while the decision is being built.
                    Func<string> getNoFunctionString = delegate
                    {
                        List<string> assistantFailedToDos = new List<string>();
                        if (!usedPower && (!GameController.CanUsePowers(assistantTTC, GetCardSource(), true) || GameController.GetUsablePowersThisTurn(assistantTTC, true, false, true, true).Count() < 1)) assistantFailedToDos.Add("use a power");
                        if (!playedCard && !CanPlayCardsFromHand(assistantTTC)) assistantFailedToDos.Add("play a card");
                        return $"{assistant.Name} cannot play a card or use a power.";
                    };

                    // Two rounds: for example, using a power in round one sets usedPower, so only
                    // the card play is enabled in round two.
                    for (var things = 0; things < 2; things++)
                    {

                        // Each Function's last argument decides if it is offered. A card play
                        // needs no earlier play this round and the ability to play from hand. A
                        // power needs no earlier power, permission to use powers and at least one
                        // usable power this turn.
                        SelectFunctionDecision selectFunction = new SelectFunctionDecision(GameController, assistantTTC
                            , new List<Function>()
                            {
                                new Function(assistantTTC, "Play a Card", SelectionType.PlayCard
                                    , () => SelectAndPlayCardFromHand(assistantTTC, false, null, null, false, false, true, null)
                                        , !playedCard && CanPlayCardsFromHand(assistantTTC)),

                                new Function(assistantTTC, "Use a Power", SelectionType.UsePower, () => GameController.SelectAndUsePower(assistantTTC, false, null, 1, true, null, false, false, true, true, null, false, false, GetCardSource(cardCriteria: null)), !usedPower && GameController.CanUsePowers(assistantTTC, GetCardSource(), true) && GameController.GetUsablePowersThisTurn(assistantTTC, true, false, true, true).Count() > 0)
                            }, true, null, getNoFunctionString.Invoke()
                            , null, GetCardSource());

                        // storedFunction is shared across both rounds; GetSelectedFunction reads
                        // the choice from it after each round.
                        IEnumerator choosePlayOrPower = GameController.SelectAndPerformFunction(selectFunction, storedFunction);
                        if (UseUnityCoroutines) yield return GameController.StartCoroutine(choosePlayOrPower);
                        else GameController.ExhaustCoroutine(choosePlayOrPower);

                        Function selectedFunction = GetSelectedFunction(storedFunction);
                        // A null selection means the hero declined or had no available option, so
                        // any remaining round is skipped.
                        if (selectedFunction == null)
                        {
                            break;
                        }
                        // Setting the matching flag here is what disables that option when the
                        // next round builds its Functions.
                        switch (selectedFunction.SelectionType)
                        {
                            case SelectionType.PlayCard:
                                playedCard = true;
                                break;
                            case SelectionType.UsePower:
                                usedPower = true;
                                break;
                        }
                    }
                }

            }
            else
            {
                // Without Diamond, a hero other than the decision maker is selected to use a
                // power.
                IEnumerator usePower = GameController.SelectHeroToUsePower(DecisionMaker
                    , false, true, false, null, null, new LinqTurnTakerCriteria((TurnTaker tt) => tt != DecisionMaker.TurnTaker), true, true, GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(usePower);
                else GameController.ExhaustCoroutine(usePower);
            }
        }
    }
}
