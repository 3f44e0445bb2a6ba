/*
 * Grants this player two extra power uses on their turns, and each power this hero uses costs 1
 * Infernal self-damage afterwards. The constructor registers the controller in the
 * IncreasePhaseActionCount list. AddTriggers adds the standing extra-action rule and the
 * self-damage trigger. Play applies the increase immediately when the card enters during this
 * player's power phase.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    public class VELRIVEX_TheVeilsBlessingCardController : CardController
    {
        public VELRIVEX_TheVeilsBlessingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The registration happens at construction, before triggers are added. This lets the
            // game controller query AskIfIncreasingCurrentPhaseActionCount on this card.
            GameController.AddCardControllerToList(CardControllerListType.IncreasePhaseActionCount, this);
        }

        public override void AddTriggers()
        {
            // Adds 2 to the use-power phase count on turns whose turn taker is this card's owner.
            base.AddAdditionalPhaseActionTrigger((TurnTaker tt) => ShouldIncreasePhaseActionCount(tt), Phase.UsePower, 2);
            // Fires after every power used by this DecisionMaker, not once per turn. Three powers
            // in a turn mean 3 self-damage.
            base.AddTrigger<UsePowerAction>((UsePowerAction p) => p.HeroUsingPower == DecisionMaker, (UsePowerAction p) => base.DealDamage(CharacterCard, CharacterCard, 1, DamageType.Infernal, cardSource: GetCardSource()), TriggerType.DealDamage, TriggerTiming.After);
        }

        public override IEnumerator Play()
        {
            // Applies the +2 only if play happens during the owner's use-power phase. Otherwise
            // the trigger covers later turns.
            IEnumerator giveExtraPower = IncreasePhaseActionCountIfInPhase((TurnTaker tt) => tt == TurnTaker, Phase.UsePower, 2);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(giveExtraPower);
            else
                GameController.ExhaustCoroutine(giveExtraPower);
            yield break;
        }

        /// <summary>
        /// Marks this card as having no active play effect of its own.
        /// </summary>
        public override bool DoesHaveActivePlayMethod => false;

        private bool ShouldIncreasePhaseActionCount(TurnTaker tt)
        {
            return tt == TurnTaker;
        }

        public override bool AskIfIncreasingCurrentPhaseActionCount()
        {
            // Reports an increase only when the active phase is use-power and the active turn
            // taker is this card's owner.
            return GameController.ActiveTurnPhase.IsUsePower && ShouldIncreasePhaseActionCount(GameController.ActiveTurnTaker);
        }
    }
}
