/*
 * Defines a suggestion card for the shared suggestion base class, declaring the club suit, a false
 * incoming-damage flag and an AddStatusEffect trigger type. When its effect runs, it adds two
 * status effects, each lasting until the start of this turn taker's next turn. Both are limited to
 * damage dealt by the card this one is next to: first that damage becomes fire, then it is
 * increased.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_SuggestionOfBurningAngerCardController : CyvaroSuggestionCardController
    {
        public VELRIVEX_SuggestionOfBurningAngerCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>() { CLUB };
            }
        }

        protected override bool TriggerOnIncomingDamage
        {
            get
            {
                return false;
            }
        }

        protected override TriggerType MyTriggerType
        {
            get
            {
                return TriggerType.AddStatusEffect;
            }
        }

        protected override IEnumerator AddSuggestionStatusEffect(GameAction gameAction)
        {
            ChangeDamageTypeStatusEffect changeDamageEffect = new ChangeDamageTypeStatusEffect(DamageType.Fire);
            // SourceCriteria makes the effect apply to damage that the card this one is next to
            // deals, not damage it receives.
            changeDamageEffect.SourceCriteria.IsSpecificCard = GetCardThisCardIsNextTo(true);
            changeDamageEffect.UntilStartOfNextTurn(base.TurnTaker);
            changeDamageEffect.CardSource = base.Card;
            IEnumerator changeType = AddStatusEffect(changeDamageEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(changeType);
            }
            else
            {
                base.GameController.ExhaustCoroutine(changeType);
            }
            // The increase is 2 when HasClub is true and 1 otherwise. It adds to the type change,
            // so that card deals fire damage at +1 or +2.
            IncreaseDamageStatusEffect damageStatusEffect = new IncreaseDamageStatusEffect(HasClub ? 2 : 1);
            damageStatusEffect.SourceCriteria.IsSpecificCard = GetCardThisCardIsNextTo(true);
            damageStatusEffect.UntilStartOfNextTurn(base.TurnTaker);
            damageStatusEffect.CardSource = base.Card;
            IEnumerator increaseDamage = AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(increaseDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(increaseDamage);
            }
            yield break;
        }
    }
}
