// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object {
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object o) { return ReferenceEquals(this, o); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static void Destroy(Object obj) { Driver.Destroy(obj); }

		public static void DontDestroyOnLoad(Object obj) {
			// Unity keeps only root objects this way and warns for others; this flags whatever
			// root the object sits under.
			GameObject go = obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
			go.transform.root.gameObject.keptAcrossScenes = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Component c in Driver.components) {
				if (type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy) return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (Component c in Driver.components) {
				if (c is T && !c.destroyed && c.gameObject.activeInHierarchy) found.Add((T)(Object)c);
			}
			return found.ToArray();
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		internal bool awoken, live, started;

		public bool enabled {
			get { return isEnabled; }
			set { isEnabled = value; Driver.Refresh(owner); }
		}

		// The engine's own per-frame work of a built-in component (the animators).
		internal virtual void EngineUpdate() { }
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Driver.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo method = Driver.FindMethod(GetType(), methodName);
			if (method == null) throw new MissingMethodException(GetType().Name, methodName);
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine;
			try {
				routine = (IEnumerator)method.Invoke(this, args);
			} catch (TargetInvocationException e) {
				throw e.InnerException;
			}
			return Driver.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.methodName == methodName) c.Stop();
			}
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) c.Stop();
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keptAcrossScenes;
		bool active = true;
		Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			ownTransform = AddComponent<Transform>();
			Driver.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Driver.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Driver.components.Add(c);
			if (c is Behaviour) Driver.Refresh(this);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName) {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) Driver.Invoke(c, methodName, null);
			}
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		Quaternion ownRotation = Quaternion.identity;

		public Quaternion localRotation {
			get { return ownRotation; }
			set { ownRotation = value.normalized; }
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }

		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
			}
			Driver.Refresh(gameObject);
		}

		public Vector3 position {
			// There is no scale: the world position comes from the parents' rotation and position
			// alone, while in Unity the parents' scale applies as well.
			get { return parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		// By index, as the engine does: a child that leaves during the loop is skipped instead of throwing.
		public IEnumerator GetEnumerator() {
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal long waitFrame;
		internal double resumeAt;

		internal bool done;

		internal void Stop() {
			done = true;
			owner.coroutines.Remove(this);
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	// Instantiate: each component made anew by its constructor, then the fields that the engine serializes copied,
	// references into the cloned hierarchy pointed at their clones.
	static class Cloner {
		internal static Object Clone(Object original) {
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			using (Driver.Deferred()) {
				clone = Copy(source, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
			}
			return original is Component ? map[original] : clone;
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
			GameObject clone = new GameObject(source.name);
			clone.SetActive(source.activeSelf);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				map[c] = clone.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform.children) {
				GameObject childClone = Copy(child.gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// Fields marked NonSerialized are still copied when public, though Unity skips
					// them.
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object && map.ContainsKey((Object)value)) return map[(Object)value];
			if (value is Array) {
				Array copy = (Array)((Array)value).Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference value, such as an instance of a plain class or a dictionary, is
			// shared with the original, whereas Unity copies Serializable classes deeply and
			// leaves unserializable fields as the new component's constructor set them.
			return value;
		}
	}
}
