/*
 * Defines the human form of a two-form hero: its power either adds tokens to the shared pool and
 * then switches this card for the dragon form, or, when the turn taker's main character card has a
 * different shared identifier, only shows a message. Its incapacitated abilities offer a draw, a
 * one-use damage reduction, and a switch to the dragon form without tokens. The message counter is
 * the only state this controller keeps between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using Handelabra;

namespace RalvoLia.GoldDragon
{
	public class VELRIVEX_GoldDragonHumanCharacterCardController : VELRIVEX_GoldDragonCharacterCardController
	{
        /// <summary>
        /// Index of the next message to show; it cycles through antiGuiseMessages and lives only as
        /// long as this controller instance.
        /// </summary>
        private int antiGuiseMessageCounter = 0;
        private List<string> antiGuiseMessages = new List<string>() { 
        "\"Look,\" Gold Dragon says. \"I like you and all, but if you turn into a dragon in this battle, my lawyers will be on you faster than a speeding bullet.\"",
        "\"Please stop,\" says Gold Dragon."
        };

        public VELRIVEX_GoldDragonHumanCharacterCardController(Card card, TurnTakerController turnTakerController)
			: base(card, turnTakerController)
		{

        }

		public override IEnumerator UsePower(int index = 0)
		{
            // The check reads the turn taker's main character card, not this card, so the switch
            // only happens when that card's shared identifier is exactly GoldDragonCharacter; any
            // other value, including null, takes the message branch.
            if (TurnTakerController.CharacterCard.SharedIdentifier != "GoldDragonCharacter")
            {
                IEnumerator showMessage = GameController.SendMessageAction(this.antiGuiseMessages[this.antiGuiseMessageCounter], Priority.High, GetCardSource(), null, true);
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(showMessage);
                }
                else
                {
                    GameController.ExhaustCoroutine(showMessage);
                }
                // Advancing modulo the list length makes the messages repeat: with two messages
                // the counter goes 0, 1, 0, 1 across uses.
                this.antiGuiseMessageCounter = (this.antiGuiseMessageCounter + 1) % this.antiGuiseMessages.Count();
            }
            else
            {
                // Tokens added come from the power's first numeral, 3 by default.
                int tokensToAdd = GetPowerNumeral(0, 3);

                // Tokens go into the dragon card's pool before the switch, so the pool already
                // holds them when the switch happens.
                IEnumerator addTokens = GameController.AddTokensToPool(this.TimeLimitPool, tokensToAdd, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(addTokens);
                }
                else
                {
                    GameController.ExhaustCoroutine(addTokens);
                }

                IEnumerator switchToDragon = GameController.SwitchCards(this.CardWithoutReplacements, this.DragonCharacterCard, false, false, false, GetCardSource());
                if (UseUnityCoroutines)
                {
                    yield return GameController.StartCoroutine(switchToDragon);
                }
                else
                {
                    GameController.ExhaustCoroutine(switchToDragon);
                }
            }

			yield break;
		}

        /// <summary>
        /// Runs the incapacitated option chosen by index 0, 1 or 2; any other index ends without
        /// effect.
        /// </summary>
        public override IEnumerator UseIncapacitatedAbility(int index)
        {

            switch (index)
            {
                case 0:
                    {
                        // One player may draw a card now.
                        IEnumerator drawCard = GameController.SelectHeroToDrawCard(HeroTurnTakerController, false, true, false, null, null, null, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(drawCard);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(drawCard);
                        }

                        break;
                    }

                case 1:
                    {
                        // Reduce the next damage dealt to a hero target by 1.
                        List<SelectCardDecision> storedResults = new List<SelectCardDecision>();
                        // Only hero targets in play can be chosen; SelectionType.None is passed as
                        // the selection type, and the chosen card is read back from storedResults.
                        IEnumerator selectCard = GameController.SelectCardAndStoreResults(HeroTurnTakerController, SelectionType.None, new LinqCardCriteria((Card c) => c.IsHero && c.IsInPlay && c.IsTarget, null, true, false, null, null, false), storedResults, false, false, null, true, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(selectCard);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(selectCard);
                        }
                        SelectCardDecision selectCardDecision = storedResults.FirstOrDefault();
                        // If no card was chosen, the option ends without adding an effect.
                        if (selectCardDecision != null && selectCardDecision.SelectedCard != null)
                        {
                            Card selectedCard = selectCardDecision.SelectedCard;
                            if (selectedCard != null)
                            {
                                ReduceDamageStatusEffect damageStatusEffect = new ReduceDamageStatusEffect(1);

                                damageStatusEffect.TargetCriteria.IsSpecificCard = selectedCard;
                                // One use means the reduction applies to the next damage the
                                // chosen target takes and then ends; with no source criteria set,
                                // it applies whatever deals that damage.
                                damageStatusEffect.NumberOfUses = 1;

                                IEnumerator addReduceDamage = AddStatusEffect(damageStatusEffect);
                                if (UseUnityCoroutines)
                                {
                                    yield return GameController.StartCoroutine(addReduceDamage);
                                }
                                else
                                {
                                    GameController.ExhaustCoroutine(addReduceDamage);
                                }
                            }
                        }

                        break;
                    }

                case 2:
                    {
                        //This hero character card may be flipped face up.
                        IEnumerator switchToDragon = GameController.SwitchCards(this.CardWithoutReplacements, this.DragonCharacterCard, false, false, false, GetCardSource());
                        if (UseUnityCoroutines)
                        {
                            yield return GameController.StartCoroutine(switchToDragon);
                        }
                        else
                        {
                            GameController.ExhaustCoroutine(switchToDragon);
                        }

                        break;
                    }

                default:
                    yield break;
            }

        }
        
    }
}
