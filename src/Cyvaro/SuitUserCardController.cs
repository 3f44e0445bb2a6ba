/*
 * Shared base for cards that depend on suits. The constructor attaches a status text whose lambda
 * is rebuilt from the current suit properties each time it is shown, so it follows suits gained or
 * lost after construction. Subclasses override the used-suit list to choose which suits the text
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public class SuitUserCardController : CyvaroCardController
    {
        protected virtual List<string> SuitsUsed
        {
            get;
            private set;
        }

        public SuitUserCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {
            SpecialStringMaker.ShowSpecialString(() => {
                // With no used suits, the text lists every active suit in heart, spade, diamond,
                // club order, or says that none is active.
                if(SuitsUsed.Count == 0)
                {
                    List<string> activeSuits = new List<string>();
                    if (HasHeart)
                    {
                        activeSuits.Add(HEART);
                    }
                    if (HasSpade)
                    {
                        activeSuits.Add(SPADE);
                    }
                    if (HasDiamond)
                    {
                        activeSuits.Add(DIAMOND);
                    }
                    if (HasClub)
                    {
                        activeSuits.Add(CLUB);
                    }
                    if(activeSuits.Count() <= 0)
                    {
                        return TurnTaker.Name + " does not have any active suits.";
                    } else
                    {
                        // One active suit gives "suit" and more give "suits", with the tokens
                        // joined by commas.
                        return TurnTaker.Name + "'s active " + (activeSuits.Count() == 1 ? "suit" : "suits") + ": " + string.Join(", ", activeSuits.ToArray());
                    }
                } else
                {
                    // Otherwise the text has one line per used suit, in list order; for example,
                    // heart and spade used with only spade active gives a heart-not-active line,
                    // then a spade-active line.
                    List<string> suitStatus = new List<string>();
                    foreach(string suit in SuitsUsed)
                    {
                        if(suit == HEART && HasHeart || suit == SPADE && HasSpade || suit == DIAMOND && HasDiamond || suit == CLUB && HasClub)
                        {
                            suitStatus.Add(suit + " is active.");
                        } else
                        {
                            suitStatus.Add(suit + " is not active.");
                        }
                    }
                    return string.Join(System.Environment.NewLine, suitStatus.ToArray());
                }
            
            });
        }
    }
}
