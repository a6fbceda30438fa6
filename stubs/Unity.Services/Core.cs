// Stand-in for Unity Gaming Services Core (Unity.Services.Core): initialization of the services and its state.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public class InitializationOptions
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void SetOption(string key, string value)
        {
            Values[key] = value;
        }
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        // Completes at once: there is no server to wait for.
        public static Task InitializeAsync(InitializationOptions options)
        {
            if (State == ServicesInitializationState.Initialized)
            {
                return Task.CompletedTask;
            }

            State = ServicesInitializationState.Initializing;
            string settings = string.Join(", ", options.Values.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Unity Services initialized (" + settings + ")");
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }

        public static void Reset()
        {
            // This stub adds Reset, which the real UnityServices does not have, so that
            // InitializeAsync runs again.
            State = ServicesInitializationState.Uninitialized;
        }
    }
}
