/*
 * Finds the ghost and sword forms of the Excalibolt by their card identifiers through the game
 * controller's lookup, so any card can reach both forms.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Electrogeist
{
	public static class ElectrogeistHelperFunctions
	{
		public static Card GetExcaliboltGhost(GameController gameController)
		{
			return gameController.FindCardController("VELRIVEX_ExcaliboltGhost").Card;
		}

		public static Card GetExcaliboltSword(GameController gameController)
		{
			return gameController.FindCardController("VELRIVEX_ExcaliboltSword").Card;
		}
	}
}
