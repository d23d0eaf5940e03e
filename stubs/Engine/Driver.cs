// Stand-in for the Unity engine's player loop: a driver that the host and the tests run frame by frame at a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Driver {
		public const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<GameObject> deferred = new List<GameObject>();
		static int deferDepth;
		static int pendingScene = -1;

		internal static long frameCount;
		internal static double time;
		internal static string dataPath = Path.GetTempPath();

		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> Printed = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static int SceneIndex { get; private set; } = -1;
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		public static void Reset(string persistentDataPath) {
			pendingScene = -1;
			Unload(false);
			Unload(true);
			foreach (GameObject go in objects) go.destroyed = true;
			foreach (Component c in components) c.destroyed = true;
			objects.Clear();
			components.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			deferred.Clear();
			deferDepth = 0;
			frameCount = 0;
			time = 0;
			Input.Clear();
			Exceptions.Clear();
			Printed.Clear();
			QuitRequested = false;
			SceneIndex = -1;
			Social.Clear();
			dataPath = persistentDataPath;
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
		}

		public static void LoadScene(int index) {
			pendingScene = -1;
			Unload(false);
			SceneIndex = index;
			using (Deferred()) {
				scenes[index]();
			}
		}

		internal static void RequestScene(int index) { pendingScene = index; }

		static void Unload(bool keptToo) {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && (keptToo || !go.keptAcrossScenes)) Destroy(go);
			}
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		public static void Frame() {
			frameCount++;
			time = frameCount * (double)FrameTime;

			for (int pass = 0; pass < 10; pass++) {
				Behaviour[] ready = pendingStart.Where(b => b.live || b.destroyed).ToArray();
				if (ready.Length == 0) break;
				foreach (Behaviour b in ready) {
					pendingStart.Remove(b);
					if (b.destroyed || !b.live) continue;
					b.started = true;
					Invoke(b, "Start", null);
				}
			}

			foreach (Component c in components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b == null || !b.live || !b.started || b.destroyed) continue;
				if (b is MonoBehaviour) {
					Invoke(b, "Update", null);
				} else {
					try {
						b.EngineUpdate();
					} catch (Exception e) {
						Report(e);
					}
				}
			}

			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.waitFor is WaitForEndOfFrame || c.waitFrame >= frameCount) continue;
				if (c.waitFor is WaitForSeconds && time + 1e-6 < c.resumeAt) continue;
				if (c.waitFor is Coroutine && !((Coroutine)c.waitFor).done) continue;
				Step(c);
			}

			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.waitFor is WaitForEndOfFrame) Step(c);
			}
			coroutines.RemoveAll(c => c.done);

			if (pendingScene >= 0) LoadScene(pendingScene);
			Input.Clear();
		}

		public static void MouseDown(Vector3 screenPosition) {
			Input.position = screenPosition;
			Input.down = true;
		}

		public static void MouseUp(Vector3 screenPosition) {
			Input.position = screenPosition;
			Input.up = true;
		}

		public static void KeyDown(KeyCode key) { Input.keys.Add(key); }

		public static void ApplicationPause(bool paused) {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && ((Behaviour)c).live) Invoke(c, "OnApplicationPause", new object[] { paused });
			}
		}

		public static void Print(string line) {
			Console.WriteLine(line);
			Printed.Add(line);
		}

		public static void Report(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			string trace = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + " " + trace);
		}

		// While a scene is built or an object cloned, Awake and OnEnable wait until all its fields are set.
		internal static IDisposable Deferred() {
			deferDepth++;
			return new DeferScope();
		}

		class DeferScope : IDisposable {
			public void Dispose() {
				if (--deferDepth > 0) return;
				GameObject[] waiting = deferred.ToArray();
				deferred.Clear();
				foreach (GameObject go in waiting) Refresh(go);
			}
		}

		// Sends Awake, OnEnable and OnDisable to the behaviours of an object and its children as their state changed.
		internal static void Refresh(GameObject go) {
			if (go == null) return;
			if (deferDepth > 0) {
				if (!deferred.Contains(go)) deferred.Add(go);
				return;
			}
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b == null || b.destroyed) continue;
				if (active && !b.awoken) {
					b.awoken = true;
					Invoke(b, "Awake", null);
				}
				bool want = go.activeInHierarchy && b.enabled;
				if (want && !b.live) {
					b.live = true;
					Invoke(b, "OnEnable", null);
					if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
				} else if (!want && b.live) {
					b.live = false;
					Invoke(b, "OnDisable", null);
				}
				if (!go.activeInHierarchy && b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
			}
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void Destroy(Object obj) {
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c != null) DestroyComponent(c);
				obj.destroyed = true;
				return;
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			DestroyTree(go);
		}

		static void DestroyTree(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c) {
			Behaviour b = c as Behaviour;
			if (b != null && b.live) {
				b.live = false;
				Invoke(b, "OnDisable", null);
			}
			if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
			if (b != null && b.awoken) Invoke(b, "OnDestroy", null);
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			components.Remove(c);
		}

		internal static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name);
			}
			methods[key] = found;
			return found;
		}

		// A message to a script, as the engine sends it: an exception is printed and kept, and the frame goes on.
		internal static void Invoke(Component c, string name, object[] args) {
			MethodInfo method = FindMethod(c.GetType(), name);
			if (method == null || method.GetParameters().Length != (args == null ? 0 : args.Length)) return;
			try {
				method.Invoke(c, args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (!owner.gameObject.activeInHierarchy) {
				Console.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			owner.coroutines.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) {
					c.Stop();
					return;
				}
			} catch (Exception e) {
				c.Stop();
				Report(e);
				return;
			}
			if (c.done) return;
			object current = c.routine.Current;
			c.waitFor = current;
			c.waitFrame = frameCount;
			if (current is WaitForSeconds) c.resumeAt = time + ((WaitForSeconds)current).seconds;
			if (current is IEnumerator) c.waitFor = StartCoroutine(c.owner, (IEnumerator)current, null);
		}
	}
}
