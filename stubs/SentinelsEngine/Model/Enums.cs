// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the engine's enums.
namespace Handelabra.Sentinels.Engine.Model
{
    public enum SelectionType
    {
        None, AddStatusEffect, CancelDamage, CannotDealDamage, CardToPutIntoPlay, CreateRedirectDamageStatusEffect, Custom,
        CustomDamageModification, DamageType, DealDamage, DealDamageDirect, DestroyCard, DiscardCard,
        EarnTicket, HealTarget, HeroCharacterCard, HeroCharacterDealingDamage, HeroToPlayCard,
        IncreaseDamage, MoveCard, MoveCardOnDeck, MoveCardToDrawPile, MoveCardToHand, MoveCardToHandFromDeck,
        MoveCardToShuffledPlayArea, OpenHeroCloseHero, PickRandomHero, PlayCard, PreventDamage, PutIntoHand, PutIntoPlay,
        RedirectDamage, RedirectDamageTarget, ReduceDamageTaken, ReducedDamage, RescueTarget, ReturnToHand,
        RevealAndDiscardCardDrawCardPower, RevealCardFromDeck, RevealCards, RevealCardsFromDeck, RevealOrShuffleDeck, SearchHerosDeck,
        SearchLocation, SelectCardToPlay, ShuffleDeckEnvironment, ShuffleDeckHero, ShuffleDeckVillain, TargetNonSelf,
        TurnTakerRevealCards, UseCard, UsePower, SelectFunction, SelectTurnTaker, DrawCard, DiscardCards, UseIncapacitatedAbility
    }

    public enum TriggerType
    {
        AddStatusEffect, CancelAction, ChangeDamageSource, ChangeDamageType, CreateStatusEffect, DealDamage, DestroySelf,
        DestroyTarget, DrawCard, GainHP, IncreaseHPGain, GainHeroTurnTakerUsePower, GainTicket, GainTokens, Hidden, HiddenLast, IncreaseDamage,
        ModifyDamageAmount, ModifyPhaseActions, ModifyTokens, MoveCard, Other, PlayCard, PreventDamage,
        PutIntoPlay, RedirectDamage, ReduceDamage, RemoveTokensFromPool, RevealCard, SearchTrash, WhenDestroyed, WouldBeDealtDamage,
        MakeDamageIrreducible, ImmuneToDamage, CounterDamage
    }

    public enum DamageType { Cold, Energy, Fire, Infernal, Lightning, Melee, Projectile, Psychic, Radiant, Sonic, Toxic }

    public enum TriggerTiming { Before, After }

    public enum Priority { Low, Medium, High }

    public enum ActionDescription { Unspecified, Unknown, DamageTaken, DestroySelf, NegativeEffectDescription, SelectTarget }

    public enum BeforeOrAfter { Before, After }

    public enum RevealedCardDisplay { None, Message, ShowMatchingCards, ShowRevealedCards }

    public enum Phase { Start, PlayCard, UsePower, DrawCard, UseIncapacitatedAbility, End }

    public enum CardControllerListType { IncreasePhaseActionCount, MakesIndestructible, ModifiesAnything }

    public enum TargetType { All, HighestHP }

    public enum LocationName { Deck, Trash, Hand, PlayArea, Revealed, OutOfGame, OffToTheSide, UnderCard, NextToCard }

    public enum EndingResult { AlternateDefeat, HeroesDestroyedDefeat, VillainDestroyedVictory }
}
