using System;

using UnityEngine;

public class DataManager : Singleton<DataManager> {
	public static readonly int[] unlockScores = { 0, 40, 80, 120 };

	private bool initialized;
	public bool Initialized {
		get {
			return initialized;
		}
	}

	public event Action OnSetupComplete;

	public bool HasPro { get; set; }

	public bool HasPromo { get; set; }

	public bool[] unlockedMods = new bool[4];

	public ThemeTypes themeType;

	public SpawnControllerType CurrentSpawnControllerType { get; set; }

	public int CurrentScore { get; set; }

	private int unlockedLevel;

	public int TopScore {
		get {
			return PlayerPrefs.GetInt("TopScore" + (int)CurrentSpawnControllerType, 0);
		}
		set {
			PlayerPrefs.SetInt("TopScore" + (int)CurrentSpawnControllerType, value);
			PlayerPrefs.Save();
		}
	}

	public void Initialize() {
		for (int i = 0; i < unlockedMods.Length; i++) {
			unlockedMods[i] = i == 0 || PlayerPrefs.GetInt("UnlockedMod" + i, 0) == 1;
		}
		initialized = true;
		if (OnSetupComplete != null) {
			OnSetupComplete();
		}
		IABHandler.Instance.Initialize();
	}

	public void CompleteLevel() {
		int next = Array.IndexOf(unlockedMods, false);
		if (next > 0 && CurrentScore >= unlockScores[next]) {
			unlockedMods[next] = true;
			PlayerPrefs.SetInt("UnlockedMod" + next, 1);
			PlayerPrefs.Save();
			unlockedLevel = next;
		}
	}

	public void CheckUnlockLevel(out int level) {
		level = unlockedLevel;
		unlockedLevel = 0;
	}

	public static int HasSeenTutorialFlag() {
		return PlayerPrefs.GetInt("SeenTutorial", 0);
	}

	public static void SetSeenTutorialFlag(int value) {
		PlayerPrefs.SetInt("SeenTutorial", value);
		PlayerPrefs.Save();
	}

	public static bool HasRateFlag() {
		return PlayerPrefs.GetInt("RateFlag", 0) == 1;
	}

	public static void SetRateFlag() {
		PlayerPrefs.SetInt("RateFlag", 1);
		PlayerPrefs.Save();
	}
}
