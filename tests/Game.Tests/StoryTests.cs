/*
 * Drives the episode menu and the five episodes end to end in a simulated scene. Each test builds
 * a fresh game with GameScene.NewGame, advances time with GameScene.Run, feeds mouse input or
 * trigger contacts, and then checks the UI, camera, cast and posted sound events. The static
 * helpers reach the menu, its items and the active story's characters through the managers'
 * singleton instances, so they only work after a scene exists. Start repeats the menu's launch
 * sequence, Drag and Blink feed input, and ReachLevelEnd pushes the hero past the level stopper.
 * Every test ends by asserting that EngineLoop recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Story.Character;

public class StoryTests
{
    /// <summary>
    /// The screen is fetched again on every call instead of being cached, so after EngineLoop.Reset
    /// and GameScene.Build the helpers see the rebuilt objects.
    /// </summary>
    static StoryScreen Menu() => InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.StoryScreen).GetComponent<StoryScreen>();
    /// <summary>
    /// Episode ids start at 1 but child indices start at 0, so Item(1) reads child 0 of PageRootT;
    /// the children are assumed to follow episode order.
    /// </summary>
    static StoryMenuItem Item(int id) => Menu().PageRootT.GetChild(id - 1).GetComponent<StoryMenuItem>();
    static bool Locked(int id) => Item(id).transform.Find("Lock").gameObject.activeSelf;
    /// <summary>
    /// Returns "" while the notice object is hidden, so a test can compare with "" to check the
    /// notice has gone.
    /// </summary>
    static string Notice() => Menu().NotEnoughCoinNotifObj.activeSelf ? Menu().NotEnoughCoinNotifObj.transform.Find("Text").GetComponent<Text>().text : "";
    static string Subtitle() => InGameUIManager.Instance.StorySubtitleText.text;
    /// <summary>
    /// Characters is indexed by the Story.Character value cast to int, and only the world x is
    /// read.
    /// </summary>
    static float X(Story s, Story.Character c) => s.Characters[(int)c].transform.position.x;
    static Vector3 Cam => MainCameraScript.Instance.transform.position;
    /// <summary>
    /// The chat pointer collider sits under Villager1; the dialogue tests switch its enabled flag
    /// to show and hide it.
    /// </summary>
    static PolygonCollider2D Pointer(Story s) => s.Characters[(int)Villager1].transform.Find("chat_pointer").GetComponent<PolygonCollider2D>();
    /// <summary>
    /// Keeps the posted events in the order they were posted, so tests can compare exact sequences,
    /// not just membership.
    /// </summary>
    static List<string> Sounds(string prefix) => AkSoundEngine.PostedEvents.Where(e => e.StartsWith(prefix)).ToList();

    // What StoryScreen.StartStory does once the player picks an episode.
    static Story Start(int id)
    {
        // The menu is hidden first, then the episode is chosen, then the game starts, and one 0.1
        // s run lets the first scene begin before ActiveStory is returned.
        InGameUIManager.Instance.TurnStoryScreen(false);
        StoryManager.Instance.ChooseStory(id);
        GameManager.Instance.StartStory();
        GameScene.Run(0.1f);
        return StoryManager.Instance.ActiveStory;
    }

    /// <summary>
    /// Presses at (500, 300), moves by dx in one 0.05 s step and releases, then runs 0.6 s so the
    /// page can settle. The tests show that -100 turns one page forward, +100 turns one back, and
    /// -50 or -20 leaves the page unchanged.
    /// </summary>
    static void Drag(float dx)
    {
        Input.SetMousePosition(new Vector3(500f, 300f, 0f));
        Input.SetMouseButton(0, true);
        GameScene.Run(0.05f);
        Input.SetMousePosition(new Vector3(500f + dx, 300f, 0f));
        GameScene.Run(0.05f);
        Input.SetMouseButton(0, false);
        GameScene.Run(0.6f);
    }

    /// <summary>
    /// One hide and show, each held for 0.1 s; in the dialogue tests each such cycle brings on
    /// exactly one more dialogue line.
    /// </summary>
    static void Blink(PolygonCollider2D pointer)
    {
        pointer.enabled = false;
        GameScene.Run(0.1f);
        pointer.enabled = true;
        GameScene.Run(0.1f);
    }

    // The hero reaches the TouchStopper; frames run until the hero stands.
    static void ReachLevelEnd(GameScene scene)
    {
        // After the contact, ticks at 60 frames a second for at most 600 frames (10 s) until the
        // hero stops, then checks that the hero ended beyond the camera's MaxX.
        GameScene.Trigger(scene.TouchStopper.transform, scene.Hero);
        for (int i = 0; i < 600 && scene.Hero.IsRunning; i++)
            EngineLoop.Tick(1f / 60f);
        Assert.True(scene.Hero.transform.position.x > MainCameraScript.Instance.MaxX);
    }

    static void AssertPage(int page)
    {
        // Page n puts the root at -400·n to three decimals, which matches the 400-unit item
        // spacing (page 1 gives -400). Exactly one of the five dots, the current page's, is white.
        Assert.Equal(-400f * page, Menu().PageRootT.localPosition.x, 3);
        for (int i = 0; i < 5; i++)
            Assert.Equal(i == page, Menu().PageDotImageList[i].color == Color.white);
    }

    /// <summary>
    /// Null slots are skipped. Every other character must be active exactly when it is listed, so
    /// an empty cast asserts that all are off. The failure message names the character.
    /// </summary>
    static void AssertCast(Story s, params Story.Character[] cast)
    {
        for (int i = 0; i < s.Characters.Length; i++)
            if (s.Characters[i] != null)
                Assert.True(s.Characters[i].activeSelf == cast.Contains((Story.Character)i), (Story.Character)i + " on/off");
    }

    [Fact]
    public void StoryMenu_DisplayLaysItemsSideBySideAndDragsTurnPages()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Assert.True(Menu().gameObject.activeSelf);
        for (int i = 0; i < 5; i++)
            Assert.Equal(new Vector3(400f * i, -31f, 0f), Menu().StoryItemList[i].transform.localPosition);
        AssertPage(0);
        Drag(-100f);
        AssertPage(1);
        Drag(-50f);
        AssertPage(1);
        Drag(100f);
        AssertPage(0);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryMenu_PagesStayBetweenZeroAndFour()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // A rightward drag on page 0 keeps page 0, and five leftward drags stop at page 4 instead
        // of passing it.
        Drag(100f);
        AssertPage(0);
        for (int i = 0; i < 5; i++)
            Drag(-100f);
        AssertPage(4);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryMenu_LockedStoryAsksForUnlockAndUnlockNeedsCoinsAndIsKept()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // Episode 1 starts locked: selecting it shows the notice and starts nothing, and the
        // notice is gone after 1.1 s.
        Item(1).Select();
        Assert.Equal("Unlock to play", Notice());
        Assert.Null(StoryManager.Instance.ActiveStory);
        GameScene.Run(1.1f);
        Assert.Equal("", Notice());
        GameDataManager.Instance.TotalCoins = 99;
        // With 99 coins the episode 2 unlock fails, the balance stays at 99 and the lock stays
        // shown, while episode 1 unlocks with the same balance.
        Item(2).TryUnlock();
        Assert.Equal("Not enough coins", Notice());
        Assert.True(Locked(2));
        Assert.Equal(99, GameDataManager.Instance.TotalCoins);
        Item(1).TryUnlock();
        Assert.False(Locked(1));
        // A reset and rebuild checks that unlocks persist: episode 1 stays open and episode 2
        // stays locked.
        EngineLoop.Reset(); // the game starts again
        GameScene.Build();
        GameScene.Run(0.1f);
        Assert.False(Locked(1));
        Assert.True(Locked(2));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryMenu_UnlockAtExactPriceSpendsTheCoins()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        GameDataManager.Instance.TotalCoins = 300;
        // Worked balance: 300 coins minus 100 for episode 2 leaves 200, which pays for episode 3
        // exactly and leaves 0. Paying at the exact price shows no notice.
        Item(2).TryUnlock();
        Assert.Equal(200, GameDataManager.Instance.TotalCoins);
        Item(3).TryUnlock();
        Assert.False(Locked(3));
        Assert.Equal(0, GameDataManager.Instance.TotalCoins);
        Assert.Equal("", Notice());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryMenu_SelectingAnUnlockedStoryStartsIt()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Item(1).TryUnlock();
        // Selecting closes the menu, makes Stories[0] the active story while Stories[1] stays
        // inactive, and the "energy" pref reads 4 afterwards.
        Item(1).Select();
        Assert.False(Menu().gameObject.activeSelf);
        Assert.Same(scene.Stories[0], StoryManager.Instance.ActiveStory);
        Assert.False(scene.Stories[1].gameObject.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("energy"));
        GameScene.Run(0.1f);
        AssertCast(scene.Stories[0], Villager1, Villager2, Elephant);
        Assert.Contains("St0ry1_1", AkSoundEngine.PostedEvents);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryMenu_PressOffPageAfterDragOrWithoutEnergyStartsNothing()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        GameDataManager.Instance.TotalCoins = 100;
        Item(1).TryUnlock();
        Item(2).TryUnlock();
        Item(2).Select(); // page 0 shows story 1
        Drag(-20f);
        // After a 20-unit drag, which does not turn the page, the next release is used up by
        // ending the drag, so no episode starts.
        Item(1).Select(); // the release ends a drag
        Assert.Null(StoryManager.Instance.ActiveStory);
        // A press and release without movement clears the drag. The five SpendEnergyForRun calls
        // then leave no energy, so selecting opens EnergyRegain and keeps the menu up with the
        // whole cast off.
        Drag(0f);
        for (int i = 0; i < 5; i++)
            GameDataManager.Instance.SpendEnergyForRun();
        Item(1).Select();
        GameScene.Run(0.1f);
        Assert.True(Menu().gameObject.activeSelf);
        Assert.True(InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.EnergyRegain).activeSelf);
        Assert.False(scene.Stories[0].IsRunning);
        AssertCast(scene.Stories[0]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StorySounds_StaySilentWithTheSoundOff()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // With IsSoundOn false, launching an episode posts no event with the St0ry prefix.
        GameDataManager.Instance.IsSoundOn = false;
        Start(1);
        Assert.Empty(Sounds("St0ry"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryManager_ChooseStoryActivatesOnlyThatEpisodeAndSkipReachesIt()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(3);
        // Id 3 activates only Stories[2], because the ids are 1-based.
        for (int i = 0; i < 5; i++)
            Assert.Equal(i == 2, scene.Stories[i].gameObject.activeSelf);
        Assert.Same(scene.Stories[2], story);
        // A skip during the opening turns the cast off and hands over to the run. Once the story
        // is over, a second skip returns to the menu.
        StoryManager.Instance.SkipStory();
        GameScene.Run(0.1f);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        ReachLevelEnd(scene);
        Assert.True(story.IsStoryOver);
        StoryManager.Instance.SkipStory();
        GameScene.Run(0.1f);
        Assert.True(Menu().gameObject.activeSelf);
        AssertCast(story);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryManager_SubtitlesShowAtLeastTwoSecondsAndLastIsCleared()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(3);
        GameScene.Run(0.3f);
        // Subtitles wait for the pointer. Timeline from here: first line at +0.1 s, still shown at
        // +1.9 s, replaced at +2.1 s, second line still shown at +3.9 s, cleared at +4.2 s. Each
        // line stays at least 2 s and the last one is cleared.
        Pointer(story).enabled = true;
        GameScene.Run(0.1f);
        Assert.Equal("Villager: The road is closed.", Subtitle());
        Assert.Equal(new[] { "St0ry3_1" }, Sounds("St0ry"));
        GameScene.Run(1.8f); // a 1.5 s line stays 2 s
        Assert.Equal("Villager: The road is closed.", Subtitle());
        GameScene.Run(0.2f);
        Assert.Equal("Villager: Turn back, Shambhu!", Subtitle());
        GameScene.Run(1.8f);
        Assert.Equal("Villager: Turn back, Shambhu!", Subtitle());
        GameScene.Run(0.3f);
        Assert.Equal("", Subtitle());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryCharDialogue_LinesAdvanceAsThePointerShowsAndHides()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(3);
        PolygonCollider2D pointer = Pointer(story);
        // While the pointer stays shown, the dialogue stops at the second line; one hide and show
        // then brings the third line and its sound.
        pointer.enabled = true;
        GameScene.Run(3f); // the pointer stays shown: no next line
        Assert.Equal("Villager: Turn back, Shambhu!", Subtitle());
        Blink(pointer);
        Assert.Equal("Villager: Something moves in the grass.", Subtitle());
        Assert.Equal(new[] { "St0ry3_1", "St0ry3_2" }, Sounds("St0ry"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoryCharDialogue_EndLinesPlayAfterTheStoryAndTheStoryHearsThem()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(4);
        GameScene.Run(1f);
        ReachLevelEnd(scene);
        GameScene.Run(0.2f);
        Assert.Equal(13.7f, Cam.y, 3);
        // Appends a second subtitle to EndDialogueList[0] at run time so that the line has two
        // parts; the blink below hides the pointer before the second part appears.
        Dialogue line = story.Characters[(int)Villager1].GetComponent<StoryCharDialogueController>().EndDialogueList[0];
        line.StringsList.Add("Villager: The forest is safe.");
        line.DurationList.Add(1.5f);
        Pointer(story).enabled = true;
        GameScene.Run(0.1f);
        Assert.Equal("Villager: Well done, Shambhu.", Subtitle());
        Assert.Equal(new[] { "St0ry4_1" }, Sounds("St0ry"));
        Blink(Pointer(story)); // the pointer hides before the line's second subtitle
        GameScene.Run(3f); // Story4 heard line 0: the camera comes down
        Assert.True(Cam.y < 12.5f);
        // Skipping in the middle of the line clears the subtitle and puts the camera back at y 5.
        StoryManager.Instance.SkipStory(); // in the middle of the line
        GameScene.Run(0.1f);
        Assert.True(Menu().gameObject.activeSelf);
        Assert.Equal(("", 5f), (Subtitle(), Cam.y));
        // A replay in the same scene starts with the camera at 5 and plays the end dialogue again
        // from its first line.
        story = Start(4); // played again in the same scene
        GameScene.Run(1f);
        Assert.Equal(5f, Cam.y);
        ReachLevelEnd(scene);
        GameScene.Run(0.3f);
        Pointer(story).enabled = true;
        GameScene.Run(0.1f);
        Assert.Equal("Villager: Well done, Shambhu.", Subtitle());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story1_PlaysTwoScenesThenHandsOverToTheRun()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(1);
        // The opening scene puts the elephant and the camera at x -57.7; after 1.7 s the second
        // scene moves both to -376.5 with Shanti.
        AssertCast(story, Villager1, Villager2, Elephant);
        Assert.Equal(-57.7f, X(story, Elephant), 3);
        Assert.Equal(-57.7f, Cam.x, 3);
        Assert.Contains("St0ry1_1", AkSoundEngine.PostedEvents);
        GameScene.Run(1.7f);
        AssertCast(story, Villager1, Villager2, Shambhu, Shanti);
        Assert.Equal(-376.5f, X(story, Shanti), 3);
        Assert.Equal(-376.5f, Cam.x, 3);
        // 1.2 s later the cast is off, the level 1 run has started, terrain exists and the camera
        // leads the hero by 20 to 25 units.
        GameScene.Run(1.2f);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        Assert.Equal(1, scene.Hero.HeroLevelId);
        Assert.True(LevelXmlGenerator.Instance.TerrainRootT.childCount > 0);
        Assert.InRange(Cam.x - scene.Hero.transform.position.x, 20f, 25f);
        float heroX = scene.Hero.transform.position.x;
        story.NotifySceneOver(); // paused for the run: no scene follows
        GameScene.Run(0.5f);
        AssertCast(story);
        // 7 to 8 units in 0.5 s shows the run keeps going after the notice, at about 14 to 16
        // units a second.
        Assert.InRange(scene.Hero.transform.position.x - heroX, 7f, 8f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story1_LevelEndWaitsForTheHeroThenPlaysScenesThreeAndFourAndCompletes()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(1);
        GameScene.Run(3f);
        // Adds 5 coins during the run so the last check can confirm that completion moves the
        // collected count into TotalCoins.
        GameManager.Instance.UpdateCoinCollectCount(5);
        int coins = GameDataManager.Instance.CollectedCoinCount;
        ReachLevelEnd(scene);
        Assert.True(story.IsStoryOver);
        AssertCast(story, Shambhu, Elephant);
        // At the level end the third scene places Shambhu at -335 and the elephant at -361; it
        // keeps playing until it is notified.
        Assert.Equal(-335f, X(story, Shambhu), 3);
        Assert.Equal(-361f, X(story, Elephant), 3);
        GameScene.Run(2f); // scene 3 loops on
        AssertCast(story, Shambhu, Elephant);
        Assert.True(X(story, Shambhu) > -310f);
        story.NotifySceneOver();
        story.NotifySceneOver(); // a second notice in the wait is ignored
        GameScene.Run(0.5f);
        // After the notice the Bag appears at Shambhu's x, and 1.5 s later it is at the elephant's
        // x, as the episode completes.
        AssertCast(story, Shambhu, Elephant, Bag);
        Assert.Equal(X(story, Bag), X(story, Shambhu));
        GameScene.Run(1.5f);
        Assert.Equal(X(story, Bag), X(story, Elephant));
        Assert.True(Menu().gameObject.activeSelf);
        AssertCast(story);
        Assert.Equal(coins, GameDataManager.Instance.TotalCoins);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story2_HandsOverAfterSceneOneDeploysTheGhostAndEndsPastTheView()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story2 story = (Story2)Start(2);
        // The opening shows the car at -47.7 with the ghost hidden, and it hands over after 1.5 s.
        AssertCast(story, Villager1, Villager2, Shambhu, Car, Lightning);
        Assert.Equal(-47.7f, X(story, Car), 3);
        Assert.False(story.GhostCharacter.gameObject.activeSelf);
        GameScene.Run(1.5f);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        // An object named Ghost_activator that touches the hero places the ghost exactly at the
        // object's position, and the ghost then moves left.
        GameObject activator = new GameObject("Ghost_activator");
        Vector3 pos = scene.Hero.transform.position + new Vector3(30f, 0f, 0f);
        activator.transform.position = pos;
        GameScene.Trigger(scene.Hero, activator.AddComponent<BoxCollider2D>());
        Assert.True(story.GhostCharacter.gameObject.activeSelf);
        Assert.Equal(pos, story.GhostCharacter.transform.position);
        GameScene.Run(0.5f);
        Assert.True(story.GhostCharacter.transform.position.x < pos.x);
        GameManager.Instance.UpdateCoinCollectCount(3);
        ReachLevelEnd(scene);
        GameScene.Run(0.1f);
        Assert.True(story.IsStoryOver && Menu().gameObject.activeSelf);
        // The 3 coins collected in the run become the total at completion. The ghost is hidden at
        // the end and stays hidden in the replay's opening.
        Assert.Equal(3, GameDataManager.Instance.TotalCoins);
        Assert.False(story.GhostCharacter.gameObject.activeSelf);
        Start(2); // the replay's opening scene has no ghost
        Assert.False(story.GhostCharacter.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story3_HandsOverEightSecondsAfterItsFifthDialogueAndEndsWhenShambhu2Finishes()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(3);
        AssertCast(story, Villager1, Shambhu, Shanti, Car, Rhino);
        // The rhino starts at -297.7, and within 2 s the car moves left past -75 with the camera
        // still left of it.
        Assert.Equal(-297.7f, X(story, Rhino), 2);
        GameScene.Run(2f);
        Assert.True(X(story, Car) < -75f);
        Assert.True(Cam.x < X(story, Car));
        for (int i = 0; i < 5; i++)
            Blink(Pointer(story)); // the scene's five dialogues
        Assert.Equal("Villager: Run!", Subtitle());
        float carX = X(story, Car), rhinoX = X(story, Rhino);
        // From the fifth line, car and rhino hold still for 4.3 s and the rhino moves by 4.6 s.
        // The hero is still stopped at 7.6 s and running at 8.0 s, which is the eight-second
        // handover.
        GameScene.Run(4.3f);
        Assert.Equal(carX, X(story, Car));
        Assert.Equal(rhinoX, X(story, Rhino));
        GameScene.Run(0.3f);
        Assert.True(X(story, Rhino) > rhinoX);
        GameScene.Run(3f);
        Assert.False(scene.Hero.IsRunning);
        GameScene.Run(0.4f);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        ReachLevelEnd(scene);
        AssertCast(story, Shambhu, Rhino);
        // At the level end only Shambhu and the rhino are shown. The notice adds Shambhu2 and Mud
        // at Shambhu's x, and the menu returns 1.2 s later.
        story.NotifySceneOver();
        GameScene.Run(0.5f);
        AssertCast(story, Shambhu, Rhino, Shambhu2, Mud);
        Assert.Equal(X(story, Shambhu), X(story, Shambhu2));
        Assert.Equal(X(story, Shambhu), X(story, Mud));
        GameScene.Run(1.2f);
        Assert.True(Menu().gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story4_HandsOverWhenTheElephantFinishesAndCompletesThreeSecondsAfterTree2()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story story = Start(4);
        AssertCast(story, Shambhu, Villager1, Villager2, Elephant);
        // The elephant starts at -47.7 and the run takes over after 1 s.
        Assert.Equal(-47.7f, X(story, Elephant), 3);
        GameScene.Run(1f);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        ReachLevelEnd(scene);
        // The level end brings back the opening cast plus Tree2. Within 0.8 s the camera rises to
        // y 13.7 and the elephant sound is posted.
        AssertCast(story, Shambhu, Villager1, Villager2, Elephant, Tree2);
        GameScene.Run(0.8f);
        Assert.Equal(13.7f, Cam.y, 3);
        Assert.Contains("ep4_elephantscreaming", AkSoundEngine.PostedEvents);
        GameScene.Run(3f);
        // The menu is still hidden 3.8 s after the level end and shown by 4.2 s, which places
        // completion three seconds after Tree2.
        Assert.False(Menu().gameObject.activeSelf);
        GameScene.Run(0.4f);
        Assert.True(Menu().gameObject.activeSelf);
        AssertCast(story);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Story5_DrivesTwoHundredUnitsHandsOverOnTheTigerAndCompletesTenSecondsIntoTheClosing()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Story5 story = (Story5)Start(5);
        // The landing terrain is hidden at first. After 6.4 s the car is between -215 and -203
        // with the camera 4 to 10 units ahead of it.
        AssertCast(story, Shambhu, Car, CarDoor, Tiger);
        Assert.False(story.LandingTerrain.activeSelf);
        GameScene.Run(6.4f);
        Assert.InRange(X(story, Car), -215f, -203f);
        Assert.InRange(Cam.x - X(story, Car), 4f, 10f);
        GameScene.Run(0.5f);
        // By 6.9 s the car has stopped between -203 and -202 with the tiger on its x. At 7.9 s the
        // scream is posted and the run takes over.
        Assert.InRange(X(story, Car), -203f, -202f);
        Assert.Equal(X(story, Car), X(story, Tiger));
        AssertCast(story, Shambhu, Car, CarDoor, Tiger);
        GameScene.Run(1f);
        Assert.Contains("Shambu_Screaming_3", AkSoundEngine.PostedEvents);
        AssertCast(story);
        Assert.True(scene.Hero.IsRunning);
        ReachLevelEnd(scene);
        // The closing shows Shambhu, the tiger and Tree1 and turns the landing terrain on.
        AssertCast(story, Shambhu, Tiger, Tree1);
        Assert.True(story.LandingTerrain.activeSelf);
        GameScene.Run(5f); // set on the cast at -89, then panned 15
        Assert.Equal(-74f, Cam.x, 2);
        GameScene.Run(4.8f);
        // The menu is hidden at 9.8 s into the closing and shown by 10.2 s, and completion hides
        // the landing terrain again.
        Assert.False(Menu().gameObject.activeSelf);
        GameScene.Run(0.4f);
        Assert.True(Menu().gameObject.activeSelf);
        Assert.False(story.LandingTerrain.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
