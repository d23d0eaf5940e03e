/*
 * Component holding a line's four piece objects and a removal flag that is cleared each time it is
 * enabled.
 */
using UnityEngine;

public class GameLine : MonoBehaviour {
	public bool IsRemoving { get; set; }

	public GameObject[] LinePieces { get; set; }

	public GameLine () {
		LinePieces = new GameObject[4];
	}

	void OnEnable() {
		IsRemoving = false;
	}
}
