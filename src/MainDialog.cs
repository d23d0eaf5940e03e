using UnityEngine;

public class MainDialog : MonoBehaviour {
	public void ShowDialog() {
		gameObject.SetActive(true);
	}

	public void DismissDialog() {
		gameObject.SetActive(false);
	}
}
