// Stand-in for the Lean Pool plug-in: a pool of clones of one prefab, handed out and taken back.
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Lean {
	public class LeanPool : MonoBehaviour {
		public GameObject Prefab;

		// Every clone this pool ever made.
		public List<GameObject> Clones = new List<GameObject>();

		private readonly List<GameObject> despawned = new List<GameObject>();
		private readonly HashSet<GameObject> spawned = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

		// The position and rotation are taken relative to the parent (the world when there is none),
		// so a later SetParent(x, false) by the caller keeps them as local values.
		public GameObject FastSpawn(Vector3 position, Quaternion rotation, Transform parent = null) {
			GameObject clone = TakeDespawned();
			if (clone == null) {
				clone = Object.Instantiate(Prefab);
				Clones.Add(clone);
			}
			spawned.Add(clone);

			clone.transform.SetParent(null, false);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			if (parent != null) {
				clone.transform.SetParent(parent, false);
			}
			clone.SetActive(true);
			return clone;
		}

		// A clone that is not out (already taken back, or not this pool's) is ignored.
		public void FastDespawn(GameObject clone, float delay = 0) {
			if (clone == null || !spawned.Remove(clone)) {
				return;
			}
			// An inactive pool cannot run the delay, so it takes the clone back at once.
			if (delay > 0 && gameObject.activeInHierarchy) {
				StartCoroutine(DespawnLater(clone, delay));
			} else {
				PutBack(clone);
			}
		}

		private IEnumerator DespawnLater(GameObject clone, float delay) {
			yield return new WaitForSeconds(delay);
			PutBack(clone);
		}

		private void PutBack(GameObject clone) {
			if (clone == null) {
				return;
			}
			clone.SetActive(false);
			clone.transform.SetParent(transform, false);
			despawned.Add(clone);
		}

		private GameObject TakeDespawned() {
			while (despawned.Count > 0) {
				GameObject clone = despawned[despawned.Count - 1];
				despawned.RemoveAt(despawned.Count - 1);
				if (clone != null) {
					return clone;
				}
			}
			return null;
		}
	}
}
