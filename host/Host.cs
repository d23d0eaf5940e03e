// The start standing in for the engine's scene loading and player loop: turns typed commands into frames, input and clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Lean;
using UnityEngine;
using UnityEngine.UI;

public static class Host {
	public const string Usage = "commands: wait S | tap | swipe left|right|up|down | key escape | click Type.Method [n] | pause | resume | seed N | show | board | quit";

	public static void Start(string dataPath) {
		if (string.IsNullOrEmpty(dataPath)) {
			dataPath = Path.Combine(Path.GetTempPath(), "stackpuzzle");
		}
		Scenes.Register();
		Driver.Reset(dataPath);
		Driver.LoadScene(0);
		Driver.Frame();
	}

	// Runs one command; false at `quit`.
	public static bool Execute(string line) {
		string[] words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		try {
			switch (words[0].ToLowerInvariant()) {
			case "quit":
				return false;
			case "wait":
				float seconds;
				if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
					break;
				}
				Driver.Run(seconds);
				return true;
			case "tap":
				Driver.MouseDown(Centre());
				Driver.Frame();
				Driver.MouseUp(Centre());
				Driver.Frame();
				return true;
			case "swipe":
				Vector3 delta;
				if (words.Length != 2 || !Swipe(words[1], out delta)) {
					break;
				}
				Driver.MouseDown(Centre());
				Driver.Frame();
				Driver.MouseUp(Centre() + delta);
				Driver.Frame();
				return true;
			case "key":
				KeyCode key;
				if (words.Length != 2 || !Enum.TryParse(words[1], true, out key)) {
					break;
				}
				Driver.KeyDown(key);
				Driver.Frame();
				return true;
			case "click":
				if (words.Length < 2 || words.Length > 3 || !Click(words[1], words.Length == 3 ? words[2] : null)) {
					break;
				}
				return true;
			case "pause":
			case "resume":
				Driver.ApplicationPause(words[0].ToLowerInvariant() == "pause");
				Driver.Frame();
				return true;
			case "seed":
				int seed;
				if (words.Length != 2 || !int.TryParse(words[1], out seed)) {
					break;
				}
				UnityEngine.Random.InitState(seed);
				return true;
			case "show":
				Console.Write(Show());
				return true;
			case "board":
				Console.Write(Board());
				return true;
			}
		} catch (Exception e) {
			Driver.Report(e);
			return true;
		}
		Console.WriteLine(Usage);
		return true;
	}

	static Vector3 Centre() {
		return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
	}

	static bool Swipe(string direction, out Vector3 delta) {
		switch (direction.ToLowerInvariant()) {
		case "left": delta = new Vector3(-300, 0, 0); return true;
		case "right": delta = new Vector3(300, 0, 0); return true;
		case "up": delta = new Vector3(0, 300, 0); return true;
		case "down": delta = new Vector3(0, -300, 0); return true;
		}
		delta = Vector3.zero;
		return false;
	}

	// What a button's onClick does: a public method on the live component of that type, then one frame.
	static bool Click(string target, string number) {
		int dot = target.LastIndexOf('.');
		int n = 0;
		if (dot <= 0 || (number != null && !int.TryParse(number, out n))) {
			return false;
		}
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		int argCount = number != null ? 1 : 0;
		Type type = typeof(MainMenuHandler).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
		MethodInfo method = type == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argCount);
		if (method == null) {
			Console.WriteLine("no public method " + target + (argCount == 1 ? "(n)" : "()"));
			return true;
		}
		Component component = UnityEngine.Object.FindObjectOfType(type) as Component;
		if (component == null) {
			Console.WriteLine("no live " + typeName);
			return true;
		}
		object[] args = argCount == 1 ? new object[] { Convert.ChangeType(n, method.GetParameters()[0].ParameterType) } : new object[0];
		try {
			method.Invoke(component, args);
		} catch (TargetInvocationException e) {
			Driver.Report(e.InnerException ?? e);
		}
		Driver.Frame();
		return true;
	}

	// The scene's index, then each active object's Text, Image, Animator and AudioSource; pooled clones left out.
	public static string Show() {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scene " + Driver.SceneIndex);
		List<GameObject> objects = Driver.Objects.ToList();
		HashSet<GameObject> clones = new HashSet<GameObject>();
		foreach (GameObject go in objects) {
			LeanPool pool = go != null ? go.GetComponent<LeanPool>() : null;
			if (pool != null && pool.Clones != null) {
				clones.UnionWith(pool.Clones);
			}
		}
		foreach (GameObject go in objects) {
			if (go == null || !go.activeInHierarchy || clones.Contains(go)) {
				continue;
			}
			foreach (Text text in go.GetComponents<Text>()) {
				Line(sb, "Text", go, (text.text ?? "").Replace("\n", " / "));
			}
			foreach (Image image in go.GetComponents<Image>()) {
				Line(sb, "Image", go, image.sprite != null ? image.sprite.name : "(image)");
			}
			foreach (Animator animator in go.GetComponents<Animator>()) {
				Line(sb, "Animator", go, animator.lastTrigger ?? "(none)");
			}
			foreach (AudioSource source in go.GetComponents<AudioSource>()) {
				Line(sb, "AudioSource", go, (source.clip != null ? source.clip.name : "(none)") + (source.isPlaying ? " playing" : " stopped"));
			}
		}
		return sb.ToString();
	}

	static void Line(StringBuilder sb, string kind, GameObject go, string value) {
		sb.AppendLine(kind + "  " + go.name + ": " + value);
	}

	// The stack top line first, then the player's piece and the next piece; `#` a piece, `.` none.
	public static string Board() {
		SpawnController spawn = UnityEngine.Object.FindObjectOfType<SpawnController>();
		if (spawn == null) {
			return "no board in scene " + Driver.SceneIndex + Environment.NewLine;
		}
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("stack:");
		Lines(sb, spawn.spawnedClones);
		sb.AppendLine("player:");
		Lines(sb, spawn.rotatingPlayerClones);
		sb.AppendLine("next:");
		SortedDictionary<int, bool[]> rows = new SortedDictionary<int, bool[]>();
		foreach (GameObject piece in spawn.spawnedNextClones) {
			int slot;
			if (piece == null || !piece.name.StartsWith("::") || !int.TryParse(piece.name.Substring(2), out slot) || slot < 0 || slot > 3) {
				continue;
			}
			int y = -Mathf.RoundToInt(piece.transform.localPosition.y * 1000);
			if (!rows.ContainsKey(y)) {
				rows[y] = new bool[4];
			}
			rows[y][slot] = true;
		}
		foreach (bool[] row in rows.Values) {
			sb.AppendLine(new string(row.Select(filled => filled ? '#' : '.').ToArray()));
		}
		return sb.ToString();
	}

	static void Lines(StringBuilder sb, List<GameObject> lines) {
		for (int i = lines.Count - 1; i >= 0; i--) {
			GameLine line = lines[i] != null ? lines[i].GetComponent<GameLine>() : null;
			if (line == null) {
				continue;
			}
			sb.AppendLine(new string(line.LinePieces.Take(4).Select(piece => piece != null ? '#' : '.').ToArray()));
		}
	}
}
