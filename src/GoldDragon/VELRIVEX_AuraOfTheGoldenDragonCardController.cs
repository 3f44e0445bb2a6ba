/*
 * Adds a fire-damage burst after the hero's human form is switched for the dragon form. The burst
 * hits up to one target per ability or relic the hero has in play.
 * GetNumberOfAbilitiesAndRelicsInPlay is passed as a delegate, so the count is taken when the
 * damage resolves, not when the trigger is added. The same predicate drives the on-card count
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_AuraOfTheGoldenDragonCardController : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_AuraOfTheGoldenDragonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the current count of matching cards on the card so players can see X.
            base.SpecialStringMaker.ShowNumberOfCardsInPlay(new LinqCardCriteria(AbilityOrRelicInPlay, "ability or relic"), null, new List<TurnTaker>
            {
                base.TurnTaker
            }, null, false);
        }
        public override void AddTriggers()
        {
            //Whenever the Human Form and Dragon Form switch places,
            //deal up to X targets 2 fire damage each, where X is
            //the number of Abilities and Relics he has in play.
            base.AddTrigger<SwitchCardsAction>
            (
                s =>
                {
                    // Skips switches where both cards are off to the side. Otherwise it fires only
                    // when FirstCard is the human card and SecondCard is the dragon card, so a
                    // dragon-to-human switch does not trigger it.
                    if (s.FirstCard.IsOffToTheSide && s.SecondCard.IsOffToTheSide)
                        return false;
                    else if (s.FirstCard == HumanCharacterCard && s.SecondCard == DragonCharacterCard)
                        return true;
                    else
                        return false;
                },
                s => GameController.SelectTargetsAndDealDamage
                (
                    HeroTurnTakerController,
                    new DamageSource(GameController, CharacterCard),
                    c => 2,
                    DamageType.Fire,
                    GetNumberOfAbilitiesAndRelicsInPlay,
                    false,
                    0,
                    false,
                    false,
                    additionalCriteria: null,
                    selectTargetsDecisions: null,
                    storedResultsDamage: null,
                    sourceAndThenDamageResults: null,
                    postDamageCoroutine: null,
                    selectionMustChangeEveryStrike: false,
                    powerNumeral: null,
                    overrideTarget: null,
                    addStatusEffect: true,
                    cardSource: GetCardSource()
                ),
                TriggerType.DealDamage,
                TriggerTiming.After
            );
        }
        /// <summary>
        /// Example: one ability and two relics in play gives 3, so up to 3 targets take 2 fire
        /// damage each; with none, no targets are chosen.
        /// </summary>
        private int GetNumberOfAbilitiesAndRelicsInPlay()
        {
            return FindCardsWhere(AbilityOrRelicInPlay).Count();
        }
        /// <summary>
        /// Needs all of these: the card is in play with active game text, the card is owned by this
        /// hero, and it carries the "ability" or "relic" keyword.
        /// </summary>
        private bool AbilityOrRelicInPlay(Card c)
        {
            return c.IsInPlayAndHasGameText &&
                c.Owner == base.HeroTurnTaker &&
                (base.GameController.DoesCardContainKeyword(c, "ability") || base.GameController.DoesCardContainKeyword(c, "relic"));
        }
    }
}
