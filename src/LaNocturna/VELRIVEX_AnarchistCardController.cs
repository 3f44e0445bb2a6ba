/*
 * Adds one end-of-turn trigger for its own turn taker: this card deals 1 fire damage to the target
 * with the highest HP other than itself.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.LaNocturna
{
    public class VELRIVEX_AnarchistCardController : CardController
    {
        public VELRIVEX_AnarchistCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        public override void AddTriggers()
        {
            this.AddDealDamageAtEndOfTurnTrigger(this.TurnTaker, this.Card, (Card c) => c != this.Card, TargetType.HighestHP, 1, DamageType.Fire, false, false, 1, 1, null, null);
        }
    }

}
