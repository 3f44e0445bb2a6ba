/*
 * Character card controller that differs from its base only by showing the TimeLimitPool token
 * count in the card's special text.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonInstructionsCardController : VELRIVEX_GoldDragonCharacterCardController
	{
		public VELRIVEX_GoldDragonInstructionsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
			SpecialStringMaker.ShowTokenPool(TimeLimitPool);
		}
	}

}
