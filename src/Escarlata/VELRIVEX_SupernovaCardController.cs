/*
 * Card holding a token pool that counts successful passion activations while it is in play. Play
 * resets the pool to its initial value, and so does destruction. A hidden trigger adds one token
 * after each successful ability activation keyed "passion". The power deals two damage instances,
 * fire then radiant, to the chosen targets, each equal to the pool's current value. It then
 * destroys the card, which resets the pool through the destroyed trigger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.Escarlata
{
    class VELRIVEX_SupernovaCardController : CardController
    {
        public const string SupernovaPoolIdentifier = "SupernovaPool";
        public VELRIVEX_SupernovaCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // Shows the pool's value in the card's displayed text.
            SpecialStringMaker.ShowTokenPool(Card.FindTokenPool(SupernovaPoolIdentifier));
        }


        public IEnumerator ResetTokenValue()
        {
            // Changes the pool directly; the yield only makes this usable as a coroutine step.
            Card.FindTokenPool(SupernovaPoolIdentifier).SetToInitialValue();
            yield return null;
        }

        public override IEnumerator Play()
        {
            IEnumerator coroutine = ResetTokenValue();
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(coroutine);
            }
            else
            {
                GameController.ExhaustCoroutine(coroutine);
            }
            yield break;
        }

        public override void AddTriggers()
        {
            // Matches activations from any card or hero, since it checks only the key and success.
            // Running After means the token is added once the activation has completed. For
            // example, three successful passions add 3 tokens.
            AddTrigger<ActivateAbilityAction>(ft => ft.ActivatableAbility.AbilityKey == "passion" && ft.IsSuccessful, 
                ft => GameController.AddTokensToPool(Card.FindTokenPool(SupernovaPoolIdentifier), 1, GetCardSource()),
                TriggerType.Hidden, TriggerTiming.After);
            // Destruction resets the count, so a later copy in play starts again from the initial
            // value.
            AddWhenDestroyedTrigger(dc => ResetTokenValue(), TriggerType.WhenDestroyed);
        }

        public override IEnumerator UsePower(int index = 0)
        {
            // Target count defaults to 1.
            int numberOfTargets = GetPowerNumeral(0, 1);
            // The amount is read from the pool when the damage resolves. With a pool of 3, each
            // target takes 3 fire and then 3 radiant.
            Func<Card, int?> amountOfDamage = c => Card.FindTokenPool(SupernovaPoolIdentifier).CurrentValue;
            IEnumerator dealFireAndRadiantDamage = SelectTargetsAndDealMultipleInstancesOfDamage(new List<DealDamageAction>
            {
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, amountOfDamage, DamageType.Fire),
                new DealDamageAction(GetCardSource(), new DamageSource(GameController, CharacterCard), null, amountOfDamage, DamageType.Radiant)
            }, null, null, numberOfTargets, numberOfTargets);

            // Created here but run only after the damage has finished.
            IEnumerator destroySupernova = GameController.DestroyCard(DecisionMaker, Card, false, null, null, null, null, null, null, null, null, GetCardSource());

            // Damage must come first: destroying the card triggers the reset, which would change
            // the amount the damage reads.
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(dealFireAndRadiantDamage);
                yield return GameController.StartCoroutine(destroySupernova);
            }
            else
            {
                GameController.ExhaustCoroutine(dealFireAndRadiantDamage);
                GameController.ExhaustCoroutine(destroySupernova);
            }
            yield break;
        }
    }
}
