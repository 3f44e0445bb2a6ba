/*
 * Runs a hand-reveal contest at the start of each environment turn. A chosen hero shows their hand
 * and earns a ticket through EarnTicket only if it holds at least one One-Shot, one Ongoing, one
 * Equipment and one Limited card. Otherwise a message says which of those kinds were present and
 * which were missing. BuildMessage writes both that message and the per-hero special strings
 * registered when the controller is built, switching tense between them, and
 * JoinWithFinalDelimiter turns its lists into readable phrases.
 */
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalvoLia.AlesiaCircus
{
    class VELRIVEX_JugglingContestCardController : VELRIVEX_AlesiaCardController
    {
        public VELRIVEX_JugglingContestCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
            // One special string is registered per hero known when this controller is constructed.
            // Each is a lambda, so its text is rebuilt in present tense from that hero's current
            // hand whenever it is shown.
            foreach(HeroTurnTaker htt in GameController.AllHeroes)
            {
                SpecialStringMaker.ShowSpecialString(() => BuildMessage(htt, htt.Hand.Cards, true));
            }
        }
        public override void AddTriggers()
        {
            base.AddStartOfTurnTrigger((tt) => tt.IsEnvironment, this.BeginContest, new TriggerType[]
            {
                TriggerType.RevealCard,
                TriggerType.GainTicket
            });
        }
        private IEnumerator BeginContest(PhaseChangeAction arg)
        {
            List<SelectTurnTakerDecision> selectHeroResult = new List<SelectTurnTakerDecision>();
            IEnumerator selectHero = GameController.SelectTurnTaker(DecisionMaker,
                SelectionType.TurnTakerRevealCards,
                selectHeroResult,
                true,
                false,
                (tt) => tt.IsHero,
                null,
                null,
                false,
                true,
                false,
                GetCardSource());
            if(UseUnityCoroutines) {
                yield return GameController.StartCoroutine(selectHero);
            } else {
                GameController.ExhaustCoroutine(selectHero);
            }
            // If no hero was selected, nothing is revealed and no ticket is granted.
            if (DidSelectTurnTaker(selectHeroResult))
            {
                TurnTaker juggler = GetSelectedTurnTaker(selectHeroResult);
                
                IEnumerator revealHand = GameController.SendMessageAction(
                    juggler.Name + " reveals their hand.",
                    Priority.Medium,
                    GetCardSource(),
                    juggler.ToHero().Hand.Cards
                    );
                if(UseUnityCoroutines) {
                    yield return GameController.StartCoroutine(revealHand);
                } else {
                    GameController.ExhaustCoroutine(revealHand);
                }

                // One card can pass more than one test, so a Limited Equipment card counts for
                // both Equipment and Limited, and four separate cards are not required.
                if ( juggler.ToHero().Hand.Cards.Where( c => c.IsOneShot ).Any()
                  && juggler.ToHero().Hand.Cards.Where( c => c.IsOngoing ).Any()
                  && juggler.ToHero().Hand.Cards.Where( c => GameController.IsEquipment( c ) ).Any()
                  && juggler.ToHero().Hand.Cards.Where( c => c.IsLimited ).Any()
                ) {
                    if(UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(EarnTicket(juggler.ToHero()));
                    } else {
                        GameController.ExhaustCoroutine(EarnTicket(juggler.ToHero()));
                    }
                }
                else
                {
                    // BuildMessage is called with its default past tense here, unlike the
                    // present-tense special strings.
                    IEnumerator showFailureMessage =  GameController.SendMessageAction(
                    BuildMessage( juggler.ToHero(), juggler.ToHero().Hand.Cards ),
                    Priority.High,
                    GetCardSource()
                    );
                    if(UseUnityCoroutines) {
                        yield return GameController.StartCoroutine(showFailureMessage);
                    } else {
                        GameController.ExhaustCoroutine(showFailureMessage);
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Sorts the four card kinds into present and absent lists in a fixed order (One-Shot,
        /// Ongoing, Equipment, Limited), so the two lists always hold four names between them and
        /// are never both empty. For a hand with only Ongoing and Equipment cards in past tense,
        /// the result is "X had Ongoing and Equipment card(s) in their hand, but did not have any
        /// One-Shot or Limited cards."
        /// </summary>
        private string BuildMessage(HeroTurnTaker player, IEnumerable<Card> cardsInHand, bool presentTense = false)
        {
            List<string> types = new List<string>();
            List<string> absentTypes = new List<string>();
            if (cardsInHand.Where(c => c.IsOneShot).Any())
                types.Add("One-Shot");
            else
                absentTypes.Add("One-Shot");

            if (cardsInHand.Where(c => c.IsOngoing).Any())
                types.Add("Ongoing");
            else
                absentTypes.Add("Ongoing");

            if (cardsInHand.Where(c => GameController.IsEquipment(c)).Any())
                types.Add("Equipment");
            else
                absentTypes.Add("Equipment");

            if (cardsInHand.Where(c => c.IsLimited).Any())
                types.Add("Limited");
            else
                absentTypes.Add("Limited");

            string have = (presentTense ? " has " : " had ");
            string notHave = (presentTense ? " does " : " did ");
            // If no kind is present, only the "not have any" form is used. If all four are
            // present, only the "has" form is used. Otherwise both halves are joined with "but".
            if (types.Count() == 0)
                return player.Name + notHave + "not have any " + JoinWithFinalDelimiter(absentTypes, "or") + " cards in their hand.";
            else if (absentTypes.Count() == 0)
                return player.Name + have + JoinWithFinalDelimiter(types, "and") + " card(s) in their hand.";
            else
                return player.Name + have + JoinWithFinalDelimiter(types, "and") + " card(s) in their hand, but" + notHave + "not have any " + JoinWithFinalDelimiter(absentTypes, "or") + " cards.";
        }

        /// <summary>
        /// Joins every name but the last with commas and puts the delimiter before the last name,
        /// with no comma before it. For example, ["One-Shot", "Ongoing", "Limited"] with "or" gives
        /// "One-Shot, Ongoing or Limited". An empty list gives an empty string, and a single name
        /// is returned unchanged.
        /// </summary>
        private string JoinWithFinalDelimiter(List<string> stringsToJoin, string finalDelimiter)
        {
            if(stringsToJoin.Count == 0)
                return "";
            if (stringsToJoin.Count == 1)
                return stringsToJoin.FirstOrDefault();
            string joinedStrings = "";
            string[] joinedStringsArray = new string[stringsToJoin.Count - 1];
            stringsToJoin.CopyTo(0, joinedStringsArray, 0, stringsToJoin.Count - 1);
            joinedStrings = string.Join(", ", joinedStringsArray);
            return joinedStrings + ' ' + finalDelimiter + ' ' + stringsToJoin.LastOrDefault();
        }
    }
}
