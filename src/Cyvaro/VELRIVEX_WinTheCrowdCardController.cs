using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_WinTheCrowdCardController : CyvaroCardController
    {
        public VELRIVEX_WinTheCrowdCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            // Both flags are read from the club suit once, when this controller is built.
            AllowFastCoroutinesDuringPretend = !HasClub;
            RunModifyDamageAmountSimulationForThisCard = !HasClub;
        }
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Any environment target can host this card.
            IEnumerator selectMoveLocation = SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((c) => c.IsEnvironmentTarget, "environment target"), storedResults, isPutIntoPlay, decisionSources);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectMoveLocation);
            }
            else
            {
                GameController.ExhaustCoroutine(selectMoveLocation);
            }
            yield break;
        }
        public override void AddTriggers()
        {
            //When the target this card is next to would damage a Hero card in Cyvaro's play area, if the club suit is active, that damage may be redirected to a villain target.
            AddTrigger((DealDamageAction dda) => dda.DamageSource.Card == GetCardThisCardIsNextTo() && dda.Target.IsHero && HasClub && dda.Target.Location == DecisionMaker.TurnTaker.PlayArea, (DealDamageAction dda) => GameController.SelectTargetAndRedirectDamage(DecisionMaker, (c) => c.IsVillainTarget, dda, optional: true, cardSource: GetCardSource()), TriggerType.RedirectDamage, TriggerTiming.Before);
            //Prevent damage dealt to Heroes by the target this card is next to.
            AddPreventDamageTrigger((DealDamageAction dda) => dda.DamageSource.Card == GetCardThisCardIsNextTo() && dda.Target.IsHero);
            // Without a host the triggers above have no source, so the card removes itself.
            AddIfTheTargetThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();
        }
    }
}
