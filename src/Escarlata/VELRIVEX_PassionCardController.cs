/*
 * Runs a shared "passion" step for cards built on this class. InitiatePassionText stores the hero,
 * an optional card list and a flag in fields, then asks the game controller to activate this
 * card's passion ability. The engine then calls ActivateAbility with only the ability key, so that
 * method reads the stored fields and passes them to PerformPassionText. Subclasses override
 * PerformPassionText with the actual effect, and InitiatePassionText must run first so the fields
 * are filled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_PassionCardController : CardController
    {
        /// <summary>
        /// Key used to look up the ability in InitiatePassionText and matched in ActivateAbility;
        /// other cards check the same literal string.
        /// </summary>
        public const string PASSION = "passion";
        public VELRIVEX_PassionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// The engine's activation callback takes only a key, so these fields carry the arguments
        /// across it; each InitiatePassionText call overwrites them.
        /// </summary>
        private HeroTurnTakerController NextPassion_HeroUsingPassionText;

        private List<Card> NextPassion_CardsSelectedByNonPassionEffect;

        private bool NextPassion_FromFiredancerPower;

        public IEnumerator InitiatePassionText(HeroTurnTakerController heroUsingPassionText, List<Card> cardsSelectedByNonPassionEffect = null, bool fromFiredancerPower = false)
        {
            NextPassion_HeroUsingPassionText = heroUsingPassionText;
            NextPassion_CardsSelectedByNonPassionEffect = cardsSelectedByNonPassionEffect;
            NextPassion_FromFiredancerPower = fromFiredancerPower;
            // First throws if the card defines no ability under the passion key.
            IEnumerator activatePassion = GameController.ActivateAbility(GetActivatableAbilities(PASSION).First<ActivatableAbility>(), GetCardSource());
            // Under Unity the coroutine is yielded so the engine can step through it; otherwise
            // ExhaustCoroutine runs it to completion before continuing.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(activatePassion);
            }
            else
            {
                GameController.ExhaustCoroutine(activatePassion);
            }
            yield break;
        }

        public override IEnumerator ActivateAbility(string abilityKey)
        {
            IEnumerator coroutine = null;
            // Any other key leaves the coroutine null, so nothing runs.
            if (abilityKey == PASSION)
            {
                coroutine = PerformPassionText(NextPassion_HeroUsingPassionText, NextPassion_CardsSelectedByNonPassionEffect, NextPassion_FromFiredancerPower);
            }
            if (coroutine != null)
            {
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(coroutine);
                }
                else
                {
                    GameController.ExhaustCoroutine(coroutine);
                }
            }
            yield break;
        }

        /// <summary>
        /// The default yields once and has no effect; each passion card overrides it.
        /// </summary>
        public virtual IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null, bool FromFiredancerPower = false)
        {
            yield return null;
        }
    }
}
