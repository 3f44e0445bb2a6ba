using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.LaNocturna
{
	public class VELRIVEX_TheShadowVeilCardController : CardController
	{
		public VELRIVEX_TheShadowVeilCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
		{
		}

        public override void AddTriggers()
        {
            // Increase damage dealt by La Nocturna and her manifestations by 1.
            AddIncreaseDamageTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(base.CharacterCard) || dd.DamageSource.Card != null && dd.DamageSource.Card.IsManifestation, 1);

            // Reduce damage dealt to La Nocturna by 1 unless it is radiant damage.
            AddReduceDamageTrigger((DealDamageAction dd) => dd.DamageType != DamageType.Radiant, (DealDamageAction dd) => 1, (Card c) => c == CharacterCard);

            // At the start of the environment turn, put the Shadow Hand from the environment trash into play.
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker,
                PlayShadowHandFromTrash, TriggerType.PutIntoPlay);
        }

        private IEnumerator PlayShadowHandFromTrash(PhaseChangeAction arg)
        {
            // Only the environment trash is searched, so a Shadow Hand anywhere else is not
            // brought into play.
            IEnumerator playHand = PlayCardFromLocation(TurnTaker.Trash, "VELRIVEX_ShadowHand", true, null, false, true, true);

            if(UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(playHand);
            }
            else
            {
                GameController.ExhaustCoroutine(playHand);
            }
        }
    }
}
