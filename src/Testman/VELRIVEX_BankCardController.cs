/*
 * A trick-shot card. When played, it deals 1 lightning damage from its hero's character card to as
 * many as 3 chosen targets. When the play comes from its own player's power, the inherited trigger
 * also lets a chosen hero draw a card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Testman
{
    class VELRIVEX_BankCardController : VELRIVEX_TrickShotCardController
    {
        public VELRIVEX_BankCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override IEnumerator Play()
        {
            // With 0 required targets, the player may choose fewer than 3 targets.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard),
                1, DamageType.Lightning, 3, false, 0, true, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }
        }

        /// <summary>
        /// DrawCard is declared so the inherited power-play trigger is typed to match what
        /// TrickShotBonusEffect does.
        /// </summary>
        protected override TriggerType[] TrickShotTriggerTypes => new TriggerType[] { TriggerType.DrawCard };

        /// <summary>
        /// This runs after the play, in addition to the damage dealt by Play.
        /// </summary>
        protected override IEnumerator TrickShotBonusEffect(PlayCardAction arg)
        {
            IEnumerator drawCard = GameController.SelectHeroToDrawCard(DecisionMaker, false, true, false, null, null, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawCard);
            }
            else
            {
                GameController.ExhaustCoroutine(drawCard);
            }
        }
    }
}
