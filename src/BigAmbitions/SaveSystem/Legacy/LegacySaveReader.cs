using System;
using System.Collections.Generic;
using OdinSerializer;

namespace BigAmbitions.SaveSystem.Legacy
{
    /// <summary>
    /// Reads values from legacy saves, whose members that are strings now were stored as enum integers.
    /// </summary>
    public static class LegacySaveReader
    {
        /// <summary>
        /// Deserializes a <typeparamref name="T"/> from <paramref name="inner"/> through an
        /// <see cref="IntToStringMigratingDataReader"/> set up with <paramref name="mappers"/>: their keys
        /// make the migrations and their legacy enum type names the names aliased to string.
        /// </summary>
        public static T Deserialize<T>(IDataReader inner, IEnumerable<ILegacyMapper> mappers)
        {
            var migrations = new Dictionary<string, ILegacyMapper>(StringComparer.Ordinal);
            var enumTypeNames = new HashSet<string>(StringComparer.Ordinal);
            foreach (var mapper in mappers)
            {
                foreach (var key in mapper.Keys)
                {
                    migrations[key] = mapper;
                }

                enumTypeNames.UnionWith(mapper.LegacyEnumTypeNames);
            }

            // The migrating reader wraps the inner reader's binder in place; the caller gets its own back.
            // The migrating reader is not disposed: disposing it would dispose the caller's reader.
            var innerBinder = inner.Binder;
            try
            {
                var reader = new IntToStringMigratingDataReader(inner, migrations, enumTypeNames);
                return SerializationUtility.DeserializeValue<T>(reader);
            }
            finally
            {
                inner.Binder = innerBinder;
            }
        }
    }
}
