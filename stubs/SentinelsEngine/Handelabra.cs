// Stand-in for the Sentinels of the Multiverse engine, written for the RalvoLia mod: the Handelabra helpers and the namespaces some files only name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra
{
    public static class Log
    {
        public static Action<string> Output { get; set; }
        public static void Debug(string message) => Output?.Invoke("[debug] " + message);
        public static void Warning(string message) => Output?.Invoke("[warning] " + message);
    }

    public static class EnumerableExtensions
    {
        // "a, b and c" (or "a, b or c").
        public static string ToCommaList<T>(this IEnumerable<T> items, bool useWordAnd = false, bool useWordOr = false, string emptyText = null, string separator = null)
        {
            var list = items.Select(i => i?.ToString()).ToList();
            if (list.Count == 0) return emptyText ?? "";
            if (list.Count == 1 || !(useWordAnd || useWordOr)) return string.Join(separator ?? ", ", list);
            return string.Join(separator ?? ", ", list.Take(list.Count - 1)) + (useWordAnd ? " and " : " or ") + list.Last();
        }
    }
}

namespace Handelabra.Sentinels.AI
{
    // The game's AI is not part of this stand-in; the namespace exists because some files name it.
    public static class NoAI
    {
    }
}

namespace UnityEngine
{
    // Unity is not part of this stand-in; the namespace exists because some files name it.
    public static class NoUnity
    {
    }
}
