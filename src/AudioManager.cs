using System.Collections;

using UnityEngine;

public class AudioManager : Singleton<AudioManager> {
	private AudioSource menuMusicSource;
	private AudioSource gameMusicSource;
	private AudioSource effectsSource;

	private AudioClip gameOverClip;
	private AudioClip lineLandClip;
	private AudioClip lineRemoveClip;
	private AudioClip lineSwipeClip;

	private bool gameMusicPaused;

	private bool initialized;
	public bool Initialized {
		get {
			return initialized;
		}
	}

	void Awake() {
		menuMusicSource = gameObject.AddComponent<AudioSource>();
		menuMusicSource.loop = true;
		gameMusicSource = gameObject.AddComponent<AudioSource>();
		gameMusicSource.loop = true;
		effectsSource = gameObject.AddComponent<AudioSource>();
	}

	public void loadResources() {
		menuMusicSource.clip = Resources.Load<AudioClip>("Sounds/menu_music");
		gameMusicSource.clip = Resources.Load<AudioClip>("Sounds/game_music");
		gameOverClip = Resources.Load<AudioClip>("Sounds/game_over");
		lineLandClip = Resources.Load<AudioClip>("Sounds/line_land");
		lineRemoveClip = Resources.Load<AudioClip>("Sounds/line_remove");
		lineSwipeClip = Resources.Load<AudioClip>("Sounds/line_swipe");
		initialized = true;
	}

	public static bool HasSound() {
		return PlayerPrefs.GetInt("Sound", 1) == 1;
	}

	public static void SetSound(bool sound) {
		PlayerPrefs.SetInt("Sound", sound ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static bool HasMusic() {
		return PlayerPrefs.GetInt("Music", 1) == 1;
	}

	public static void SetMusic(bool music) {
		PlayerPrefs.SetInt("Music", music ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void PlayMenuMusic() {
		StopCoroutine("FadeOutMenuMusic");
		menuMusicSource.volume = 1f;
		if (HasMusic() && !menuMusicSource.isPlaying) {
			menuMusicSource.Play();
		}
	}

	public void StopMenuMusic() {
		StartCoroutine("FadeOutMenuMusic");
	}

	IEnumerator FadeOutMenuMusic() {
		while (menuMusicSource.volume > 0f) {
			menuMusicSource.volume -= Time.deltaTime;
			yield return null;
		}
		menuMusicSource.Stop();
		menuMusicSource.volume = 1f;
	}

	public void StopMenuMusicNow() {
		StopCoroutine("FadeOutMenuMusic");
		menuMusicSource.Stop();
		menuMusicSource.volume = 1f;
	}

	public void PlayGameMusic() {
		if (!HasMusic()) {
			return;
		}
		if (gameMusicPaused) {
			gameMusicSource.UnPause();
			gameMusicPaused = false;
		} else if (!gameMusicSource.isPlaying) {
			gameMusicSource.Play();
		}
	}

	public void PauseGameMusic() {
		if (gameMusicSource.isPlaying) {
			gameMusicSource.Pause();
			gameMusicPaused = true;
		}
	}

	public void RePlayGameMusic() {
		StopGameMusic();
		PlayGameMusic();
	}

	public void StopGameMusic() {
		gameMusicSource.Stop();
		gameMusicPaused = false;
	}

	public void PlayGameOver() {
		PlayEffect(gameOverClip);
	}

	public void PlayLineLand() {
		PlayEffect(lineLandClip);
	}

	public void PlayLineRemove() {
		PlayEffect(lineRemoveClip);
	}

	public void PlayLineSwipe() {
		PlayEffect(lineSwipeClip);
	}

	private void PlayEffect(AudioClip clip) {
		if (HasSound()) {
			effectsSource.PlayOneShot(clip);
		}
	}
}
