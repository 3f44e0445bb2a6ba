/*
 * Reports which of the four suit keywords are currently active for a Cyvaro character card, as a
 * base class for Cyvaro's character card controllers. Each Has property asks the engine's
 * CanActivateEffect whether this turn taker can activate the effect keyed by that suit string. The
 * constructor registers a special string that re-checks all four properties each time it is
 * evaluated and lists the active ones in the fixed order heart, spade, diamond, club.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels;

namespace RalvoLia.Cyvaro
{
    public class CyvaroCharacterBase : HeroCharacterCardController
    {
        public CyvaroCharacterBase(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(delegate ()
            {
                List<string> suits = new List<string>();
                if (HasHeart) { suits.Add("{heart}"); }
                if (HasSpade) { suits.Add("{spade}"); }
                if (HasDiamond) { suits.Add("{diamond}"); }
                if (HasClub) { suits.Add("{club}"); }
                // An empty list means no suit is active, and a fixed sentence replaces the joined
                // list.
                if (suits.Count() <= 0)
                {
                    return TurnTaker.Name + " does not have any active suits.";
                }
                else
                {
                    // Example: with heart and club active this gives "Name's active suits:
                    // {heart}, {club}"; a single entry switches the word to the singular "suit".
                    return TurnTaker.Name + "'s active " + ((suits.Count() == 1) ? "suit" : "suits") + ": "
                        + string.Join(", ", suits.ToArray());
                }
            });
        }

        public bool HasHeart
        {
            get
            {
                return CanActivateEffect(TurnTakerController, "{heart}");
            }
        }
        public bool HasSpade
        {
            get
            {
                return CanActivateEffect(TurnTakerController, "{spade}");
            }
        }
        public bool HasDiamond
        {
            get
            {
                return CanActivateEffect(TurnTakerController, "{diamond}");
            }
        }
        public bool HasClub
        {
            get
            {
                return CanActivateEffect(TurnTakerController, "{club}");
            }
        }
    }
}
