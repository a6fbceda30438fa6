/*
 * Lets save data whose types were once listed enums be read back as strings by changing how type
 * names resolve. BindToType tries several steps in order: swap an enum comparer for the ordinal
 * string comparer, alias a bare enum name straight to string or string[], rewrite enum generic
 * arguments and ask the inner binder, then ask it with the unchanged name. A result from the inner
 * binder counts only if it loads without TypeLoadException. If nothing resolves, it logs a warning
 * with context from the owning reader and returns null. Writing is left entirely to the inner
 * binder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BigAmbitions.SaveSystem;
using OdinSerializer;

namespace BigAmbitions.SaveSystem.Legacy
{ 
    sealed class EnumToStringAliasingBinder : TwoWaySerializationBinder
    {
        /// <summary>
        /// Enum names as they appear in save data, possibly followed by ", Assembly, Version=..."
        /// metadata. Empty entries are skipped throughout. The set is kept by reference, so the
        /// caller's later changes show here.
        /// </summary>
        readonly HashSet<string> _enumTypeNames; 
        readonly TwoWaySerializationBinder _inner;
        /// <summary>
        /// Used only to describe the current entry in warnings, and may be null.
        /// </summary>
        readonly IntToStringMigratingDataReader _owner;
    
        public EnumToStringAliasingBinder(TwoWaySerializationBinder inner, HashSet<string> enumTypeNames, IntToStringMigratingDataReader owner)
        {
            _inner = inner;
            _enumTypeNames = enumTypeNames;
            _owner = owner;
        }
    
        public override Type BindToType(string typeName, DebugContext debugContext = null)
        {
            // Null or empty names get no aliasing and go straight to the inner binder.
            if (string.IsNullOrEmpty(typeName)) return _inner.BindToType(typeName, debugContext);
            
            // Matching is by substring, so any listed enum name appearing anywhere in the
            // comparer's type name triggers the swap.
            if (typeName.Contains("EnumEqualityComparer`1", StringComparison.Ordinal))
            {
                foreach (var enumName in _enumTypeNames)
                {
                    if (string.IsNullOrEmpty(enumName))
                    {
                        continue;
                    }

                    if (typeName.Contains(enumName, StringComparison.Ordinal))
                    {
                        // Map EnumEqualityComparer<OldEnum> to StringComparer.Ordinal
                        return StringComparer.Ordinal.GetType();
                    }
                }
            }
            
            // Checked before rewriting so a bare enum name, or one with an assembly, binds straight
            // to string without consulting the inner binder, and an array of it to a string array.
            if (IsAliasedEnumTypeName(typeName.Replace("[]", string.Empty)))
            {
                // For example, "Game.Mode[]" loses its "[]", matches "Game.Mode" and binds to
                // string[], while "Game.Mode" binds to string.
                return typeName.Contains("[]", StringComparison.Ordinal) ? typeof(string[]) : typeof(string);
            }

            // Nested uses such as List<Mode> can't be aliased as a whole, so the enum argument
            // inside them is replaced by string's full name.
            var stringAssemblyQualifiedName = typeof(string).AssemblyQualifiedName;
            var rewrittenTypeName = typeName;
            foreach (var enumTypeName in _enumTypeNames)
            {
                if (string.IsNullOrEmpty(enumTypeName))
                {
                    continue;
                }

                // For example, "List`1[[Game.Mode]]" with listed name "Game.Mode" becomes
                // "List`1[[System.String, ...]]".
                rewrittenTypeName = rewrittenTypeName
                    .Replace("[[" + enumTypeName + "]]", "[[" + stringAssemblyQualifiedName + "]]");

                // This second form covers arguments written with an assembly after them. If the
                // listed name carries metadata, only the part before the first ", " is matched.
                var commaIndex = enumTypeName.IndexOf(", ", StringComparison.Ordinal);
                if (commaIndex > 0)
                {
                    var noVersionTypeName = enumTypeName.Substring(0, commaIndex);
                    rewrittenTypeName = rewrittenTypeName
                        .Replace("[[" + noVersionTypeName + ",", "[[" + stringAssemblyQualifiedName + ",");
                }
                else
                {
                    rewrittenTypeName = rewrittenTypeName
                        .Replace("[[" + enumTypeName + ",", "[[" + stringAssemblyQualifiedName + ",");
                }
            }

            // The rewritten name is tried only when it differs. If it fails to load, the original
            // name still gets a chance below.
            if (!string.Equals(rewrittenTypeName, typeName, StringComparison.Ordinal))
            {
                var boundRewritten = _inner.BindToType(rewrittenTypeName, debugContext);
                if (IsSafeBoundType(boundRewritten))
                {
                    return boundRewritten;
                }
            }

            var bound = _inner.BindToType(typeName, debugContext);
            if (IsSafeBoundType(bound))
            {
                return bound;
            }

            // This point is reached only when neither name produced a loadable type.
            var path = _owner?.lastNonEmptyEntryName;
            var debug = _owner != null ? _owner.GetDebugContext(path) : "Path=<unknown>";
            Debug.LogWarning(
                $"Failed deserialization type lookup for type name '{typeName}'. {debug}");
            return null;
        }

        /// <summary>
        /// Accepts a type only when it is non-null and its metadata can be touched without a
        /// TypeLoadException, so a half-resolved type is treated as missing.
        /// </summary>
        private static bool IsSafeBoundType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            try
            {
                // This forces metadata loading/validation and can throw TLE for broken enum refs.
                _ = typeof(object).IsAssignableFrom(type);
                return true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// True for a listed enum name, alone or followed by its assembly ("EnumName, Assembly"); a
        /// type whose name only begins with a listed enum name is another type.
        /// </summary>
        private bool IsAliasedEnumTypeName(string typeName)
        {
            foreach (var enumTypeName in _enumTypeNames)
            {
                if (string.IsNullOrEmpty(enumTypeName))
                {
                    continue;
                }

                // Exact outer enum name.
                if (string.Equals(typeName, enumTypeName, StringComparison.Ordinal))
                {
                    return true;
                }

                // Sometimes shown without version metadata.
                var commaIndex = enumTypeName.IndexOf(", ", StringComparison.Ordinal);
                if (commaIndex > 0)
                {
                    var noVersionTypeName = enumTypeName.Substring(0, commaIndex);
                    if (string.Equals(typeName, noVersionTypeName, StringComparison.Ordinal) || typeName.StartsWith(noVersionTypeName + ",", StringComparison.Ordinal))
                    {
                        return true;
                    }
                    // A name with metadata was already compared in full above, so the plain-prefix
                    // check below would add nothing.
                    continue;
                }

                // Handles the assembly-qualified form "EnumName, Assembly".
                if (typeName.StartsWith(enumTypeName + ",", StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Listed names count as known on their own and as "[[name]]" generic arguments, so lookups
        /// don't fall through to the inner binder for them.
        /// </summary>
        public override bool ContainsType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return _inner.ContainsType(typeName);
            }

            if (_enumTypeNames.Contains(typeName))
            {
                return true;
            }

            foreach (var enumTypeName in _enumTypeNames)
            {
                if (!string.IsNullOrEmpty(enumTypeName) &&
                    typeName.Contains("[[" + enumTypeName + "]]", StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return _inner.ContainsType(typeName);
        }

        /// <summary>
        /// Writing uses the inner binder's names unchanged, so no string aliasing happens on save.
        /// </summary>
        public override string BindToName(Type type, DebugContext debugContext = null)
        {
            return _inner.BindToName(type, debugContext);
        }
    }
}
