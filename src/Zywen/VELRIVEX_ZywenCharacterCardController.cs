using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.Engine.Controller;

namespace RalvoLia.Zywen
{
    /// <summary>
    /// This is Zywen's hero character card: one innate power plus three incapacitated abilities,
    /// chosen by index.
    /// </summary>
    public class VELRIVEX_ZywenCharacterCardController : HeroCharacterCardController
    {
        public VELRIVEX_ZywenCharacterCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public string str;

        // When the character card is incapacitated...
        public override IEnumerator UseIncapacitatedAbility(int index)
        {
            // If this card is flipped (incapacitated) ...
            switch (index)
            {
                // A hero target is chosen. It deals 1 fire damage, and then that same card regains
                // 1 HP.
                case 0:
                    {
                        var selectHeroResults = new List<SelectCardsDecision>();
                        //...the player chooses a hero target in play...
                        IEnumerator selectHeroTarget = GameController.SelectCardsAndStoreResults(DecisionMaker, SelectionType.HeroCharacterCard, (Card c) => c.IsHero && c.IsTarget, 1, selectHeroResults, false, null, true);
                        if (UseUnityCoroutines)
                            yield return GameController.StartCoroutine(selectHeroTarget);
                        else
                            GameController.ExhaustCoroutine(selectHeroTarget);

                        // If no hero target was selected, the ability does nothing.
                        if (DidSelectCards(selectHeroResults, 1))
                        {
                            // The damage decision goes to the controller of the chosen card's
                            // owner, not to this player.
                            var selectedHeroTarget = selectHeroResults.FirstOrDefault().SelectedCard;
                            //Dealing 1 fire damage
                            IEnumerator dealDamage = GameController.SelectTargetsAndDealDamage(GameController.FindHeroTurnTakerController(selectedHeroTarget.Owner.ToHero()), new DamageSource(GameController, selectedHeroTarget), 1, DamageType.Fire, 1, false, 0, false, false, false, null, null, null, null, null, false, null, null, false, null, GetCardSource());
                            if (base.UseUnityCoroutines)
                                yield return GameController.StartCoroutine(dealDamage);
                            else
                                GameController.ExhaustCoroutine(dealDamage);

                            //and that target regains 1 HP
                            IEnumerator regainHP = GameController.GainHP(selectedHeroTarget, 1, null, null, GetCardSource());
                            if (UseUnityCoroutines)
                                yield return GameController.StartCoroutine(regainHP);
                            else
                                GameController.ExhaustCoroutine(regainHP);
                        }
                        yield break;
                    }
                // Any hero may be selected to play a card, not only Zywen's player.
                case 1:
                    //You may play a card from your hand.
                    IEnumerator playCard = GameController.SelectHeroToPlayCard(DecisionMaker, false, true, false, null, null, null, false, true, GetCardSource());
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(playCard);
                    else
                        GameController.ExhaustCoroutine(playCard);
                    yield break;

                // Any hero may be selected to use a power.
                case 2:
                    //You may use a power.
                    IEnumerator usePower = GameController.SelectHeroToUsePower(DecisionMaker, false, true, false, null, null, null, true, true, GetCardSource());
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(usePower);
                    else
                        GameController.ExhaustCoroutine(usePower);
                    yield break;
            }
            // An index other than 0, 1 or 2 does nothing.
            yield break;
        }

        // When this hero uses their power...
        public override IEnumerator UsePower(int index = 0)
        {
            // Number of fire damage dealt
            int powerNumeral1 = GetPowerNumeral(0, 1);
            // Number of times it's dealt
            int powerNumeral2 = GetPowerNumeral(1, 1);

            // The results are kept so that the heal happens only when damage actually landed.
            List<DealDamageAction> damageResults = new List<DealDamageAction>();

            // This hero may deal a certain number of times
            IEnumerator dealOneFireDamage = GameController.SelectTargetsAndDealDamage(DecisionMaker, new DamageSource(GameController, Card), powerNumeral2, DamageType.Fire, powerNumeral1, false, powerNumeral1, false, false, false, null, null, damageResults, null, null, false, null, null, false, null, GetCardSource());

            // Make that decision
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(dealOneFireDamage);
            else
                GameController.ExhaustCoroutine(dealOneFireDamage);

            // If one or more cards have actually been damaged...
            if (DidDealDamage(damageResults))
            {
                //...regain 1 HP.
                IEnumerator regainHP = GameController.GainHP(CharacterCard, GetPowerNumeral(2, 1), null, null, GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(regainHP);
                else
                    GameController.ExhaustCoroutine(regainHP);
            }
            yield break;
        }
    }
}

namespace RalvoLia.Zywen
{
    // A card controller defines and modifies the behavior of the card during the game via events.
    // Read the wiki page on events and on card controllers for more information.
    public class VELRIVEX_FormOfTheBatCardController : CardController
    {
        public VELRIVEX_FormOfTheBatCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            //Whenever an ongoing card of this card's owner is played, absorb it...
            base.AddTrigger<PlayCardAction>((PlayCardAction pca) => pca.CardToPlay.IsOngoing && pca.CardToPlay.Owner == base.Card.Owner && !base.Card.IsLeavingPlay, AbsorbOngoingResponse, TriggerType.MoveCard, TriggerTiming.After, ActionDescription.Unspecified, false, true, null, false, null, null, false, false);

