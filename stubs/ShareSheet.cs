// Stand-in for the phone's share sheet: prints the file and text that would be shared.
using UnityEngine;

public static class ShareSheet {
	public static void Share(string filePath, string text) {
		Driver.Print("[share] " + filePath + " | " + text);
	}
}
