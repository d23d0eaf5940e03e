using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lean;

#if UNITY_IOS
#endif

public class SpawnController : MonoBehaviour
{
    [SerializeField]
    private GameObject playerLimits;

    [SerializeField]
    private GameObject[] rotatingFaces;

    [SerializeField]
    private GameObject[] brickPickShapes;

    public const int NO_PIECES = 4;
    [SerializeField]
    private bool DebugStop = false;
    [SerializeField]
    private ScoreController scoreController;
    [SerializeField]
    private float spawnNewElementsTime;
    [SerializeField]
    private float bottomPositionStart;
    private float lastBottomPositionStart;
    [SerializeField]
    private GameObject nextStepContainer;
    [SerializeField]
    private GameObject currentPlayerStepContainer;
    [SerializeField]
    private float rotationSpeed;
    [SerializeField]
    private Vector3[] gameStepSpownPositions;

    [SerializeField]
    private GameObject gameWorldContainer;

    [SerializeField]
    private int startStepsCount;

    [SerializeField]
    private float playerPiecesPosition;
    [SerializeField]
    private float playerPiecesSpawnPosition;

    [SerializeField]
    private float pieceHeight;
    [SerializeField]
    private float bottomLimit;
    private float lastSpawnedPieceYPosition;

    private float topSpawnedPiecesYPosition;
    private bool canRotate;

    public LeanPool Pool;
    public LeanPool PoolGamePiece;
    public LeanPool NextPoolGamePiece;
    public LeanPool DestroyEffectPool;
    

    public List<GameObject> spawnedNextClones = new List<GameObject>();
    public List<GameObject> spawnedClones = new List<GameObject>();
    private List<GameObject> spawnedPiecesClones = new List<GameObject>();
    public List<GameObject> rotatingPlayerClones = new List<GameObject>();
    private List<FallingLineSets> fallingLines = new List<FallingLineSets>();

    private float dropSpeed = 35;
    private float startRiseSpeed = 0.07f;
    private float riseSpeed;
    private float[] speedRiseDeltas = new float[]{ 0.03f, 0.02f, 0.02f, 0.03f, 0.01f, 0.01f, 0f,  0f, 0.01f }; // the last one is used for all other levels

    private float currentRotation;
    private int[] colIndexes = new int[] { 0, 1, 2, 3 };
    private StackColorHandler colorHandler;
    private bool gameOver;
    private int currentSpawnIndex;
    private int pieceScore = 1;
    private int lastIncreaseScore = 250;

    private int[] lastIncreaseDelta = new int[] {250, 250, 350, 400, 450 }; // the last one is used for all other levels

    private bool removingAllStack;
    private bool isStopped;
    private float lineDestroyTime = 0.5f;

    //challenge variables
    private int timeChallengeRemainingTime = 20;
    private int timeChallengeTimeAdd = 2;

    // brick pick variables
    private BrickPickColor[] brickPickColors = new BrickPickColor[3];
    private int[] noBrickPicks = new int[] { 1, 1, 1, 2, 2, 2, 2, 3 };      //number of different colors possible for each level
    private int[][] noBrickPickCounts = new int[][] {
        new int[] { 10, 30 },
        new int[] { 20, 30 },
        new int[] { 20, 40 },
        new int[] { 30, 50 },
        new int[] { 30, 50 },
        new int[] { 40, 60 } }; // the last one is used for all other levels


    public class PlayerPatternConfig
    {
        public int index;
        public bool reverse;
        public int lineIndexesOffset;
        public Color color;
    }

    private Vector3 playerLimitsStartPosition;
    private bool isStopMovement;
    private bool isEnding;
    private bool stopRotation;


    // Use this for initialization
    void Start()
    {
        StartLevel();
    }