            //Whenever this card leaves play...
            AddBeforeLeavesPlayAction(PlayCardsUnderThis, TriggerType.PlayCard);

            // When damage would be dealt to this hero, reduce that damage by 1.
            AddReduceDamageTrigger((Card c) => c == this.CharacterCard, 1);
        }

        public override IEnumerator Play()
        {
            //When this card enters play absorb all ongoings
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(this.AbsorbAllOngoings());
            else
                GameController.ExhaustCoroutine(this.AbsorbAllOngoings());
            yield break;
        }

        // The cards placed under this one are played after it leaves play
        private IEnumerator PlayCardsUnderThis(GameAction arg)
        {
            // Get all cards placed under it
            List<Card> cardsUnderneath = GameController.FindCardsWhere((Card c) => c.IsInLocation(base.Card.UnderLocation), true, null, null).ToList<Card>();

            while (cardsUnderneath.Any<Card>())
            {
                List<PlayCardAction> playCardResult = new List<PlayCardAction>();
                IEnumerator playCardFromUnderneath = base.GameController.SelectAndPlayCard(DecisionMaker, cardsUnderneath, false, false, playCardResult, GetCardSource(), false);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(playCardFromUnderneath);
                else
                    GameController.ExhaustCoroutine(playCardFromUnderneath);

                // If no card was played this round, the loop stops here. Otherwise it would offer
                // the same cards forever.
                if (!playCardResult.Any<PlayCardAction>())
                {
                    yield break;
                }
                cardsUnderneath.Remove(playCardResult.FirstOrDefault<PlayCardAction>().CardToPlay);
            }
            yield break;
        }

        // Needed to register the event
        private IEnumerator AbsorbOngoingResponse(PlayCardAction arg = null)
        {
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(this.AbsorbAllOngoings());
            else
                GameController.ExhaustCoroutine(this.AbsorbAllOngoings());
            yield break;
        }

        private IEnumerator AbsorbAllOngoings()
        {
            // All of this hero's other ongoings in play
            IEnumerable<Card> cardsToMove = base.HeroTurnTaker.GetCardsWhere((Card c) => c.IsInPlayAndNotUnderCard && c.IsOngoing && c != base.Card);
            // Calculate HP gain
            int hpRegained = cardsToMove.Count<Card>();

            IEnumerator moveAllOngoings = BulkMoveCard(DecisionMaker, cardsToMove, base.Card.UnderLocation, false, false, DecisionMaker, false);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(moveAllOngoings);
            else
                GameController.ExhaustCoroutine(moveAllOngoings);

            // The gain runs even with no ongoings absorbed, with an amount of 0.
            IEnumerator regainHP = GameController.GainHP(base.CharacterCard, hpRegained, null, null, GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(regainHP);
            else
                GameController.ExhaustCoroutine(regainHP);
            yield break;
        }

        //The ability of this card allows you to destroy it
        public override IEnumerator UsePower(int index = 0)
        {
            // Destroying this card makes it leave play, which plays the cards under it.
            IEnumerator destroySelf = GameController.DestroyCard(DecisionMaker, Card, false, null, null, null, null, null, null, null, null, GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(destroySelf);
            else
                GameController.ExhaustCoroutine(destroySelf);
            yield break;
        }
    }
}

namespace RalvoLia.Zywen
{
    // A card controller defines and modifies the behavior of the card during the game via events.
    // Read the wiki page on events and on card controllers for more information.
    public class VELRIVEX_ShadowHoldCardController : CardController
    {
        public VELRIVEX_ShadowHoldCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override void AddTriggers()
        {
            // Damage dealt to the target next to this card is irreducible
            base.AddMakeDamageIrreducibleTrigger((DealDamageAction dda) => IsThisCardNextToCard(dda.Target));

            // At the end of your turn this hero deals itself 1 psychic damage
            base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.CharacterCard, (Card c) => c == CharacterCard, TargetType.All, 1, DamageType.Psychic);

            // At the end of your turn this hero deals the target next to this card 1 psychic damage
            base.AddDealDamageAtEndOfTurnTrigger(base.TurnTaker, base.CharacterCard, (Card c) => IsThisCardNextToCard(c), TargetType.All, 1, DamageType.Psychic);

