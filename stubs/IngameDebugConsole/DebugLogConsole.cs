// Stand-in for the In-game Debug Console package (IngameDebugConsole): runs a typed command line against the [ConsoleMethod] methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace IngameDebugConsole
{
    public static class DebugLogConsole
    {
        public static void ExecuteCommand(string command)
        {
            List<string> words = Split(command);
            if (words.Count == 0)
            {
                return;
            }

            string name = words[0];
            string[] arguments = words.Skip(1).ToArray();
            List<MethodInfo> methods = FindMethods(name);
            if (methods.Count == 0)
            {
                Debug.LogWarning("Can't find command: " + name);
                return;
            }

            foreach (MethodInfo method in methods)
            {
                object[] values;
                if (TryConvert(method.GetParameters(), arguments, out values))
                {
                    try
                    {
                        method.Invoke(null, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }

            Debug.LogWarning("Wrong arguments for command: " + command);
        }

        // Words are separated by white space; double quotes keep spaces inside one word.
        private static List<string> Split(string command)
        {
            var words = new List<string>();
            if (command == null)
            {
                return words;
            }

            var word = new StringBuilder();
            bool quoted = false;
            bool inWord = false;
            foreach (char c in command)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            if (inWord)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        // Only assemblies that can use the attribute (this one and those referencing it) are searched.
        private static List<MethodInfo> FindMethods(string name)
        {
            Assembly own = typeof(ConsoleMethodAttribute).Assembly;
            string ownName = own.GetName().Name;
            var methods = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != own && assembly.GetReferencedAssemblies().All(r => r.Name != ownName))
                {
                    continue;
                }

                foreach (Type type in Types(assembly))
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.GetCustomAttributes<ConsoleMethodAttribute>().Any(a => string.Equals(a.Command, name, StringComparison.OrdinalIgnoreCase)))
                        {
                            methods.Add(method);
                        }
                    }
                }
            }
            return methods;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// This stub converts only string, int, float and bool arguments, while the package's
        /// console also parses types such as Vector3, Color and enums. A command whose parameters
        /// use any other type therefore never matches here and ends in the wrong-arguments warning.
        /// </summary>
        private static bool TryConvert(ParameterInfo[] parameters, string[] arguments, out object[] values)
        {
            values = new object[parameters.Length];
            if (parameters.Length != arguments.Length)
            {
                return false;
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                string argument = arguments[i];
                if (type == typeof(string))
                {
                    values[i] = argument;
                }
                else if (type == typeof(int) && int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
                {
                    values[i] = intValue;
                }
                else if (type == typeof(float) && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                {
                    values[i] = floatValue;
                }
                else if (type == typeof(bool) && bool.TryParse(argument, out bool boolValue))
                {
                    values[i] = boolValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
