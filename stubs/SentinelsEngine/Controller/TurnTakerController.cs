// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: turn taker controllers.
using System.Collections;
using System.Collections.Generic;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Controller
{
    public class TurnTakerController
    {
        public TurnTakerController(TurnTaker turnTaker, GameController gameController)
        {
            TurnTaker = turnTaker;
            GameController = gameController;
        }

        public TurnTaker TurnTaker { get; }
        public GameController GameController { get; }
        public Card CharacterCard => TurnTaker.CharacterCard;
        public CardController CharacterCardController => GameController.FindCardController(CharacterCard);
        public bool IsHero => TurnTaker.IsHero;
        public bool IsVillain => TurnTaker.IsVillain;
        public bool IsEnvironment => TurnTaker.IsEnvironment;
        public bool UseUnityCoroutines => GameController.UseUnityCoroutines;
        public HeroTurnTakerController ToHero() => this as HeroTurnTakerController;
        public override string ToString() => TurnTaker.Name;

        // What the turn taker does when the game starts, after its cards' triggers are in place.
        public virtual IEnumerator StartGame() { yield break; }
    }

    public class HeroTurnTakerController : TurnTakerController
    {
        public HeroTurnTakerController(TurnTaker turnTaker, GameController gameController) : base(turnTaker, gameController)
        {
        }

        public HeroTurnTaker HeroTurnTaker => TurnTaker.ToHero();
        public IEnumerable<Card> CharacterCards => TurnTaker.CharacterCards;
        public bool IsIncapacitated => TurnTaker.IsIncapacitated;
        public HeroTurnTakerController FindDecisionMaker() => this;
    }
}