            // This card is destroyed along with its host, so it never stays next to nothing.
            base.AddIfTheTargetThatThisCardIsNextToLeavesPlayDestroyThisCardTrigger();

        }

        // Choose a target for this card to be played next to
        public override IEnumerator DeterminePlayLocation(List<MoveCardDestination> storedResults, bool isPutIntoPlay, List<IDecision> decisionSources, Location overridePlayArea = null, LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Any target can be chosen, hero or villain.
            IEnumerator coroutine = base.SelectCardThisCardWillMoveNextTo(new LinqCardCriteria((Card c) => c.IsTarget, "targets"), storedResults, isPutIntoPlay, decisionSources);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(coroutine);
            else
                GameController.ExhaustCoroutine(coroutine);
            yield break;
        }
    }
}

namespace RalvoLia.Zywen
{
    //A card controller defines and modifies the behavior of the card during the game via events.
    //Read the wiki page on events and on card controllers for more information.
    public class VELRIVEX_GothifyCardController : CardController
    {
        public VELRIVEX_GothifyCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        public override IEnumerator Play()
        {
            // Search the deck for one of the Veil cards
            IEnumerator searchDeck = SearchForCards(this.DecisionMaker, true, false, 1, 1, new LinqCardCriteria((Card c) => c.Identifier == "VELRIVEX_TheVeilsBlessing" || c.Identifier == "VELRIVEX_TheVeilsCurse"), false, true, false, true);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(searchDeck);
            else
                GameController.ExhaustCoroutine(searchDeck);
            yield break;
        }

        public override void AddTriggers()
        {
            // Change damage dealt by the hero next to this card to psychic damage
            base.AddChangeDamageTypeTrigger((DealDamageAction dda) => IsThisCardNextToCard(dda.DamageSource), DamageType.Psychic);
            // Increase damage dealt by the hero next to this card by 1
            base.AddIncreaseDamageTrigger((DealDamageAction dda) => IsThisCardNextToCard(dda.DamageSource), 1);

            // At the start of your turn, destroy this card
            AddStartOfTurnTrigger((TurnTaker tt) => tt == TurnTaker, DestroyThisCardResponse, TriggerType.DestroySelf, null, false);
        }

        public override IEnumerator DeterminePlayLocation(
          List<MoveCardDestination> storedResults,
          bool isPutIntoPlay,
          List<IDecision> decisionSources,
          Location overridePlayArea = null,
          LinqTurnTakerCriteria additionalTurnTakerCriteria = null)
        {
            // Only hero character cards can host this card.
            IEnumerator coroutine = SelectCardThisCardWillMoveNextTo(
              new LinqCardCriteria((Card c) => c.IsHeroCharacterCard, "heroes"),
              storedResults,
              isPutIntoPlay,
              decisionSources);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(coroutine);
            else
                GameController.ExhaustCoroutine(coroutine);
        }
    }
}

namespace RalvoLia.Zywen
{
    internal class VELRIVEX_ScreamingShadowsCardController : CardController
    {
        public VELRIVEX_ScreamingShadowsCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController) { }

        //A card controller defines and modifies the behavior of the card during the game via events.
        //Read the wiki page on events and on card controllers for more information.

        public override IEnumerator UsePower(int index = 0)
        {
            // Numeral 0 is the number of targets, default 1. Numerals 1 and 2 are the psychic and
            // toxic amounts, default 2 each.
            int powerNumeral = base.GetPowerNumeral(0, 1);
            int powerNumeral2 = base.GetPowerNumeral(1, 2);
            int powerNumeral3 = base.GetPowerNumeral(2, 2);
            //This hero deals 1 target 2 psychic damage and 2 toxic damage.
            IEnumerator dealDamageTwice = base.SelectTargetsAndDealMultipleInstancesOfDamage(new List<DealDamageAction>
            {
                new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, base.CharacterCard), null, powerNumeral2, DamageType.Psychic, false, null, null, null,false),
                new DealDamageAction(GetCardSource(null), new DamageSource(base.GameController, base.CharacterCard), null, powerNumeral3, DamageType.Toxic, false, null, null, null, false),
            }, null, null,powerNumeral, powerNumeral, false, null, null, true, false, null);
            if (base.UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(dealDamageTwice);
            else
                base.GameController.ExhaustCoroutine(dealDamageTwice);
            //This hero deals itself 1 psychic damage
            IEnumerator dealSelfDamage = base.DealDamage(base.CharacterCard, base.CharacterCard, 1, DamageType.Psychic, false, false, false, null, null, null, false, GetCardSource());
            if (base.UseUnityCoroutines)
                yield return base.GameController.StartCoroutine(dealSelfDamage);
            else
                base.GameController.ExhaustCoroutine(dealSelfDamage);
            yield break;
        }
    }
}
