/*
 * Runs the in-game HUD: the Score and Level properties update their labels, and raising Level
 * shows a level banner. ShowGameOver hides the HUD, applies the current theme colors to the
 * game-over panel, records scores and unlocks through DataManager, and shows ads when neither pro
 * nor promo is owned; HideGameOver restores the HUD. Pause, sound, timer, brick pick counters and
 * screenshot sharing are separate entry points. The theme coroutine must have run, with
 * CubesMaterial assigned, before ShowGameOver, because ShowGameOver reads the last color pair.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a color with a count.
/// </summary>
public class BrickPickColor
{
    public Color color;
    public int count;

    public BrickPickColor(Color color, int count) { 
        this.color = color;
        this.count = count;
    }
}

public class ScoreController : MonoBehaviour
{
    [SerializeField]
    Image pauseButton;

    [SerializeField]
    GameObject newLevelToast;

    [SerializeField]
    Text newLevelToastText;

    /// <summary>
    /// One label per brick pick color, addressed by index in UpdateBrickPickCount and
    /// ToggleBrickPickCount.
    /// </summary>
    [SerializeField]
    Text[] brickPickCounts;

    [SerializeField]
    GameObject proContainer;

    [SerializeField]
    Text timerLabel, timerText;

    [SerializeField]
    GameObject tutorialImage;

    [SerializeField]
    MeshRenderer bgRenderer;

    [SerializeField]
    Text timeUpText, newLevelText;

    [SerializeField]
    Image toggleSoundImage;

    /// <summary>
    /// Element 0 is shown while sound is on, element 1 while it is off.
    /// </summary>
    [SerializeField]
    Sprite[] soundImages;

    [SerializeField]
    GameObject[] gameOverItems;

    [SerializeField]
    GameObject[] gameShareOverItems;

    [SerializeField]
    Text shareScoreText;

    [SerializeField]
    Outline gameOverShareTitleOutline;

    [SerializeField]
    Outline gameOverShareTitleShadow;

    [SerializeField]
    Image gameOverBg1;

    [SerializeField]
    Image gameOverBg;

    [SerializeField]
    Text gameOverScoreText;

    [SerializeField]
    Text gameOverLevelText;

    [SerializeField]
    Text gameOverBestText;

    [SerializeField]
    GameObject pauseContainer;

    [SerializeField]
    MainDialog pauseDialog;

    [SerializeField]
    GameObject gameOverContainer;

    [SerializeField]
    Image pauseBgImage;

    [SerializeField]
    Text scoreLabel;

    [SerializeField]
    Text levelLabel;

    [SerializeField]
    Text nextPieceLabel;

    [SerializeField]
    Text scoreText;

    [SerializeField]
    Text levelText;

    int score;
    int level;

    ShareUtils shareUtils;
    ThemeColorHandler themeColorHandler;

    [SerializeField]
    Text textTimeAddText;


   /// <summary>
   /// Indexed by the mode number that CheckUnlockLevel reports, so values 1 to 3 name the unlocked
   /// mode.
   /// </summary>
   string [] newLevelTitles = { "STANDARD","SURVIVAL", "TIME TRIAL", "BRICK PICK"};
   /// <summary>
   /// Assigned through CubesMaterial. The theme coroutine writes its fog color, so it must be set
   /// before SetTheme is called.
   /// </summary>
   Material cubesMaterial;

    public Material CubesMaterial
    {
        get
        {
            return cubesMaterial;
        }

        set
        {
            cubesMaterial = value;
        }
    }

    Color[] themesColors;
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            // OnNewLevel fires only when the level rises; setting the same or a lower value just
            // updates the label.
            if (value > level) {
                //lets call the on new level event
                OnNewLevel(value);
            }

            level = value;
            levelText.text = "" + level;
        }
    }

    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            score = value;
            scoreText.text = "" + score;
        }
    }

    void Awake()
    {
        shareUtils = GetComponent<ShareUtils>();
        shareUtils.Reset();

        shareUtils.screenShotStartEvent += () =>
        {
            PrepareForScreenShot();
        };

        shareUtils.screenShotEndEvent += () =>
        {
            DoneScreenShot();
        };

        // For users without pro or promo, the banner is hidden during play; ShowGameOver and
        // pauseApp show it again.
        if (!DataManager.Instance.HasPro && !DataManager.Instance.HasPromo)
        {
            AdManager.Instance.HideBanner();
        }

        // The flag is a counter. The tutorial image appears while the counter is 0 or less, and
        // each time it appears the counter is raised by one.
        if (DataManager.HasSeenTutorialFlag() <= 0)
        {
            tutorialImage.SetActive(true);
            DataManager.SetSeenTutorialFlag(DataManager.HasSeenTutorialFlag() + 1);
        }

    }

    public void hideTutorialImage()
    {
        if (tutorialImage.activeInHierarchy)
        {
            tutorialImage.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {

        themeColorHandler = new ThemeColorHandler();
        CheckSetSoundIcon();

        IABHandler.Instance.onProInfo += onProInfo;

        // Applies pro status now if the store helper is ready. Otherwise it relies on the
        // subscription above and starts DataManager initializing if it has not started yet.
        if (IABHandler.Instance.Initialized)
        {
            onProInfo(DataManager.Instance.HasPro);
        }
        else if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.Initialize();
        }

    }

    public void OnNewLevel(int newLevel)
    {
       
        // Level 1 is not announced; level 2 and above show the banner, for example "LEVEL 2".
        if (newLevel > 1)
        {
            newLevelText.text = "LEVEL " + (newLevel);

            newLevelText.gameObject.SetActive(true);
        }
       
    }

    public void OnTimeUp()
    {
        AudioManager.Instance.StopGameMusic();
        timeUpText.text = "TIME'S UP";

        timeUpText.gameObject.SetActive(true);
        AudioManager.Instance.PlayGameOver();
    }

    public void OnGameOver()
    {
        AudioManager.Instance.StopGameMusic();
        timeUpText.text = "GAME OVER";

        timeUpText.gameObject.SetActive(true);
        AudioManager.Instance.PlayGameOver();
    }

    public void ResetShare()
    {
        shareUtils.Reset();
    }

    void PrepareForScreenShot()
    {
        foreach (GameObject go in gameOverItems)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in gameShareOverItems)
        {
            go.SetActive(true);
        }

        proContainer.SetActive(false);

        // The caption carries the current score for the shared image.
        shareScoreText.text = "I just scored " + score + " points at Block Puzzle 3D";

    }

    void DoneScreenShot()
    {
        foreach (GameObject go in gameOverItems)
        {
            go.SetActive(true);
        }

        foreach (GameObject go in gameShareOverItems)
        {
            go.SetActive(false);
        }

        // The pro container comes back according to pro status, since PrepareForScreenShot hid it.
        onProInfo(DataManager.Instance.HasPro);
    }



    public void onProBuyClick()
    {
        IABHandler.Instance.BuyPro();
    }

  

    public void ShowGameOver()
    {
        //disable the on screen elements
        scoreText.gameObject.SetActive(false);
        scoreLabel.gameObject.SetActive(false);
        timerLabel.gameObject.SetActive(false);
        timerText.gameObject.SetActive(false);
        levelLabel.gameObject.SetActive(false);
        levelText.gameObject.SetActive(false);
        nextPieceLabel.gameObject.SetActive(false);
        timeUpText.gameObject.SetActive(false);

        // Hides only the counters that are currently visible.
        for (int i = 0; i < brickPickCounts.Length; i++)
        {
            if (brickPickCounts[i].gameObject.activeInHierarchy)
            {
                ToggleBrickPickCount(i, false);
            }
        }

        // Stopping the cycle freezes themesColors on its last pair, which then colors the
        // game-over panel and the share title.
        StopTheme();
        gameOverBg.color = themesColors[0];
        gameOverBg1.color = themesColors[0];

        gameOverShareTitleOutline.effectColor = themesColors[0];
        gameOverShareTitleShadow.effectColor = themesColors[0];

        // TopScore is updated before the best label is written, so a new record shows as best at
        // once.
        DataManager.Instance.CurrentScore = score;
         
       if (score > DataManager.Instance.TopScore)
       {
            //save top score
            DataManager.Instance.TopScore = score;
       }

        gameOverScoreText.text = "" + score;
        gameOverLevelText.text = "" + level;
        gameOverBestText.text = "" + DataManager.Instance.TopScore;

        gameOverContainer.SetActive(true);
        LeaderBoardHandler.Instance.UnlockAchievment(LeaderBoardHandler.AchievmentTypes.SCORE,score,0);
        // Show toast if something was unlocked
         

        DataManager.Instance.CompleteLevel();

        // CompleteLevel runs first, then CheckUnlockLevel reports a newly unlocked mode number, or
        // 0 when none. Example: 2 raises the achievement and shows "TIME TRIAL MODE UNLOCKED".
        int lvlUnlocked = 0;
        DataManager.Instance.CheckUnlockLevel(out lvlUnlocked);

        if (lvlUnlocked > 0)
        {
            LeaderBoardHandler.Instance.UnlockAchievment(LeaderBoardHandler.AchievmentTypes.LEVEL_UNLOCK, 0, lvlUnlocked);

            newLevelToast.SetActive(true);

            newLevelToastText.text = newLevelTitles[lvlUnlocked] + " MODE UNLOCKED";
        }

        if (!DataManager.Instance.HasPro && !DataManager.Instance.HasPromo)
        {
            AdManager.Instance.ShowBanner();

            // The interstitial is shown only once the rate flag is set, which LikeClicked does.
            if (DataManager.HasRateFlag())
            {
                AdManager.Instance.ShowInterstitial();
            }

        }

    }

    /// <summary>
    /// Restores the HUD labels and hides the panel; the time-up text and brick pick counters stay
    /// hidden.
    /// </summary>
    public void HideGameOver()
    {

        scoreText.gameObject.SetActive(true);
        scoreLabel.gameObject.SetActive(true);
        timerLabel.gameObject.SetActive(true);
        timerText.gameObject.SetActive(true);
        levelLabel.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        nextPieceLabel.gameObject.SetActive(true);

        gameOverContainer.SetActive(false);

        if (!DataManager.Instance.HasPro && !DataManager.Instance.HasPromo)
        {
            AdManager.Instance.HideBanner();
        }

    }

    public void ShareClicked()
    {
        shareUtils.ScreenshotEncodeAndShare(score);
    }

    public void LeaderBoardsClicked()
    {
        LeaderBoardHandler.Instance.TryShowLeaderboard();
    }

    public void LikeClicked()
    {
        // Opens the game's store page, then sets the rate flag that enables interstitials in
        // ShowGameOver.
        Application.OpenURL("market://details?id=com.stackpuzzle.game");
        DataManager.SetRateFlag();
    }

    public void TogglePauseButton(bool show)
    {
        pauseButton.gameObject.SetActive(show);

    }

    public void pauseApp()
    {
        pauseButton.gameObject.SetActive(false);
        AudioManager.Instance.PauseGameMusic();
        pauseContainer.SetActive(true);
        pauseDialog.ShowDialog();
       

        // For users without pro or promo, the banner stays up while paused; unPauseApp hides it
        // again and resumes the music.
        if (!DataManager.Instance.HasPro && !DataManager.Instance.HasPromo)
        {
            AdManager.Instance.ShowBanner();
        }
    }

    public void unPauseApp()
    {
        pauseButton.gameObject.SetActive(true);
        pauseDialog.DismissDialog();

        pauseContainer.SetActive(false);

        if (!DataManager.Instance.HasPro && !DataManager.Instance.HasPromo)
        {
            AdManager.Instance.HideBanner();
        }

        AudioManager.Instance.PlayGameMusic();
    }

    public void checkQuit()
    {
        // Toggles according to whether the pause container is shown, so one call pauses and the
        // next resumes.
        if (!pauseContainer.activeInHierarchy)
        {
            pauseApp();
        } else
        {
            unPauseApp();
        }
    }

    public void LoadMainMenu()
    {
        AudioManager.Instance.StopGameMusic();
        // An open pause dialog is dismissed before scene 0 loads.
        if (pauseDialog.gameObject.activeInHierarchy)
        {
            pauseDialog.DismissDialog();
        }

        SceneManager.LoadScene(0);
    }

    public void ToogleSound()
    {
        // Switches sound and music together; unlike the menu version, this one does not start or
        // stop the game music.
        bool hasSound = !AudioManager.HasSound();
        AudioManager.SetSound(hasSound);
        AudioManager.SetMusic(hasSound);

        CheckSetSoundIcon();
    }

    public void CheckSetSoundIcon()
    {
        if (AudioManager.HasSound())
        {
            toggleSoundImage.sprite = soundImages[0];
        }
        else
        {
            toggleSoundImage.sprite = soundImages[1];
        }

    }

    public void SetTheme()
    {
        StartCoroutine("ThemeChangeCoroutine");
    }

    public void StopTheme()
    {
        StopCoroutine("ThemeChangeCoroutine");
    }

    /// <summary>
    /// Every 0.03 seconds applies the next color pair through shared materials: element 0 to the
    /// background top and the pause background, element 1 to the background bottom and the piece
    /// fog.
    /// </summary>
    IEnumerator ThemeChangeCoroutine()
    {
        while (true)
        {
            themesColors = themeColorHandler.GetNextColor();

            bgRenderer.sharedMaterial.SetColor("_TopColor", themesColors[0]);
            bgRenderer.sharedMaterial.SetColor("_BottomColor", themesColors[1]);
            cubesMaterial.SetColor("_FogColor", themesColors[1]);

            pauseBgImage.color = themesColors[0];
            yield return new WaitForSeconds(.03f);
        }
    }

    // show the time text
    public void ShowTimerText()
    {
        timerLabel.gameObject.SetActive(true);
        timerText.gameObject.SetActive(true);
    }

    //update the time text countdown
    public void UpdateTimer(int seconds)
    {

        // A negative value leaves the label unchanged.
        if (seconds < 0)
        {
            return;
        }
        
        TimeSpan t = TimeSpan.FromSeconds(seconds);

        // Shows the minutes and seconds parts of the span, so 125 gives 02:05. Hours are not
        // shown, so 3725 also gives 02:05.
        timerText.text = string.Format("{0:D2}:{1:D2}",
                        t.Minutes,
                        t.Seconds);

        
    }

    public void UpdateTimerAddAnimation(int seconds)
    {
        // For 5 the label reads +5.
        textTimeAddText.text = "+" + seconds;
        textTimeAddText.gameObject.SetActive(true);
    }


    void OnDisable()
    {
        if (IABHandler.Instance != null)
        {
            IABHandler.Instance.onProInfo -= onProInfo;
        }

    }

    public void UpdateBrickPickCount(int indexer, int count)
    {
        // For a count of 3 the label reads 3x; indexer must be within brickPickCounts.
        brickPickCounts[indexer].text = count + "x";
    }


    public void ToggleBrickPickCount(int indexer, bool show)
    {
        brickPickCounts[indexer].gameObject.SetActive(show);
    }


    public void onProInfo(bool hasPro)
    {
        
        // Shows the pro purchase container only when pro is not owned.
        if (!hasPro)
        {
            proContainer.SetActive(true);
        } else
        {
            proContainer.SetActive(false);
        }
    }


}
