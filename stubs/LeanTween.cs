// Stand-in for the LeanTween plug-in: linear tweens of values, positions and rotations over game time.
using System;
using System.Collections.Generic;

using UnityEngine;

public static class LeanTween {
	private static LeanTweenRunner runner;

	public static LTDescr value(GameObject gameObject, Action<float, float> onUpdate, float from, float to, float time) {
		return Add(new LTDescr(gameObject, time, null, (float ratio) => {
			onUpdate(ratio >= 1 ? to : from + (to - from) * ratio, ratio);
		}));
	}

	public static LTDescr value(GameObject gameObject, Action<Color> onUpdate, Color from, Color to, float time) {
		return Add(new LTDescr(gameObject, time, null, (float ratio) => {
			onUpdate(ratio >= 1 ? to : Color.Lerp(from, to, ratio));
		}));
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time) {
		float from = 0;
		return Add(new LTDescr(gameObject, time, () => {
			from = gameObject.transform.position.y;
		}, (float ratio) => {
			Vector3 position = gameObject.transform.position;
			position.y = ratio >= 1 ? to : from + (to - from) * ratio;
			gameObject.transform.position = position;
		}));
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = Vector3.zero;
		return Add(new LTDescr(gameObject, time, () => {
			from = gameObject.transform.position;
		}, (float ratio) => {
			gameObject.transform.position = ratio >= 1 ? to : Vector3.Lerp(from, to, ratio);
		}));
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time) {
		float done = 0;
		return Add(new LTDescr(gameObject, time, null, (float ratio) => {
			float angle = ratio >= 1 ? add : add * ratio;
			gameObject.transform.Rotate(axis, angle - done);
			done = angle;
		}));
	}

	private static LTDescr Add(LTDescr tween) {
		if (runner == null) {
			GameObject host = new GameObject("LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(host);
			runner = host.AddComponent<LeanTweenRunner>();
		}
		runner.Tweens.Add(tween);
		return tween;
	}
}

public class LTDescr {
	private readonly GameObject target;
	private readonly float time;
	private readonly float startTime;
	private readonly Action onBegin;
	private readonly Action<float> onRatio;
	private Action onComplete;
	private float passed;
	private bool begun;

	internal LTDescr(GameObject target, float time, Action onBegin, Action<float> onRatio) {
		this.target = target;
		this.time = time;
		this.onBegin = onBegin;
		this.onRatio = onRatio;
		startTime = Time.time;
	}

	public LTDescr setOnComplete(Action onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	// Advances by one frame; true once the tween is over.
	internal bool Step() {
		if (target == null) {
			return true;
		}
		// A tween starts moving in the frame after the one it was made in.
		if (Time.time == startTime) {
			return false;
		}
		if (!begun) {
			begun = true;
			if (onBegin != null) {
				onBegin();
			}
		}
		passed += Time.deltaTime;
		float ratio = time > 0 ? Mathf.Clamp01(passed / time) : 1;
		onRatio(ratio);
		if (ratio < 1) {
			return false;
		}
		if (onComplete != null) {
			onComplete();
		}
		return true;
	}
}

// The hidden object that runs every tween once a frame.
internal class LeanTweenRunner : MonoBehaviour {
	internal readonly List<LTDescr> Tweens = new List<LTDescr>();

	void Update() {
		// Callbacks may start new tweens, so walk a copy.
		foreach (LTDescr tween in Tweens.ToArray()) {
			bool over;
			try {
				over = tween.Step();
			} catch (Exception e) {
				Driver.Report(e);
				over = true;
			}
			if (over) {
				Tweens.Remove(tween);
			}
		}
	}
}
