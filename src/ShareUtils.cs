using System;
using System.Collections;
using System.IO;

using UnityEngine;

public class ShareUtils : MonoBehaviour {
	public event Action screenShotStartEvent;

	public event Action screenShotEndEvent;

	private bool isSharing;

	public void ScreenshotEncodeAndShare(int score) {
		if (isSharing) {
			return;
		}
		isSharing = true;
		if (screenShotStartEvent != null) {
			screenShotStartEvent();
		}
		StartCoroutine("ShareCoroutine", score);
	}

	IEnumerator ShareCoroutine(int score) {
		yield return new WaitForEndOfFrame();

		string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
		ScreenCapture.CaptureScreenshot(path);

		if (screenShotEndEvent != null) {
			screenShotEndEvent();
		}

		string text = score >= 0 ? "I just scored " + score + " points. Can you beat it?" : "Come and stack blocks with me!";
		ShareSheet.Share(path, text);
		isSharing = false;
	}

	public void Reset() {
		StopCoroutine("ShareCoroutine");
		isSharing = false;
	}
}
