/*
 * Tests the pop-up screens opened through InGameUIManager. Each test checks what a screen shows
 * and what it changes in GameDataManager and PlayerPrefs. Effects are read from the recorded
 * AkSoundEngine events, Social reports and PlayFabTitle players. The helpers set up common states:
 * StartRun plays episode 1 until the hero runs, HitByEnemy ends a run so the revive screen opens,
 * and NoEnergy empties energy with a chosen regain start. Some tests call EngineLoop.Reset and
 * then GameScene.Build to check what survives into the next launch.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Id = PopUpScreenID;

public class ScreensTests
{
    /// <summary>
    /// These achievement ids are also PlayerPrefs key prefixes, followed by "completed" or
    /// "pending".
    /// </summary>
    const string ShieldAch = "YOUR_ACHIEVEMENT_ID_USE_SHIELD_20_TIMES";
    const string CollectorAch = "YOUR_ACHIEVEMENT_ID_COLLECTOR";
    const string Run500Ach = "YOUR_ACHIEVEMENT_ID_RUN_500_M";
    const string Run3000Ach = "YOUR_ACHIEVEMENT_ID_RUN_3000_M";

    static GameDataManager Data => GameDataManager.Instance;
    static InGameUIManager UI => InGameUIManager.Instance;

    /// <summary>
    /// Activating the screen object runs its enable handlers. Some tests then call Display
    /// themselves.
    /// </summary>
    static T Open<T>(Id id) where T : Component
    {
        GameObject screen = UI.GetPopUpScreen(id);
        screen.SetActive(true);
        return screen.GetComponent<T>();
    }

    /// <summary>
    /// Reads a screen without changing whether it is shown.
    /// </summary>
    static T Screen<T>(Id id) where T : Component => UI.GetPopUpScreen(id).GetComponent<T>();
    static bool Shown(Id id) => UI.GetPopUpScreen(id).activeSelf;
    /// <summary>
    /// True when an event of that name is among those currently playing.
    /// </summary>
    static bool Playing(string ev) => AkSoundEngine.PlayingEvents.ContainsValue(ev);
    /// <summary>
    /// Reads the Text of a named child ("Name" or "Score") of leaderboard row i.
    /// </summary>
    static string Row(LeaderboardScreen s, int i, string part) => s.EntriesList[i].transform.Find(part).GetComponent<Text>().text;
    static Sprite Bar(LeaderboardScreen s, int i) => s.EntriesList[i].transform.Find("BG").GetComponent<Image>().sprite;

    // Plays episode 1 until it hands over to its level.
    static void StartRun()
    {
        StoryManager.Instance.ChooseStory(1);
        GameManager.Instance.StartStory();
        // Steps up to 600 frames at 60 per second, which is 10 simulated seconds. The assert fails
        // if the story never hands over to the level.
        for (int i = 0; i < 600 && !GameManager.Instance.HeroScript.IsRunning; i++)
            EngineLoop.Tick(1f / 60f);
        Assert.True(GameManager.Instance.HeroScript.IsRunning);
    }

    // An idle enemy in the hero's way ends the run.
    static void HitByEnemy(GameScene scene)
    {
        // A pooled enemy placed on the hero and touched by it. The run ends and the revive screen
        // opens.
        Enemy enemy = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Enemy).GetComponent<Enemy>();
        enemy.transform.position = scene.Hero.transform.position;
        enemy.Deploy(false);
        GameScene.Trigger(enemy, scene.Hero);
        Assert.False(scene.Hero.IsRunning);
        Assert.True(Shown(Id.Revive));
    }

    // No energy left; the regain clock started secondsAgo.
    static void NoEnergy(double secondsAgo)
    {
        PlayerPrefs.SetInt("energy", 0);
        // The regain start is stored as UTC ticks in text. Passing 450 means the clock started 7.5
        // minutes ago.
        PlayerPrefs.SetString("energy_regain_start", DateTime.UtcNow.AddSeconds(-secondsAgo).Ticks.ToString());
    }

    [Fact] // Pause stops time, shows missions, banked + collected coins, Retry with energy; resume.
    public void PauseShowsMissionsCoinsAndRetry()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Data.TotalCoins = 500;
        GameManager.Instance.UpdateCoinCollectCount(37);
        GameManager.Instance.UpdateMissionStatus(MissionID.KillEnemy, 2);
        UI.TurnPauseScreen(true);
        PauseScreen pause = Screen<PauseScreen>(Id.Pause);
        Assert.Equal(0f, Time.timeScale);
        Transform missions = pause.transform.Find("Missions");
        Assert.True(missions.gameObject.activeSelf);
        Assert.False(pause.ShikariBanner.activeSelf);
        // The kill mission was updated with 2 but shows "1/1", so the count is capped at its
        // target. Only one mission row is used.
        Assert.Equal("Kill 1 enemies  1/1", missions.GetChild(0).GetComponent<Text>().text);
        Assert.False(missions.GetChild(1).gameObject.activeSelf);
        // The banked 500 plus the run's 37 gives 537.
        Assert.Equal("537", pause.CoinCountText.text);
        Assert.True(pause.RetryButtonObj.activeSelf);
        UI.TurnPauseScreen(false);
        Assert.False(Shown(Id.Pause));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Pause during a cut-scene shows the banner; no Retry without energy.
    public void PauseDuringCutSceneShowsBannerAndHidesRetryWithoutEnergy()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        StoryManager.Instance.ChooseStory(1);
        GameManager.Instance.StartStory();
        GameScene.Run(0.5f);
        NoEnergy(0);
        PauseScreen pause = Open<PauseScreen>(Id.Pause);
        pause.Display();
        Assert.False(pause.transform.Find("Missions").gameObject.activeSelf);
        Assert.True(pause.ShikariBanner.activeSelf);
        // Retry is hidden because energy was set to 0.
        Assert.False(pause.RetryButtonObj.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Switches show their state, are kept across launches, stop and restart music.
    public void SettingsSwitchesShowStateAreKeptAndDriveMusic()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Assert.True(Playing("Play_Game_Music"));
        UI.TurnSettingsScreen(true);
        SettingsScreen s = Screen<SettingsScreen>(Id.Settings);
        // Index 1 is the "on" button and index 0 the "off" button for each switch.
        Assert.True(s.MusicButtons[1].activeSelf && !s.MusicButtons[0].activeSelf);
        s.SetMusic(false);
        s.SetTutorial(false);
        Assert.True(s.MusicButtons[0].activeSelf && !s.MusicButtons[1].activeSelf);
        Assert.False(Playing("Play_Game_Music"));
        s.Cancel();
        Assert.False(Shown(Id.Settings));

        EngineLoop.Reset(); // the next launch keeps the settings
        GameScene.Build();
        GameScene.Run(0.1f);
        Assert.False(Playing("Play_Game_Music"));
        Assert.True(GameManager.Instance.IsTutorialDisabled());
        UI.TurnSettingsScreen(true);
        s = Screen<SettingsScreen>(Id.Settings);
        // After the relaunch, music and tutorial stay off, and sound, which was never changed,
        // stays on.
        Assert.True(s.MusicButtons[0].activeSelf && s.TutorialButtons[0].activeSelf && s.SoundButtons[1].activeSelf);
        s.SetMusic(true);
        Assert.True(Playing("Play_Game_Music"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Sound off stops the loops and posts no new sounds; on resumes the loops, music untouched.
    public void SoundSwitchStopsAndResumesLoopSounds()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        StartRun();
        Assert.True(Playing("Loop_footsteps_regular"));
        UI.TurnSettingsScreen(true);
        SettingsScreen s = Screen<SettingsScreen>(Id.Settings);
        s.SetSound(false);
        Assert.False(Playing("Loop_footsteps_regular"));
        Assert.True(Playing("Play_Game_Music"));
        int posted = AkSoundEngine.PostedEvents.Count(e => e == "Loop_footsteps_regular");
        GameManager.Instance.PauseHeroForTutorial();
        GameManager.Instance.ResumeHeroAfterTutorial();
        GameScene.Run(0.1f);
        // While sound is off, pausing and resuming the hero posts no new footstep loop.
        Assert.Equal(posted, AkSoundEngine.PostedEvents.Count(e => e == "Loop_footsteps_regular"));
        s.SetSound(true);
        Assert.True(Playing("Loop_footsteps_regular"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Revive by coins: both buttons placed, coins spent, level reloaded, run goes on.
    public void ReviveByCoinsSpendsCoinsAndReloadsLevel()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Data.TotalCoins = 150;
        StartRun();
        float levelEnd = LevelXmlGenerator.Instance.LevelPositionOffset.x;
        HitByEnemy(scene);
        ReviveScreen rs = Screen<ReviveScreen>(Id.Revive);
        Assert.True(rs.CoinButtonObj.activeSelf && rs.VideoButtonObj.activeSelf);
        // With both revive options, the buttons sit at -140 and 140. The video-only case below
        // centres its button at 0.
        Assert.Equal(-140f, rs.CoinButtonObj.transform.localPosition.x);
        Assert.Equal(140f, rs.VideoButtonObj.transform.localPosition.x);
        Assert.Equal("Use 100", rs.CoinToReviveText.text);
        rs.ReviveByCoins();
        // Reviving costs 100, so 150 - 100 = 50.
        Assert.Equal(50, Data.TotalCoins);
        Assert.False(Shown(Id.Revive));
        Assert.True(scene.Hero.IsRunning);
        // The offset read before the hit is where the reloaded level begins. The hero restarts
        // there plus the start offset, compared to 3 decimals.
        Assert.Equal(levelEnd + GameManager.Instance.HeroStartOffsetX, scene.Hero.transform.position.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Short of coins: only the video button, centred; the video revives without spending coins.
    public void ReviveByVideoWhenShortOfCoins()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // 99 is one short of the 100-coin cost, so the coin option is hidden.
        Data.TotalCoins = 99;
        StartRun();
        float levelEnd = LevelXmlGenerator.Instance.LevelPositionOffset.x;
        HitByEnemy(scene);
        ReviveScreen rs = Screen<ReviveScreen>(Id.Revive);
        Assert.False(rs.CoinButtonObj.activeSelf);
        Assert.True(rs.VideoButtonObj.activeSelf);
        Assert.Equal(0f, rs.VideoButtonObj.transform.localPosition.x);
        rs.ReviveByVideo();
        Assert.Equal(99, Data.TotalCoins);
        Assert.False(Shown(Id.Revive));
        Assert.True(scene.Hero.IsRunning);
        Assert.Equal(levelEnd + GameManager.Instance.HeroStartOffsetX, scene.Hero.transform.position.x, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Cancel: the run's coins banked, game over shows distance and coins; Retry runs the episode again.
    public void CancelReviveShowsGameOverWithRunDistanceAndCoinsAndRetryStartsAgain()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Data.TotalCoins = 10;
        StartRun();
        float startX = scene.Hero.transform.position.x;
        GameScene.Run(1f);
        // The distance is truncated to whole metres, matching the "N m" text.
        int distance = (int)(scene.Hero.transform.position.x - startX);
        GameManager.Instance.UpdateCoinCollectCount(7);
        HitByEnemy(scene);
        Screen<ReviveScreen>(Id.Revive).CancelRevive();
        GameOverScreen go = Screen<GameOverScreen>(Id.GameOver);
        Assert.False(Shown(Id.Revive));
        Assert.True(Shown(Id.GameOver));
        Assert.Equal(distance + " m", go.DistanceText.text);
        Assert.Equal("7", go.CoinText.text);
        // Cancelling banks the run's 7 coins: 10 + 7 = 17.
        Assert.Equal(17, Data.TotalCoins);
        Assert.True(go.RetryButtonObj.activeSelf);
        GameManager.Instance.UpdateCoinCollectCount(2);
        GameManager.Instance.RetryStory();
        Assert.False(Shown(Id.GameOver));
        // Retrying clears the run's collected coins, including the 2 added after game over, and
        // energy reads 3.
        Assert.Equal((3, 0), (PlayerPrefs.GetInt("energy"), Data.CollectedCoinCount));
        GameScene.Run(0.1f);
        // The story is running again, and the hero waits for it to hand over.
        Assert.True(StoryManager.Instance.IsStoryRunning && !scene.Hero.IsRunning);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // The reward shown, credited on accept; the story menu comes back.
    public void LevelUpRewardShownCreditedAndGameMovesOn()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Data.TotalCoins = 20;
        UI.TurnStoryScreen(false);
        LevelUpScreen l = Open<LevelUpScreen>(Id.LevelUp);
        l.Display();
        Assert.Equal("REWARD : 100", l.RewardText.text);
        l.AcceptReward();
        // Accepting credits the 100 reward: 20 + 100 = 120.
        Assert.Equal(120, Data.TotalCoins);
        Assert.False(Shown(Id.LevelUp));
        Assert.True(Shown(Id.StoryScreen));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Stars by type, the completion text, stars reset when shown again.
    public void MissionResultShowsStarsAndCompletionText()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        MissionResultScreen m = Open<MissionResultScreen>(Id.MissionResult);
        m.SetStar(0, 2);
        m.SetStar(1, 3);
        m.SetText(MissionManager.Instance.MissionList[0]);
        Transform s0 = m.StarGroupLst[0], s1 = m.StarGroupLst[1];
        // Star type 2 shows star2 and hides star1. Type 3, set on group 1, shows neither of those
        // children.
        Assert.True(s0.gameObject.activeSelf && s0.Find("star2").gameObject.activeSelf);
        Assert.False(s0.Find("star1").gameObject.activeSelf);
        Assert.True(s1.gameObject.activeSelf);
        Assert.False(s1.Find("star1").gameObject.activeSelf || s1.Find("star2").gameObject.activeSelf);
        // Group 2 was never set and stays hidden.
        Assert.False(m.StarGroupLst[2].gameObject.activeSelf);
        Assert.Equal("Kill 1 enemies", m.MissionText.text);
        m.gameObject.SetActive(false);
        m.gameObject.SetActive(true);
        // Re-enabling the screen hides every star group again.
        Assert.False(s0.gameObject.activeSelf || s1.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Without energy the story opens the regain screen; bar, time left, closes at the end.
    public void EnergyRegainScreenCountsDownAndClosesItself()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        StoryManager.Instance.ChooseStory(1);
        NoEnergy(450);
        GameManager.Instance.StartStory();
        Assert.True(Shown(Id.EnergyRegain));
        Assert.False(StoryManager.Instance.IsStoryRunning);
        GameScene.Run(0.05f);
        EnergyRegainScreen e = Screen<EnergyRegainScreen>(Id.EnergyRegain);
        // 450 s of elapsed regain gives a fill of 0.75, which implies a 600 s period.
        Assert.Equal(0.75f, e.EnergyBarFillImage.fillAmount, 2);
        // 150 s remain less the few frames just run, which shows as 02:29, so the seconds are
        // truncated.
        Assert.Equal("Time left : 02:29", e.TimeLeftText.text);
        NoEnergy(601); // the regain clock reaches the end
        GameScene.Run(0.05f);
        // Once the clock passes its end, energy is available again and the screen closes itself.
        Assert.True(Data.HaveEnoughEnergy);
        Assert.False(Shown(Id.EnergyRegain));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // The GPS screen is shown and closed.
    public void GpsScreenShowsAndCloses()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        UI.TurnGPSScreen(true);
        Assert.True(Shown(Id.GPS));
        Screen<GPSScreen>(Id.GPS).Cancel();
        Assert.False(Shown(Id.GPS));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // The field shows the stored name; logged in, the name goes to the server.
    public void NameEntrySendsNameWhenLoggedIn()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Data.SetPlayerProfileName("Ravi");
        UI.TurnNameEntryScreen(true);
        NameEntryScreen n = Screen<NameEntryScreen>(Id.NameEntry);
        Assert.Equal("Ravi", n.TextInputField.text);
        n.TextInputField.text = "Shambhu";
        n.OnEnterName();
        Assert.False(Shown(Id.NameEntry));
        // The name reaches the server only after a simulated frame.
        GameScene.Run(0.1f);
        Assert.Equal("Shambhu", PlayFabTitle.Find(PlayFabManager.Instance.PlayFabId).DisplayName);
        Assert.Equal("Shambhu", Data.PlayerProfileName);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Logged out: the name is used at once, kept, and sent once logged in.
    public void NameEnteredBeforeLogInIsUsedAtOnceAndSentLater()
    {
        GameScene scene = GameScene.NewGame();
        // No frame has run yet, so the player is not logged in when the name is entered.
        UI.TurnNameEntryScreen(true);
        NameEntryScreen n = Screen<NameEntryScreen>(Id.NameEntry);
        n.TextInputField.text = "Guest7";
        n.OnEnterName();
        Assert.Equal("Guest7", Data.PlayerProfileName);
        GameScene.Run(0.1f);
        Assert.Equal("Guest7", PlayFabTitle.Find(PlayFabManager.Instance.PlayFabId).DisplayName);
        // After the frame in which log-in completes, the kept name is sent and its pending key is
        // removed.
        Assert.False(PlayerPrefs.HasKey("playfab_name_to_update"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Top list with the player in the last row, then the list around the player.
    public void LeaderboardTopAndAroundPlayer()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        for (int i = 1; i <= 12; i++)
            PlayFabTitle.AddPlayer("P" + i).Statistics["Score"] = 1300 - 100 * i;
        PlayFabTitle.Find(PlayFabManager.Instance.PlayFabId).DisplayName = "Shambhu";
        Data.SetPlayerProfileName("Shambhu");
        StartRun(); // a run of 650 m ends
        scene.Hero.transform.position += new Vector3(650f, 0f, 0f);
        GameScene.Run(0.05f);
        GameManager.Instance.NotifyCancelRevive();
        string score = Screen<GameOverScreen>(Id.GameOver).DistanceText.text.Replace(" m", "");
        UI.TurnLeaderboardScreen(true, false);
        LeaderboardScreen s = Screen<LeaderboardScreen>(Id.Leaderboard);
        Assert.True(s.LoadingText.activeSelf);
        GameScene.Run(0.1f);
        Assert.False(s.LoadingText.activeSelf);
        Assert.True(s.EntriesRoot.activeSelf);
        // The top view fills rows 0 to 3 with P1 to P4 on blue bars. The last row shows the
        // player's own rank on a green bar.
        Assert.Equal("1  P1", Row(s, 0, "Name"));
        Assert.Equal("4  P4", Row(s, 3, "Name"));
        Assert.Same(s.BlueBar, Bar(s, 3));
        Assert.Equal("7  Shambhu", Row(s, 4, "Name"));
        Assert.Equal(score, Row(s, 4, "Score"));
        Assert.Same(s.GreenBar, Bar(s, 4));

        UI.TurnLeaderboardScreen(true, true); // as many entries as rows, the player in the middle
        GameScene.Run(0.1f);
        Assert.Equal("5  P5", Row(s, 0, "Name"));
        Assert.Same(s.BlueBar, Bar(s, 0));
        Assert.Equal(("7  Shambhu", score), (Row(s, 2, "Name"), Row(s, 2, "Score")));
        Assert.Same(s.GreenBar, Bar(s, 2));
        // Around the player, the five rows are ranks 5 to 9 with the player in the middle. P7 and
        // P8 drop to ranks 8 and 9.
        Assert.Equal("9  P8", Row(s, 4, "Name"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // A failed call shows the error; a short board hides the unused rows.
    public void LeaderboardShowsErrorAndHidesUnusedRows()
    {
        GameScene scene = GameScene.NewGame();
        UI.TurnLeaderboardScreen(true, false); // before log-in: the server refuses
        GameScene.Run(0.1f);
        LeaderboardScreen s = Screen<LeaderboardScreen>(Id.Leaderboard);
        // The request made before log-in fails, and the server's message is shown in place of the
        // rows.
        Assert.True(s.ErrorMsgText.activeSelf);
        Assert.Equal("Must be logged in to call this method", s.ErrorMsgText.GetComponent<Text>().text);
        Assert.False(s.LoadingText.activeSelf || s.EntriesRoot.activeSelf);

        PlayFabTitle.AddPlayer("P1").Statistics["Score"] = 10;
        UI.TurnLeaderboardScreen(true, false);
        GameScene.Run(0.1f);
        Assert.False(s.ErrorMsgText.activeSelf);
        // With one other player the board has two rows, P1 and the player in green. Rows 2 to 4
        // are hidden.
        Assert.True(s.EntriesList[0].activeSelf && s.EntriesList[1].activeSelf);
        Assert.Same(s.GreenBar, Bar(s, 1));
        Assert.False(s.EntriesList[2].activeSelf || s.EntriesList[4].activeSelf);
        s.CancelLeaderboard();
        Assert.False(Shown(Id.Leaderboard));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Time stops while shown, cancel runs it again, the video unlocks the pick-ups.
    public void UnlockUtilitiesStopsTimeAndVideoUnlocksPickUps()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        StartRun();
        UnlockUtilitiesScreen u = Open<UnlockUtilitiesScreen>(Id.UnlockUtilities);
        u.Display();
        float x = scene.Hero.transform.position.x;
        GameScene.Run(0.5f);
        // While the screen is shown time is stopped, so the hero does not move in 0.5 s.
        Assert.Equal(x, scene.Hero.transform.position.x);
        u.Cancel();
        Assert.False(Shown(Id.UnlockUtilities));
        GameScene.Run(0.1f);
        Assert.True(scene.Hero.transform.position.x > x);
        // Cancelling unlocks nothing.
        Assert.Equal(0, PlayerPrefs.GetInt("pickup_fly_unlocked"));

        u = Open<UnlockUtilitiesScreen>(Id.UnlockUtilities);
        u.Display();
        u.PlayVideo();
        // The video unlocks all three pick-ups, closes the screen and restarts time.
        Assert.Equal(1, PlayerPrefs.GetInt("pickup_generic_unlocked"));
        Assert.Equal(1, PlayerPrefs.GetInt("pickup_fly_unlocked"));
        Assert.Equal(1, PlayerPrefs.GetInt("pickup_shield_unlocked"));
        Assert.False(Shown(Id.UnlockUtilities));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Coins count by amount toward >= 10000 and unlock once through Social; UI opens.
    public void CoinsUnlockCollectorAchievementWhenSignedIn()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        int reported = Social.ReportedAchievements.Count, ui = Social.AchievementsUIShown;
        GameManager.Instance.UpdateCoinCollectCount(9990);
        // 9990 is short of 10000, so nothing is reported.
        Assert.Equal(reported, Social.ReportedAchievements.Count);
        GameManager.Instance.UpdateCoinCollectCount(15);
        GameManager.Instance.UpdateCoinCollectCount(5);
        // 9990 + 15 = 10005 reaches the target. The further 5 does not report again.
        Assert.Equal(reported + 1, Social.ReportedAchievements.Count);
        Assert.Equal(CollectorAch, Social.ReportedAchievements.Last());
        Assert.Equal(1, PlayerPrefs.GetInt(CollectorAch + "completed"));
        Assert.True(AchievementsManager.Instance.ShowAchievement());
        Assert.Equal(ui + 1, Social.AchievementsUIShown);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // The run's distance unlocks the 500 m and 3000 m achievements, once each.
    public void RunDistanceUnlocksItsAchievements()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        StartRun();
        int reported = Social.ReportedAchievements.Count;
        foreach (float dx in new[] { 480f, 30f, 2500f, 100f })
        {
            scene.Hero.transform.position += new Vector3(dx, 0f, 0f);
            GameScene.Run(0.05f);
        }
        // Cumulative distance goes 480, 510, 3010 and 3110. The 500 m and 3000 m achievements are
        // each reported once, in that order.
        Assert.Equal(new[] { Run500Ach, Run3000Ach }, Social.ReportedAchievements.Skip(reported));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact] // Signed out: unlock queued, counting stops, pending saved on quit, sent after next sign-in.
    public void FailedUnlockIsSavedOnQuitAndSentAfterSignIn()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Social.SignOut();
        int ui = Social.AchievementsUIShown;
        for (int i = 0; i < 25; i++)
            scene.Hero.ActivateGoldenShield();
        Assert.False(AchievementsManager.Instance.ShowAchievement());
        Assert.Equal(ui, Social.AchievementsUIShown);
        // Quitting saves the queued unlock as pending.
        Application.Quit();
        Assert.Equal(1, PlayerPrefs.GetInt(ShieldAch + "pending"));
        Assert.Equal(20, PlayerPrefs.GetInt("num_shield_use"));

        int reported = Social.ReportedAchievements.Count;
        EngineLoop.Reset(); // the next launch signs in
        GameScene.Build();
        GameScene.Run(0.1f);
        // After the relaunch signs in, the pending unlock is sent once, marked completed and
        // cleared.
        Assert.Equal(reported + 1, Social.ReportedAchievements.Count);
        Assert.Equal(ShieldAch, Social.ReportedAchievements.Last());
        Assert.Equal(1, PlayerPrefs.GetInt(ShieldAch + "completed"));
        Assert.Equal(0, PlayerPrefs.GetInt(ShieldAch + "pending"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
