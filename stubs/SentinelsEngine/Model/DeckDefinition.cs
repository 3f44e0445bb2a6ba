// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the deck-list format, read from the mod's resources.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace Handelabra.Sentinels.Engine.Model
{
    internal class DeckDefinition
    {
        public string Name;
        public string Kind;
        public List<string> InitialCardIdentifiers = new List<string>();
        public List<CardDefinition> Cards = new List<CardDefinition>();
        public List<CardDefinition> PromoCards = new List<CardDefinition>();
        public List<SubDeckDefinition> Subdecks = new List<SubDeckDefinition>();

        // Reads RalvoLia.DeckLists.<Deck>DeckList.json from the assembly whose name is the identifier's first part.
        internal static DeckDefinition Load(string deckIdentifier)
        {
            int dot = deckIdentifier.IndexOf('.');
            string assemblyName = deckIdentifier.Substring(0, dot), deck = deckIdentifier.Substring(dot + 1);
            Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
            string resource = assemblyName + ".DeckLists." + deck + "DeckList.json";
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                    throw new FileNotFoundException("No deck list " + resource + " in " + assemblyName);
                using (var reader = new StreamReader(stream))
                    return JsonConvert.DeserializeObject<DeckDefinition>(reader.ReadToEnd());
            }
        }
    }

    internal class CardDefinition
    {
        public string Identifier;
        public string PromoIdentifier;
        public int Count = 1;
        public string Title;
        public List<string> Keywords;
        public int? Hitpoints;
        public bool Character;
        public string SharedIdentifier;
        public List<string> Powers;
        public List<string> IncapacitatedAbilities;
        public List<AbilityDefinition> ActivatableAbilities;
        public List<TokenPoolDefinition> TokenPools;
        public string FlippedTitle;

        // A promo card: the base card with the promo's own fields laid over it.
        internal CardDefinition WithPromo(CardDefinition promo) => new CardDefinition
        {
            Identifier = Identifier,
            PromoIdentifier = promo.PromoIdentifier,
            Count = Count,
            Title = promo.Title ?? Title,
            Keywords = promo.Keywords ?? Keywords,
            Hitpoints = promo.Hitpoints ?? Hitpoints,
            Character = Character,
            SharedIdentifier = promo.SharedIdentifier ?? SharedIdentifier,
            Powers = promo.Powers ?? Powers,
            IncapacitatedAbilities = promo.IncapacitatedAbilities ?? IncapacitatedAbilities,
            ActivatableAbilities = promo.ActivatableAbilities ?? ActivatableAbilities,
            TokenPools = promo.TokenPools ?? TokenPools,
            FlippedTitle = promo.FlippedTitle ?? FlippedTitle
        };
    }

    internal class SubDeckDefinition
    {
        public string Identifier;
        public string Name;
        public List<CardDefinition> Cards = new List<CardDefinition>();
    }

    internal class AbilityDefinition
    {
        public string Name;
        public string Text;
    }

    internal class TokenPoolDefinition
    {
        public string Identifier;
        public string Name;
        public int InitialValue;
    }
}
