/*
 * Supplies the body of the base class's dragon-exclusive power and its description: each selected
 * target takes Fire, Lightning and Cold damage from Gold Dragon's character, with the target count
 * and each amount drawn from power numerals.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;
using System.Collections;
using System.Collections.Generic;

namespace RalvoLia.GoldDragon
{
    internal class VELRIVEX_TridentBlastCardController : VELRIVEX_CardControllerWithDragonExclusivePower
    {
        public VELRIVEX_TridentBlastCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        protected override IEnumerator UseDragonExclusivePower()
        {
            // Numeral 0 sets how many targets are chosen; numerals 1 to 3 set the Fire, Lightning
            // and Cold amounts, each defaulting to 1.
            int powerNumeral_1 = GetPowerNumeral(0, 1);
            int powerNumeral_2 = GetPowerNumeral(1, 1);
            int powerNumeral_3 = GetPowerNumeral(2, 1);
            int powerNumeral_4 = GetPowerNumeral(3, 1);

            // Targets are left null here and filled by the selection; each chosen target takes the
            // three instances in list order, e.g. with defaults one target takes 1 Fire, 1
            // Lightning and 1 Cold for 3 total, or 2 Fire instead of 1 while a Fire orb's +1
            // applies.
            IEnumerator dealDamageThreeTimes = SelectTargetsAndDealMultipleInstancesOfDamage(new List<DealDamageAction> {
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, powerNumeral_2, DamageType.Fire),
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, powerNumeral_3, DamageType.Lightning),
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, powerNumeral_4, DamageType.Cold)}, maximumTargets:powerNumeral_1, selectTargetNumber: powerNumeral_1);

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealDamageThreeTimes);
            else
                GameController.ExhaustCoroutine(dealDamageThreeTimes);
            yield break;
        }

        protected override string PowerDescription()
        {
            return "{Gold Dragon} deals 1 target 1 Fire, 1 Lightning and 1 Cold damage.";
        }
    }
}
