// Stand-in for the Google Analytics plug-in: prints the screens the game reports.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	public void LogScreen(string title) {
		Driver.Print("[analytics] screen " + title);
	}
}
