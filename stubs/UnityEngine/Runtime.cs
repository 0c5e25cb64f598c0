// Stand-in of the Unity engine (not Unity's code): clock, settings, input, device, audio,
// animation, camera, textures and the Android bridge, as far as the scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float realtimeSinceStartup { get; internal set; }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>In memory, as the phone's store would be for one run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void Save() { }
        public static void DeleteAll() => values.Clear();
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.IsKeyDown(key);
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("[device] open URL: " + url);
        public static void Quit() { Console.WriteLine("[device] application quit"); Engine.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always gives this fixed name, unlike Unity, which reports the running device's model.
        /// </summary>
        public static string deviceModel => "Stand-in phone";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip lastOneShot;
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;
    }

    public class Animator : Behaviour
    {
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first Camera found on any active object, with no MainCamera tag or enabled
        /// check, unlike Unity.
        /// </summary>
        public static Camera main => Engine.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        public int width, height;
        /// <summary>
        /// The format and mipChain arguments are ignored and no pixels are held, unlike Unity's
        /// texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored here, unlike Unity, which cuts and centres the sprite by
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    /// <summary>Finds the class by its Java name among the loaded C# types and calls its static methods by name.</summary>
    public class AndroidJavaClass
    {
        readonly Type type;

        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

        object Invoke(string methodName, object[] args)
        {
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return method.Invoke(null, args);
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => 0;
    }
}
