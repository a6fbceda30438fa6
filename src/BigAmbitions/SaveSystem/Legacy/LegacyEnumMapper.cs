using System;
using System.Collections.Generic;
using System.Reflection;

namespace BigAmbitions.SaveSystem.Legacy
{
    /// <summary>
    /// Maps the integers that legacy saves stored for an enum to the names of that enum's members, for the
    /// member keys it lists.
    /// </summary>
    public sealed class LegacyEnumMapper : ILegacyMapper
    {
        readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        /// <param name="enumType">The enum whose member names the stored integers stand for.</param>
        /// <param name="keys">
        /// Member keys the mapper applies to: a bare member name ("Color"), one scoped by a type
        /// ("Shop.Color"), or a dictionary's keys or values ("OwnedLots.key", "OwnedLots.value").
        /// </param>
        /// <param name="legacyEnumTypeNames">
        /// Type names the legacy saves wrote for the enum; <c>null</c> means the enum's own FullName.
        /// </param>
        public LegacyEnumMapper(Type enumType, IEnumerable<string> keys, IEnumerable<string> legacyEnumTypeNames = null)
        {
            Keys = new List<string>(keys);
            LegacyEnumTypeNames = new HashSet<string>(legacyEnumTypeNames ?? new[] { enumType.FullName },
                StringComparer.Ordinal);

            foreach (var member in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var number = Convert.ToDecimal(member.GetRawConstantValue());
                // A member outside the int range can never have been stored as an int.
                if (number < int.MinValue || number > int.MaxValue)
                {
                    continue;
                }

                // The first member declared with a number wins over later aliases of it.
                _names.TryAdd((int) number, member.Name);
            }
        }

        public List<string> Keys { get; }

        public HashSet<string> LegacyEnumTypeNames { get; }

        public bool TryMap(int legacy, out string value)
        {
            if (_names.TryGetValue(legacy, out value))
            {
                return true;
            }

            // IntToStringMigratingDataReader keeps the value even when this returns false, so a number the
            // enum lacks must read as empty, never as null or the digits.
            value = string.Empty;
            return false;
        }
    }
}
