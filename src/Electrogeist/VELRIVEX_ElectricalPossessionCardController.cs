/*
 * A power that requires destroying the Excalibolt Ghost card: the player destroys a card whose
 * identifier is VELRIVEX_ExcaliboltGhost, and only if that succeeds chooses one of two effects,
 * destroying an Ongoing card or making one Device target's next damage redirectable. Both options
 * are wrapped in Function delegates, so RedirectDeviceDamage and its card selection run only if
 * that option is picked. Each engine step finishes, as a Unity coroutine or run inline depending
 * on UseUnityCoroutines, before its results are read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using RalvoLia.Electrogeist;

namespace RalvoLia.Electrogeist
{
	public class VELRIVEX_ElectricalPossessionCardController : ExcaliboltTransformationCardController
	{

        public override ExcaliboltTransformationCardController.EXCALIBOLT_MODE ModeToChangeTo()
        {
            return ExcaliboltTransformationCardController.EXCALIBOLT_MODE.GHOST;
        }
        public VELRIVEX_ElectricalPossessionCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
		public override IEnumerator UsePower(int index = 0)
		{
			// Destroy Excalibolt Ghost
			List<DestroyCardAction> destroyResults = new List<DestroyCardAction>();
			// Not optional, so the player must destroy a matching card if one is in play;
			// destroyResults collects the outcome for the check below.
			IEnumerator destroyExcalibolt = GameController.SelectAndDestroyCard(DecisionMaker, new LinqCardCriteria(c => c.Identifier == "VELRIVEX_ExcaliboltGhost"), false, destroyResults, cardSource: GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(destroyExcalibolt);
			}
			else
			{
				base.GameController.ExhaustCoroutine(destroyExcalibolt);
			}
			// If no Ghost card was destroyed, for example because none is in play, the power ends
			// without offering a choice.
			if (base.DidDestroyCard(destroyResults))
			{
				List<Function> functionList = new List<Function>();
				functionList.Add(new Function(this.DecisionMaker, "Destroy an Ongoing card.", SelectionType.DestroyCard, () => base.GameController.SelectAndDestroyCard(this.DecisionMaker, new LinqCardCriteria((Card c) => c.IsOngoing, "ongoing"), false, cardSource: base.GetCardSource(null))));
				functionList.Add(new Function(this.DecisionMaker, "Redirect the next damage dealt by a Device target.", SelectionType.CreateRedirectDamageStatusEffect, () => this.RedirectDeviceDamage()));
				SelectFunctionDecision selectFunction = new SelectFunctionDecision(base.GameController, this.DecisionMaker, functionList, false, null, null, null, base.GetCardSource(null));
				IEnumerator coroutine = base.GameController.SelectAndPerformFunction(selectFunction, null, new Card[] { Card });
				if (base.UseUnityCoroutines)
				{
					yield return this.GameController.StartCoroutine(coroutine);
				}
				else
				{
					base.GameController.ExhaustCoroutine(coroutine);
				}
			}
			yield break;
		}

		private IEnumerator RedirectDeviceDamage()
		{
			List<SelectCardDecision> selectDeviceDecisions = new List<SelectCardDecision>();
			// Only in-play targets with game text that are Devices qualify; the decision is stored
			// so the status effect can name that exact card.
			IEnumerator selectDeviceTarget = base.GameController.SelectCardAndStoreResults(DecisionMaker, SelectionType.CreateRedirectDamageStatusEffect, new LinqCardCriteria(c => c.IsInPlayAndHasGameText && c.IsTarget && c.IsDevice, "Device target", false), selectDeviceDecisions, false, false, null, true, GetCardSource(null));
			if (base.UseUnityCoroutines)
			{
				yield return base.GameController.StartCoroutine(selectDeviceTarget);
			}
			else
			{
				base.GameController.ExhaustCoroutine(selectDeviceTarget);
			}
			if (base.DidSelectCard(selectDeviceDecisions))
			{
				Card selectedDevice = selectDeviceDecisions.FirstOrDefault().SelectedCard;
				RedirectDamageStatusEffect redirectDamageStatusEffect = new RedirectDamageStatusEffect();
				// The effect covers only damage whose source is the selected Device, lets it go to
				// any target, and is used up after one redirection because NumberOfUses is 1.
				redirectDamageStatusEffect.SourceCriteria.IsSpecificCard = selectedDevice;
				redirectDamageStatusEffect.RedirectableTargets.IsTarget = true;
				redirectDamageStatusEffect.NumberOfUses = 1;
				IEnumerator addRedirectStatus = this.AddStatusEffect(redirectDamageStatusEffect, optional: true);
				if (base.UseUnityCoroutines)
				{
					yield return base.GameController.StartCoroutine(addRedirectStatus);
				}
				else
				{
					base.GameController.ExhaustCoroutine(addRedirectStatus);
				}
			}
			yield break;
		}
	}
}
