// Stand-in for the Unity engine's rendering, animation, audio, resources, Social and UI components; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(string name) { this.name = name; }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.black; }
	}

	public class Renderer : Component {
		[SerializeField] Material shared;
		public Material sharedMaterial { get { return shared; } set { shared = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
	}

	public class MeshFilter : Component {
		[SerializeField] Mesh shared;
		Mesh own;
		public Mesh sharedMesh { get { return shared; } set { shared = value; own = null; } }

		// The filter's own copy, made on first use.
		public Mesh mesh {
			get {
				if (own == null) {
					own = new Mesh { name = shared.name + " Instance", vertices = (Vector3[])shared.vertices.Clone(), colors = (Color[])shared.colors.Clone() };
					shared = own;
				}
				return own;
			}
		}
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	// The clip's length and its end event are set by the scene; at the clip's end the event is sent as a message.
	public class Animator : Behaviour {
		public float clipLength;
		public string clipEndEvent;
		float remaining = -1;

		public string lastTrigger { get; private set; }

		/// <summary>
		/// Any trigger restarts the single clip countdown, whatever its name; in Unity SetTrigger
		/// only sets a parameter that the controller's transitions consume.
		/// </summary>
		public void SetTrigger(string trigger) {
			lastTrigger = trigger;
			remaining = clipLength;
		}

		internal override void EngineUpdate() {
			if (remaining < 0) return;
			remaining -= Time.deltaTime;
			if (remaining <= 1e-4f) {
				remaining = -1;
				if (!string.IsNullOrEmpty(clipEndEvent)) gameObject.SendMessage(clipEndEvent);
			}
		}
	}

	public class AudioSource : Behaviour {
		bool paused;
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying { get; private set; }

		public void Play() {
			paused = false;
			// Clips have no length here, so isPlaying stays true until Stop or Pause, whereas in
			// Unity it turns false when a clip that does not loop ends.
			isPlaying = clip != null;
		}

		public void Stop() { isPlaying = paused = false; }

		public void Pause() {
			paused = isPlaying;
			isPlaying = false;
		}

		public void UnPause() {
			if (paused) isPlaying = true;
			paused = false;
		}

		/// <summary>
		/// Empty here: nothing plays and isPlaying is untouched, while Unity plays the clip once
		/// over the current sound.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1) { }
	}

	public static class Resources {
		// Sound and art are missing: a blank placeholder named after the path.
		public static T Load<T>(string path) where T : Object {
			// Unity returns null for a path with no asset; this always returns a new blank object.
			T asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = path;
			return asset;
		}
	}

	// As the engine's own local platform: sign-in succeeds, scores and achievements are kept in memory.
	public static class Social {
		class LocalUser : ILocalUser {
			public bool authenticated { get; set; }
			public string id { get { return "local"; } }
			public string userName { get { return "Player"; } }

			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				Driver.Print("[social] signed in as " + userName);
				if (callback != null) callback(true);
			}
		}

		static LocalUser user = new LocalUser();
		static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		internal static void Clear() {
			user = new LocalUser();
			scores.Clear();
			achievements.Clear();
		}

		public static ILocalUser localUser { get { return user; } }

		public static void ReportScore(long score, string board, Action<bool> callback) {
			if (user.authenticated && (!scores.ContainsKey(board) || scores[board] < score)) scores[board] = score;
			if (callback != null) callback(user.authenticated);
		}

		public static void ReportProgress(string achievementId, double progress, Action<bool> callback) {
			if (user.authenticated) {
				double before;
				achievements.TryGetValue(achievementId, out before);
				if (progress > before) achievements[achievementId] = progress;
				if (before < 100 && progress >= 100) Driver.Print("[social] achievement unlocked: " + achievementId);
			}
			if (callback != null) callback(user.authenticated);
		}

		public static void ShowLeaderboardUI() {
			Driver.Print("[social] leaderboards: " + (scores.Count == 0 ? "no scores" : string.Join(", ", scores.Select(s => s.Key + " " + s.Value))));
		}

		public static void ShowAchievementsUI() {
			Driver.Print("[social] achievements: " + (achievements.Count == 0 ? "none" : string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%"))));
		}
	}

	public static class ScreenCapture {
		// There is no renderer: a blank (white) PNG of the screen's size.
		public static void CaptureScreenshot(string path) {
			// The file is written at once, before this returns, whereas Unity takes the screenshot
			// at the end of the frame.
			int width = Screen.width, height = Screen.height;
			byte[] raw = new byte[(width + 1) * height];
			for (int y = 0; y < height; y++) {
				for (int x = 1; x <= width; x++) raw[y * (width + 1) + x] = 255;
			}
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
			using (FileStream file = File.Create(path)) {
				file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				BigEndian(header, 0, width);
				BigEndian(header, 4, height);
				header[8] = 8;
				WriteChunk(file, "IHDR", header);
				WriteChunk(file, "IDAT", data.ToArray());
				WriteChunk(file, "IEND", new byte[0]);
			}
		}

		static void BigEndian(byte[] buffer, int offset, long value) {
			for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)(value >> (24 - 8 * i));
		}

		static void WriteChunk(Stream s, string type, byte[] data) {
			byte[] chunk = new byte[data.Length + 12];
			BigEndian(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++) {
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(chunk, data.Length + 8, ~crc);
			s.Write(chunk, 0, chunk.Length);
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Button : Behaviour { }

	public class Outline : Behaviour {
		public Color effectColor;
	}
}
