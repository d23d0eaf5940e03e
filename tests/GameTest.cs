using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, on a new data folder, and fails on a script exception that the driver kept.
public abstract class GameTest : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "stackpuzzle-tests", Guid.NewGuid().ToString("N"));

	protected GameTest() {
		UnityEngine.Random.InitState(7);
		Restart();
	}

	// Starts the app again on the same data, as a player opening it anew.
	protected void Restart() {
		MainMenuHandler.fromGame = false;
		Host.Start(dataPath);
	}

	public void Dispose() {
		Assert.Empty(Driver.Exceptions);
	}

	protected static void Run(params string[] commands) {
		foreach (string command in commands) {
			Assert.True(Host.Execute(command));
		}
	}

	protected static T Live<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static T Get<T>(object target, string field) {
		return (T)Scenes.Field(target, field).GetValue(target);
	}

	protected static bool Printed(string text) {
		return Driver.Printed.Any(line => line.Contains(text));
	}

	// The line of `show` for that object, without the kind, e.g. "ScoreText: 12"; null while it is hidden.
	protected static string Shown(string objectName) {
		return Host.Show().Split('\n').Select(line => line.Trim()).Select(line => line.Substring(line.IndexOf(' ') + 1).Trim())
			.FirstOrDefault(line => line.StartsWith(objectName + ":"));
	}

	// Starts a game in the given mode from the menu, as a player does.
	protected static void StartGame(int mode) {
		Run("click MainMenuHandler.PlayGame", "click MainMenuHandler.SelectMod " + mode, "wait 1");
		Assert.Equal(1, Driver.SceneIndex);
	}
}
