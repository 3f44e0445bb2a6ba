/*
 * Adds two suit-gated triggers. With club, damage dealt by the character card is irreducible. With
 * diamond, when a non-hero target damages a hero other than the character card and the property
 * below is not yet set, the character card deals that source 2 melee damage. The response sets a
 * card property that the trigger condition reads, so later hits are ignored once it has fired.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Cyvaro
{
    class VELRIVEX_ShibaKarikiCardController : SuitUserCardController
    {
        /// <summary>
        /// This is the key of the card property. The constructor also shows its state in the card's
        /// display text.
        /// </summary>
        private const string FirstDamageToHeroThisTurn = "FirstDamageToHeroThisTurn";

        public VELRIVEX_ShibaKarikiCardController(Card card, TurnTakerController turnTakerController)
            : base(card, turnTakerController)
        {

            SpecialStringMaker.ShowHasBeenUsedThisTurn(FirstDamageToHeroThisTurn, "{0} has already taken effect this turn.", "{0} has not yet taken effect this turn.");

        }

        protected override List<string> SuitsUsed
        {
            get
            {
                return new List<string>
                {
                    DIAMOND,
                    CLUB
                };
            }
        }

        public override void AddTriggers()
        {
            // make damage irreducible
            AddMakeDamageIrreducibleTrigger((DealDamageAction dd) => dd.DamageSource.IsSameCard(CharacterCard) && HasClub);

            // the first time each turn a non-hero target damages another hero, deal that target 2 melee damage
            AddTrigger<DealDamageAction>((DealDamageAction dd) => !IsPropertyTrue(FirstDamageToHeroThisTurn) && dd.DamageSource.IsTarget && !dd.DamageSource.IsHero && dd.DidDealDamage && dd.Target.IsHero && dd.Target != CharacterCard && HasDiamond, FirstDamageDealtResponse, TriggerType.DealDamage, TriggerTiming.After, ActionDescription.DamageTaken);
        }

        private IEnumerator FirstDamageDealtResponse(DealDamageAction dd)
        {
            // journal it to track when this occurs
            SetCardPropertyToTrueIfRealAction(FirstDamageToHeroThisTurn);

            // The condition already guaranteed the source is a non-hero target, so its card is the
            // one hit back.
            IEnumerator retaliationDamage = DealDamage(CharacterCard, dd.DamageSource.Card, 2, DamageType.Melee);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(retaliationDamage);
            }
            else
            {
                GameController.ExhaustCoroutine(retaliationDamage);
            }
        }
    }
}
