/*
 * Swaps whichever Excalibolt form is in play for the form that ModeToChangeTo names, then runs
 * AfterTransformationPlayEffect, whose default does nothing. Play fetches both forms through the
 * helper lookups and picks the target and the source from the mode. The swap runs only when the
 * source is in play and the target is not. The follow-up effect runs either way.
 */
using System.Collections;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	// A card that changes the Excalibolt in play into the mode it names, then does its own effect.
	public abstract class ExcaliboltTransformationCardController : CardController
	{
		public enum EXCALIBOLT_MODE
		{
			GHOST,
			SWORD
		}

		public ExcaliboltTransformationCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

		public abstract EXCALIBOLT_MODE ModeToChangeTo();

		public virtual IEnumerator AfterTransformationPlayEffect()
		{
			yield break;
		}

		public override IEnumerator Play()
		{
			Card ghost = ElectrogeistHelperFunctions.GetExcaliboltGhost(GameController);
			Card sword = ElectrogeistHelperFunctions.GetExcaliboltSword(GameController);
			Card changeTo = ModeToChangeTo() == EXCALIBOLT_MODE.GHOST ? ghost : sword;
			Card changeFrom = ModeToChangeTo() == EXCALIBOLT_MODE.GHOST ? sword : ghost;
			// If the wanted form is already in play, or the other form is not in play, nothing
			// moves and only the follow-up effect runs.
			if (changeFrom.IsInPlay && !changeTo.IsInPlay)
			{
				// The other mode takes the place of the Excalibolt in play.
				Location newPlace = changeTo.Location;
				// The target's location is captured before the move, so the source goes to where
				// the target was kept, and the target is then put into play (the true argument)
				// rather than played.
				IEnumerator moveOut = GameController.MoveCard(TurnTakerController, changeFrom, newPlace, cardSource: GetCardSource());
				IEnumerator moveIn = GameController.PlayCard(TurnTakerController, changeTo, true, cardSource: GetCardSource());
				IEnumerator message = GameController.SendMessageAction(changeFrom.Title + " transforms into " + changeTo.Title + ".", Priority.Medium, GetCardSource());
				if (UseUnityCoroutines)
				{
					yield return GameController.StartCoroutine(moveOut);
					yield return GameController.StartCoroutine(moveIn);
					yield return GameController.StartCoroutine(message);
				}
				else
				{
					GameController.ExhaustCoroutine(moveOut);
					GameController.ExhaustCoroutine(moveIn);
					GameController.ExhaustCoroutine(message);
				}
			}
			IEnumerator effect = AfterTransformationPlayEffect();
			if (UseUnityCoroutines)
			{
				yield return GameController.StartCoroutine(effect);
			}
			else
			{
				GameController.ExhaustCoroutine(effect);
			}
		}
	}
}
