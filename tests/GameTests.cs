/*
 * Drives the game with Host commands such as click, swipe, wait, key, pause and tap, then checks
 * the result three ways: the live controllers found through Live, the text lines from Show and
 * Board, and the lines the stubs printed. The helpers read the board as rows of filled and empty
 * slots. Row turns a GameLine into flags, Completes predicts a drop from those flags, and
 * ClearLine keeps turning and dropping until a full line is seen being removed. Many tests send a
 * seed command first, and the shapes and counts they expect depend on it. Some tests set
 * Scorer.Score or DataManager's unlocked modes directly to reach a state without playing to it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's jobs and the rules they rest on, played through the host as a player would.
public class GameTests : GameTest {
	/// <summary>
	/// Looked up afresh on every read, so after a scene reload these give the new scene's
	/// controllers; ReplayRestartAndBackToTheMenu relies on this to tell the old and new controller
	/// apart.
	/// </summary>
	static SpawnController Spawn { get { return Live<SpawnController>(); } }
	static ScoreController Scorer { get { return Live<ScoreController>(); } }

	/// <summary>
	/// One flag per slot of the line, true where a piece sits; an empty or destroyed slot reads as
	/// false.
	/// </summary>
	static bool[] Row(GameObject line) {
		return line.GetComponent<GameLine>().LinePieces.Select(piece => piece != null).ToArray();
	}

	/// <summary>
	/// Counts the filled slots over all the given lines, e.g. 12 in a fresh four-line stack.
	/// </summary>
	static int Pieces(System.Collections.Generic.IEnumerable<GameObject> lines) {
		return lines.Sum(line => Row(line).Count(filled => filled));
	}

	// Whether dropping the player's piece now would complete a stack line: it lands where its first column meets the stack.
	static bool Completes(SpawnController s) {
		bool[][] stack = s.spawnedClones.Select(Row).ToArray(), piece = s.rotatingPlayerClones.Select(Row).ToArray();
		int bottom = 0;
		for (int c = 0; c < 4; c++) {
			// top is the highest filled stack row in column c (-1 if none), and low is the piece's
			// lowest filled row there (-1 if none); the piece's row 0 can sit no lower than top +
			// 1 - low, e.g. top 2 and low 1 give row 2, and bottom keeps the highest such row over
			// all columns.
			int top = Array.FindLastIndex(stack, row => row[c]), low = Array.FindIndex(piece, row => row[c]);
			if (low >= 0) {
				bottom = Math.Max(bottom, top + 1 - low);
			}
		}
		// Piece rows that would land above the stack's last line are skipped, because no stack
		// line exists there to complete; bottom starts at 0, so an empty stack puts the piece on
		// row 0.
		return Enumerable.Range(0, piece.Length).Any(r => bottom + r < stack.Length && Enumerable.Range(0, 4).All(c => stack[bottom + r][c] || piece[r][c]));
	}

	// Plays like a player until a full line flashes and goes: turns (then flips) the piece until it would complete a line, drops it.
	// Returns the colours of that line's pieces on the last frame before it went; returns on the frame it went.
	static Color[] ClearLine() {
		SpawnController s = Spawn;
		Color[] flash = null;
		// At most 30 drops; the Assert.NotNull below fails the test if none of them cleared a
		// line.
		for (int round = 0; round < 30 && flash == null; round++) {
			for (int turn = 0; turn < 8 && !Completes(s); turn++) {
				// Turns 0 to 3 are left swipes, which bring the piece back to where it began; turn
				// 4 flips it and turns 5 to 7 turn the flipped piece. The loop stops as soon as
				// Completes says a drop would clear, and each 0.3 s wait lets the turn finish.
				Run(turn == 4 ? "swipe up" : "swipe left", "wait 0.3");
			}
			Run("swipe down");
			// flash is overwritten on every frame the removing line is seen, and the first frame
			// without it ends the watch; a round with no such line within 45 frames of 0.03 s goes
			// on to another turn and drop.
			for (int frame = 0; frame < 45; frame++) {
				GameLine full = s.spawnedClones.Select(line => line.GetComponent<GameLine>()).FirstOrDefault(line => line.IsRemoving && line.LinePieces.All(piece => piece != null));
				if (full == null && flash != null) {
					break;
				}
				if (full != null) {
					flash = full.LinePieces.Select(piece => piece.GetComponent<ColoredMesh>().CubeColor).ToArray();
				}
				Run("wait 0.03");
			}
		}
		Assert.NotNull(flash);
		return flash;
	}

	// The stack's lines lie one on another, with nothing hanging.
	static void AssertSettled() {
		float[] y = Spawn.spawnedClones.Select(line => line.transform.position.y).ToArray();
		// Lines are compared in list order, and each must sit exactly one unit above the one
		// before, to three decimal places.
		Assert.All(Enumerable.Range(1, y.Length - 1), i => Assert.Equal(1f, y[i] - y[i - 1], 3));
	}

	static string[] PlayerRows() {
		string board = Host.Board();
		// Takes the Board text between "player:" and "next:", which is 7 characters past the start
		// of "player:", as one trimmed string per row of the player's piece.
		int from = board.IndexOf("player:") + 7;
		return board.Substring(from, board.IndexOf("next:") - from).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
	}

	static string Banner() {
		// The latest banner line printed by the ads stub, so it tells whether the banner was last
		// shown, hidden or destroyed.
		return Driver.Printed.Last(line => line.StartsWith("[ads] banner"));
	}

	static bool GameMusicPlaying() {
		return Host.Show().Contains("AudioManager: Sounds/game_music playing");
	}

	// No drops: the stack reaches the player after about 71 s.
	static void RiseToGameOver() {
		Run("wait 71");
		Assert.Equal("TimeUpText: GAME OVER", Shown("TimeUpText"));
	}

	[Fact]
	public void StartBuildsTheBoardAndShowsTheTutorialOnce() {
		StartGame(0);
		Assert.Equal(4, Spawn.spawnedClones.Count);
		Assert.Equal(12, Pieces(Spawn.spawnedClones));
		Assert.NotEmpty(Spawn.rotatingPlayerClones);
		Assert.NotEmpty(Spawn.spawnedNextClones);
		Assert.Equal("ScoreText: 0", Shown("ScoreText"));
		Assert.Equal("LevelText: 1", Shown("LevelText"));
		Assert.True(GameMusicPlaying());
		Assert.Equal("[ads] banner hidden", Banner());
		Assert.NotNull(Shown("TutorialImage"));
		// The background's top colour is read from its shared material, and again after half a
		// second, to see it change over time.
		Material bg = UnityEngine.Object.FindObjectsOfType<MeshRenderer>().First(r => r.name == "Background").sharedMaterial;
		Color top = bg.GetColor("_TopColor");
		Run("wait 0.5");
		Assert.NotEqual(top, bg.GetColor("_TopColor"));

		// After a replay the tutorial image stays hidden.
		Run("click SpawnController.ReplayClicked", "wait 1");
		Assert.Null(Shown("TutorialImage"));
	}

	[Fact]
	public void SwipesRotateAndFlipThePlayersPiece() {
		Run("seed 5");
		StartGame(0);
		string[] before = PlayerRows();
		Run("swipe left", "wait 0.3");
		// A left swipe moves each row's last slot to the front, e.g. "abcd" becomes "dabc".
		Assert.Equal(before.Select(r => r.Substring(3) + r.Substring(0, 3)), PlayerRows());
		Run("swipe right", "wait 0.3", "swipe right", "wait 0.3");
		// Two right swipes after the left one leave a net single step the other way: "abcd"
		// becomes "bcda".
		Assert.Equal(before.Select(r => r.Substring(1) + r[0]), PlayerRows());
		before = PlayerRows();
		Run("swipe up", "wait 0.5");
		// An up swipe reverses the row order and swaps slots 0 with 1 and 2 with 3, e.g. rows
		// "abcd", "efgh" become "fehg", "badc"; it gets a longer wait than a turn.
		Assert.Equal(before.Reverse().Select(r => new string(new[] { r[1], r[0], r[3], r[2] })), PlayerRows());
	}

	[Fact]
	public void DropLandsAndAFullLineFlashesScoresAndGoes() {
		Run("seed 6");
		StartGame(0);
		Color[] flash = ClearLine();
		// A full line flashes white: on its last frame every piece is above 0.9 in red, green and
		// blue.
		Assert.All(flash, c => Assert.True(c.r > 0.9f && c.g > 0.9f && c.b > 0.9f));
		// One cleared line of four pieces adds 4 to a score of 0.
		Assert.Equal("ScoreText: 4", Shown("ScoreText"));
		Assert.True(Printed("[social] achievement unlocked: ACHIEVEMENT_ID_FIRST_LINE_REMOVED"));
		// The line went, the stack is refilled from below to 4 lines, and the rest of the piece, above the line, falls onto it.
		Assert.Equal(4, Spawn.spawnedClones.Count);
		Assert.DoesNotContain(Spawn.spawnedClones, line => Row(line).All(filled => filled));
		Run("wait 1.5");
		// 1.5 s lets the falling rest of the piece join the stack as a fifth line.
		Assert.Equal(5, Spawn.spawnedClones.Count);
		AssertSettled();

		// A piece that completes nothing lands, whole, on the stack.
		int pieces = Pieces(Spawn.spawnedClones) + Pieces(Spawn.rotatingPlayerClones);
		Assert.False(Completes(Spawn));
		Run("swipe down", "wait 1.5");
		Assert.Equal(pieces, Pieces(Spawn.spawnedClones));
		AssertSettled();
	}

	[Fact]
	public void LinesClearedTogetherScoreEachTheirOwnPieces() {
		Run("seed 12");
		StartGame(0);
		ClearLine();
		// A piece four high filled the gaps of the two top lines at once: both went, and the stack was refilled.
		// Each line adds its own four pieces: 4 + 4.
		Assert.Equal(4, Spawn.spawnedClones.Count);
		Assert.Equal(8, Scorer.Score);
	}

	[Fact]
	public void RiseEndsTheGameAndTheGameOverScreenKeepsTheBest() {
		StartGame(0);
		int unlock = DataManager.unlockScores[1];
		// unlockScores[1] is the score that unlocks mode 1; setting exactly that value shows that
		// reaching it is enough.
		Scorer.Score = unlock;
		RiseToGameOver();
		// The game-over panel is not up at once; it appears within the next 5 s.
		Assert.Null(Shown("GameOverContainer"));
		Run("wait 5");
		Assert.NotNull(Shown("GameOverContainer"));
		Assert.Equal("GameOverScoreText: " + unlock, Shown("GameOverScoreText"));
		Assert.Equal("GameOverLevelText: 1", Shown("GameOverLevelText"));
		Assert.Equal("GameOverBestText: " + unlock, Shown("GameOverBestText"));
		Assert.Equal("NewLevelToastText: SURVIVAL MODE UNLOCKED", Shown("NewLevelToastText"));
		Assert.True(DataManager.Instance.unlockedMods[1]);
		Assert.Equal("[ads] banner shown", Banner());
		// The first game over shows the banner but no interstitial; the interstitial is seen after
		// the second one.
		Assert.False(Printed("[ads] interstitial shown"));

		Run("click ScoreController.LikeClicked", "click SpawnController.ReplayClicked", "wait 1");
		Scorer.Score = 500;
		RiseToGameOver();
		// The tap comes before the panel's texts are read, in place of the 5 s wait used the first
		// time.
		Run("tap");
		Assert.Equal("GameOverBestText: 500", Shown("GameOverBestText"));
		Assert.True(Printed("[social] achievement unlocked: ACHIEVEMENT_ID_SCORE_500_REACHED"));
		Assert.True(Printed("[ads] interstitial shown"));
		Run("click ScoreController.LeaderBoardsClicked");
		Assert.True(Printed("[social] leaderboards: LEADERBOARD_ID_TOP_PLAYERS_STANDARD 500"));

		Run("click SpawnController.ReplayClicked", "wait 1");
		Scorer.Score = 100;
		RiseToGameOver();
		Run("tap");
		Assert.Equal("GameOverScoreText: 100", Shown("GameOverScoreText"));
		// A lower score is shown as the score but leaves the best at 500.
		Assert.Equal("GameOverBestText: 500", Shown("GameOverBestText"));
	}

	[Fact]
	public void PastTheThresholdTheLevelRisesAndTheStandardStackIsCleared() {
		Run("seed 5");
		StartGame(0);
		// Starting just under the threshold, one cleared line leaves level 1 and a second raises
		// it to 2.
		Scorer.Score = 246;
		ClearLine();
		Assert.Equal(1, Scorer.Level);
		ClearLine();
		Assert.Equal(2, Scorer.Level);
		Assert.Equal("NewLevelText: LEVEL 2", Shown("NewLevelText"));
		// riseSpeed is a private field read by reflection.
		Assert.Equal(0.1f, Get<float>(Spawn, "riseSpeed"), 4);
		Assert.True(Printed("[social] achievement unlocked: ACHIEVEMENT_ID_NEW_LEVEL_REACHED"));
		// In standard mode the whole stack is marked for removal at the new level, and one second
		// later a fresh stack of four lines and 12 pieces stands.
		Assert.All(Spawn.spawnedClones, line => Assert.True(line.GetComponent<GameLine>().IsRemoving));
		Run("wait 1");
		Assert.Equal(4, Spawn.spawnedClones.Count);
		Assert.Equal(12, Pieces(Spawn.spawnedClones));
		// The floor, where a piece that meets no brick lands, is again just under the new stack.
		Assert.Equal(Spawn.spawnedClones[0].transform.position.y, Get<float>(Spawn, "lastBottomPositionStart") + Get<float>(Spawn, "movedSteps"), 3);
	}

	[Fact]
	public void InSurvivalTheLevelRisesWithoutClearingTheStack() {
		// Mode 1 is unlocked by writing to DataManager directly rather than by playing to it.
		DataManager.Instance.unlockedMods[1] = true;
		Run("seed 5");
		StartGame(1);
		Scorer.Score = 251;
		ClearLine();
		Assert.Equal(2, Scorer.Level);
		Assert.Equal(0.1f, Get<float>(Spawn, "riseSpeed"), 4);
		// Unlike standard mode, no line of the stack is being removed after the level rises.
		Assert.DoesNotContain(Spawn.spawnedClones, line => line.GetComponent<GameLine>().IsRemoving);
	}

	[Fact]
	public void TimeTrialCountsDownAddsTwoSecondsALineAndEnds() {
		DataManager.Instance.unlockedMods[2] = true;
		Run("seed 5");
		StartGame(2);
		float start = Time.time;
		// The text reads "TimerText: 00:SS", and index 14 is where the seconds begin.
		int left = int.Parse(Shown("TimerText").Substring(14));
		Run("wait 2");
		Assert.Equal(string.Format("TimerText: 00:{0:D2}", left - 2), Shown("TimerText"));
		ClearLine();
		Assert.Equal("TextTimeAddText: +2", Shown("TextTimeAddText"));
		for (int i = 0; i < 300 && Shown("TimeUpText") == null; i++) {
			Run("wait 0.1");
		}
		Assert.Equal("TimeUpText: TIME'S UP", Shown("TimeUpText"));
		// The game ends about two seconds after the starting count, the +2 earned by the cleared
		// line, give or take half a second.
		Assert.InRange(Time.time - start, left + 1.5f, left + 2.5f);
	}

	[Fact]
	public void BrickPickCountsTargetBricksAndClearingAllRaisesTheLevel() {
		DataManager.Instance.unlockedMods[3] = true;
		Run("seed 5");
		StartGame(3);
		// The first of brickPickShapes gives the target colour, and a brick of that colour is
		// found by its InitialColor in the stack or the player's piece.
		Color target = Get<GameObject[]>(Spawn, "brickPickShapes")[0].GetComponent<ColoredMesh>().CubeColor;
		GameObject brick = Spawn.spawnedClones.Concat(Spawn.rotatingPlayerClones).SelectMany(line => line.GetComponent<GameLine>().LinePieces)
			.FirstOrDefault(piece => piece != null && piece.GetComponent<ColoredMesh>().InitialColor == target);
		Assert.NotNull(brick);
		// The text reads "BrickPickCount0: Nx"; index 17 is where N begins, and the trailing x is
		// dropped.
		int count = int.Parse(Shown("BrickPickCount0").Substring(17).TrimEnd('x'));
		Assert.InRange(count, 10, 29);
		Assert.Null(Shown("BrickPickCount1"));
		// CheckBrickPick is called directly with the same brick each time: each true lowers the
		// count by one, and at zero the counter is hidden and the call returns false.
		Assert.True(Spawn.CheckBrickPick(brick));
		Assert.Equal("BrickPickCount0: " + (count - 1) + "x", Shown("BrickPickCount0"));
		for (int i = 1; i < count; i++) {
			Assert.True(Spawn.CheckBrickPick(brick));
		}
		Assert.Null(Shown("BrickPickCount0"));
		Assert.False(Spawn.CheckBrickPick(brick));

		ClearLine();
		Assert.Equal(2, Scorer.Level);
		Assert.All(Spawn.spawnedClones, line => Assert.True(line.GetComponent<GameLine>().IsRemoving));
		// After every target is cleared, a cleared line raises the level, the stack is removed and
		// a new target count of 20 to 29 appears.
		Assert.InRange(int.Parse(Shown("BrickPickCount0").Substring(17).TrimEnd('x')), 20, 29);
	}

	[Fact]
	public void PauseButtonEscapeAndTheAppPausingStopTheGameUntilResumed() {
		StartGame(0);
		// Pausing three ways: the pause button, the Escape key, and the app itself pausing; each
		// must hold the bottom line still for a second and let it rise again once resumed.
		foreach (string pause in new[] { "click SpawnController.TryPauseApp", "key escape", "pause" }) {
			Run(pause);
			Assert.NotNull(Shown("PauseContainer"));
			Assert.Equal("[ads] banner shown", Banner());
			Assert.False(GameMusicPlaying());
			float y = Spawn.spawnedClones[0].transform.position.y;
			Run("wait 1");
			Assert.Equal(y, Spawn.spawnedClones[0].transform.position.y);
			// Escape both pauses and resumes; the other two ways resume through unpauseApp.
			Run(pause == "key escape" ? "key escape" : "click SpawnController.unpauseApp", "wait 1");
			Assert.Null(Shown("PauseContainer"));
			Assert.Equal("[ads] banner hidden", Banner());
			Assert.True(GameMusicPlaying());
			Assert.True(Spawn.spawnedClones[0].transform.position.y > y);
		}
	}

	[Fact]
	public void ReplayRestartAndBackToTheMenu() {
		Run("seed 5");
		StartGame(0);
		SpawnController first = Spawn;
		Scorer.Score = 12;
		// Restarted from the pause screen while the dropped piece still falls: a whole new board.
		Run("swipe down", "wait 0.05", "click SpawnController.TryPauseApp", "wait 1");
		Assert.NotEmpty(Get<System.Collections.Generic.List<FallingLineSets>>(Spawn, "fallingLines"));
		Run("click SpawnController.RestartLevel", "wait 0.5");
		// RestartLevel keeps the same SpawnController, with no scene load, yet resets the score
		// and the stack and leaves every remaining piece active.
		Assert.Same(first, Spawn);
		Assert.Equal("ScoreText: 0", Shown("ScoreText"));
		Assert.Equal(4, Spawn.spawnedClones.Count);
		Assert.All(Spawn.spawnedClones.Concat(Spawn.rotatingPlayerClones).SelectMany(line => line.GetComponent<GameLine>().LinePieces).Where(piece => piece != null), piece => Assert.True(piece.activeInHierarchy));

		Scorer.Score = 12;
		Run("click SpawnController.ReplayClicked", "wait 1");
		Assert.Equal(1, Driver.SceneIndex);
		// ReplayClicked reloads scene 1, so Spawn now finds a different controller.
		Assert.NotSame(first, Spawn);
		Assert.Equal("ScoreText: 0", Shown("ScoreText"));

		Run("click ScoreController.LoadMainMenu", "wait 1");
		Assert.Equal(0, Driver.SceneIndex);

		StartGame(0);
		RiseToGameOver();
		// At game over the first Escape brings up the game-over panel, and the second goes back to
		// the menu scene.
		Run("key escape");
		Assert.NotNull(Shown("GameOverContainer"));
		Run("key escape", "wait 1");
		Assert.Equal(0, Driver.SceneIndex);
	}

	[Fact]
	public void ShareFromGameOverSendsTheScore() {
		StartGame(0);
		Scorer.Score = 42;
		RiseToGameOver();
		Run("tap", "click ScoreController.ShareClicked", "wait 0.5");
		Assert.StartsWith("I just scored 42 points", Get<Text>(Scorer, "shareScoreText").text);
		Assert.Contains(Driver.Printed, line => line.StartsWith("[share] ") && line.Contains("screenshot.png | I just scored 42 points"));
		// After sharing, the game-over title is back and the share title is hidden.
		Assert.NotNull(Shown("GameOverTitle"));
		Assert.Null(Shown("ShareTitle"));
	}

	[Fact]
	public void LikeOpensTheStorePageAndKeepsTheRateFlag() {
		StartGame(0);
		RiseToGameOver();
		Run("tap", "click ScoreController.LikeClicked");
		Assert.True(Printed("[url] market://details?id=com.stackpuzzle.game"));
		Assert.True(DataManager.HasRateFlag());
		// The rate flag is kept across a restart on the same data folder.
		Restart();
		Assert.True(DataManager.HasRateFlag());
	}

	[Fact]
	public void SoundToggleInTheGameSilencesItAndIsKept() {
		StartGame(0);
		Run("click SpawnController.TryPauseApp", "click ScoreController.ToogleSound");
		Assert.Equal("SoundButton: sound_off", Shown("SoundButton"));
		// The one toggle turns off both sound and music.
		Assert.False(AudioManager.HasSound());
		Assert.False(AudioManager.HasMusic());
		Run("click SpawnController.unpauseApp");
		Assert.False(GameMusicPlaying());

		// After a restart the setting holds: the new game's music stays silent and the button
		// still reads sound_off.
		Restart();
		StartGame(0);
		Assert.False(GameMusicPlaying());
		Run("click SpawnController.TryPauseApp");
		Assert.Equal("SoundButton: sound_off", Shown("SoundButton"));
	}
}
