// Stand-in for Unity's runtime services the game calls: Time, PlayerPrefs, Resources, Debug,
// Application, Screen, attributes, WWW (a real HTTP request) and JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Both clocks advance only by the step passed in, so realtimeSinceStartup does not follow
        /// the wall clock as it does in Unity.
        /// </summary>
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            realtimeSinceStartup += dt;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static string file;

        /// <summary>Host API: where Save writes and what is read back; null keeps them in memory.</summary>
        public static string FilePath
        {
            get { return file; }
            set
            {
                file = value;
                strings.Clear();
                ints.Clear();
                if (file == null || !File.Exists(file)) return;
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    var key = Uri.UnescapeDataString(parts[1]);
                    if (parts[0] == "i") ints[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                    else strings[key] = Uri.UnescapeDataString(parts[2]);
                }
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { strings.Remove(key); ints[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { ints.Remove(key); strings[key] = value; }
        public static bool HasKey(string key) { return ints.ContainsKey(key) || strings.ContainsKey(key); }
        public static void DeleteKey(string key) { ints.Remove(key); strings.Remove(key); }
        public static void DeleteAll() { ints.Clear(); strings.Clear(); }
        public static void Save()
        {
            if (file == null) return;
            var lines = ints.Select(p => "i\t" + Uri.EscapeDataString(p.Key) + "\t" + p.Value.ToString(CultureInfo.InvariantCulture))
                .Concat(strings.Select(p => "s\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value ?? "")));
            File.WriteAllLines(file, lines);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Host API: the folder Resources reads, src/Resources copied beside the game.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] images = { ".png", ".jpg" };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : FromFile(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, typeof(T))).OfType<T>().ToArray();
        }

        static Object FromFile(string file, Type type)
        {
            var key = file + "|" + type.Name;
            Object o;
            if (cache.TryGetValue(key, out o)) return o;
            var name = Path.GetFileNameWithoutExtension(file);
            bool image = images.Contains(Path.GetExtension(file).ToLowerInvariant());
            // An image loaded as plain Object becomes a Sprite here, whereas Unity returns its
            // main asset, a Texture2D.
            if (image && (type == typeof(Texture2D) || type == typeof(Texture)))
                o = ReadTexture(file, name);
            else if (image && (type == typeof(Sprite) || type == typeof(Object)))
                o = new Sprite { name = name, texture = ReadTexture(file, name) };
            else if (!image && (type == typeof(TextAsset) || type == typeof(Object)))
                o = new TextAsset { name = name, text = File.ReadAllText(file) };
            if (o != null) cache[key] = o;
            return o;
        }

        /// <summary>A blank texture of the size the PNG header gives.</summary>
        static Texture2D ReadTexture(string file, string name)
        {
            // Only the 24-byte head is read, where a PNG's IHDR chunk holds the big-endian width
            // at 16 and the height at 20. The texture therefore has the image's size but none of
            // its pixels, unlike Unity, which loads them.
            var head = new byte[24];
            using (var s = File.OpenRead(file)) s.Read(head, 0, head.Length);
            Func<int, int> be = i => head[i] << 24 | head[i + 1] << 16 | head[i + 2] << 8 | head[i + 3];
            return new Texture2D(Math.Max(1, be(16)), Math.Max(1, be(20))) { name = name };
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Host.AllComponents<T>(true).ToArray(); }
        /// <summary>
        /// Nothing is unloaded; the operation is done at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public enum SystemLanguage { English, Polish, Korean, Unknown }
    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer, LinuxPlayer }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Platform and screen size are fixed, Android at 1920 by 1080, whatever machine runs the
        /// game.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only three languages are told apart; any other culture gives Unknown.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "pl": return SystemLanguage.Polish;
                    case "ko": return SystemLanguage.Korean;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
        public static void OpenURL(string url)
        {
            // Nothing is opened; the address is only logged and kept in Host.OpenedUrls.
            Debug.Log("OpenURL: " + url);
            Host.OpenedUrls.Add(url);
        }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>A real HTTP request, GET or a form POST, done in the background.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        string _text, _error;

        public WWW(string url)
        {
            task = Run(() => client.GetAsync(url));
        }

        public WWW(string url, byte[] postData)
        {
            var content = new ByteArrayContent(postData);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            task = Run(() => client.PostAsync(url, content));
        }

        async Task Run(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                var r = await send();
                _text = await r.Content.ReadAsStringAsync();
                if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = e.Message;
                _text = "";
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return isDone ? _text : null; } }
        public string error { get { return isDone ? _error : null; } }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Unity's JsonUtility fills public and [SerializeField] fields but no properties. This
        /// fills public fields and properties and skips private fields, even those marked
        /// SerializeField.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}
