/*
 * Provides a card that supplies the heart and diamond suits. Its power heals one hero target in
 * play, chosen by the hero's player, and heals more when that target is below half its maximum HP.
 * The selection is stored in a list and read back before the heal amount is worked out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;


namespace RalvoLia.Cyvaro
{
    public class VELRIVEX_HighHealsCardController : SuitProviderCardController
    {
        public VELRIVEX_HighHealsCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController, new string[] { "{heart}", "{diamond}" })
        {
        }

        public override IEnumerator UsePower(int index = 0)
        {
            List<SelectCardDecision> selectDecision = new List<SelectCardDecision>();
            IEnumerator selectToHeal = base.GameController.SelectCardAndStoreResults(base.HeroTurnTakerController,
                SelectionType.HealTarget,
                new LinqCardCriteria(c => c.IsHero && c.IsTarget && c.IsInPlay), selectDecision,
                false, false, null, true, GetCardSource());
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(selectToHeal);
            }
            else
            {
                base.GameController.ExhaustCoroutine(selectToHeal);
            }
            Card selectedCard = selectDecision.FirstOrDefault().SelectedCard;
            // The smaller heal is the default, and it is replaced only in the low-HP case below.
            int amountToRegain = GetPowerNumeral(1, 2);
            // This uses integer division, so with 29 max HP the threshold is 14: a target at 13 HP
            // heals numeral 0 (default 4), while one at 14 HP keeps numeral 1 (default 2).
            if (selectedCard.HitPoints < (selectedCard.MaximumHitPoints / 2))
                amountToRegain = GetPowerNumeral(0, 4);
            IEnumerator regainHP = base.GameController.GainHP(selectedCard, amountToRegain, null, null,
                GetCardSource());
            if (base.UseUnityCoroutines)
            {
                yield return base.GameController.StartCoroutine(regainHP);
            }
            else
            {
                base.GameController.ExhaustCoroutine(regainHP);
            }
            yield break;
        }
    }
}
