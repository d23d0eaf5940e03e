/*
 * Drives the main menu scene through the GameTest helpers and checks it end to end: the rising,
 * turning tower of eight recycled line clones with its theme colour and music, mode selection with
 * unlock messages and escape handling, the sound toggle across a restart, the premium purchase,
 * sharing, the social buttons, the light shaft animators and the ColorUtils conversions. Most
 * tests script input with Run strings such as "wait", "click Class.Method" and "key escape". They
 * then read the results from Shown, which gives "Name: text" or null when hidden, and from Printed
 * log lines. Restart and StartGame reload scenes, so anything asserted after them must have been
 * kept.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	[Fact]
	public void MenuTowerRisesTurnsRecyclesWithThemeMusicSignInAndAnalytics() {
		MainMenuHandler menu = Live<MainMenuHandler>();
		// Index 0 is the bottom line and index 7 the top; the recycling check later relies on that
		// order.
		Assert.Equal(8, menu.spawnedClones.Count);
		GameObject bottom = menu.spawnedClones[0], top = menu.spawnedClones[7];
		float bottomY = bottom.transform.position.y;
		Color before = Get<Image>(menu, "bgMenu").color;
		// Three seconds are enough for the rise, the container turn, the background colour shift,
		// the music and the sign-in and analytics lines to appear.
		Run("wait 3");
		Assert.True(bottom.transform.position.y > bottomY + 0.1f);
		Assert.NotEqual(0f, Get<GameObject>(menu, "gameWorldContainer").transform.rotation.y);
		Assert.NotEqual(before, Get<Image>(menu, "bgMenu").color);
		Assert.Equal("AudioManager: Sounds/menu_music playing", Shown("AudioManager"));
		Assert.True(Printed("[social] signed in"));
		Assert.True(Printed("[analytics] screen MainMenu"));
		// After 80 seconds lines have been recycled: the count stays eight but slot 7 holds a new
		// object. Every line stays below 12.6, neighbours stay one unit apart to three decimals,
		// and the bottom line has three non-null pieces.
		Run("wait 80");
		Assert.Equal(8, menu.spawnedClones.Count);
		Assert.NotSame(top, menu.spawnedClones[7]);
		Assert.All(menu.spawnedClones, line => Assert.True(line.transform.position.y < 12.6f));
		Assert.Equal(menu.spawnedClones[1].transform.position.y - 1, menu.spawnedClones[0].transform.position.y, 3);
		Assert.Equal(3, menu.spawnedClones[0].GetComponent<GameLine>().LinePieces.Count(piece => piece != null));
	}

	[Fact]
	public void ModeSelectionShowsLockedModesUnlockTextsAndStartsAGame() {
		Run("click MainMenuHandler.PlayGame");
		Assert.Null(Shown("MainMenuContainer"));
		Assert.Equal("ModButton0: STANDARD", Shown("ModButton0"));
		// Only mode 0 starts unlocked; modes 1 to 3 show LOCKED and hide their icons.
		for (int i = 1; i < 4; i++) {
			Assert.Equal("ModButton" + i + ": LOCKED", Shown("ModButton" + i));
			Assert.Null(Shown("ModIcon" + i));
		}
		// Mode 2 lies two steps past the unlocked mode, so its message asks for the previous mode;
		// mode 1 instead names its score threshold of 40.
		Run("click MainMenuHandler.SelectMod 2");
		Assert.Equal("UnlockInfoText: UNLOCK THE PREVIOUS MODE FIRST", Shown("UnlockInfoText"));
		// A tap and escape each dismiss the unlock info.
		Run("tap");
		Assert.Null(Shown("UnlockInfo"));
		Run("click MainMenuHandler.SelectMod 1");
		Assert.Equal("UnlockInfoText: SCORE 40 IN A GAME TO UNLOCK SURVIVAL", Shown("UnlockInfoText"));
		Run("key escape");
		Assert.Null(Shown("UnlockInfo"));
		// The scene stays at index 0 until an unlocked mode is picked; one second after choosing
		// mode 0, scene 1 runs with the level-threshold spawn controller.
		Assert.Equal(0, Driver.SceneIndex);
		Run("click MainMenuHandler.SelectMod 0", "wait 1");
		Assert.Equal(1, Driver.SceneIndex);
		Assert.Equal(SpawnControllerType.LEVEL_THRESHOLD, DataManager.Instance.CurrentSpawnControllerType);
		Assert.NotNull(Live<SpawnController>());
	}

	[Fact]
	public void EscapeClosesUnlockInfoThenModesThenAsksToExit() {
		// Escape unwinds one layer per press: first the unlock info, then the mode container back
		// to the menu, and only on the menu does it open the exit dialog.
		Run("click MainMenuHandler.PlayGame", "click MainMenuHandler.SelectMod 3", "key escape");
		Assert.Null(Shown("UnlockInfo"));
		Assert.NotNull(Shown("GameModContainer"));
		Run("key escape");
		Assert.Null(Shown("GameModContainer"));
		Assert.NotNull(Shown("MainMenuContainer"));
		Assert.Null(Shown("ExitDialog"));
		Run("key escape");
		Assert.Equal("ExitDialog: EXIT? YES / NO", Shown("ExitDialog"));
		Assert.False(Driver.QuitRequested);
		Run("click ExitPopUpUtils.onYesClick");
		Assert.True(Driver.QuitRequested);
	}

	[Fact]
	public void ToogleSoundSwitchesSoundAndMusicAndIsKept() {
		Assert.Equal("SoundButton: sound_on", Shown("SoundButton"));
		Run("click MainMenuHandler.ToogleSound");
		Assert.Equal("SoundButton: sound_off", Shown("SoundButton"));
		Assert.Equal("AudioManager: Sounds/menu_music stopped", Shown("AudioManager"));
		// One toggle turns off both sound and music; the restart checks that the off state is
		// restored before menu music would start.
		Assert.False(AudioManager.HasSound());
		Assert.False(AudioManager.HasMusic());
		Restart();
		Run("wait 1");
		Assert.Equal("SoundButton: sound_off", Shown("SoundButton"));
		Assert.Equal("AudioManager: Sounds/menu_music stopped", Shown("AudioManager"));
		Run("click MainMenuHandler.ToogleSound");
		Assert.Equal("SoundButton: sound_on", Shown("SoundButton"));
		Assert.Equal("AudioManager: Sounds/menu_music playing", Shown("AudioManager"));
		Assert.True(AudioManager.HasSound() && AudioManager.HasMusic());
	}

	[Fact]
	public void PremiumOfferBuysAndAnAcceptedPurchaseClearsOffersAndAds() {
		Assert.Equal("ProContainer: GO PRO - NO ADS", Shown("ProContainer"));
		Assert.True(Printed("[ads] banner shown"));
		Run("click MainMenuHandler.onProBuyClick");
		// The click alone leaves pro_pack1 unpaid, so the offer and banner stay until the store
		// approves it; the short wait lets the approval be handled.
		Assert.True(Printed("[store] purchase of pro_pack1: not paid"));
		Assert.NotNull(Shown("ProContainer"));
		Assert.False(DataManager.Instance.HasPro);
		UnityPurchasing.ApprovePurchaseForTest("pro_pack1");
		Run("wait 0.1");
		Assert.Null(Shown("ProContainer"));
		Assert.True(Printed("[ads] banner destroyed"));
		Assert.True(DataManager.Instance.HasPro);
	}

	[Fact]
	public void ShareHidesTheMenuForTheCaptureThenRestoresItAndShares() {
		// The title is shown and the menu and offer are hidden during the capture; after 0.1 s the
		// layout is back, screenshot.png exists under dataPath and is shared with the message.
		Live<MainMenuHandler>().ShareClicked();
		Assert.Equal("ShareTitle: CAN YOU BEAT ME?", Shown("ShareTitle"));
		Assert.Null(Shown("MainMenuContainer"));
		Assert.Null(Shown("ProContainer"));
		Run("wait 0.1");
		Assert.Null(Shown("ShareTitle"));
		Assert.NotNull(Shown("MainMenuContainer"));
		Assert.NotNull(Shown("ProContainer"));
		string path = Path.Combine(dataPath, "screenshot.png");
		Assert.True(File.Exists(path));
		Assert.True(Printed("[share] " + path + " | Come and stack blocks with me!"));
	}

	[Fact]
	public void LeaderboardsAndAchievementsOpenFromTheMenu() {
		Run("click MainMenuHandler.ShowLeaderboard");
		Assert.True(Printed("[social] leaderboards"));
		Run("click MainMenuHandler.onAchievmentsClick");
		Assert.True(Printed("[social] achievements"));
	}

	[Fact]
	public void EachLightShaftIsTriggeredAgainWhenItsAnimationEnds() {
		Animator[] shafts = UnityEngine.Object.FindObjectsOfType<Animator>();
		Assert.Equal(6, shafts.Length);
		int[] triggers = new int[shafts.Length];
		// A rise in remaining between two frames is counted as one new trigger.
		float[] last = shafts.Select(a => Get<float>(a, "remaining")).ToArray();
		// The failure message treats these 360 frames as 12 s; every shaft must retrigger at least
		// twice.
		for (int frame = 0; frame < 360; frame++) {
			Run("wait " + Driver.FrameTime);
			for (int i = 0; i < shafts.Length; i++) {
				float remaining = Get<float>(shafts[i], "remaining");
				if (remaining > last[i]) {
					triggers[i]++;
				}
				last[i] = remaining;
			}
		}
		Assert.All(shafts, a => Assert.NotNull(a.lastTrigger));
		Assert.All(triggers, n => Assert.True(n >= 2, "triggered " + n + " times in 12 s"));
	}

	[Fact]
	public void AScoreThatReachesTheThresholdUnlocksTheNextModeOnTheMenu() {
		StartGame(0);
		Live<ScoreController>().Score = DataManager.unlockScores[1];
		// Waits at most 100 one-second steps and stops as soon as game over shows.
		for (int i = 0; i < 100 && Shown("GameOverContainer") == null; i++) {
			Run("wait 1");
		}
		Assert.NotNull(Shown("GameOverContainer"));
		Run("click ScoreController.LoadMainMenu", "wait 1", "click MainMenuHandler.PlayGame");
		Assert.Equal(0, Driver.SceneIndex);
		Assert.Equal("ModButton1: SURVIVAL", Shown("ModButton1"));
		Assert.NotNull(Shown("ModIcon1"));
		Assert.Equal("ModButton2: LOCKED", Shown("ModButton2"));
		Run("click MainMenuHandler.SelectMod 2");
		Assert.Equal("UnlockInfoText: SCORE 80 IN A GAME TO UNLOCK TIME TRIAL", Shown("UnlockInfoText"));
		// Mode 1 stays unlocked after Restart, while mode 3 still points to the previous mode
		// because mode 2 is not unlocked.
		Restart();
		Run("click MainMenuHandler.PlayGame");
		Assert.Equal("ModButton1: SURVIVAL", Shown("ModButton1"));
		Run("click MainMenuHandler.SelectMod 3");
		Assert.Equal("UnlockInfoText: UNLOCK THE PREVIOUS MODE FIRST", Shown("UnlockInfoText"));
	}

	[Fact]
	public void PremiumStaysWithTheStoreAcrossShareSceneLoadsAndRestart() {
		// The purchase started before Restart is still unpaid afterwards; approving it later hides
		// the offer at the share click and after returning from a game.
		Run("click MainMenuHandler.onProBuyClick");
		Restart();
		Assert.False(DataManager.Instance.HasPro);
		Assert.NotNull(Shown("ProContainer"));
		Assert.True(Printed("[ads] banner shown"));
		UnityPurchasing.ApprovePurchaseForTest("pro_pack1");
		Run("click MainMenuHandler.ShareClicked");
		Assert.Null(Shown("ProContainer"));
		StartGame(0);
		Run("click ScoreController.LoadMainMenu", "wait 1");
		Assert.Equal(0, Driver.SceneIndex);
		Assert.Null(Shown("ProContainer"));
		Assert.NotNull(Shown("MainMenuContainer"));
	}

	[Fact]
	public void ColorUtilsConvertsHexAndHsl() {
		Color32 c = ColorUtils.ToColor(0x12AB7F);
		// An 0xRRGGBB integer maps to those bytes with alpha 255.
		Assert.Equal(new byte[] { 0x12, 0xAB, 0x7F, 255 }, new[] { c.r, c.g, c.b, c.a });
		Color[] colors = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 0, 0.5f), new Color(0.5f, 0.5f, 0.5f), new Color(0.2f, 0.4f, 0.8f, 0.5f), Color.white, Color.black };
		// Hues are fractions of a full turn, e.g. (0.2,0.4,0.8) is 220°/360 = 0.6111 and (1,0,0.5)
		// is 330°/360 = 11/12; grey, white and black come out as 0.
		float[] hues = { 0, 1 / 3f, 2 / 3f, 11 / 12f, 0, 0.6111f, 0, 0 };
		for (int i = 0; i < colors.Length; i++) {
			StackColor hsl = ColorUtils.FromColor(colors[i]);
			// Hue must stay below 1, and each colour, alpha included, must round-trip within 1e-4.
			Assert.InRange(hsl.h, 0f, 0.99999f);
			Assert.Equal(hues[i], hsl.h, 3);
			Color back = ColorUtils.ToColor(hsl);
			Assert.Equal(new[] { colors[i].r, colors[i].g, colors[i].b, colors[i].a }, new[] { back.r, back.g, back.b, back.a }, (x, y) => Math.Abs(x - y) < 1e-4f);
		}
		// Grey has zero saturation and lightness 0.5, while pure blue is fully saturated.
		StackColor grey = ColorUtils.FromColor(new Color(0.5f, 0.5f, 0.5f));
		Assert.Equal(0f, grey.s);
		Assert.Equal(0.5f, grey.l, 5);
		Assert.Equal(1f, ColorUtils.FromColor(new Color(0, 0, 1)).s, 5);
	}
}
