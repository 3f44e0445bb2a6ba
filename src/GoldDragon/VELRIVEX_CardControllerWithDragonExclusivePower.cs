/*
 * A base class for cards whose power is offered only on the dragon character card. Through
 * AddAsPowerContributor, the engine asks each card controller whether this card adds powers to it.
 * Only the dragon card's controller receives one. Subclasses override UseDragonExclusivePower and
 * PowerDescription to supply the effect and its text.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.GoldDragon
{
    class VELRIVEX_CardControllerWithDragonExclusivePower : VELRIVEX_GoldDragonCardController
    {
        public VELRIVEX_CardControllerWithDragonExclusivePower(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // The note is shown only while the current character card is not the dragon card.
            base.SpecialStringMaker.ShowSpecialString(
                () => "This card's power cannot be used unless in Dragon Form.",
                null,
                null
            ).Condition = () => !(CharacterCard == DragonCharacterCard);
        }
        public override void AddTriggers()
        {
            base.AddAsPowerContributor();
        }
        public override IEnumerable<Power> AskIfContributesPowersToCardController(CardController cardController)
        {
            // Every other controller gets null, so the power appears nowhere else, including on
            // the human form.
            if (cardController.Card == DragonCharacterCard)
                return new Power[]
                {
                    new Power(HeroTurnTakerController, this , PowerDescription(), UseDragonExclusivePower(), 0, null, GetCardSource())
                };
            else
                return null;
        }
        protected virtual IEnumerator UseDragonExclusivePower()
        {
            // The default yields one null step and does nothing else.
            yield return null;
            yield break;
        }
        protected virtual string PowerDescription()
        {
            // An empty description unless a subclass overrides it.
            return string.Empty;
        }
    }
}
