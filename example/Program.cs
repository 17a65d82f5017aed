/*
 * Plays one episode from the command line and reports it. Main builds a fresh scene, pays for the
 * chosen episode through the story menu and selects it, then steps the engine one 1/60 s frame at
 * a time for at most 120 simulated seconds. Each frame it compares what is visible now (the cast
 * on stage, the subtitle, coin counts, mission notices, tutorial lessons) with the frame before
 * and prints only the changes. It also acts as the player and as the physics engine. Clock, Scene
 * and Touching are static state that Main resets before it starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The start: does Unity's part. It builds the scene, plays episode N (the first argument, 1 when
/// none is given) as a returning player would (the story menu, the cut-scenes with their subtitles,
/// the level with its coins, enemies and tutorials, the end), delivers the physics messages as the
/// hero meets things, and prints what the game did.
/// </summary>
public static class Program
{
    static GameScene Scene;
    /// <summary>
    /// Keys of hero/other collider pairs that overlapped on the previous frame, so that only a new
    /// overlap sends messages.
    /// </summary>
    static HashSet<string> Touching = new HashSet<string>();
    /// <summary>
    /// Simulated seconds, advanced only by Tick at 1/60 s per frame.
    /// </summary>
    static float Clock;

    public static int Main(string[] args)
    {
        // int.Parse throws on text that is not a number. The value is used as a child index minus
        // one, so only 1 to 5 match a story item that was built.
        int episode = args.Length > 0 ? int.Parse(args[0]) : 1;
        Debug.Quiet = true;
        Clock = 0f;
        Touching.Clear();
        Scene = GameScene.NewGame();
        StoryScreen storyScreen = InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.StoryScreen).GetComponent<StoryScreen>();
        StoryMenuItem item = storyScreen.PageRootT.GetChild(episode - 1).GetComponent<StoryMenuItem>();
        // A returning player: the saved coins pay for the episode.
        GameDataManager.Instance.TotalCoins = item.CoinsToUnlock;
        Tick(0.5f);
        Print("Story menu open with " + storyScreen.StoryItemList.Count + " episodes; coins: " + GameDataManager.Instance.TotalCoins);

        // After unlocking, the menu turns one page per earlier episode, so episode 3 takes two
        // GotoNextPage calls, each followed by 30 frames.
        item.TryUnlock();
        for (int page = 1; page < episode; page++)
        {
            storyScreen.GotoNextPage();
            Tick(0.5f);
        }
        Print("Episode " + episode + " unlocked for " + item.CoinsToUnlock + " coins; the player selects it on page " + episode);
        item.Select();

        Story story = StoryManager.Instance.ActiveStory;
        // These locals hold last frame's values, so each check below prints only on a change.
        string cast = "";
        bool wasRunning = false;
        bool menuShown = false;
        int coins = 0;
        int activeCoins = 0;
        Tutorial.ID tutorial = Tutorial.ID.Invalid;
        float tutorialStart = 0f;
        bool playerActed = false;
        // Stays -1 until the closing scene is first seen. It is set to float.MaxValue after the
        // skip, so Clock - closingStart can never exceed 3 again.
        float closingStart = -1f;
        string notice = "";
        string subtitle = "";

        // At 60 frames a second the 120 s limit is 7200 frames at most.
        while (Clock < 120f && !menuShown)
        {
            Tick(1f / 60f);
            Hero hero = Scene.Hero;

            // The names of the active characters, joined. An empty cast is not printed, but it
            // still replaces the previous one.
            string nowCast = string.Join(", ", story.Characters.Where(c => c != null && c.activeSelf).Select(c => c.name));
            if (nowCast != cast && nowCast != "")
            {
                Print("Scene: " + nowCast + " on stage" + (story.IsStoryOver ? " (closing scene)" : ""));
                if (story.IsStoryOver && closingStart < 0f)
                    closingStart = Clock;
            }
            cast = nowCast;

            // The characters' animations show their chat pointers 4 s of every 5 s.
            foreach (PolygonCollider2D pointer in UnityEngine.Object.FindObjectsOfType<PolygonCollider2D>().Where(p => p.name == "chat_pointer"))
                pointer.enabled = Clock % 5f < 4f;

            string nowSubtitle = InGameUIManager.Instance.StorySubtitleText.text;
            if (nowSubtitle != subtitle && nowSubtitle != "")
                Print("Subtitle: \"" + nowSubtitle + "\"");
            subtitle = nowSubtitle;

            // This holds only on the first frame the hero runs while the stopper is still parked
            // below x -999. Moving the stopper inside this block keeps it from firing again. A
            // soldier is placed 15 units before each enemy, and the stopper 5 units before
            // LevelPositionOffset.x at height 3.
            if (hero.IsRunning && !wasRunning && Scene.TouchStopper.transform.position.x < -999f)
            {
                PrintLevel();
                // A soldier with a golden shield waits before each enemy.
                foreach (Transform enemy in LevelXmlGenerator.Instance.EnemiesRootT)
                    AddSoldier(enemy.position.x - 15f);
                // The end of the level, where the story's end is triggered.
                Scene.TouchStopper.transform.position = new Vector3(LevelXmlGenerator.Instance.LevelPositionOffset.x - 5f, 3f, 0f);
            }
            wasRunning = hero.IsRunning;

            // Contacts are checked after the frame's tick, so they use this frame's positions.
            DeliverHeroContacts();

            // Counts only active coins. A rise is reported as a newly laid-out group, and a fall
            // from collecting is not reported.
            int nowActiveCoins = UnityEngine.Object.FindObjectsOfType<Coin>().Length;
            if (nowActiveCoins > activeCoins)
                Print("A coin group is laid out: " + (nowActiveCoins - activeCoins) + " coins");
            activeCoins = nowActiveCoins;

            if (GameDataManager.Instance.CollectedCoinCount > coins)
                Print("Coin collected at x " + hero.transform.position.x.ToString("0") + "; this run: " + GameDataManager.Instance.CollectedCoinCount);
            coins = GameDataManager.Instance.CollectedCoinCount;

            MissionNotification notif = UnityEngine.Object.FindObjectOfType<MissionNotification>();
            string nowNotice = notif != null ? notif.MsgText.text : "";
            if (nowNotice != notice && nowNotice != "")
                Print("Mission notice: \"" + nowNotice + "\" completed");
            notice = nowNotice;

            // A change to a valid lesson restarts the one-second wait and clears playerActed.
            if (Tutorial.Instance.ActiveTutorialID != tutorial && Tutorial.Instance.ActiveTutorialID != Tutorial.ID.Invalid)
            {
                Print("Tutorial lesson " + Tutorial.Instance.ActiveTutorialID + " plays; time scale " + Time.timeScale);
                tutorialStart = Clock;
                playerActed = false;
            }
            tutorial = Tutorial.Instance.ActiveTutorialID;
            // A second later the player does what the lesson shows (a group's later steps end alone).
            if (tutorial != Tutorial.ID.Invalid && !playerActed && Clock - tutorialStart > 1f)
            {
                Print("The player does what " + tutorial + " shows");
                playerActed = true;
                // ActiveTutorialID is read again right after the completion. If the group's next
                // step has already begun, tutorial equals it on the next frame, so it is neither
                // announced nor acted on, and it ends by itself.
                Tutorial.Instance.NotifyTutorialCompletion(tutorial);
                tutorial = Tutorial.Instance.ActiveTutorialID;
            }

            // A closing scene that loops (a chase) runs on; the player skips to the end.
            if (closingStart >= 0f && Clock - closingStart > 3f
                && story.Characters.Any(c => c != null && c.activeSelf && c.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Loop))
            {
                Print("The player skips the rest of the closing scene");
                StoryManager.Instance.SkipStory();
                closingStart = float.MaxValue;
            }

            // Finished only when the story is over and the story menu is active again.
            menuShown = story.IsStoryOver && storyScreen.gameObject.activeSelf;
        }

        Print("Story complete: " + (menuShown ? "the story menu shows again" : "not reached"));
        Print("Coins banked: " + GameDataManager.Instance.TotalCoins + " (" + GameDataManager.Instance.CollectedCoinCount + " left in the run)");
        Print("Script errors: " + EngineLoop.Exceptions.Count);
        // The exit code is 0 only when the menu came back and no script raised an exception.
        return menuShown && EngineLoop.Exceptions.Count == 0 ? 0 : 1;
    }

    /// <summary>
    /// The soldier is a trigger whose BoxCollider2D keeps its default size, which Extents halves.
    /// It has NShield and GShield children and sits at height 3, outside the scene root.
    /// </summary>
    static void AddSoldier(float x)
    {
        GameObject soldier = new GameObject("Soldier");
        soldier.transform.position = new Vector3(x, 3f, 0f);
        new GameObject("NShield").transform.parent = soldier.transform;
        new GameObject("GShield").transform.parent = soldier.transform;
        soldier.AddComponent<BoxCollider2D>().isTrigger = true;
        soldier.AddComponent<Soldier>().SetGoldenShield(true);
    }

    static void Tick(float seconds)
    {
        // Always at least one frame. 1/60 s gives 1 frame and 0.5 s gives 30. Clock sums 1/60 per
        // frame, so it picks up float rounding over long runs.
        int frames = Math.Max(1, (int)Math.Round(seconds * 60f));
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Tick(1f / 60f);
            Clock += 1f / 60f;
        }
    }

    static void Print(string line)
    {
        // The clock is printed six wide with two decimals, so 3.5 s appears as "[  3.50s]".
        Console.WriteLine(string.Format("[{0,6:0.00}s] {1}", Clock, line));
    }

    static void PrintLevel()
    {
        LevelXmlGenerator level = LevelXmlGenerator.Instance;
        // Reads the first terrain child as the TerrainSection and reports the counts under each of
        // the level generator's roots.
        TerrainSection section = level.TerrainRootT.GetChild(0).GetComponent<TerrainSection>();
        Print("The story hands over to level " + Scene.Hero.HeroLevelId + "; the hero runs");
        Print("  terrain: " + level.TerrainRootT.childCount + " section from x " + section.LeftLimitX + " to " + section.RightLimitX
            + ", " + section.ControlPointsRoot.transform.childCount + " control points, "
            + section.GrassSegmentsRoot.transform.childCount + " grass and " + section.TerrainSegmentsRoot.transform.childCount + " ground segments");
        Print("  " + level.CoinRegionRootT.childCount + " coin groups, " + level.DecoratorRootT.childCount + " decorations, "
            + level.EnemiesRootT.childCount + " enemies (" + level.EnemiesRootT.Cast<Transform>().Count(t => t.GetComponent<Enemy>().CanFly) + " can fly), "
            + level.TutorialPackagesRoot.transform.childCount + " tutorial packages and groups");
    }

    /// <summary>
    /// The physics engine's part: OnTriggerEnter2D both ways when the hero (or its shield) starts to
    /// overlap another collider.
    /// </summary>
    static void DeliverHeroContacts()
    {
        // Collects the colliders on the hero and its shield, then checks each of them against
        // every other collider in the scene.
        Collider2D[] heroColliders = Scene.Hero.GetComponentsInChildren<Collider2D>();
        HashSet<string> nowTouching = new HashSet<string>();
        foreach (Collider2D other in UnityEngine.Object.FindObjectsOfType<Collider2D>())
        {
            // Skips disabled colliders, the hero's own, edge colliders and polygon colliders,
            // which include the chat pointers.
            if (!other.enabled || heroColliders.Contains(other) || other is EdgeCollider2D || other is PolygonCollider2D)
                continue;
            foreach (Collider2D mine in heroColliders)
            {
                // The pair is keyed by both instance IDs, so the hero and the shield each track
                // their own contact with the same object.
                string key = mine.GetInstanceID() + "/" + other.GetInstanceID();
                if (!Overlap(mine, other))
                    continue;
                nowTouching.Add(key);
                // A pair that keeps overlapping stays in nowTouching without firing again. Once it
                // separates its key drops out, so the next overlap fires anew.
                if (Touching.Contains(key))
                    continue;
                if (other.GetComponent<Enemy>() != null && mine.tag == "Shield")
                    Print("The golden shield hits an enemy");
                if (other.GetComponent<Soldier>() != null && mine.tag == "Player")
                    Print("The soldier hands the hero a golden shield");
                if (other.GetComponent<HeroStopPoint>() != null)
                    Print("The hero stops at the stop point");
                if (other.GetComponent<TouchStopper>() != null)
                    Print("The hero reaches the end of the level; the camera stops");
                // OnTriggerEnter2D is sent both ways: first to the other object, then to the
                // hero's collider.
                GameScene.Trigger(other, mine);
                GameScene.Trigger(mine, other);
            }
        }
        Touching = nowTouching;
    }

    /// <summary>
    /// An axis-aligned box test between transform positions that ignores collider offsets and
    /// rotation. The hero's box (half 1, 3) meets a radius-1 enemy when |dx| &lt; 2 and |dy| &lt;
    /// 4, and the radius-2 shield meets it when |dx| &lt; 3. Edges that only touch do not count.
    /// </summary>
    static bool Overlap(Collider2D a, Collider2D b)
    {
        Vector2 ea = Extents(a);
        Vector2 eb = Extents(b);
        Vector3 d = a.transform.position - b.transform.position;
        return Mathf.Abs(d.x) < ea.x + eb.x && Mathf.Abs(d.y) < ea.y + eb.y;
    }

    static Vector2 Extents(Collider2D c)
    {
        // A circle uses its radius on both axes, a box half its size, and any other collider 0.5.
        if (c is CircleCollider2D)
            return Vector2.one * ((CircleCollider2D)c).radius;
        if (c is BoxCollider2D)
            return ((BoxCollider2D)c).size / 2f;
        return Vector2.one * 0.5f;
    }
}
