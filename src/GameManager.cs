using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the game: the story menu, the story's run through its levels, the hero's pauses for
/// tutorials, coins and missions, and the end of a run.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager _Instance = null;

    public Hero HeroScript;
    /// <summary>
    /// The hero starts a level this far right of the level's start.
    /// </summary>
    public float HeroStartOffsetX = 5f;

    private float _AvgTimeStep = 1f / 60f;
    private float _CameraSpeed = 0f;
    private float PrevCameraX;

    private List<int> RunLevelList = new List<int>();
    private int RunLevelIndex;
    private float LevelEndX;
    private float RunDistance;
    private float PrevHeroX;

    public static GameManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (GameManager)FindObjectOfType(typeof(GameManager));
            }
            return _Instance;
        }
    }

    public Transform HeroTransform
    {
        get { return HeroScript.transform; }
    }

    /// <summary>
    /// The average real frame time, so that waits counted with it end while timeScale is 0.
    /// </summary>
    public float AvgTimeStep
    {
        get { return _AvgTimeStep; }
    }

    /// <summary>
    /// How far the camera moved in the last frame, in units, and 0 while time is stopped: the
    /// background scrolls by it once a frame.
    /// </summary>
    public float CameraSpeed
    {
        get { return _CameraSpeed; }
    }

    public bool CanDisplayMissionsOnPauseScreen
    {
        get { return StoryManager.Instance.ActiveStory == null || !StoryManager.Instance.IsStoryRunning; }
    }

    void Start()
    {
        Coin.InitStaticData(HeroTransform);
        PrevCameraX = MainCameraScript.Instance.transform.position.x;
        PrevHeroX = HeroTransform.position.x;
        WWisePlayer.Instance.PlayGameMusic();
        InGameUIManager.Instance.TurnStoryScreen(true);
    }

    void Update()
    {
        _AvgTimeStep = Mathf.Lerp(_AvgTimeStep, Time.unscaledDeltaTime, 0.1f);

        float cameraX = MainCameraScript.Instance.transform.position.x;
        _CameraSpeed = Time.deltaTime > 0f ? cameraX - PrevCameraX : 0f;
        PrevCameraX = cameraX;

        float heroX = HeroTransform.position.x;
        float prevDistance = RunDistance;
        RunDistance += Mathf.Max(0f, heroX - PrevHeroX);
        PrevHeroX = heroX;
        if (prevDistance < 500f && RunDistance >= 500f)
            AchievementsManager.Instance.OnRun500Meter();
        if (prevDistance < 3000f && RunDistance >= 3000f)
            AchievementsManager.Instance.OnRun3000Meter();

        // The next level of the run is loaded as the hero reaches the end of this one.
        if (RunLevelIndex < RunLevelList.Count - 1 && heroX > LevelEndX)
        {
            RunLevelIndex++;
            LoadRunLevel();
        }
    }

    /* Story */

    /// <summary>
    /// A run costs one unit of energy; without it the energy screen shows over the story menu.
    /// </summary>
    public void StartStory()
    {
        if (!GameDataManager.Instance.HaveEnoughEnergy)
        {
            InGameUIManager.Instance.TurnStoryScreen(true);
            InGameUIManager.Instance.TurnEnergyRegainScreen(true);
            return;
        }
        GameDataManager.Instance.SpendEnergyForRun();
        GameDataManager.Instance.CollectedCoinCount = 0;
        RunDistance = 0f;
        StoryManager.Instance.ActiveStory.Play();
    }

    /// <summary>
    /// Retry, on the pause and game-over screens: they close, and the active episode starts again as
    /// when it is selected on the story menu.
    /// </summary>
    public void RetryStory()
    {
        InGameUIManager.Instance.TurnPauseScreen(false);
        InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.GameOver).SetActive(false);
        StopAllCoroutines();
        HeroScript.StandIdle();
        StoryManager.Instance.DisableStoryElements();
        StoryManager.Instance.ChooseStory(StoryManager.Instance.ActiveStory.ID);
        StartStory();
    }

    /// <summary>
    /// The story hands over: its levels are run one after another, the first one now.
    /// </summary>
    public void PauseStoryAndStartGame()
    {
        RunLevelList = StoryManager.Instance.GetCurrentStoryXmlNumList();
        RunLevelIndex = 0;
        StartRunAtLevel();
    }

    /// <summary>
    /// Loads the run's level again ahead of everything loaded, with the hero at its start.
    /// </summary>
    public void RestartLevel(int levelId)
    {
        RunLevelIndex = Mathf.Max(0, RunLevelList.IndexOf(levelId));
        StartRunAtLevel();
    }

    void StartRunAtLevel()
    {
        float levelStartX = LevelXmlGenerator.Instance.LevelPositionOffset.x;
        LoadRunLevel();

        HeroTransform.position = new Vector3(levelStartX + HeroStartOffsetX, HeroTransform.position.y, HeroTransform.position.z);
        PrevHeroX = HeroTransform.position.x;
        MainCameraScript.Instance.SetPosition(HeroTransform.position.x + HelperData.CameraDistanceFromHero);
        MainCameraScript.Instance.SetTarget(HeroTransform, HelperData.CameraLerpFactor, HelperData.CameraDistanceFromHero);
        Time.timeScale = 1f;
        HeroScript.Run();
    }

    void LoadRunLevel()
    {
        HeroScript.HeroLevelId = RunLevelList[RunLevelIndex];
        LevelXmlGenerator.Instance.LoadLevel(HeroScript.HeroLevelId);
        LevelEndX = LevelXmlGenerator.Instance.LevelPositionOffset.x;
    }

    /// <summary>
    /// The end of the level: the camera stops, and the story ends once the hero has run out of
    /// view.
    /// </summary>
    public void NotifyTouchStopperActivated()
    {
        MainCameraScript.Instance.SetTarget(null, 0f, 0f);
        StoryManager.Instance.EndStory();
    }

    /// <summary>
    /// After the delay the story is over: the run's coins are banked, its distance goes to the
    /// leaderboard and the story menu shows again.
    /// </summary>
    public IEnumerator CompleteStoryAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameDataManager.Instance.BankCollectedCoins();
        PlayFabManager.Instance.UpdatePlayerScore((int)RunDistance);
        StoryManager.Instance.DisableStoryElements();
        InGameUIManager.Instance.TurnStoryScreen(true);
    }

    /* Run */

    public void UpdateCoinCollectCount(int nCoins)
    {
        int value = nCoins * Coin.ValueMultiplier;
        GameDataManager.Instance.CollectedCoinCount += value;
        AchievementsManager.Instance.OnCoinCollect(value);
    }

    public void UpdateMissionStatus(MissionID id, float value)
    {
        MissionManager.Instance.UpdateMissionStatus(id, value);
    }

    public void NotifyEnemyCollisionWithShield()
    {
        HeroScript.NotifyShieldHit();
    }

    /// <summary>
    /// An enemy reached the hero: the run ends, and the revive screen offers to go on.
    /// </summary>
    public void NotifyEnemyCollisionWithHero()
    {
        HeroScript.StandIdle();
        InGameUIManager.Instance.TurnReviveScreen(true);
    }

    /// <summary>
    /// The run ends: its coins are banked, its distance goes to the leaderboard and the game-over
    /// screen shows the distance and coins.
    /// </summary>
    public void NotifyCancelRevive()
    {
        int nCoins = GameDataManager.Instance.CollectedCoinCount;
        GameDataManager.Instance.BankCollectedCoins();
        PlayFabManager.Instance.UpdatePlayerScore((int)RunDistance);
        HeroScript.StandIdle();
        InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.Revive).SetActive(false);
        GameObject gameOverScreen = InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.GameOver);
        gameOverScreen.SetActive(true);
        gameOverScreen.GetComponent<GameOverScreen>().SetData((int)RunDistance, nCoins);
    }

    public void NotifyLevelUpScreenOver()
    {
        InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.LevelUp).SetActive(false);
        InGameUIManager.Instance.TurnStoryScreen(true);
    }

    /* Tutorials */

    public bool IsTutorialDisabled()
    {
        return !GameDataManager.Instance.IsTutorialOn;
    }

    public bool NotifyTutorialAvailable(Tutorial.ID tutId)
    {
        return !IsTutorialDisabled();
    }

    public void PauseHeroForTutorial()
    {
        HeroScript.StandIdle();
    }

    public void ResumeHeroAfterTutorial(float delay = 0f)
    {
        StartCoroutine(ResumeHeroAfter(delay));
    }

    IEnumerator ResumeHeroAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        HeroScript.Run();
    }
}
