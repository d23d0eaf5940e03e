// Stand-in for the Unity engine's platform services: Time, Input, Screen, Application, PlayerPrefs, scenes and asserts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>
	/// Only button 0 ever reads as pressed here; Unity also reports the other mouse buttons.
	/// </summary>
	public static class Time {
		public static float time { get { return (float)Driver.time; } }
		public static float deltaTime { get { return Driver.FrameTime; } }
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		internal static bool down, up;
		internal static Vector3 position;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		internal static void Clear() {
			down = up = false;
			keys.Clear();
		}

		public static Vector3 mousePosition { get { return position; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1080 by 1920 here; Unity reports the current screen size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application {
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get { return Driver.dataPath; } }
		/// <summary>
		/// Only prints here; Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url) { Driver.Print("[url] " + url); }
		public static void Quit() { Driver.QuitRequested = true; }
	}

	// Kept in a file under persistentDataPath, written at Save.
	public static class PlayerPrefs {
		static Dictionary<string, int> values = new Dictionary<string, int>();

		static string FilePath { get { return Path.Combine(Driver.dataPath, "PlayerPrefs.json"); } }

		internal static void Load() {
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
				: new Dictionary<string, int>();
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { int v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }
	}

}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// At the end of the frame, as the engine does.
		public static void LoadScene(int sceneBuildIndex) { Driver.RequestScene(sceneBuildIndex); }
	}
}

// Only its `using` is in the scripts.
namespace UnityEngine.Assertions {
	public static class Assert { }
}
