// Stand-in for the Lean Touch plug-in: turns a mouse press and release into a finger swipe event.
using System;

using UnityEngine;

namespace Lean {
	public class LeanFinger {
		public Vector2 SwipeDelta;
	}

	public class LeanTouch : MonoBehaviour {
		public static event Action<LeanFinger> OnFingerSwipe;

		// Shortest press-to-release distance, in pixels, that counts as a swipe.
		public float SwipeThreshold = 50;

		private bool fingerDown;
		private Vector2 startScreenPosition;

		protected virtual void Update() {
			if (Input.GetMouseButtonDown(0)) {
				fingerDown = true;
				startScreenPosition = Input.mousePosition;
			}
			if (Input.GetMouseButtonUp(0) && fingerDown) {
				fingerDown = false;
				Vector2 swipeDelta = (Vector2)Input.mousePosition - startScreenPosition;
				if (swipeDelta.magnitude >= SwipeThreshold && OnFingerSwipe != null) {
					LeanFinger finger = new LeanFinger();
					finger.SwipeDelta = swipeDelta;
					OnFingerSwipe(finger);
				}
			}
		}
	}
}
