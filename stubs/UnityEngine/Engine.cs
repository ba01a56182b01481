// Stand-in for the engine's services (Time, Input, Application, Debug, LayerMask, Resources,
// SceneManager): no engine can be had here; the host (Host.cs) drives them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { A, P, Q, R }

    public static class Input
    {
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = "save";
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        // As in Unity, a MonoBehaviour's constructor (its field initializers too) may not look a layer up.
        public static int NameToLayer(string layerName)
            => new StackTrace().GetFrames().Any(f => f.GetMethod() is ConstructorInfo c && typeof(MonoBehaviour).IsAssignableFrom(c.DeclaringType))
                ? throw new InvalidOperationException("NameToLayer is not allowed to be called from a MonoBehaviour constructor")
                : Array.IndexOf(builtIn, layerName);
    }

    public static class Resources
    {
        // Reads Resources/<path>.json beside the program.
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true }) : null;
        }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is swapped at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            Host.pendingScene = (sceneBuildIndex, operation);
            return operation;
        }
    }
}
