// Stand-in for OdinSerializer.DefaultSerializationBinder (outside serializer package): binds type names by reflection.
using System;
using System.Reflection;
using System.Text;

namespace OdinSerializer
{
    /// <summary>
    /// Binds a type name with <see cref="Type.GetType(string)"/>. When that finds nothing (no assembly given,
    /// or one that is not here, such as Unity's "Assembly-CSharp"), the name is read again without its
    /// assembly parts and each type in it is looked up in the loaded assemblies.
    /// </summary>
    public sealed class DefaultSerializationBinder : TwoWaySerializationBinder
    {
        public override Type BindToType(string typeName, DebugContext debugContext = null)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            return TryGetType(typeName, null) ?? TryGetType(StripAssemblyNames(typeName), FindLoadedType);
        }

        public override string BindToName(Type type, DebugContext debugContext = null)
        {
            return type?.AssemblyQualifiedName;
        }

        public override bool ContainsType(string typeName)
        {
            return BindToType(typeName) != null;
        }

        private static Type TryGetType(string typeName, Func<Assembly, string, bool, Type> typeResolver)
        {
            try
            {
                return typeResolver == null
                    ? Type.GetType(typeName, false)
                    : Type.GetType(typeName, null, typeResolver, false);
            }
            catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is TypeLoadException
                || e is BadImageFormatException)
            {
                // A malformed name or an assembly that cannot load binds to nothing.
                return null;
            }
        }

        private static Type FindLoadedType(Assembly assembly, string name, bool ignoreCase)
        {
            if (assembly != null)
            {
                return assembly.GetType(name, false, ignoreCase);
            }

            foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = loaded.GetType(name, false, ignoreCase);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        /// <summary>
        /// "Dictionary`2[[A, AsmA],[B, AsmB]], AsmC" becomes "Dictionary`2[[A],[B]]". A comma at the top
        /// level or inside an argument bracket (one opened by "[[" or ",[") starts an assembly name; a
        /// comma in a generic argument list or an array rank is kept.
        /// </summary>
        private static string StripAssemblyNames(string typeName)
        {
            var result = new StringBuilder(typeName.Length);
            // true for an argument bracket, false for an argument list or array rank bracket.
            var brackets = new System.Collections.Generic.Stack<bool>();
            var skipping = false;
            var previous = '\0';
            foreach (var c in typeName)
            {
                if (skipping)
                {
                    if (c != ']')
                    {
                        continue;
                    }

                    skipping = false;
                }

                if (c == '[')
                {
                    var opensArgument = brackets.Count > 0 && !brackets.Peek() && (previous == '[' || previous == ',');
                    brackets.Push(opensArgument);
                }
                else if (c == ']')
                {
                    if (brackets.Count > 0)
                    {
                        brackets.Pop();
                    }
                }
                else if (c == ',' && (brackets.Count == 0 || brackets.Peek()))
                {
                    skipping = true;
                    continue;
                }

                result.Append(c);
                if (!char.IsWhiteSpace(c))
                {
                    previous = c;
                }
            }

            return result.ToString().Trim();
        }
    }
}
