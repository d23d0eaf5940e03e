/*
 * Runs the animated main menu: a column of colored lines rises behind the UI while the world
 * container turns, a coroutine cycles theme colors onto shared materials, and buttons lead to mode
 * selection, the pro purchase, leaderboards, sharing and sound. Start applies mod locks and pro
 * status right away or on a later callback, depending on whether DataManager and IABHandler are
 * initialized. It then spawns the column and captures the piece material before the theme
 * coroutine starts writing fog color to it. Each frame Update raises every line in spawnedClones,
 * and CheckAddLines recycles the top line through the pools and refills from the bottom. Choosing
 * an unlocked mode stores it in DataManager and loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuHandler : MonoBehaviour
{
    /// <summary>
    /// World y of the lowest line at startup; FastSpawnClones builds the column upward from here in
    /// pieceHeight steps.
    /// </summary>
    [SerializeField]
    float bottomPositionStart;

    /// <summary>
    /// Number of lines in the column, and the count CheckAddLines refills to. It must be at least
    /// 1, because Start reads the first spawned piece.
    /// </summary>
    [SerializeField]
    int startStepsCount;

    [SerializeField]
    Image bgUnlockLevel;

    [SerializeField]
    Image bgMenu;

    [SerializeField]
    Renderer bgRenderer;

    [SerializeField]
    MainDialog unlockInfo;

    [SerializeField]
    Text unlockInfoText;

    /// <summary>
    /// Indexed by mode number in ShowUnlockLevelInfo, so it needs an entry for every mode index
    /// passed there.
    /// </summary>
    [SerializeField]
    string[] unlockLevelTexts;

    [SerializeField]
    string unlockLevelTextGeneral;

    /// <summary>
    /// Read in parallel with DataManager.Instance.unlockedMods by SetupModButtons.
    /// </summary>
    [SerializeField]
    Button[] modButtons;

    [SerializeField]
    GameObject proContainer;

    [SerializeField]
    GameObject gameModContainer;

    [SerializeField]
    GameObject mainMenuContainer;

    [SerializeField]
    GoogleAnalyticsV4 analytics;

    [SerializeField]
    ExitPopUpUtils exitPopUtils;

    [SerializeField]
    Image toggleSoundImage;

    /// <summary>
    /// Element 0 is shown while sound is on, element 1 while it is off.
    /// </summary>
    [SerializeField]
    Sprite[] soundImages;

    [SerializeField]
    float rotationSpeed;

    [SerializeField]
    GameObject[] gameOverItems;

    [SerializeField]
    GameObject[] gameShareOverItems;

    [SerializeField]
    GameObject gameWorldContainer;

    [SerializeField]
    Lean.LeanPool PoolGamePiece;

    [SerializeField]
    Lean.LeanPool Pool;

    /// <summary>
    /// Local offsets of the four piece slots on a line, indexed by slot number 0 to 3.
    /// </summary>
    [SerializeField]
    Vector3[] gameStepSpownPositions;

    [SerializeField]
    float pieceHeight;

    ShareUtils shareUtils;

    /// <summary>
    /// Static, so it keeps its value across scene loads. SelectMod sets it before loading the game,
    /// and Start then skips the leaderboard sign-in when the menu appears again.
    /// </summary>
    public static bool fromGame = false;

    Color[] themesColors;
    ThemeColorHandler themeColorHandler;

    StackColorHandler colorHandler;

    /// <summary>
    /// Shared material of the pieces, captured in Start. The theme coroutine sets its fog color,
    /// which then shows on every piece that shares it.
    /// </summary>
    Material cubesMaterial;

    /// <summary>
    /// Lines ordered bottom to top: index 0 is the lowest line and the last element is the highest,
    /// which CheckAddLines relies on.
    /// </summary>
    public List<GameObject> spawnedClones = new List<GameObject>();

    List<GameObject> spawnedPiecesClones = new List<GameObject>();

    /// <summary>
    /// Modulus for wrapping pattern slot indexes.
    /// </summary>
    int NO_PIECES = 4;
    /// <summary>
    /// Filled by createPlayerPattern with a random pattern, direction, slot offset and matching
    /// color.
    /// </summary>
    SpawnController.PlayerPatternConfig playerPatternConfig = new SpawnController.PlayerPatternConfig();

    float dropSpeed = 5f;
    /// <summary>
    /// Rise speed in units per second; at .07 a line climbs about 4.2 units per minute.
    /// </summary>
    float startRiseSpeed = .07f;
    float lastSpawnedPieceYPosition;

    void Start()
    {
        colorHandler = new StackColorHandler();
        themeColorHandler = new ThemeColorHandler();

        // While DataManager is still loading, the lock labels wait for its OnSetupComplete event,
        // so unlockedMods is read only once it is ready.
        if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.OnSetupComplete += SetupModButtons;
        }
        else
        {
            SetupModButtons();
        }

        if (!fromGame)
        {
            LeaderBoardHandler.Instance.SignIn();
        }

        IABHandler.Instance.onProInfo += onProInfo;

        // start game music
        if (!AudioManager.Instance.Initialized)
        {
            AudioManager.Instance.loadResources();
        }

        AudioManager.Instance.PlayMenuMusic();

        AudioManager.Instance.StopGameMusic();

        // If the store helper is ready, pro status is applied now. Otherwise onProInfo arrives
        // later through the subscription above, and DataManager is initialized here if it has not
        // started yet.
        if (IABHandler.Instance.Initialized)
        {
            onProInfo(DataManager.Instance.HasPro);
        }
        else if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.Initialize();
        }

        CheckSetSoundIcon();

        shareUtils = GetComponent<ShareUtils>();
        shareUtils.Reset();

        // During a share screenshot the menu swaps its regular items for the share items and
        // restores them when the capture ends.
        shareUtils.screenShotStartEvent += () =>
        {
            PrepareForScreenShot();
        };
        
        shareUtils.screenShotEndEvent += () =>
        {
            DoneScreenShot();
        };

        analytics.LogScreen("MainMenu");


        // Must run before the next line, which reads the renderer of the first piece spawned here.
        FastSpawnClones();

        Renderer pieceRenderer = spawnedPiecesClones[0].GetComponent<Renderer>();
        cubesMaterial = pieceRenderer.sharedMaterial;

        // Started last because the coroutine writes to cubesMaterial, which is only set on the
        // line above.
        SetTheme();
    }

    public void SetTheme()
    {
        // Started by name so that StopTheme can end it with StopCoroutine(string), which only
        // stops coroutines started by name.
        StartCoroutine("ThemeChangeCoroutine");
    }

    public void StopTheme()
    {
        StopCoroutine("ThemeChangeCoroutine");
    }

    /// <summary>
    /// Every 0.03 seconds takes the next color pair. Element 0 tints the background top and the
    /// menu and unlock panels; element 1 tints the background bottom and the piece fog. Writing
    /// sharedMaterial changes every renderer that uses those materials.
    /// </summary>
    IEnumerator ThemeChangeCoroutine()
    {
        while (true)
        {
            themesColors = themeColorHandler.GetNextColor();
            bgRenderer.sharedMaterial.SetColor("_TopColor", themesColors[0]);
            bgRenderer.sharedMaterial.SetColor("_BottomColor", themesColors[1]);
            bgMenu.color = themesColors[0];
            bgUnlockLevel.color = themesColors[0];
            cubesMaterial.SetColor("_FogColor", themesColors[1]);
            yield return new WaitForSeconds(.03f);
        }
    }

    public void ShowUnlockLevelInfo(int level)
    {
        // A mode's own text is used only when the mode before it is unlocked. Mode 0, or a mode
        // whose predecessor is still locked, gets the general text. Example: level 2 with
        // unlockedMods[1] true shows unlockLevelTexts[2].
        if (level > 0 && DataManager.Instance.unlockedMods[level - 1])
        {
            unlockInfoText.text = unlockLevelTexts[level];
        }
        else
        {
            unlockInfoText.text = unlockLevelTextGeneral;
        }

        unlockInfo.gameObject.SetActive(true);
        unlockInfo.ShowDialog();
    }

    public void HideUnlockLevelInfo()
    {
        unlockInfo.DismissDialog();
    }

    public void SetupModButtons()
    {
        // unlockedMods needs at least as many entries as modButtons. Locked buttons show LOCKED
        // and hide their first child; unlocked buttons are left as they are.
        for (int i = 0; i < modButtons.Length; i++) {
            if (!DataManager.Instance.unlockedMods[i])
            {
                Text text = modButtons[i].gameObject.GetComponent<Text>();
                text.text = "LOCKED";
                if (text.gameObject.transform.childCount > 0)
                {
                    GameObject child = text.gameObject.transform.GetChild(0).gameObject;
                    child.SetActive(false);
                }
            }
        }
    }

    public void onProBuyClick()
    {
        IABHandler.Instance.BuyPro();
    }

    public void onAchievmentsClick()
    {
        LeaderBoardHandler.Instance.ShowAchievments();
    }

    public void onProInfo(bool hasPro)
    {
        if (!hasPro)
        {
            proContainer.SetActive(true);
        } else
        {
            proContainer.SetActive(false);
        }
    }

    void OnDisable()
    {

        if (IABHandler.Instance != null)
        {
            IABHandler.Instance.onProInfo -= onProInfo;
        }
    }

    public void FastSpawnClones()
    {
        // Starts at the top. With bottomPositionStart 0, startStepsCount 4 and pieceHeight 1,
        // lines are created at y 3, 2, 1, 0. Inserting each one at index 0 leaves the list ordered
        // bottom to top.
        lastSpawnedPieceYPosition = bottomPositionStart;
        lastSpawnedPieceYPosition += ((startStepsCount - 1) * pieceHeight);

        //Fast spawn
        for (int i = 0; i < startStepsCount; i++)
        {
            GameObject lineClone = CreateLine(lastSpawnedPieceYPosition, gameWorldContainer.transform);
            spawnedClones.Insert(0, lineClone);
            lastSpawnedPieceYPosition -= pieceHeight;
        }

    }

    void CheckAddLines()
    {
       
        // Only the topmost line is checked, so at most one line is recycled per call.
        if (spawnedClones.Count > 0)
        {
            GameObject lastGameObject = spawnedClones[spawnedClones.Count - 1];

            // Once the topmost line reaches y 12.6, its pieces go back to the piece pool first,
            // then the line leaves the list and returns to the line pool.
            if (lastGameObject.transform.position.y >= 12.6f)
            {
                //clean up unsed line pieces
                ClearGameLine(lastGameObject.GetComponent<GameLine>());

                spawnedClones.Remove(lastGameObject);
                Pool.FastDespawn(lastGameObject, 0);
            }

            // Refills below the current lowest line until the count is back to startStepsCount.
            // Each new line goes pieceHeight under spawnedClones[0] and becomes the new index 0;
            // with 3 of 4 lines left, one line is added. An empty list is never refilled.
            if (spawnedClones.Count < startStepsCount && spawnedClones.Count > 0)
            {
                int nCount = startStepsCount - spawnedClones.Count;
                for (int i = 0; i < nCount; i++)
                {
                    float yPosition = spawnedClones[0].transform.position.y - pieceHeight;
                    GameObject lineClone = CreateLine(yPosition, gameWorldContainer.transform);
                    spawnedClones.Insert(0, lineClone);
                }
            }
        }

    }

    /// <summary>
    /// First despawns the pieces held in the slot array and clears those slots, then despawns any
    /// remaining children. The child loop runs backwards because SetParent(null) removes each child
    /// from the list being walked.
    /// </summary>
    public void ClearGameLine(GameLine gameLine)
    {
        for (int i = 0; i < gameLine.LinePieces.Length; i++)
        {
            if (gameLine.LinePieces[i] != null)
            {
                spawnedPiecesClones.Remove(gameLine.LinePieces[i]);
                PoolGamePiece.FastDespawn(gameLine.LinePieces[i], 0);
                gameLine.LinePieces[i] = null;
            }
        }

        //Despawn any pieces under parent
        for (int c = gameLine.gameObject.transform.childCount - 1; c >= 0; c--)
        {
            Transform piece = gameLine.gameObject.transform.GetChild(c);
            piece.SetParent(null);
            spawnedPiecesClones.Remove(piece.gameObject);
            PoolGamePiece.FastDespawn(piece.gameObject, 0);
        }
    }

    public GameObject CreateLine(float yPosition, Transform lineParent)
    {

        // One color per line: all three pieces share it unless brick pick mode overrides it per
        // piece.
        Color lineColor = colorHandler.GetNextColor();

        Vector3 lineSpawnPosition = new Vector3(0, yPosition, 0);

        GameObject lineClone = Pool.FastSpawn(lineSpawnPosition, Quaternion.identity);

        // A pooled line can come back with active children; they are returned to the piece pool
        // before new pieces are added.
        foreach (Transform child in lineClone.transform)
        {
            if (child != null && child.gameObject.activeInHierarchy)
            {
                PoolGamePiece.FastDespawn(child.gameObject, 0);
                spawnedPiecesClones.Remove(child.gameObject);
            }
        }

        //Parent line to cointainer
        lineClone.transform.SetParent(lineParent, false);

        //Create 3 pieces of piece template
        int piecesCount = 3;
        GameLine gameLine = lineClone.GetComponent<GameLine>();

        // Three of the four slots are picked at random without repeats, and each pick removes its
        // slot, so one slot stays empty. Example: picks 2, then 0, then 3 leave slot 1 free.
        List<int> freeIndexes = new List<int> { 0, 1, 2, 3 };
        for (int i = 0; i < piecesCount; i++)
        {

            GameObject pieceClone = PoolGamePiece.FastSpawn(Vector3.zero, Quaternion.identity);
            pieceClone.transform.SetParent(lineClone.transform, false);

            int randomIndexer = Random.Range(0, freeIndexes.Count);
            int pieceIndex = freeIndexes[randomIndexer];

            pieceClone.transform.position = lineClone.transform.position;
            pieceClone.transform.localPosition = gameStepSpownPositions[pieceIndex];
            freeIndexes.RemoveAt(randomIndexer);

            // In the ARCH theme each piece turns with its slot, 90 degrees per slot, so slot 3
            // gets 270.
            if (DataManager.Instance.themeType == ThemeTypes.ARCH)
            {
                float angle = pieceIndex * 90;
                pieceClone.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
            }


            ColoredMesh mesh = pieceClone.GetComponent<ColoredMesh>();
            // In brick pick mode each piece takes a color from a random pattern with a random
            // reverse flag and keeps it as its InitialColor.
            if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.BRICK_PICK)
            {
                int patternIndex = UnityEngine.Random.Range(0, FallingPatterns.fallingPatterns.Count);
                int pattcolorIndex = UnityEngine.Random.Range(0, 2);
                mesh.CubeColor = FallingPatterns.GetPatternColor(patternIndex, pattcolorIndex == 1);
                mesh.InitialColor = mesh.CubeColor;
            }
            else
            {
                mesh.CubeColor = lineColor;
            }

            mesh.UpdateColor();
            mesh.index = 0;

            spawnedPiecesClones.Add(pieceClone);

            // Records the piece by slot so ClearGameLine can despawn it later.
            gameLine.LinePieces[pieceIndex] = pieceClone;

            pieceClone.name = "GAMELINE::" + pieceIndex;
        }

        return lineClone;
    }

    void PrepareForScreenShot()
    {
        foreach (GameObject go in gameOverItems)
        {
            go.SetActive(false);
        }

        proContainer.SetActive(false);

        foreach (GameObject go in gameShareOverItems)
        {
            go.SetActive(true);
        }

    }

    void DoneScreenShot()
    {
        foreach (GameObject go in gameOverItems)
        {
            go.SetActive(true);
        }

        // The pro container is restored according to pro status rather than simply reactivated.
        onProInfo(DataManager.Instance.HasPro);

        foreach (GameObject go in gameShareOverItems)
        {
            go.SetActive(false);
        }
    }

    public void ShareClicked()
    {
        // Passes -1, where ScoreController passes the score.
        shareUtils.ScreenshotEncodeAndShare(-1);
    }

    public void ShowLeaderboard()
    {
        LeaderBoardHandler.Instance.TryShowLeaderboard();
    }
       

    void Update()
    {
        
        // Back/Escape closes the innermost view first: the unlock dialog, then mode selection back
        // to the main menu, and only otherwise the exit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
      
            if (unlockInfo.gameObject.activeInHierarchy)
            {
                HideUnlockLevelInfo();
            }
            else if (gameModContainer.activeInHierarchy)
            {
                // game mode selection is being shown
                gameModContainer.SetActive(false);
                mainMenuContainer.SetActive(true);
            } else
            {
                // no dialog is shown
                exitPopUtils.ShowExitPopUps();
            }
        }

        // Any tap while the unlock dialog is open dismisses it.
        if (Input.GetMouseButtonDown(0))
        {
            if (unlockInfo.gameObject.activeInHierarchy)
            {
                HideUnlockLevelInfo();
            }
        }

        float angleDiff = Time.deltaTime * rotationSpeed;
        gameWorldContainer.transform.Rotate(Vector3.up, angleDiff);

        float diff = startRiseSpeed * Time.deltaTime;
        foreach (GameObject line in spawnedClones)
        {
            line.transform.position = new Vector3(line.transform.position.x, line.transform.position.y + diff, line.transform.position.z) ;
        }

        // Runs after the rise, so a line that passed the limit this frame is recycled in the same
        // frame.
        CheckAddLines();
    }


    void createPlayerPattern()
    {
        playerPatternConfig.index = Random.Range(0, FallingPatterns.fallingPatterns.Count);
        playerPatternConfig.reverse = Random.Range(0, 2) == 1;
        // Offset from 0 to NO_PIECES - 1, later added to every slot number in the pattern.
        playerPatternConfig.lineIndexesOffset = Random.Range(0, NO_PIECES);
        playerPatternConfig.color = FallingPatterns.GetPatternColor(playerPatternConfig.index, playerPatternConfig.reverse);
    }

    void SpawnNextPlayerStep(int index, bool reverse, int lineIndexesOffset, UnityEngine.Color color, int spawnPositionIndex)
    {
        ArrayList pattern = (ArrayList)FallingPatterns.fallingPatterns[index];

        float pos = 0;
        for (int i = 0; i < pattern.Count; i++)
        {
            // With reverse set, the steps are walked from last to first.
            int[] pieceStep = (int[])pattern[reverse ? pattern.Count - 1 - i : i];

            for (int j = 0; j < pieceStep.Length; j++)
            {
                var go = PoolGamePiece.FastSpawn(Vector3.zero, Quaternion.identity);

                // Shifts the slot and wraps it into 0 to 3: slot 3 with offset 2 becomes slot 1.
                int wIndex = (pieceStep[j] + lineIndexesOffset) % NO_PIECES;

                go.transform.localPosition = new Vector3(gameStepSpownPositions[wIndex].x, pos,
                    gameStepSpownPositions[wIndex].z);

                ColoredMesh coloredMesh = go.GetComponent<ColoredMesh>();

                coloredMesh.CubeColor = color;
                coloredMesh.UpdateColor();

                spawnedClones.Add(go);
            }

            // Each step sits pieceHeight above the previous one, starting at height 0.
            pos += pieceHeight;
        }
    }

    public void PlayGame()
    {
        gameModContainer.SetActive(true);
        mainMenuContainer.SetActive(false);
    }


  

    public void SelectMod(int type)
    {
        
        // Mode 0 is always playable; any other locked mode shows its unlock info instead of
        // starting.
        if (!DataManager.Instance.unlockedMods[type] && type > 0)
        {
            ShowUnlockLevelInfo(type);
        } else
        {
            AudioManager.Instance.StopMenuMusic();
            fromGame = true;
            DataManager.Instance.CurrentSpawnControllerType = (SpawnControllerType)type;
            SceneManager.LoadScene(1);
        }
        
    }

    public void ToogleSound()
    {
        // Sound and music are both set to the inverse of the current sound setting, then the menu
        // music is stopped at once or restarted to match.
        bool hasSound = !AudioManager.HasSound();
        AudioManager.SetSound(hasSound);
        AudioManager.SetMusic(hasSound);

        if (!AudioManager.HasMusic())
        {
            AudioManager.Instance.StopMenuMusicNow();

        }
        else
        {
            AudioManager.Instance.PlayMenuMusic();
        }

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



}
