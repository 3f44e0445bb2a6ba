/*
 * Makes a Fire orb. The base orb class handles the optional Energy-to-Fire switch, the +1 to Fire
 * damage and the self-destruction after a Fire hit when IsDragon is true, while this class
 * supplies only what happens just before that destruction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using Handelabra.Sentinels.Engine;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_FireImbuedOrbCardController : VELRIVEX_OrbCardController
    {
        public VELRIVEX_FireImbuedOrbCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController, DamageType.Fire, TriggerType.DestroySelf)
        {
        }

        protected override IEnumerator PerformOrbDamageEffect(GameAction gameAction)
        {
            // Runs as the base class's before-destroy action, so the chosen ongoing or environment
            // card is destroyed before the orb itself leaves play.
            IEnumerator destroyOngoingOrEnvironment = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria((c => c.IsOngoing || c.IsEnvironment), "ongoing or environment"), false, null, null, GetCardSource());
            if (UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(destroyOngoingOrEnvironment);
            else
                GameController.ExhaustCoroutine(destroyOngoingOrEnvironment);

            yield break;
        }
    }
}
