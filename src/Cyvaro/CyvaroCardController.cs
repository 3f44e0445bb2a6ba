/*
 * Base for this deck's card controllers: it holds the four suit tokens and turns each one into a
 * yes/no property by asking the engine whether the owning turn taker can activate that suit as an
 * effect key. It also supplies a card filter for the Religalia keyword.
 */
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public abstract class CyvaroCardController : CardController
    {        
        // Useful Suit constants
        public const string HEART = "{heart}";
        public const string SPADE = "{spade}";
        public const string DIAMOND = "{diamond}";
        public const string CLUB = "{club}";
        /// <summary>
        /// Listed in heart, diamond, spade, club order; as an instance field, each controller gets
        /// its own list.
        /// </summary>
        public List<string> allSuits = new List<string>() { HEART, DIAMOND, SPADE, CLUB };   
        public CyvaroCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        //==============================================================
        // Useful properties for cards to use
        //==============================================================
        //Does Cyvaro have the heart suit?
        public bool HasHeart => CanActivateEffect(TurnTakerController, HEART);
        public bool HasSpade => CanActivateEffect(TurnTakerController, SPADE);
        public bool HasDiamond => CanActivateEffect(TurnTakerController, DIAMOND);
        public bool HasClub => CanActivateEffect(TurnTakerController, CLUB);
        /// <summary>
        /// Builds a new criteria object on each read; the keyword match uses lowercase text, while
        /// the label shown is capitalized.
        /// </summary>
        public LinqCardCriteria ReligaliaCriteria => new LinqCardCriteria((c) => GameController.DoesCardContainKeyword(c, "religalia"), "Religalia"); 
    }
}
