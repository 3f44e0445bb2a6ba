/*
 * Card that gives its own turn taker one extra card play in the play phase on any turn where a
 * passion ability has been activated, as recorded in the journal. Its special string reports
 * whether that has happened this turn. The power draws until the hand holds 6 cards, then destroys
 * this card. While the card is destroyed, an after-destroyed action deals 2 melee damage from the
 * environment to the hero's character card.
 */
using System.Collections;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;

namespace RalvoLia.Escarlata
{
    internal class VELRIVEX_TheCrimsonValkyrieCardController : CardController
    {
        public VELRIVEX_TheCrimsonValkyrieCardController(Card card, TurnTakerController turnTakerController) : base(
            card, turnTakerController)
        {
            // Registers this controller in the engine list for increased phase action counts; the
            // matching trigger is added in AddTriggers.
            GameController.AddCardControllerToList(CardControllerListType.IncreasePhaseActionCount, this);
            SpecialStringMaker.ShowSpecialString(() => {
                if (HasPerformedPassionThisTurn) return "Passion text has been performed this turn.";
                else return "No Passion text has been performed this turn.";

                }
            );
        }

        private bool HasPerformedPassionThisTurn
        {
            get
            {
                // Counts any journal entry with the passion key from the current turn, whichever
                // card or hero produced it.
                return Journal.ActivateAbilityEntries().Any(
                    (ActivateAbilityJournalEntry entry) => entry.AbilityKey == "passion" && entry.TurnIndex.Equals(Game.TurnIndex));
            }
        }

        public override void AddTriggers()
        {
            // Adds 1 to the play phase's action count whenever the predicate holds for the turn
            // taker.
            AddAdditionalPhaseActionTrigger(tt => ShouldIncreasePhaseActionCount(tt), Phase.PlayCard, 1);
        }

        private bool ShouldIncreasePhaseActionCount(TurnTaker tt)
        {
            // Only this card's own turn taker benefits, and only after a passion has happened this
            // turn.
            if (tt == base.TurnTaker)
                if (HasPerformedPassionThisTurn)
                    return true;
            return false;
        }
        public override IEnumerator UsePower(int index = 0)
        {
            // Defaults are a hand size of 6 and 2 environment damage.
            int cardsToDrawTo = GetPowerNumeral(0, 6);
            int damageFromEnvironment = GetPowerNumeral(1, 2);

            IEnumerator drawUntilHandIsFull = DrawCardsUntilHandSizeReached(HeroTurnTakerController, cardsToDrawTo);
            if (UseUnityCoroutines)
            {
                yield return GameController.StartCoroutine(drawUntilHandIsFull);
            }
            else
            {
                GameController.ExhaustCoroutine(drawUntilHandIsFull);
            }

            IEnumerator destroyTheSweetBike = GameController.DestroyCard(DecisionMaker, Card, false, null, null, null,
                null, null, null, null, null, GetCardSource());

            // Built here but run only through the after-destroyed action below.
            IEnumerator takeEnvironmentDamage = GameController.DealDamageToTarget(
                new DamageSource(GameController, FindEnvironment().TurnTaker), CharacterCard, damageFromEnvironment,
                DamageType.Melee, false, false, cardSource: GetCardSource());

            // Registered before the destruction so the damage happens during it. It is removed
            // once the destruction finishes, so it is attached only for this power's destruction.
            var fallOnFaceAction = AddAfterDestroyedAction(a => takeEnvironmentDamage);

            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(destroyTheSweetBike);
            else GameController.ExhaustCoroutine(destroyTheSweetBike);

            RemoveAfterDestroyedAction(fallOnFaceAction);

            yield break;
        }
    }
}
