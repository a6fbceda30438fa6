// Stand-in for the engine's player loop: the host's own controls (start, frames, input, reset) for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();

        /// Runs every [RuntimeInitializeOnLoadMethod] of the loaded assemblies in load-type order,
        /// as the engine does when the game starts.
        public static void Start()
        {
            // The game's scripts may not be loaded yet: load what the engine's users reference.
            foreach (Assembly user in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && UsesEngine(a)).ToArray())
            {
                foreach (AssemblyName name in user.GetReferencedAssemblies())
                {
                    Assembly.Load(name);
                }
            }
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && UsesEngine(a))
                .SelectMany(SafeTypes)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(p => p.attribute != null)
                .ToList();
            foreach (RuntimeInitializeLoadType loadType in new[]
                     {
                         RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                         RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad,
                         RuntimeInitializeLoadType.AfterSceneLoad
                     })
            {
                foreach (var p in methods.Where(p => p.attribute.loadType == loadType))
                {
                    p.method.Invoke(null, null);
                }
            }
        }

        /// Only the engine and the assemblies built against it (the game's scripts) can carry the attribute.
        private static bool UsesEngine(Assembly assembly)
        {
            Assembly engine = typeof(Player).Assembly;
            return assembly == engine || assembly.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name);
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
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

        /// Runs n frames: Start for new behaviours, Update, tweens, LateUpdate, then the deferred destroys.
        public static void Frame(int n = 1)
        {
            for (int i = 0; i < n; i++)
            {
                Time.Advance();
                var behaviours = SceneObjects.ToArray()
                    .Where(g => g.activeInHierarchy)
                    .SelectMany(g => g.Components.OfType<Behaviour>())
                    .ToArray();
                foreach (Behaviour b in behaviours)
                {
                    if (b && b.awoken && !b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        Messages.Call(b, "Start");
                    }
                }
                foreach (Behaviour b in behaviours)
                {
                    if (b && b.started && b.isActiveAndEnabled)
                    {
                        Messages.Call(b, "Update");
                    }
                }
                DG.Tweening.TweenRunner.Step(Time.deltaTime, Time.unscaledDeltaTime);
                foreach (Behaviour b in behaviours)
                {
                    if (b && b.started && b.isActiveAndEnabled)
                    {
                        Messages.Call(b, "LateUpdate");
                    }
                }
                FlushDestroyed();
                Input.EndFrame();
            }
        }

        private static void FlushDestroyed()
        {
            foreach (Object obj in PendingDestroy.ToArray())
            {
                Object.DestroyImmediate(obj);
            }
            PendingDestroy.Clear();
        }

        public static void SetMousePosition(Vector2 position)
        {
            Input.mousePosition = position;
        }

        public static void MouseDown(int button)
        {
            Input.Press(Input.MouseKey(button));
        }

        public static void MouseUp(int button)
        {
            Input.Release(Input.MouseKey(button));
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Press(key);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Release(key);
        }

        /// Whether the game runs inside the editor (Application.isEditor).
        public static bool InEditor
        {
            get => Application.isEditor;
            set => Application.isEditor = value;
        }

        /// Clears the scene and the engine's state between runs.
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects.ToArray())
            {
                if (go && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            SceneObjects.Clear();
            PendingDestroy.Clear();
            DG.Tweening.TweenRunner.KillAll();
            Unity.Services.Core.UnityServices.Reset();
            Unity.Services.Analytics.AnalyticsService.Reset();
            Input.Clear();
            Time.Clear();
            PlayerPrefs.DeleteAll();
            Application.isEditor = false;
            CrashReportHandler.CrashReportHandler.enableCaptureExceptions = true;
            Screen.width = 1920;
            Screen.height = 1080;
            Shader.ClearGlobals();
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        /// Each frame lasts a fixed 1/60 s.
        internal static void Advance()
        {
            unscaledDeltaTime = 1f / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            frameCount++;
        }

        internal static void Clear()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// The context is ignored here, while in Unity it links the message to that object in the
        /// editor's Console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class Application
    {
        public static bool isEditor { get; internal set; }
        /// <summary>
        /// This is always true here, while in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values that only the host changes, while Unity reports the size of the
        /// current window or display.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    /// Kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// This does nothing here, while Unity writes the preferences to persistent storage.
        /// </summary>
        public static void Save()
        {
        }
    }
}
