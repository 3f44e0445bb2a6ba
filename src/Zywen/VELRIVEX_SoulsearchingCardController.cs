/*
 * Draws two cards, then offers an optional extra draw and an optional play from hand. Each of
 * those two options costs the character card 1 Infernal self-damage, but only when it actually
 * happens. The steps run in a fixed order (draw two, ask, maybe draw, maybe play), and each waits
 * for the previous coroutine before reading its stored results.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra.Sentinels.AI;

namespace RalvoLia.Zywen
{
    class VELRIVEX_SoulsearchingCardController : CardController
    {
        public VELRIVEX_SoulsearchingCardController(Card card, TurnTakerController turnTakerController) : base(card, turnTakerController)
        {
        }
        public override IEnumerator Play()
        {
            // These two draws are unconditional and carry no self-damage.
            IEnumerator drawTwo = base.DrawCards(DecisionMaker, 2);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(drawTwo);
            else
                GameController.ExhaustCoroutine(drawTwo);
            var askToDrawResults = new List<YesNoCardDecision>();
            // Uses a custom selection type on this card. The yes/no answer lands in
            // askToDrawResults.
            IEnumerator askToDraw = GameController.MakeYesNoCardDecision(DecisionMaker, SelectionType.Custom, Card, null, askToDrawResults, null, GetCardSource());
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(askToDraw);
            else
                GameController.ExhaustCoroutine(askToDraw);
            // An empty result list or a missing yes both count as declining, so no extra draw
            // happens.
            bool choseToDraw = askToDrawResults.Count > 0 && askToDrawResults[0].Answer == true;
            if (choseToDraw)
            {
                List<DrawCardAction> drawResults = new List<DrawCardAction>();
                // The draw action is stored so the code can check afterwards whether a card really
                // came out.
                IEnumerator drawOne = DrawCard(HeroTurnTaker, storedResults: drawResults);
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(drawOne);
                else
                    GameController.ExhaustCoroutine(drawOne);
                // The self-damage is tied to a successful draw, not to the answer. Saying yes but
                // drawing nothing costs no HP.
                if (DidDrawCards(drawResults))
                {
                    IEnumerator dealSelfDamage = base.DealDamage(CharacterCard, CharacterCard, 1, DamageType.Infernal, cardSource: GetCardSource());
                    if (UseUnityCoroutines)
                        yield return GameController.StartCoroutine(dealSelfDamage);
                    else
                        GameController.ExhaustCoroutine(dealSelfDamage);
                }
            }
            List<PlayCardAction> playResults = new List<PlayCardAction>();
            // The play is optional. Its results are stored to decide the second self-damage.
            IEnumerator playACard = SelectAndPlayCardFromHand(DecisionMaker, true, storedResults: playResults);
            if (UseUnityCoroutines)
                yield return GameController.StartCoroutine(playACard);
            else
                GameController.ExhaustCoroutine(playACard);
            // This self-damage is independent of the draw branch. Drawing and playing together
            // cost 2 HP in total.
            if (DidPlayCards(playResults))
            {
                IEnumerator dealSelfDamage = base.DealDamage(CharacterCard, CharacterCard, 1, DamageType.Infernal, cardSource: GetCardSource());
                if (UseUnityCoroutines)
                    yield return GameController.StartCoroutine(dealSelfDamage);
                else
                    GameController.ExhaustCoroutine(dealSelfDamage);
            }
            yield break;
        }
    }
}
