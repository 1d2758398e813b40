// Stand-in for the Unity engine: input, prefs, levels, audio (no device) and the UI text.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => Host.mousePosition;

        public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float value) ? value : 0.0f;

        public static bool GetButtonDown(string buttonName) => Host.buttonsDown.Contains(buttonName);
    }

    /// <summary>
    /// Kept as "key value" lines in the plain text file at Host.prefsPath.
    /// </summary>
    public static class PlayerPrefs
    {
        public static float GetFloat(string key) => Read().TryGetValue(key, out float value) ? value : 0.0f;

        public static void SetFloat(string key, float value)
        {
            Dictionary<string, float> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(Host.prefsPath, prefs.Select(p => p.Key + " " + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }

        static Dictionary<string, float> Read()
        {
            string[] lines = File.Exists(Host.prefsPath) ? File.ReadAllLines(Host.prefsPath) : new string[0];
            return lines.Select(line => line.Split(' ')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture));
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Host.levelToLoad = name;
    }

    /// <summary>
    /// A blank clip: there is no audio data.
    /// </summary>
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// There is no audio device: it plays nothing.
    /// </summary>
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
    }
}
