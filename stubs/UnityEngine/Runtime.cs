// Plain stand-in for the Unity engine (the host, not rebuilt): time, logging, resources, audio, rendering and
// scene management, printing what a person would see or hear.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => frameCount * deltaTime;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Random
    {
        private static System.Random _random = new(1);

        public static float value => (float)_random.NextDouble();

        internal static void Seed() => _random = new System.Random(1);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object =>
            Engine.Resources.TryGetValue(path, out var asset) ? asset as T : null;
    }

    public static class Application
    {
        public static void Quit()
        {
            Console.WriteLine("[quit]");
            Engine.QuitRequested = true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public void PlayOneShot(AudioClip sound)
        {
            if (sound) Console.WriteLine($"[sound] {sound.name}");
        }

        public void Play() => PlayOneShot(clip);

        /// <summary>Plays on a source of its own at that point, so the sound outlives the caller.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip) Console.WriteLine($"[sound] {clip.name}");
        }

        public void Stop()
        {
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new() { name = Engine.SceneName };
    }
}

namespace UnityEngine.Rendering
{
    // Named only in the scripts' usings: a namespace exists across assemblies only with a type in it.
    internal static class Namespace
    {
    }
}

namespace UnityEngine.Serialization
{
    // Named only in the scripts' usings: a namespace exists across assemblies only with a type in it.
    internal static class Namespace
    {
    }
}
