/*
 * Protects the character card, or with spade any hero target, from incoming damage by destroying
 * this card. With diamond, a before-damage trigger offers three choices: redirect the damage to a
 * non-hero target, prevent it, or leave it. Without diamond, or after prevent was chosen, a second
 * trigger prevents the damage. The flag field carries the prevent choice from the first trigger to
 * the second and is cleared once used. Cancel and redirect coroutines are registered as
 * before-destroy actions, run while the card is destroyed, then unregistered.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_SmokeAndMirrorsCardController : SuitUserCardController
    {
        /// <summary>
        /// Set by SetPreventFlag during the prompt and reset at the end of PreventDamage.
        /// </summary>
        private bool userChoseToPreventDamageFromRedirectionEffect = false;

        public VELRIVEX_SmokeAndMirrorsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>
                {
                    SPADE,
                    DIAMOND
                };
            }
        }

        public override void AddTriggers()
        {
            // redirection effect
            base.AddTrigger<DealDamageAction>((DealDamageAction dda) => HasDiamond && (dda.Target == CharacterCard || (dda.Target.IsHero && HasSpade)), RedirectOrPreventPrompt, TriggerType.RedirectDamage, TriggerTiming.Before);

            // prevent effect if the redirect effect isn't available on this card
            AddTrigger<DealDamageAction>((DealDamageAction dda) => (!HasDiamond || userChoseToPreventDamageFromRedirectionEffect) && (dda.Target == CharacterCard || (dda.Target.IsHero && HasSpade)), PreventDamage, TriggerType.PreventDamage, TriggerTiming.Before, isConditional: !userChoseToPreventDamageFromRedirectionEffect);
        }


        private IEnumerator RedirectOrPreventPrompt(DealDamageAction dda)
        {
            // Ask the user if they would like to redirect or prevent
            List<Function> functions = new List<Function>();
            // Only the redirect option acts immediately. The prevent option just sets the flag for
            // the second trigger, and the third leaves the card in play.
            functions.Add(new Function(DecisionMaker, "Redirect the damage and destroy " + Card.Title + ".", SelectionType.RedirectDamage, () => RedirectDamage(dda)));
            functions.Add(new Function(DecisionMaker, "Prevent the damage and destroy " + Card.Title + ".", SelectionType.CardToPutIntoPlay, () => SetPreventFlag()));
            functions.Add(new Function(DecisionMaker, "Do not destroy " + Card.Title + ".", SelectionType.CardToPutIntoPlay, () => DoNothing()));

            SelectFunctionDecision selectFunction = new SelectFunctionDecision(GameController, DecisionMaker, functions, false, gameAction: dda, cardSource: GetCardSource());

            IEnumerator performFunction = GameController.SelectAndPerformFunction(selectFunction);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(performFunction);
            }
            else
            {
                GameController.ExhaustCoroutine(performFunction);
            }
        }

        private IEnumerator SetPreventFlag()
        {
            // The prevent trigger's condition and its skipped yes/no question both read this flag.
            userChoseToPreventDamageFromRedirectionEffect = true;

            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(DoNothing());
            }
            else
            {
                GameController.ExhaustCoroutine(DoNothing());
            }
        }

        private IEnumerator RedirectDamage(DealDamageAction dda)
        {
            // Cancel the damage, but prepare it for redirection
            IEnumerator cancelDamage = GameController.SelectTargetAndRedirectDamage(DecisionMaker, c => c.IsTarget && !c.IsHero && c.IsInPlayAndNotUnderCard, dda, false, cardSource: GetCardSource());
            Func<GameAction, IEnumerator> redirectAction = AddBeforeDestroyAction((GameAction ga) => cancelDamage);

            // Destroy itself
            IEnumerator destroyMirrors = GameController.DestroyCard(DecisionMaker, Card, cardSource: GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(destroyMirrors);
            }
            else
            {
                GameController.ExhaustCoroutine(destroyMirrors);
            }

            // Remove the before-destroy checking
            RemoveDestroyAction(BeforeOrAfter.Before, redirectAction);
        }

        private IEnumerator PreventDamage(DealDamageAction dda)
        {
            List<YesNoCardDecision> yesNoResults = new List<YesNoCardDecision>();
            // When the flag is set the player already chose to prevent, so no second question is
            // asked.
            if (!userChoseToPreventDamageFromRedirectionEffect)
            {
                IEnumerator makeYesNoDescision = GameController.MakeYesNoCardDecision(DecisionMaker, SelectionType.CancelDamage, Card, dda, yesNoResults, cardSource: GetCardSource(), cardsToExclude: new List<Card> { dda.Target });
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(makeYesNoDescision);
                }
                else
                {
                    GameController.ExhaustCoroutine(makeYesNoDescision);
                }
            }

            // With the flag false and no yes answer, the damage proceeds and the card stays in
            // play.
            if (userChoseToPreventDamageFromRedirectionEffect || DidPlayerAnswerYes(yesNoResults))
            {
                IEnumerator cancelDamage = GameController.CancelAction(dda, isPreventEffect: true, cardSource: GetCardSource());
                Func<GameAction, IEnumerator> preventAction = AddBeforeDestroyAction((GameAction ga) => cancelDamage);

                // destroy itself
                IEnumerator destroyMirrors = GameController.DestroyCard(DecisionMaker, Card, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(destroyMirrors);
                }
                else
                {
                    GameController.ExhaustCoroutine(destroyMirrors);

                }

                // remove action check
                RemoveDestroyAction(BeforeOrAfter.Before, preventAction);

                // Cleared so the next damage event prompts again instead of being prevented
                // automatically.
                userChoseToPreventDamageFromRedirectionEffect = false;
            }
        }
    }
}
