/*
 * Defines a suggestion card for the shared suggestion base class that declares the diamond suit,
 * sets the incoming-damage flag to true and uses an AddStatusEffect trigger type. Its effect
 * reduces damage dealt to the card this one is next to until the start of this turn taker's next
 * turn.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_SuggestionOfIronFleshCardController : CyvaroSuggestionCardController
    {
        public VELRIVEX_SuggestionOfIronFleshCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
        }

        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>() { DIAMOND };
            }
        }

        protected override bool TriggerOnIncomingDamage
        {
            get
            {
                return true;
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
            // The reduction is 2 when HasDiamond is true and 1 otherwise.
            ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(HasDiamond ? 2: 1);   
            // TargetCriteria, unlike the source criteria used by the burning-anger suggestion,
            // protects the card this one is next to from damage it receives.
            damageStatusEffect.TargetCriteria.IsSpecificCard = GetCardThisCardIsNextTo(true);
            damageStatusEffect.UntilStartOfNextTurn(base.TurnTaker);
            damageStatusEffect.CardSource = base.Card;
            IEnumerator reduceDamage = AddStatusEffect(damageStatusEffect, true);
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(reduceDamage);
            }
            else
            {
                base.GameController.ExhaustCoroutine(reduceDamage);
            }
            yield break;
        }
    }
}
