/*
 * Animation event handler that restarts this shaft through its spawner, passing its serialized
 * index and size.
 */
using UnityEngine;

public class LightShaft : MonoBehaviour {
	[SerializeField]
	private LightShaftsSpawner spawner;

	[SerializeField]
	private int index;

	[SerializeField]
	private bool isSmall;

	public void OnAnimationEnd() {
		spawner.StartAnim(index, isSmall);
	}
}
