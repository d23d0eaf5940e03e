using UnityEngine;

public class ExitPopUpUtils : MonoBehaviour {
	[SerializeField]
	private MainDialog exitDialog;

	public void ShowExitPopUps() {
		exitDialog.ShowDialog();
	}

	public void onYesClick() {
		Application.Quit();
	}

	public void onNoClick() {
		exitDialog.DismissDialog();
	}
}