    private void StartLevel()
    {
        playerLimitsStartPosition = playerLimits.transform.position;

        AudioManager.Instance.PlayGameMusic();

        topSpawnedPiecesYPosition = bottomPositionStart + (startStepsCount - 1) * pieceHeight;
        riseSpeed = startRiseSpeed;
        colorHandler = new StackColorHandler();

        FastSpawnClones();

        SpawnPlayerSteps();

        scoreController.Level = 1;
        scoreController.Score = 0;

        var meshRenderer = spawnedPiecesClones[0].GetComponent<Renderer>();

        scoreController.CubesMaterial = meshRenderer.sharedMaterial;

        if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.TIME_CHALLENGE)
        {
            StartCoroutine("timeChallengeCoroutine");
            scoreController.ShowTimerText();
        } else if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.BRICK_PICK)
        {
            UpdateBrickPickColors();
        }

        scoreController.SetTheme();
    }

    private void UpdateKeys()
    {
        if (isEnding)
        {
            if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
            {
                StopCoroutine("ShowGameOverCoroutine");
                ShowGameOverUi();
            }

        }
        else
        {

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (gameOver)
                    scoreController.LoadMainMenu();
                else if (!isStopped)
                {
                    scoreController.checkQuit();
                    pauseApp();
                }
                else {
                    scoreController.checkQuit();
                    unpauseApp();
                }
            }
        }

        if (!stopRotation)
        {
            float step = Time.deltaTime * rotationSpeed;
            gameWorldContainer.transform.Rotate(Vector3.up, step);

        }

    }

    // Update is called once per frame
    void Update()
    {
        UpdateKeys();

        if (isStopped) return;

        if (removingAllStack) return;

        List<GameLine> linesToRemove = new List<GameLine>();

        if (fallingLines.Count > 0)
        {
            for (int i = 0; i < fallingLines.Count; i++)
            {
                var fallingSet = fallingLines[i];
                float dropPosition = dropSpeed * Time.deltaTime;
                float aboveLinePosition = 0;
                float belowLinePosition = 0;

                if (fallingSet.IndexToCheck < 0) CalculateStackTops(fallingSet);

                aboveLinePosition = fallingSet.AboveLineToStartCheck[fallingSet.IndexToCheck].transform.position.y;
                if (fallingSet.BelowLineToStartCheck[fallingSet.IndexToCheck] != null)
                {
                    belowLinePosition = fallingSet.BelowLineToStartCheck[fallingSet.IndexToCheck].transform.position.y;
                } else
                {
                    belowLinePosition = lastBottomPositionStart + movedSteps - pieceHeight;
                }

                if (aboveLinePosition - dropPosition < belowLinePosition + pieceHeight)
                {

                    dropPosition = aboveLinePosition - belowLinePosition - pieceHeight;
                    fallingSet.IsFalling = false;
                }

                foreach (var line in fallingSet.FallingLines)
                {
                    line.transform.position = new Vector3(line.transform.position.x, line.transform.position.y - dropPosition, line.transform.position.z);
                }
                
                if (!fallingSet.IsFalling)
                {
                    AudioManager.Instance.PlayLineLand();
                    int lineStopIndex = fallingSet.LineStopIndex - fallingSet.FallingLineStopIndex;
                    for (int j = lineStopIndex; j >= 0 && j < spawnedClones.Count && j < lineStopIndex + fallingSet.FallingLines.Count; j++)
                    {
                        int fallingLineIndex = j - lineStopIndex;
                        var fallingLine = fallingSet.FallingLines[fallingLineIndex];
                        var gameLine = spawnedClones[j].GetComponent<GameLine>();
                        int noIndexesFilled = 0;
                        for (int k = 0; k < NO_PIECES; k++)
                        {
                            if (fallingLine.LinePieces[k] != null)
                            {

                                fallingLine.LinePieces[k].name = "==="+ fallingLine.LinePieces[k].name;
                                fallingLine.LinePieces[k].transform.SetParent(gameLine.transform);
                                gameLine.LinePieces[k] = fallingLine.LinePieces[k];
                                fallingLine.LinePieces[k] = null;
                            }

                            if (gameLine.LinePieces[k] != null)
                            {
                                noIndexesFilled++;
                            }
                        }

                        if (noIndexesFilled == NO_PIECES && !gameLine.IsRemoving)
                        {
                            linesToRemove.Add(gameLine);
                            gameLine.IsRemoving = true;
                        }

                        Pool.FastDespawn(fallingLine.gameObject);
                    }

                    List<GameObject> newSpawns = new List<GameObject>();

                    int noNewIndexes = 0;
                    for (int j = spawnedClones.Count; j < lineStopIndex + fallingSet.FallingLines.Count; j++)
                    {
                        int fallingLineIndex = j - lineStopIndex;
                        Vector3 spawnPosition = Vector3.zero;

                        if (spawnedClones.Count > 0)
                        {
                            spawnPosition = new Vector3(0, spawnedClones[spawnedClones.Count - 1].transform.position.y + pieceHeight * (noNewIndexes + 1), 0);
                        } else
                        {
                            spawnPosition = new Vector3(0, lastBottomPositionStart + movedSteps - pieceHeight + pieceHeight * (noNewIndexes + 1), 0);
                        }
                        GameLine newGameLine = fallingSet.FallingLines[fallingLineIndex];
                        newGameLine.gameObject.transform.SetParent(gameWorldContainer.transform);
                        newGameLine.gameObject.transform.position = spawnPosition;

                        newSpawns.Add(newGameLine.gameObject);
                        newGameLine.gameObject.name = "~~~~" + (spawnedClones.Count + noNewIndexes);
                        noNewIndexes++;
                    }

                    foreach(var newSpawn in newSpawns)
                    {
                        spawnedClones.Add(newSpawn);
                    }

                    for(int j = i+1; j < fallingLines.Count; j++)
                    {
                        CalculateStackTops(fallingLines[j]);
                    }

                    for (int j = i-1; j >= 0; j--)
                    {
                        CalculateStackTops(fallingLines[j]);
                    }

                }
            }


            fallingLines.RemoveAll(fallingSet => !fallingSet.IsFalling);

            if (linesToRemove.Count > 0)
            {
                StartLinesRemoval(linesToRemove, true);
            }

        }

        MoveStepsUp();

    }

    public void UpdateBrickPickColors()
    {
        // the last one is use for other levels
        int noBrickPicksLocal = noBrickPicks[(scoreController.Level - 1 < noBrickPicks.Length) ? scoreController.Level - 1 : noBrickPicks.Length - 1];

        int[] noBrickPickCountsLocal = noBrickPickCounts[(scoreController.Level - 1 < noBrickPickCounts.Length) ? scoreController.Level - 1 : noBrickPickCounts.Length - 1];

        var availableShapeColors = new ArrayList();
        availableShapeColors.AddRange(FallingPatterns.colorPatterns);

        for (int i = 0; i < brickPickShapes.Length; i++)
        {
            if (i < noBrickPicksLocal)
            {
                Color shapeColor = (Color32)availableShapeColors[Random.Range(0, FallingPatterns.fallingPatterns.Count)];
                availableShapeColors.Remove((Color32)shapeColor);
                int brickPickCount = Random.Range(noBrickPickCountsLocal[0], noBrickPickCountsLocal[1]);
                brickPickColors[i] = new BrickPickColor(shapeColor, brickPickCount);

                brickPickShapes[i].SetActive(true);

                var coloredMesh = brickPickShapes[i].GetComponent<ColoredMesh>();
                coloredMesh.CubeColor = shapeColor;
                coloredMesh.UpdateColor();

                scoreController.ToggleBrickPickCount(i, true);

                scoreController.UpdateBrickPickCount(i, brickPickCount);
            } else
            {
                scoreController.ToggleBrickPickCount(i, false);
                brickPickShapes[i].SetActive(false);
                brickPickColors[i] = null;
            }
        }

    }

    public bool CheckBrickPick(GameObject brkObj)
    {
        var coloredMesh = brkObj.GetComponent<ColoredMesh>();
        int brickPickIndex = -1;
        for (int i = 0; i < brickPickColors.Length; i++)
        {
            if (brickPickColors[i] != null && brickPickColors[i].color == coloredMesh.InitialColor)
            {
                brickPickIndex = i;
                break;
            }
        }

        if (brickPickIndex >= 0)
        {
            scoreController.UpdateBrickPickCount(brickPickIndex, --brickPickColors[brickPickIndex].count);

            if (brickPickColors[brickPickIndex].count <= 0)
            {
                brickPickColors[brickPickIndex] = null;
                scoreController.ToggleBrickPickCount(brickPickIndex, false);
                brickPickShapes[brickPickIndex].SetActive(false);
            }

            return true;
        }

        return false;
    }

    public void ReplayClicked()
    {
        scoreController.ResetShare();
        AudioManager.Instance.RePlayGameMusic();
        SceneManager.LoadScene(1);
    }

    public void RestartLevel()
    {
        scoreController.TogglePauseButton(true);
        currentPlayerStepContainer.SetActive(true);
        nextStepContainer.SetActive(true);
        playerLimits.SetActive(true);
        ClearLevel();

        removingAllStack = false;
        movedSteps = 0;
        FastSpawnClones();
        SpawnPlayerSteps();
        scoreController.HideGameOver();

        gameOver = false;
        isStopped = false;
    }


    public void ClearLevel()
    {
        scoreController.Level = 1;
        scoreController.Score = 0;
        riseSpeed = startRiseSpeed;
        lastIncreaseScore = 250;

        foreach (var nextPiece in spawnedNextClones)
        {
            NextPoolGamePiece.FastDespawn(nextPiece);
        }
        spawnedNextClones.Clear();

        foreach (var line in spawnedClones)
        {
            var gameLine = line.GetComponent<GameLine>();

            for (int i = 0; i < gameLine.LinePieces.Length; i++)
            {
                if (gameLine.LinePieces[i] != null)
                {
                    PoolGamePiece.FastDespawn(gameLine.LinePieces[i].gameObject);
                    spawnedPiecesClones.Remove(gameLine.LinePieces[i].gameObject);
                    gameLine.LinePieces[i].gameObject.transform.SetParent(null);
                    gameLine.LinePieces[i] = null;
                }
            }

            Pool.FastDespawn(gameLine.gameObject);
        }
        spawnedClones.Clear();

        foreach (var fallingSets in fallingLines)
        {
            foreach (var fallingLine in fallingSets.FallingLines)
            {
                Pool.FastDespawn(fallingLine.gameObject);
                foreach (var piece in fallingLine.LinePieces)
                {
                    if (piece != null)
                    {
                        spawnedPiecesClones.Remove(piece);
                        piece.transform.SetParent(null);
                        PoolGamePiece.FastDespawn(piece);
                    }
                }
                System.Array.Clear(fallingLine.LinePieces, 0, fallingLine.LinePieces.Length);
            }
            fallingSets.FallingLines.Clear();
        }
        fallingLines.Clear();

        foreach (var go in spawnedPiecesClones)
        {
            go.transform.SetParent(null);
            PoolGamePiece.FastDespawn(go);
        }
        spawnedPiecesClones.Clear();

        foreach (var go in rotatingPlayerClones)
        {
            Pool.FastDespawn(go);
        }
        rotatingPlayerClones.Clear();

    }


    public void StartLinesRemoval(List<GameLine> linesToRemove, bool boardLines)
    {
        foreach (var line in linesToRemove)
        {
            for (int i = 0; i < line.LinePieces.Length; i++)
            {
                if (line.LinePieces[i] != null)
                {
                    var coloredMesh = line.LinePieces[i].gameObject.GetComponent<ColoredMesh>();
                    Color initialColor = coloredMesh.CubeColor;

                    LeanTween.value(gameObject, (Color col) =>
                    {
                        coloredMesh.CubeColor = col;
                        coloredMesh.UpdateColor();
                    }, initialColor, Color.white, lineDestroyTime); 
                }
            }
        }

        StartCoroutine("removeLinesCoroutine", new object[] { linesToRemove, boardLines });
    }

    private IEnumerator removeLinesCoroutine(object[] args)
    {
        var linesToRemove = (List<GameLine>)args[0];
        var isBoardLines = (bool)args[1];

        yield return new WaitForSeconds(lineDestroyTime);

        foreach (var line in linesToRemove)
        {
            var particle = DestroyEffectPool.FastSpawn(line.transform.position, Quaternion.Euler(270, 0, 0));

            particle.SetActive(true);
            AudioManager.Instance.PlayLineRemove();
            StartCoroutine("removeParticleCoroutine", particle);
        }

        if (isBoardLines)
        {
            if (!removingAllStack)
            {
                RemoveLines(linesToRemove);
            }
        }
        else
        {
            ClearAllElements();
            movedSteps = 0;
            FastSpawnClones();
            removingAllStack = false;
        }
    }

    public void ClearAllElements()
    {
        foreach (var fallingSets in fallingLines)
        {
            foreach (var fallingLine in fallingSets.FallingLines)
            {
                Pool.FastDespawn(fallingLine.gameObject);

                for (int i = 0; i < fallingLine.LinePieces.Length; i++)
                {
                    if (fallingLine.LinePieces[i] != null)
                    {
                        PoolGamePiece.FastDespawn(fallingLine.LinePieces[i].gameObject);
                        spawnedPiecesClones.Remove(fallingLine.LinePieces[i].gameObject);
                        fallingLine.LinePieces[i].transform.SetParent(null);
                        fallingLine.LinePieces[i] = null;
                    }
                }
            }
            fallingSets.FallingLines.Clear();
        }

        fallingLines.Clear();

        foreach (var line in spawnedClones)
        {
            var gameLine = line.GetComponent<GameLine>();

            for (int i = 0; i < gameLine.LinePieces.Length; i++)
            {
                if (gameLine.LinePieces[i] != null)
                {
                    PoolGamePiece.FastDespawn(gameLine.LinePieces[i].gameObject);
                    spawnedPiecesClones.Remove(gameLine.LinePieces[i].gameObject);
                    gameLine.LinePieces[i].gameObject.transform.SetParent(null);
                    gameLine.LinePieces[i] = null;
                }
            }

            Pool.FastDespawn(gameLine.gameObject);
        }

        spawnedClones.Clear();

        lastIncreaseScore = scoreController.Score + lastIncreaseDelta[(scoreController.Level - 1 < lastIncreaseDelta.Length) ? scoreController.Level - 1 : lastIncreaseDelta.Length - 1];
    }

    private IEnumerator removeParticleCoroutine(GameObject particleToRemove)
    {
        yield return new WaitForSeconds(1.0f);

        DestroyEffectPool.FastDespawn(particleToRemove);
    }


    private float movedSteps;

    private void MoveStepsUp()
    {
        float stepPosition = riseSpeed * Time.deltaTime;

        movedSteps += stepPosition;
        foreach (var line in spawnedClones)
        {
            line.transform.position = new Vector3(line.transform.position.x, line.transform.position.y + stepPosition, line.transform.position.z);
        }

        CheckGameOver();
    }

    private void CheckGameOver()
    {
        if (spawnedClones.Count > 0)
        {
            if (spawnedClones[spawnedClones.Count - 1].transform.position.y >=
                currentPlayerStepContainer.transform.position.y + playerPiecesPosition - pieceHeight)
            {
                gameOver = true;
                isStopped = true;
                scoreController.OnGameOver();
                isEnding = true;
                StartCoroutine("ShowGameOverCoroutine");
            }
        }

    }

    private IEnumerator ShowGameOverCoroutine()
    {
        yield return new WaitForSeconds(5.0f);
        ShowGameOverUi();
        
    }

    public void ShowGameOverUi()
    {
        isEnding = false;
        currentPlayerStepContainer.SetActive(false);
        playerLimits.SetActive(false);
        nextStepContainer.SetActive(false);
        scoreController.ShowGameOver();
        scoreController.TogglePauseButton(false);

    }

    private void IncreaseSpeed()
    {
        if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.BRICK_PICK)
        {
            if (!removingAllStack && !brickPickColors.Any(brickPick => brickPick != null))
            {
                riseSpeed += speedRiseDeltas[(scoreController.Level - 1 < speedRiseDeltas.Length ? scoreController.Level - 1 : speedRiseDeltas.Length - 1)];
                scoreController.Level += 1;
                removingAllStack = true;
                ClearStack();
                UpdateBrickPickColors();
            }
        }
        else if (scoreController.Score > lastIncreaseScore && !removingAllStack)
        {
            riseSpeed += speedRiseDeltas[(scoreController.Level - 1 < speedRiseDeltas.Length?scoreController.Level - 1: speedRiseDeltas.Length - 1)];
            scoreController.Level += 1;
			LeaderBoardHandler.Instance.UnlockAchievment(LeaderBoardHandler.AchievmentTypes.NEW_LEVEL);
			if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.LEVEL_THRESHOLD)
            {
                removingAllStack = true;

                ClearStack();
            }
            else
            {
                lastIncreaseScore = scoreController.Score + lastIncreaseDelta[(scoreController.Level - 1 < lastIncreaseDelta.Length ? scoreController.Level - 1 : lastIncreaseDelta.Length - 1)];
            }
            
        }
    }

    public void RemoveLines(List<GameLine> boardLines)
    {

        for (int i = 0; i < fallingLines.Count; i++)
        {
            CalculateStackTops(fallingLines[i]);
        }

        SortedList<int, int> spawnedClonesRemovedLinesIndexesSorted = new SortedList<int, int>();

        List<GameObject> spawnedClonesEmptyLinesToRemove = new List<GameObject>();
        List<GameLine> spawnedClonesLinesToBecomeFallingLines = new List<GameLine>();



        int score = 0;
        int timeToAdd = 0;
        foreach (var bLine in boardLines)
        {
            LeaderBoardHandler.Instance.UnlockAchievment(LeaderBoardHandler.AchievmentTypes.FIRST_LINE);

            for (int i = 0; i < bLine.LinePieces.Length; i++)
            {
                if (bLine.LinePieces[i] != null)
                {
                    if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.BRICK_PICK)
                    {
                        if (CheckBrickPick(bLine.LinePieces[i]))
                        {
                            score += pieceScore;
                        }
                    }
                    else
                    {
                        score += pieceScore;
                    }

                    PoolGamePiece.FastDespawn(bLine.LinePieces[i].gameObject);
                    spawnedPiecesClones.Remove(bLine.LinePieces[i].gameObject);
                    bLine.LinePieces[i].gameObject.transform.SetParent(null);
                    bLine.LinePieces[i] = null;
                }
            }

            if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.TIME_CHALLENGE)
            {
                timeChallengeRemainingTime += timeChallengeTimeAdd;
                timeToAdd += timeChallengeTimeAdd;
                scoreController.UpdateTimer(timeChallengeRemainingTime);
            }

            int spawnedClonesLineIndex = spawnedClones.IndexOf(bLine.gameObject);
            if (spawnedClonesLineIndex >= 0)
            {

                if (!spawnedClonesRemovedLinesIndexesSorted.ContainsKey(spawnedClonesLineIndex))
                {
                    spawnedClonesRemovedLinesIndexesSorted.Add(spawnedClonesLineIndex, spawnedClonesLineIndex);
                    Pool.FastDespawn(bLine.gameObject);
                    scoreController.Score += score;
                    score = 0;
                }

            }
            else
            {
                Pool.FastDespawn(bLine.gameObject);
                FallingLineSets resultFlset = null;
                int index = -1;
                foreach (var fallingSet in fallingLines)
                {
                    index = fallingSet.FallingLines.IndexOf(bLine);
                    if (index >= 0)
                    {
                        resultFlset = fallingSet;
                        break;
                    }
                }
                if (resultFlset != null)
                {

                    fallingLines.Remove(resultFlset);
                    FallingLineSets flset = new FallingLineSets();
                    for (int i = 0; i < index; i++)
                    {
                        flset.AddLine(resultFlset.FallingLines[i]);
                    }

                    if (flset.FallingLines.Count > 0)
                    {
                        flset.IsFalling = true;
                        flset.IsPlayerSet = false;
                        fallingLines.Add(flset);
                    }

                    flset = new FallingLineSets();
                    for (int i = index + 1; i < resultFlset.FallingLines.Count; i++)
                    {
                        flset.AddLine(resultFlset.FallingLines[i]);
                    }
                    
                    if (flset.FallingLines.Count > 0)
                    {
                        flset.IsFalling = true;
                        flset.IsPlayerSet = false;
                        fallingLines.Add(flset);
                    }

                }

            }
        }

        if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.TIME_CHALLENGE)
        {
            if (timeToAdd > 0)
                scoreController.UpdateTimerAddAnimation(timeToAdd);
        }

        for (int i = 0; i < spawnedClonesRemovedLinesIndexesSorted.Values.Count;)
        {
            int current = spawnedClonesRemovedLinesIndexesSorted.Values[i];
            do
            {
                i++;
                current++;
            } while (i < spawnedClonesRemovedLinesIndexesSorted.Values.Count && spawnedClonesRemovedLinesIndexesSorted.Values[i] == current);
            int indexBelow = (i < spawnedClonesRemovedLinesIndexesSorted.Values.Count) ? spawnedClonesRemovedLinesIndexesSorted.Values[i] : spawnedClones.Count;

            if (current < indexBelow)
            {
                Dictionary<int /** game piece index */, Dictionary<int /** spawned index */, GameObject[] /** falling set */> > fallingSets
                    = new Dictionary<int, Dictionary<int, GameObject[]>>();
                List<GameLine> emptySpaces = new List<GameLine>();
                List<int> emptySpacesIndexes = new List<int>();

                for (int i2 = current; i2 < indexBelow; i2++)
                {
                    GameLine line = spawnedClones[i2].GetComponent<GameLine>();
                    if (line.IsRemoving)
                    {
                        emptySpaces.Add(line);
                        emptySpacesIndexes.Add(i2);
                        spawnedClonesLinesToBecomeFallingLines.Add(line);
                    }
                    else
                    {
                        for (int j = 0; j < line.LinePieces.Length; j++)
                        {
                            if (line.LinePieces[j] != null)
                            {
                                var coloredMesh = line.LinePieces[j].GetComponent<ColoredMesh>();
                                if (!fallingSets.ContainsKey(coloredMesh.index))
                                {
                                    fallingSets[coloredMesh.index] = new Dictionary<int, GameObject[]>();
                                }

                                if (!fallingSets[coloredMesh.index].ContainsKey(i2))
                                {
                                    fallingSets[coloredMesh.index][i2] = new GameObject[NO_PIECES];
                                }

                                fallingSets[coloredMesh.index][i2][j] = line.LinePieces[j];
                                line.LinePieces[j] = null;
                            }
                        }
                        spawnedClonesEmptyLinesToRemove.Add(line.gameObject);
                    }
                }

                FallingLineSets flset1 = null;
                for (int i3 = 0; i3 < emptySpaces.Count; i3++)
                {
                    flset1 = new FallingLineSets();
                    flset1.IsFalling = true;
                    flset1.IsPlayerSet = false;

                    GameLine emptyLine = emptySpaces[i3];
                    flset1.AddLine(emptyLine);
                    if (i3 < emptySpaces.Count - 1)
                    {
                        if (emptySpacesIndexes[i3] + 1 != emptySpacesIndexes[i3 + 1])
                        {
                            fallingLines.Add(flset1);
                            flset1 = null;
                        }
                    }
                    if (flset1 != null) fallingLines.Add(flset1);
                }

                foreach (var flset in fallingSets)
                {
                    var setDictionary = flset.Value;
                    if (setDictionary.Count > 0)
                    {
                        FallingLineSets flsetResult = null;
                        FallingLineSets flsetprevResult = null;
                        int prevIndex = -1;
                        foreach (var dictElement in setDictionary)
                        {
                            bool createNew = false;
                            var gameLine = spawnedClones[dictElement.Key].GetComponent<GameLine>();

                            flsetprevResult = flsetResult;

                            if (prevIndex == -1 || prevIndex + 1 != dictElement.Key)
                            {
                                createNew = true;
                                flsetResult = new FallingLineSets();
                                flsetResult.IsPlayerSet = true;
                                flsetResult.IsFalling = false;
                            }

                            prevIndex = dictElement.Key;

                            var position = gameLine.gameObject.transform.position;
                            GameObject newLine = Pool.FastSpawn(position, Quaternion.identity);
                            newLine.transform.SetParent(gameWorldContainer.transform, false);
                            var glLine = newLine.GetComponent<GameLine>();
                            ClearGameLine(glLine);

                            for (int j = 0; j < glLine.LinePieces.Length; j++)
                            {
                                glLine.LinePieces[j] = dictElement.Value[j];
                                if (dictElement.Value[j] != null)
                                {
                                    dictElement.Value[j].transform.SetParent(newLine.transform);
                                }
                            }

                            flsetResult.AddLine(glLine);
                            if (createNew && flsetprevResult != null)
                            {
                                flsetprevResult.IsFalling = true;
                                fallingLines.Add(flsetprevResult);
                            }
                        }

                        if (flsetResult != null && !flsetResult.IsFalling)
                        {
                            flsetResult.IsFalling = true;
                            fallingLines.Add(flsetResult);
                        }

                    }
                }
            }
        }
        foreach (var line in boardLines)
        {
            spawnedClones.Remove(line.gameObject);
        }

        foreach (var line in spawnedClonesEmptyLinesToRemove)
        {
            spawnedClones.Remove(line);
            Pool.FastDespawn(line.gameObject);
        }

        foreach (var line in spawnedClonesLinesToBecomeFallingLines)
        {
            spawnedClones.Remove(line.gameObject);
        }

        CheckAddLines(boardLines);
        
        for (int i = 0; i < fallingLines.Count; i++)
        {
            CalculateStackTops(fallingLines[i]);
        }
        IncreaseSpeed();
    }

    protected virtual void OnEnable()
    {
        LeanTouch.OnFingerSwipe += OnFingerSwipe;

    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerSwipe -= OnFingerSwipe;
    }

    private void createPlayerPattern()
    {
        playerPatternConfig.index = Random.Range(0, FallingPatterns.fallingPatterns.Count);
        playerPatternConfig.reverse = Random.Range(0, 2) == 1;
        playerPatternConfig.lineIndexesOffset = Random.Range(0, NO_PIECES);
        playerPatternConfig.color = FallingPatterns.GetPatternColor(playerPatternConfig.index, playerPatternConfig.reverse);
    }

    private PlayerPatternConfig playerPatternConfig;
    private void SpawnPlayerSteps()
    {

        canRotate = false;

        if (playerPatternConfig == null)
        {
            playerPatternConfig = new PlayerPatternConfig();
            createPlayerPattern();

        }


        currentSpawnIndex++;

        var step = (ArrayList)FallingPatterns.fallingPatterns[playerPatternConfig.index];

        var currentSpawnPositionY = playerPiecesPosition + playerPiecesSpawnPosition;
        for (int i = 0; i < step.Count; i++)
        {
            int[] line = (int[])((ArrayList)step[playerPatternConfig.reverse ? step.Count - 1 - i : i])[0];
            var go = CreateLine(currentSpawnPositionY, currentPlayerStepContainer.transform, line, playerPatternConfig.lineIndexesOffset, playerPatternConfig.color);

            rotatingPlayerClones.Add(go);

            currentSpawnPositionY += pieceHeight;

        }

        int linesCount = rotatingPlayerClones.Count;
        foreach (var go in rotatingPlayerClones)
        {
            LeanTween.moveY(go, go.transform.position.y - playerPiecesSpawnPosition, 0.15f).setOnComplete(() =>
            {
                if (--linesCount <= 0)
                {
                    StartCoroutine("ResetRotationCoroutine");
                }
            });
        }

        createPlayerPattern();
        SpawnNextPlayerStep(playerPatternConfig.index, playerPatternConfig.reverse, playerPatternConfig.lineIndexesOffset, playerPatternConfig.color);
        ShiftIndexes(currentRotation);
    }

    private void SpawnNextPlayerStep(int index, bool reverse, int lineIndexesOffset, Color color)
    {
        var step = (ArrayList)FallingPatterns.fallingPatterns[index];
        float defaultStepDelta = pieceHeight / NO_PIECES;
        float currentSpawnPositionY = 0;
        foreach (var nxtClone in spawnedNextClones)
        {
            NextPoolGamePiece.FastDespawn(nxtClone);
        }
        spawnedNextClones.Clear();
        for (int i = 0; i < step.Count; i++)
        {
            int[] line = (int[])((ArrayList)step[reverse ? step.Count - 1 - i : i])[0];
            int indexCount = line.Length;

            for (int j = 0; j < indexCount; j++)
            {
                var go = NextPoolGamePiece.FastSpawn(Vector3.zero, Quaternion.identity);
                go.transform.SetParent(nextStepContainer.transform, false);
                var spawnIndex = (line[j] + lineIndexesOffset) % NO_PIECES;
                go.transform.position = nextStepContainer.transform.position;
                go.transform.localPosition = new Vector3(gameStepSpownPositions[spawnIndex].x / 4, currentSpawnPositionY, gameStepSpownPositions[spawnIndex].z / 4);
                
                var cMesh = go.GetComponent<ColoredMesh>();
                cMesh.CubeColor = color;
                cMesh.InitialColor = color;
                cMesh.UpdateColor();

                go.name = "::" + spawnIndex;
                spawnedNextClones.Add(go);
            }

            currentSpawnPositionY += defaultStepDelta;
        }
    }

    public void FastSpawnClones()
    {
        lastSpawnedPieceYPosition = bottomPositionStart;
        lastBottomPositionStart = bottomPositionStart;
        lastSpawnedPieceYPosition += (startStepsCount-1) * pieceHeight;
        for (int i = 0; i < startStepsCount; i++)
        {
            var go = CreateLine(lastSpawnedPieceYPosition, gameWorldContainer.transform);
            go.name = "_____" + i;
            spawnedClones.Insert(0, go);

            lastSpawnedPieceYPosition -= pieceHeight;
        }
    }

    public GameObject CreateLine(float yPosition, Transform lineParent)
    {
        var lineColor = colorHandler.GetNextColor();
        Vector3 spawnPosition = new Vector3(0, yPosition, 0);

        GameObject go = Pool.FastSpawn(spawnPosition, Quaternion.identity);


        foreach (Transform child in go.transform)
        {
            if (child != null && child.gameObject.activeInHierarchy)
            {
                PoolGamePiece.FastDespawn(child.gameObject);
                spawnedPiecesClones.Remove(child.gameObject);
            }
        }
        go.transform.SetParent(lineParent, false);

        int piecesCount = 3;
        var gameLine = go.GetComponent<GameLine>();
        
        ClearGameLine(gameLine);

        var spawnIndexesList = new List<int>(colIndexes);

        for (int i = 0; i < piecesCount; i++)
        {
            GameObject pieceClone = PoolGamePiece.FastSpawn(Vector3.zero, Quaternion.identity);

            pieceClone.transform.SetParent(go.transform, false);
            int spawnIndexNo = Random.Range(0, spawnIndexesList.Count);
            int spawnIndex = spawnIndexesList[spawnIndexNo];
            pieceClone.transform.position = go.transform.position;
            pieceClone.transform.localPosition = gameStepSpownPositions[spawnIndex];
            spawnIndexesList.RemoveAt(spawnIndexNo);

            if (DataManager.Instance.themeType == ThemeTypes.ARCH)
            {
                float rotation = spawnIndex * 90;
                pieceClone.transform.Rotate(0, rotation, 0);
            }
            var coloredMesh = pieceClone.GetComponent<ColoredMesh>();

            if (DataManager.Instance.CurrentSpawnControllerType == SpawnControllerType.BRICK_PICK)
            {
                coloredMesh.CubeColor = FallingPatterns.GetPatternColor(Random.Range(0, FallingPatterns.fallingPatterns.Count), Random.Range(0, 2) == 1);
                coloredMesh.InitialColor = coloredMesh.CubeColor;
            } else
                coloredMesh.CubeColor = lineColor;

            coloredMesh.UpdateColor();
            coloredMesh.index = 0;
            spawnedPiecesClones.Add(pieceClone);
            gameLine.LinePieces[spawnIndex] = pieceClone;
            pieceClone.name = "GAMELINE::" + spawnIndex;
        }

        return go;
    }

    public GameObject CreateLine(float yPosition, Transform lineParent, int[] lineIndexes, int indexesOffset, Color color)
    {
        Vector3 spawnPosition = new Vector3(0, yPosition, 0);

        GameObject go = Pool.FastSpawn(spawnPosition, Quaternion.identity);


        foreach (Transform child in go.transform)
        {
            if (child != null && child.gameObject.activeInHierarchy)
            {
                PoolGamePiece.FastDespawn(child.gameObject);
                spawnedPiecesClones.Remove(child.gameObject);
            }
        }
        go.transform.SetParent(lineParent, false);

        int piecesCount = lineIndexes.Length;
        var gameLine = go.GetComponent<GameLine>();

        ClearGameLine(gameLine);

        for (int i = 0; i < piecesCount; i++)
        {
            GameObject pieceClone = PoolGamePiece.FastSpawn(Vector3.zero, Quaternion.identity);

            pieceClone.transform.SetParent(go.transform, false);
            var spawnIndex = (lineIndexes[i] + indexesOffset) % NO_PIECES;
            pieceClone.transform.position = go.transform.position;
            pieceClone.transform.localPosition = gameStepSpownPositions[spawnIndex];

            if (DataManager.Instance.themeType == ThemeTypes.ARCH)
            {
                float rotation = spawnIndex * 90;
                pieceClone.transform.Rotate(0, rotation, 0);
            }
            var coloredMesh = pieceClone.GetComponent<ColoredMesh>();

            coloredMesh.CubeColor = color;
            coloredMesh.InitialColor = color;

            coloredMesh.UpdateColor();
            coloredMesh.index = currentSpawnIndex;
            spawnedPiecesClones.Add(pieceClone);
            gameLine.LinePieces[spawnIndex] = pieceClone;
            pieceClone.name = "GAMELINE::" + spawnIndex;
        }

        return go;
    }

    public void OnFingerSwipe(LeanFinger finger)
    {
        if (isStopped) return;

        if (!canRotate) return;

        var swipe = finger.SwipeDelta;

        if (swipe.y < -Mathf.Abs(swipe.x))
        {
            if (!removingAllStack)
            {
                DropPlayerPiece();
            }
        }
        else if (swipe.x < -Mathf.Abs(swipe.y))
        {
            RotatePlayerObjects(1);
        }
        else if (swipe.x > Mathf.Abs(swipe.y))
        {
            RotatePlayerObjects(-1);
        }
        else if (swipe.y > Mathf.Abs(swipe.x))
        {
            FlipPlayerObjects(finger);
        }
    }

    private void FlipPlayerObjects(LeanFinger finger)
    {
        if (!canRotate) return;

        canRotate = false;


        AudioManager.Instance.PlayLineSwipe();

        float spawnPosition = playerPiecesPosition + playerPiecesSpawnPosition;
        Vector3 rotationPosition = new Vector3(0, spawnPosition + rotatingPlayerClones.Count*pieceHeight/2f, 0);
        Vector3 rotationVector = Vector3.left;
        var angleY = gameWorldContainer.transform.rotation.eulerAngles.y;

        if ((angleY <= 45 && angleY >= 0) || (angleY <= 360 && angleY > 315))
        {
            rotationVector = Vector3.left;
        } else if(angleY <= 135 && angleY > 45) {
            rotationVector = Vector3.back;
            
        } else if (angleY <= 225 && angleY > 135)
        {
            rotationVector = Vector3.right;
        }
        else if (angleY <= 315 && angleY > 225)
        {
            rotationVector = Vector3.forward;
        }

        int noPieces = 0;

        for (int i = 0; i < rotatingPlayerClones.Count; i++)
        {
            var rotatingPlayerClone = rotatingPlayerClones[i];
            var gameLine = rotatingPlayerClone.GetComponent<GameLine>();

            
            for (int j = 0; j < gameLine.LinePieces.Length / 2; j++)
            {
                if (rotationVector == Vector3.back || rotationVector == Vector3.forward)
                {
                    MyUtils.Swap(ref gameLine.LinePieces[j], ref gameLine.LinePieces[gameLine.LinePieces.Length - 1 - j]);
                    if (gameLine.LinePieces[j] != null)
                    {
                        gameLine.LinePieces[j].name = "::" + j;
                    }

                    if (gameLine.LinePieces[gameLine.LinePieces.Length - 1- j] != null)
                    {
                        gameLine.LinePieces[gameLine.LinePieces.Length - 1 - j].name = "::" + (gameLine.LinePieces.Length - 1 - j);
                    }
                } else
                {
                    MyUtils.Swap(ref gameLine.LinePieces[2 * j], ref gameLine.LinePieces[2 * j + 1]);
                    if (gameLine.LinePieces[2 * j] != null)
                    {
                        gameLine.LinePieces[2 * j].name = "::" + (2 * j);
                    }

                    if (gameLine.LinePieces[2 * j + 1] != null)
                    {
                        gameLine.LinePieces[2 * j+1].name = "::" + (2 * j+1);
                    }
                }
            }

            noPieces++;

            float startAngle = 0;

            LeanTween.value(gameLine.gameObject, (float value, float ratio) =>
            {
                gameLine.gameObject.transform.RotateAround(rotationPosition, gameWorldContainer.transform.TransformDirection(rotationVector), value - startAngle);
                startAngle = value;

            }, 0, -180, 0.11f).setOnComplete(() =>
            {
                gameLine.gameObject.transform.position = new Vector3(gameLine.gameObject.transform.position.x, gameLine.gameObject.transform.position.y - pieceHeight, gameLine.gameObject.transform.position.z);

                for (int j = 0; j < gameLine.LinePieces.Length; j++)
                {
                    if (gameLine.LinePieces[j] != null)
                    {
                        gameLine.LinePieces[j].transform.SetParent(currentPlayerStepContainer.transform);

                        float rotation = gameLine.LinePieces[j].transform.localRotation.eulerAngles.y;
                        gameLine.LinePieces[j].transform.localRotation = Quaternion.identity;

                        gameLine.LinePieces[j].transform.SetParent(gameLine.gameObject.transform);

                        if (DataManager.Instance.themeType == ThemeTypes.ARCH)
                        {
                            gameLine.LinePieces[j].transform.Rotate(0, rotation, 0);
                        }
                    }
                }

                if (--noPieces <= 0)
                {

                    ReverseArray(rotatingPlayerClones, 0, rotatingPlayerClones.Count-1);
                    StartCoroutine("ResetRotationCoroutine");
                }

            });
        }

        float startAngle1 = 0;

        LeanTween.value(playerLimits, (float value, float ratio) =>
        {
            playerLimits.transform.RotateAround(rotationPosition, gameWorldContainer.transform.TransformDirection(rotationVector), value - startAngle1);
            startAngle1 = value;

        }, 0, -180, 0.13f).setOnComplete(() =>
        {
            LeanTween.move(playerLimits, playerLimitsStartPosition, 0.11f).setOnComplete(() => {
                playerLimits.transform.localRotation = Quaternion.identity;
            });
        });
    }

    private void RotatePlayerObjects(float direction)
    {
        if (!canRotate) return;

        canRotate = false;
        AudioManager.Instance.PlayLineSwipe();

        currentRotation += direction * 90;
        currentRotation %= 360;
        

        ShiftIndexesBy(direction);

        LeanTween.rotateAroundLocal(currentPlayerStepContainer, Vector3.up, direction * 90, 0.1F).setOnComplete(() =>
        {
            StartCoroutine("ResetRotationCoroutine");


        });
    }

    private void ShiftIndexes(float angle)
    {
        int shiftValue = (int)(angle / 90);

        foreach (var rotatingPlayerClone in rotatingPlayerClones)
        {
            var gameLine = rotatingPlayerClone.GetComponent<GameLine>();
            ShiftArray(gameLine.LinePieces, shiftValue);
        }

    }

    public void ClearGameLine(GameLine gameLine)
    {
        for (int i = 0; i < gameLine.LinePieces.Length; i++)
        {
            if (gameLine.LinePieces[i] != null)
            {
                spawnedPiecesClones.Remove(gameLine.LinePieces[i]);
                PoolGamePiece.FastDespawn(gameLine.LinePieces[i]);
                gameLine.LinePieces[i] = null;
            }
        }

        for (int c = gameLine.gameObject.transform.childCount - 1; c >= 0; c--)
        {
            Transform gamePiece = gameLine.gameObject.transform.GetChild(c);
            gamePiece.SetParent(null);
            spawnedPiecesClones.Remove(gamePiece.gameObject);
            PoolGamePiece.FastDespawn(gamePiece.gameObject);
        }
    }

    private void ShiftIndexesBy(float angle)
    {
        foreach (var rotatingPlayerClone in rotatingPlayerClones)
        {
            var gameLine = rotatingPlayerClone.GetComponent<GameLine>();

            ShiftArray(gameLine.LinePieces, (int)angle);
        }
    }

    private IEnumerator ResetRotationCoroutine()
    {
        yield return new WaitForEndOfFrame();
        canRotate = true;
    }

    private void ShiftArray(GameObject[] array, int m)
    {
        m %= array.Length;

        if (m < 0)
        {
            m = array.Length + m;
        }

        // Reverse the whole array
        ReverseArray(array, 0, array.Length - 1);
        // Reverse first part
        ReverseArray(array, 0, m - 1);
        // Reverse second part
        ReverseArray(array, m, array.Length - 1);
    }

    private void ReverseArray(GameObject[] array, int i, int j)
    {
        if (i > j)
        {
            return;
        }

        while (i < j)
        {
            GameObject temp = array[i];
            array[i] = array[j];
            array[j] = temp;

            if (array[i] != null)
            {
                array[i].name = "::" + i;
            }

            if (array[j] != null)
            {
                array[j].name = "::" + j;
            }

            j--;
            i++;
        }
    }

    private void ReverseArray(List<GameObject> array, int i, int j)
    {
        if (i > j)
        {
            return;
        }
        while (i < j)
        {
            GameObject temp = array[i];
            array[i] = array[j];
            array[j] = temp;

            if (array[i] != null)
            {
                array[i].name = "::" + i;
            }

            if (array[j] != null)
            {
                array[j].name = "::" + j;
            }

            j--;
            i++;
        }
    }

    private void ReverseArrayPositions(List<GameObject> array, int i, int j)
    {
        if (i > j)
        {
            return;
        }
        while (i < j)
        {
            Vector3 tempPos = array[i].transform.position;
            array[i].transform.position = array[j].transform.position;
            array[j].transform.position = tempPos;

            if (array[i] != null)
            {
                array[i].name = "::" + i;
            }

            if (array[j] != null)
            {
                array[j].name = "::" + j;
            }

            j--;
            i++;
        }
    }

    private void DropPlayerPiece()
    {
        FallingLineSets flset = new FallingLineSets();
        foreach (var rotatingPlayerClone in rotatingPlayerClones)
        {
            var gameLine = rotatingPlayerClone.GetComponent<GameLine>();
            flset.AddLine(gameLine);
            gameLine.gameObject.transform.SetParent(gameWorldContainer.transform);
        }
        flset.IsFalling = true;
        flset.IsPlayerSet = true;
        fallingLines.Add(flset);

        CalculateStackTops(flset);
        rotatingPlayerClones.Clear();

        SpawnPlayerSteps();
    }

    private void CalculateStackTops(FallingLineSets fallingSet)
    {
        for(int i=0; i < NO_PIECES; i++)
        {
            fallingSet.BelowLineToStartCheck[i] = null;
            fallingSet.AboveLineToStartCheck[i] = null;
        }

        int spawnedClonesMinLinePositionIndex = 0;

        int[] points = new int[NO_PIECES];
        int noPointsFilled = 0;

        //iterate over each below line starting from last
        for(int i = spawnedClones.Count-1; i >= 0; i--)
        {
            var gameObj = spawnedClones[i];
            if (gameObj.transform.position.y < fallingSet.FallingLines[fallingSet.FallingLines.Count-1].gameObject.transform.position.y)
            {
                spawnedClonesMinLinePositionIndex = i;
                break;
            }
        }

        if (spawnedClones.Count > 0)
        {
            for (int i = spawnedClonesMinLinePositionIndex; i >= 0; i--)
            {
                var gameLine = spawnedClones[i].GetComponent<GameLine>();

                for (int j = 0; j < NO_PIECES; j++)
                {
                    if (gameLine.LinePieces[j] != null && fallingSet.BelowLineToStartCheck[j] == null)
                    {
                        points[j] = i+1;
                        fallingSet.BelowLineToStartCheck[j] = gameLine.LinePieces[j];
                        noPointsFilled++;
                    }
                }

                if (noPointsFilled == NO_PIECES) break;
            }
        }

        int noLinesFilled = 0;
        float minDistance = float.NaN;
        int minDistanceIndex = -1;
        float[] localMinDistances = { -1, -1, -1, -1 };
        for (int i = 0; i < fallingSet.FallingLines.Count; i++)
        {
            var gameLine = fallingSet.FallingLines[i];
            var belowLines = fallingSet.BelowLineToStartCheck;

            for (int j = 0; j < NO_PIECES; j++)
            {

                if (gameLine.LinePieces[j] != null && localMinDistances[j] < 0)
                {
                    float distance = 0;

                    if (belowLines[j] != null)
                    {
                        distance = gameLine.LinePieces[j].transform.position.y - belowLines[j].transform.position.y;
                    } else
                    {
                        distance = gameLine.LinePieces[j].transform.position.y - (lastBottomPositionStart + movedSteps - pieceHeight);
                    }

                    localMinDistances[j] = distance;
                    fallingSet.AboveLineToStartCheck[j] = gameLine.LinePieces[j];

                    if (float.IsNaN(minDistance) || minDistance > distance)
                    {
                        minDistance = distance;
                        minDistanceIndex = j;
                        fallingSet.LineStopIndex = points[j];
                        fallingSet.FallingLineStopIndex = i;
                    }

                    noLinesFilled++;
                }
            }

            if (noLinesFilled == NO_PIECES) break;
        }

        fallingSet.IndexToCheck = minDistanceIndex;

    }

    private void CalculateStackTops1(FallingLineSets fallingSet)
    {
        for (int i = 0; i < NO_PIECES; i++)
        {
            fallingSet.BelowLineToStartCheck[i] = null;
            fallingSet.AboveLineToStartCheck[i] = null;
        }

        int spawnedClonesMinLinePositionIndex = 0;

        int[] points = new int[NO_PIECES];
        int noPointsFilled = 0;

        //iterate over each below line starting from last
        for (int i = spawnedClones.Count - 1; i >= 0; i--)
        {
            var gameObj = spawnedClones[i];
            if (gameObj.transform.position.y < fallingSet.FallingLines[fallingSet.FallingLines.Count - 1].gameObject.transform.position.y)
            {
                spawnedClonesMinLinePositionIndex = i;
                break;
            }
        }

        if (spawnedClones.Count > 0)
        {
            for (int i = spawnedClonesMinLinePositionIndex; i >= 0; i--)
            {
                var gameLine = spawnedClones[i].GetComponent<GameLine>();

                for (int j = 0; j < NO_PIECES; j++)
                {
                    if (gameLine.LinePieces[j] != null && fallingSet.BelowLineToStartCheck[j] == null)
                    {
                        points[j] = i + 1;
                        fallingSet.BelowLineToStartCheck[j] = gameLine.LinePieces[j];
                        noPointsFilled++;
                    }
                }

                if (noPointsFilled == NO_PIECES) break;
            }
        }

        int noLinesFilled = 0;
        float minDistance = -1;
        int minDistanceIndex = -1;
        float[] localMinDistances = { -1, -1, -1, -1 };
        for (int i = 0; i < fallingSet.FallingLines.Count; i++)
        {
            var gameLine = fallingSet.FallingLines[i];
            var belowLines = fallingSet.BelowLineToStartCheck;

            for (int j = 0; j < NO_PIECES; j++)
            {

                if (gameLine.LinePieces[j] != null && localMinDistances[j] < 0)
                {
                    float distance = 0;

                    if (belowLines[j] != null)
                    {
                        distance = gameLine.LinePieces[j].transform.position.y - belowLines[j].transform.position.y;
                    }
                    else
                    {
                        distance = gameLine.LinePieces[j].transform.position.y - (lastBottomPositionStart + movedSteps - pieceHeight);
                    }

                    if (distance > 0)
                    {
                        localMinDistances[j] = distance;
                        fallingSet.AboveLineToStartCheck[j] = gameLine.LinePieces[j];
                        if (minDistance < 0 || minDistance > distance)
                        {
                            minDistance = distance;
                            minDistanceIndex = j;
                            fallingSet.LineStopIndex = points[j];
                            fallingSet.FallingLineStopIndex = i;
                        }
                        noLinesFilled++;
                    }
                }
            }

            if (noLinesFilled == NO_PIECES) break;
        }


        minDistanceIndex = -1;
        fallingSet.IndexToCheck = minDistanceIndex;

    }

    public void ClearStack()
    {
        List<GameLine> linesToRemove = new List<GameLine>();

        for (int i = spawnedClones.Count - 1; i >= 0; i--)
        {
            var line = spawnedClones[i];
            var gameLine = line.GetComponent<GameLine>();
            gameLine.IsRemoving = true;
            linesToRemove.Add(gameLine);
        }
        linesToRemove.Reverse();

        foreach (var fallingSet in fallingLines)
        {
            foreach (var fallingLine in fallingSet.FallingLines)
            {
                linesToRemove.Add(fallingLine);
            }
        }

        if (linesToRemove.Count > 0)
        {
            StartLinesRemoval(linesToRemove, false);
        }


    }

    private void CheckAddLines(List<GameLine> boardLinesToRemove)
    {
        if (spawnedClones.Count < startStepsCount && spawnedClones.Count > 0)
        {
            int noNewLines = startStepsCount - spawnedClones.Count;

            for (int i = 0; i < noNewLines; i++)
            {
                float yPosition = spawnedClones[0].transform.position.y - pieceHeight;
                var go = CreateLine(yPosition, gameWorldContainer.transform);

                spawnedClones.Insert(0, go);

            }

        } else if (spawnedClones.Count <= 0 && boardLinesToRemove != null)
        {
            int noNewLines = boardLinesToRemove.Count;

            float yPosition = lastBottomPositionStart + movedSteps - pieceHeight - pieceHeight;
            for (int i = 0; i < noNewLines; i++)
            {

                var go = CreateLine(yPosition, gameWorldContainer.transform);
                yPosition -= pieceHeight;
                spawnedClones.Insert(0, go);

            }
            lastBottomPositionStart -= (noNewLines + 1) * pieceHeight;
        }
    }

    private IEnumerator timeChallengeCoroutine()
    {
        while (!gameOver)
        {

            if (timeChallengeRemainingTime < 0)
            {
                scoreController.OnTimeUp();
                gameOver = true;
                isStopped = true;
                isEnding = true;
                StartCoroutine("ShowGameOverCoroutine");
            }
            else
            {
                if (!isStopped)
                    scoreController.UpdateTimer(timeChallengeRemainingTime--); 
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

	public void TryPauseApp()
	{
        if (!isEnding && !gameOver && !isStopped)
        {
            pauseApp();
        }
	}

    public void pauseApp()
    {
        stopRotation = true;
        isStopped = true;
        scoreController.pauseApp();
    }

    public void unpauseApp()
    {
        isStopped = false;
        stopRotation = false;
        scoreController.unPauseApp();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!gameOver && !isStopped)
        {
            pauseApp();
        }
    }
}
