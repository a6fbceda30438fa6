// Stand-in for OdinSerializer.TwoWaySerializationBinder (outside serializer package): type <-> type name binding.
using System;

namespace OdinSerializer
{
    /// <summary>
    /// Binds the type names stored in data to types on read, and types to names on write.
    /// </summary>
    public abstract class TwoWaySerializationBinder
    {
        /// <summary>
        /// The type a stored name stands for, or null when nothing binds.
        /// </summary>
        public abstract Type BindToType(string typeName, DebugContext debugContext = null);

        /// <summary>
        /// The name under which a type is stored.
        /// </summary>
        public abstract string BindToName(Type type, DebugContext debugContext = null);

        /// <summary>
        /// True when <see cref="BindToType"/> would find a type for the name.
        /// </summary>
        public abstract bool ContainsType(string typeName);
    }
}
