/*
 * Implements a card that, when played, has its character card deal 2 psychic damage to one
 * selected target and records which target was chosen. The player is then offered a discard. If a
 * discard happened, the passion text starts with the recorded targets. The passion text has two
 * paths: with FromFiredancerPower set, a character of the using hero deals 3 fire damage to one
 * newly selected target; otherwise each card passed in takes 3 fire damage from the using hero's
 * character card. Each engine step is an IEnumerator that is either yielded through Unity or
 * exhausted synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_BurningHeelCardController : VELRIVEX_PassionCardController
    {
        public VELRIVEX_BurningHeelCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }

        /// <summary>
        /// Picks the damage path from the FromFiredancerPower flag. With the flag set, the
        /// passed-in card list is ignored and a target is selected instead.
        /// </summary>
        public override IEnumerator PerformPassionText(HeroTurnTakerController HeroUsingPassionText, List<Card> CardsSelectedByNonPassionEffect = null,
                                          bool FromFiredancerPower = false)
        {
            if (FromFiredancerPower)
            {
                List<Card> findCharacterResults = new List<Card>();
                // The hero may have more than one character card, so the player is asked which one
                // deals the damage; the choice lands in findCharacterResults.
                IEnumerator findHeroCharacterDealingDamage = FindCharacterCard(HeroUsingPassionText.TurnTaker, SelectionType.HeroCharacterDealingDamage,
                    findCharacterResults);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(findHeroCharacterDealingDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(findHeroCharacterDealingDamage);
                }

                // Only the first found character is used as the damage source.
                Card characterCardDealingDamage = findCharacterResults.FirstOrDefault();
                // One target takes 3 fire damage, and the card source comes from the chosen
                // character's controller rather than from this card.
                IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(HeroUsingPassionText, new DamageSource(GameController, characterCardDealingDamage), 3,
                    DamageType.Fire,1,false, 1, false, false, false, null, null, null, null, null, false, null, null, false, null,
                    GameController.FindCardController(characterCardDealingDamage).GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(dealDamage);
                }
                else
                {
                    GameController.ExhaustCoroutine(dealDamage);
                }
            }
            else
            {
                // A null list is swapped for an empty one so the loop below simply deals no
                // damage.
                if (CardsSelectedByNonPassionEffect == null)
                {
                    CardsSelectedByNonPassionEffect = new List<Card>();
                }

                // Each target from the play effect is hit separately, so a play that chose one
                // target yields one 3-fire hit on it.
                foreach (Card kickedTarget in CardsSelectedByNonPassionEffect)
                {
                    //Escarlata deals the target 3 fire damage
                    IEnumerator damage = DealDamage(HeroUsingPassionText.CharacterCard, kickedTarget, 3, DamageType.Fire, false, false, false, null,
                        null, null, false, GetCardSource());
                    if (UseUnityCoroutines)
                    {
                        yield return GameController.StartCoroutine(damage);
                    }
                    else
                    {
                        GameController.ExhaustCoroutine(damage);
                    }
                }
            }

            yield break;
        }

        public override IEnumerator Play()
        {
            // This list collects the target decisions made by the damage call so they can be
            // reused by the passion text.
            List<SelectCardDecision> decisionsMadeWithBurningHeel = new List<SelectCardDecision>();

            // The character card deals 2 psychic damage to one selected target. The decisions list
            // sits among the arguments so the selections are recorded.
            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker,new DamageSource(GameController,CharacterCard),2,DamageType.Psychic,1,
                false,1,false,false,false,null,decisionsMadeWithBurningHeel,null,null,null,false,null,null,false,null,GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(dealDamage);
            }
            List<Card> cardsThatWereChosenByBurningHeel = new List<Card>();
            // The decisions are turned into plain cards, since the passion text takes a
            // List<Card>.
            foreach (SelectCardDecision selectCardDecision in decisionsMadeWithBurningHeel)
            {
                cardsThatWereChosenByBurningHeel.Add(selectCardDecision.SelectedCard);
            }

            List<DiscardCardAction> discardForPassionText = new List<DiscardCardAction>();
            IEnumerator selectAndDiscard = GameController.SelectAndDiscardCard(DecisionMaker, true, null, discardForPassionText, SelectionType.DiscardCard,
                null, null, false, null, GetCardSource());
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(selectAndDiscard);
            }
            else
            {
                GameController.ExhaustCoroutine(selectAndDiscard);
            }

            // The passion text starts only when the discard result list shows a card was actually
            // discarded. No discard skips it.
            if (DidDiscardCards(discardForPassionText))
            {
                // The targets hit for 2 psychic are passed on with the Firedancer flag false,
                // which matches the per-target fire path in PerformPassionText.
                IEnumerator beginPassiontext = InitiatePassionText(HeroTurnTakerController, cardsThatWereChosenByBurningHeel, false);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(beginPassiontext);
                }
                else
                {
                    GameController.ExhaustCoroutine(beginPassiontext);
                }
            }
        }
    }
}
