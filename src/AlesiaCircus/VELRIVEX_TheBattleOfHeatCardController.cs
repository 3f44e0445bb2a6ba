/*
 * Runs a damage contest at the start of each turn of this card's own turn taker. DecisionMaker
 * picks a hero character card to take 4 fire damage from this card. If that hero is still active
 * once the damage resolves, their owner earns a ticket through EarnTicket.
 */
using System;
using System.Collections;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.AlesiaCircus
{
	class VELRIVEX_TheBattleOfHeatCardController : VELRIVEX_AlesiaCardController
	{
		public VELRIVEX_TheBattleOfHeatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}
        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((tt) => tt == this.TurnTaker, BeginContest, new TriggerType[]
            {
                TriggerType.DealDamage,
                TriggerType.GainTicket
            });
        }

        private IEnumerator BeginContest(PhaseChangeAction arg)
        {
            // Collects the damage actions produced by the selection, so the code can find out
            // afterwards which card was targeted.
            List<DealDamageAction> storedResults = new List<DealDamageAction>();
            IEnumerator enterTheContest = GameController.SelectTargetsAndDealDamage(DecisionMaker,
                new DamageSource(GameController, Card),
                4,
                DamageType.Fire,
                1,
                true,
                1,
                false,
                false,
                false,
                (c) => c.IsHeroCharacterCard,
                null,
                storedResults,
                null,
                null,
                false,
                null,
                null,
                false,
                null,
                GetCardSource());
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(enterTheContest);
            } else {
                GameController.ExhaustCoroutine(enterTheContest);
            }
            if (storedResults.Count() > 0)
            {
                DealDamageAction action = storedResults.FirstOrDefault();
                Card hero = action.OriginalTarget;
                // This check runs after the damage resolves, so a hero incapacitated by the 4 fire
                // damage earns nothing. Only the first stored action is considered.
                if (hero != null && hero.IsHeroCharacterCard && !hero.IsIncapacitatedOrOutOfGame)
                {
                    if(UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(EarnTicket(hero.Owner.ToHero()));
                    } else {
                        GameController.ExhaustCoroutine(EarnTicket(hero.Owner.ToHero()));
                    }
                }
            }
            yield break;
        }
    }
}
