/*
 * Grants suits to its owner: the constructor stores the given suit tokens and registers the
 * controller as one that can modify anything, then answers the engine's effect-key queries from
 * that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    public abstract class SuitProviderCardController : CyvaroCardController
    {
        protected virtual List<string> SuitsProvided
        {
            get;
            private set;
        }

        public SuitProviderCardController(Card card, TurnTakerController turnTakerController, string[] suits)
            : base(card, turnTakerController)
        {
            AddThisCardControllerToList(CardControllerListType.ModifiesAnything);
            SuitsProvided = new List<string>();
            SuitsProvided.AddRange(suits);
        }

        public override bool? AskIfActivatesEffect(TurnTakerController turnTakerController, string effectKey)
        {
            // Answers yes only for its own turn taker and its stored suits; any other key or turn
            // taker gets null rather than false, so this card gives no answer for them.
            if(turnTakerController == TurnTakerController && SuitsProvided.Contains(effectKey))
            {
                return true;
            }
            return null;
        }
    }
}
