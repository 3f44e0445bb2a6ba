/*
 * Heals the hero in two ways: 1 HP after the human-to-dragon switch, and a power that restores 2
 * HP by default. Both heal CharacterCard, which is whichever form is current when the heal
 * resolves. The trigger uses the same switch filter as the other form-change cards.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_DragonicRegenerationCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_DragonicRegenerationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            base.AddTrigger<SwitchCardsAction>
            (
                s =>
                {
                    // Fires only when FirstCard is the human card and SecondCard the dragon card,
                    // and never when both are off to the side.
                    if (s.FirstCard.IsOffToTheSide && s.SecondCard.IsOffToTheSide)
                        return false;
                    else if (s.FirstCard == HumanCharacterCard && s.SecondCard == DragonCharacterCard)
                        return true;
                    else
                        return false;
                },
                s => GameController.GainHP
                (
                    CharacterCard,
                    1,
                    null,
                    null,
                    GetCardSource()
                ),
                TriggerType.GainHP,
                TriggerTiming.After
            );
        }
        /// <summary>
        /// GetPowerNumeral(0, 2) makes 2 the default, so the hero gains 2 HP unless the numeral is
        /// changed.
        /// </summary>
        public override IEnumerator UsePower(int i = 0)
        {
            IEnumerator coroutine = GameController.GainHP(
                CharacterCard,
                GetPowerNumeral(0, 2),
                null,
                null,
                GetCardSource()
            );
            // Unity runs the coroutine step by step, while the non-Unity path drains it at once.
            // Both end in the same heal.
            if (base.UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }
    }
}
