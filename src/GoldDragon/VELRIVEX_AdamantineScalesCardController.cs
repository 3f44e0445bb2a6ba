/*
 * Reduces by 1 any damage dealt to the hero's current character card, through a reduce-damage
 * trigger registered in AddTriggers.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_AdamantineScalesCardController : CardController
    {
        public VELRIVEX_AdamantineScalesCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override void AddTriggers()
        {
            base.AddReduceDamageTrigger((Card c) => c == base.CharacterCard, 1);
        }
    }
}
