/*
 * Grants diamond and club to its owner through the suit-provider base. Its power has the hero deal
 * damage and then gives the hero a damage reduction.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_TankTopCardController : SuitProviderCardController
    {
        public VELRIVEX_TankTopCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, new string[] { DIAMOND, CLUB })
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Numeral 0 is the target count (default 1) and numeral 1 is the damage (default 2);
            // both are passed as the number of targets and the required targets, so numerals
            // changed to 2 and 3 mean two targets taking 3 projectile damage each.
            int powerNumeral1 = GetPowerNumeral(0, 1);
            int powerNumeral2 = GetPowerNumeral(1, 2);
            //"Your hero deals 1 target 2 damage. Until the start of your next turn, reduce damage dealt to your hero by 1."
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, CharacterCard), powerNumeral2, DamageType.Projectile, powerNumeral1, false, powerNumeral1, cardSource: GetCardSource());
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }
            // The reduction stays at 1 whatever the numerals are and covers only the hero
            // character card. It ends at the start of the owner's next turn or when that card
            // leaves play, whichever comes first.
            ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(1);
            damageStatusEffect.TargetCriteria.IsSpecificCard = CharacterCard;
            damageStatusEffect.UntilStartOfNextTurn(TurnTaker);
            damageStatusEffect.UntilCardLeavesPlay(CharacterCard);
            IEnumerator applyArmour = AddStatusEffect(damageStatusEffect);
            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(applyArmour);
            }
            else
            {
                GameController.ExhaustCoroutine(applyArmour);
            }
            yield break;
        }
    }
}
