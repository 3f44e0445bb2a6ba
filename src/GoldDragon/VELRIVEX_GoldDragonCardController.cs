/*
 * Gives Gold Dragon cards lookups of the human and dragon character cards by identifier, so their
 * effects can branch on the current form.
 */
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonCardController : CardController
	{
		public VELRIVEX_GoldDragonCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{

		}

		public Card HumanCharacterCard
		{
			get
			{
				return TurnTaker.FindCard("VELRIVEX_GoldDragonHumanCharacter", true);
			}
		}
		public Card DragonCharacterCard
		{
			get
			{
				return TurnTaker.FindCard("VELRIVEX_GoldDragonDragonCharacter", true);
			}
		}

		public bool IsDragon
		{
			get
			{
				// True only while the active character card is the dragon one.
				return base.CharacterCard == DragonCharacterCard;
			}
		}
	}
}
