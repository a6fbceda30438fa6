/*
 * Contract for turning legacy integer values into strings, and for naming the enum types involved.
 */
using System.Collections.Generic;

namespace BigAmbitions.SaveSystem.Legacy
{
    public interface ILegacyMapper
    {
        List<string> Keys { get; }

        HashSet<string> LegacyEnumTypeNames { get; }

        bool TryMap(int legacy, out string value);
    }
}
