/*
 * Heals hero targets in up to three stages, and which stages run depends on which of its two suits
 * are active. One chosen hero target regains 1 HP first. Every healed card goes into heroesHealed,
 * which the later stages read. With Heart, each hero target not yet in that list regains 1 HP and
 * is added to it. With Diamond, every card in the list then regains 2 more HP.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{

    class VELRIVEX_CircusSnacksCardController : SuitUserCardController
    {

        public VELRIVEX_CircusSnacksCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        protected override List<string> SuitsUsed => new List<string>() { HEART, DIAMOND };

        public override IEnumerator Play()
        {
            // One hero target regains 1 HP.
            List<GainHPAction> firstHeal = new List<GainHPAction>();
            IEnumerator healFirstHero = GameController.SelectAndGainHP(DecisionMaker, 1, false, (Card c) => c.IsHero && c.IsTarget, 1, null, false, firstHeal, GetCardSource());
            if (UseUnityCoroutines) yield return GameController.StartCoroutine(healFirstHero);
            else GameController.ExhaustCoroutine(healFirstHero);

            List<Card> heroesHealed = new List<Card>();

            if (firstHeal.Any())
            {
                // Only the first recorded heal is kept, since the selection allows one target; an
                // empty firstHeal leaves the list empty.
                heroesHealed.Add(firstHeal.FirstOrDefault().HpGainer);
            }
            if (HasHeart)
            {
                // Each other hero target regains 1 HP.
                List<GainHPAction> secondHeal = new List<GainHPAction>();
                // Excluding heroesHealed keeps the first chosen target from getting a second point
                // in this stage.
                IEnumerator healEveryoneElse = GameController.GainHP(DecisionMaker, (Card c) => c.IsHero && c.IsTarget && !heroesHealed.Contains(c), 1, null, false, null, null, secondHeal, GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(healEveryoneElse);
                else GameController.ExhaustCoroutine(healEveryoneElse);

                foreach (GainHPAction heal in secondHeal)
                {
                    heroesHealed.Add(heal.HpGainer);
                }
            }
            // Example: with both suits, the chosen target gets 1 HP and each other hero target
            // gets 1 HP from Heart, then all of them get 2, so each ends 3 HP up; with only
            // Diamond, just the chosen target gets 1 plus 2.
            if (HasDiamond)
            {
                // All hero targets who were healed regain 2 HP.
                IEnumerator healEveryoneWhoHealed = GameController.GainHP(DecisionMaker, (Card c) => heroesHealed.Contains(c), 2, null, false, null, null, null, GetCardSource());
                if (UseUnityCoroutines) yield return GameController.StartCoroutine(healEveryoneWhoHealed);
                else GameController.ExhaustCoroutine(healEveryoneWhoHealed);
            }
        }
    }
}
