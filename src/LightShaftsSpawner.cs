/*
 * Drives the light shaft animations. Each shaft waits a random 0 to 2 seconds, then fires a
 * trigger drawn at random from a pool for its size. A pool loses each trigger it hands out and
 * refills from the serialized array once empty, so each trigger is used once before any repeats.
 * LightShaft.OnAnimationEnd calls StartAnim to begin the next round.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LightShaftsSpawner : MonoBehaviour {
	[SerializeField]
	private GameObject[] bigLightShafts;

	[SerializeField]
	private GameObject[] smallLightShafts;

	[SerializeField]
	private string[] smallLineTriggers;

	[SerializeField]
	private string[] bigLineTriggers;

	private List<string> smallLineTriggersList;
	private List<string> bigLineTriggersList;


	void Start () {

		smallLineTriggersList = new List<string> ();
		bigLineTriggersList = new List<string> ();

		smallLineTriggersList.AddRange(smallLineTriggers);
		bigLineTriggersList.AddRange(bigLineTriggers);

		for (int i = 0; i < bigLightShafts.Length; i++) {
			object[] coroutineArgs = new object[]{i, false};
			// StartCoroutine by name passes a single argument, so the index and size travel in an
			// object array that is unpacked at the top of the coroutine.
			StartCoroutine ("lineMovingCoroutine", coroutineArgs);

		}

		for (int i = 0; i < smallLightShafts.Length; i++) {
			object[] coroutineArgs = new object[]{i, true};
			StartCoroutine ("lineMovingCoroutine", coroutineArgs);
		}
	}

	public void StartAnim(int index, bool small) {
		object[] coroutineArgs = new object[]{index, small};
		StartCoroutine ("lineMovingCoroutine", coroutineArgs);
	}

	IEnumerator lineMovingCoroutine (object [] args) {
		int index = (int)args[0];
		bool small = (bool)args[1];

		float waitTime = UnityEngine.Random.Range (0.0f, 2.0f);
		yield return new WaitForSeconds (waitTime);

		if (small) {
			Animator animator = smallLightShafts[index].GetComponent<Animator>();
			if (smallLineTriggersList.Count == 0) {
				smallLineTriggersList.AddRange(smallLineTriggers);
			}
			// Random.Range with ints excludes the upper bound, so this picks any remaining pool
			// entry.
			int triggerIndex = UnityEngine.Random.Range(0, smallLineTriggersList.Count);
			animator.SetTrigger(smallLineTriggersList[triggerIndex]);
			smallLineTriggersList.RemoveAt(triggerIndex);
		} else {
			Animator animator = bigLightShafts[index].GetComponent<Animator>();
			if (bigLineTriggersList.Count == 0) {
				bigLineTriggersList.AddRange(bigLineTriggers);
			}
			int triggerIndex = UnityEngine.Random.Range(0, bigLineTriggersList.Count);
			animator.SetTrigger(bigLineTriggersList[triggerIndex]);
			bigLineTriggersList.RemoveAt(triggerIndex);
		}
	}
}
