/*
 * Assembles the whole playable scene in code under one root that stays inactive until the last
 * step. Build creates the camera, hero, managers, terrain and level roots and a parked touch
 * stopper. It then hands each manager to BuildPools, BuildTutorial, BuildScreens or BuildStories,
 * which fill that manager's lists with inactive templates or children. Trigger and Collide send
 * the physics messages by name in place of a physics engine, and Run advances the engine loop in
 * 1/60 s frames. NewGame clears the global engine, save and service state before it builds, so
 * every call starts from the same empty world.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as Unity would load it from the scene file: the managers, the
/// camera, the hero, the screens, the stories and the pools' prefabs. Everything is made under an
/// inactive root that is activated at the end, so each object wakes with its fields set.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Every object Build makes hangs under this root, so activating or destroying it reaches the
    /// whole scene at once.
    /// </summary>
    public GameObject Root;
    public Hero Hero;
    /// <summary>
    /// Starts parked at x -1000; callers move it to mark where the level ends.
    /// </summary>
    public GameObject TouchStopper;
    /// <summary>
    /// Indexed by episode ID minus one. BuildStories fills the slots in the order of its storyTypes
    /// array and later casts slots 0, 1 and 4 to Story1, Story2 and Story5, so that order must not
    /// change.
    /// </summary>
    public Story[] Stories = new Story[5];

    /// <summary>
    /// Sets localPosition only after the parent is set, so the new object sits exactly at its
    /// parent's origin wherever the parent is in the world.
    /// </summary>
    static GameObject Obj(string name, Transform parent, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// A rootless template that starts inactive, so its components stay dormant; the pools receive
    /// it as their Prefab.
    /// </summary>
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Adds a UI Text on a fresh child placed at the parent's origin.
    /// </summary>
    static Text TextObj(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Children named baseName0..count-1 with a sprite each.
    /// </summary>
    static void SpriteChildren(Transform parent, string baseName, int count)
    {
        // With count 8 and baseName "coin_sheet_" this makes coin_sheet_0 to coin_sheet_7; a count
        // of 0 or less adds nothing.
        for (int i = 0; i < count; i++)
            Obj(baseName + i, parent).AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// References between objects, such as the hero into GameManager or BasePos into TerrainMaker,
    /// can be set in any order here. Every one of them must be set before root.SetActive(true) at
    /// the end.
    /// </summary>
    public static GameScene Build()
    {
        GameScene scene = new GameScene();
        GameObject root = new GameObject("Scene");
        // Children created under this inactive root are inactive in the hierarchy even though
        // their own activeSelf is true, so the AddComponent calls below do not wake them yet.
        root.SetActive(false);
        scene.Root = root;
        Transform rootT = root.transform;

        // Camera
        GameObject cam = Obj("Main Camera", rootT, "MainCamera");
        // Orthographic size is half the visible height, so the camera shows 32 world units top to
        // bottom, centred 5 units up.
        cam.transform.position = new Vector3(0f, 5f, -10f);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 16f;
        cam.AddComponent<MainCameraScript>();

        // Hero
        GameObject heroObj = Obj("Hero", rootT, "Player");
        // The hero starts at x -60, left of the terrain base at x 0, on the z plane given by
        // HelperData.HeroZ.
        heroObj.transform.position = new Vector3(-60f, 3f, HelperData.HeroZ);
        // A 2 by 6 box; Program.Extents halves it to half-extents of (1, 3) for its overlap test.
        heroObj.AddComponent<BoxCollider2D>().size = new Vector2(2f, 6f);
        heroObj.AddComponent<Rigidbody2D>();
        scene.Hero = heroObj.AddComponent<Hero>();
        // The shield is a child tagged "Shield" with radius 2; Program tells hero contacts from
        // shield contacts by this tag.
        GameObject shield = Obj("Shield", heroObj.transform, "Shield");
        shield.AddComponent<CircleCollider2D>().radius = 2f;
        scene.Hero.ShieldObj = shield;

        // Managers
        GameObject managers = Obj("_Managers", rootT);
        managers.AddComponent<GameManager>().HeroScript = scene.Hero;
        managers.AddComponent<GameDataManager>();
        // The mission list starts with a single KillEnemy mission whose target value is 1.
        managers.AddComponent<MissionManager>().MissionList.Add(new Mission { ID = MissionID.KillEnemy, TargetValue = 1 });
        managers.AddComponent<PickUpManager>();
        managers.AddComponent<WWisePlayer>();
        managers.AddComponent<AudioFXManager>();
        managers.AddComponent<SceneController>();
        managers.AddComponent<AchievementsManager>();
        managers.AddComponent<GooglePlayServicesManager>();
        managers.AddComponent<PlayFabManager>();
        managers.AddComponent<LeaderboardController>();
        managers.AddComponent<AdManager>();
        managers.AddComponent<GenericObjectCleaner>();
        managers.AddComponent<MeshUtility>();

        // The terrain base sits 10 units below the origin, and the grass material is a new
        // PhysicsMaterial2D with default settings.
        TerrainMaker terrainMaker = Obj("_TerrainMaker", rootT).AddComponent<TerrainMaker>();
        terrainMaker.BasePosT = Obj("BasePos", rootT).transform;
        terrainMaker.BasePosT.position = new Vector3(0f, -10f, 0f);
        terrainMaker.GrassMaterial = new PhysicsMaterial2D();

        // The level's four content roots are children of _Level; Program.PrintLevel counts their
        // children to report the generated level.
        LevelXmlGenerator levelGen = Obj("_Level", rootT).AddComponent<LevelXmlGenerator>();
        levelGen.TerrainRootT = Obj("Terrain", levelGen.transform).transform;
        levelGen.CoinRegionRootT = Obj("CoinRegions", levelGen.transform).transform;
        levelGen.DecoratorRootT = Obj("Decorators", levelGen.transform).transform;
        levelGen.EnemiesRootT = Obj("Enemies", levelGen.transform).transform;
        // Unlike the other three roots, TutorialPackagesRoot is stored as a GameObject, not a
        // Transform.
        levelGen.TutorialPackagesRoot = Obj("TutorialPackages", levelGen.transform);

        // A trigger parked far left so the hero cannot reach it. Program treats x < -999 as "not
        // placed yet" and moves it to the level's end once the hero starts running.
        GameObject stopper = Obj("TouchStopper", rootT);
        stopper.AddComponent<BoxCollider2D>().isTrigger = true;
        stopper.AddComponent<TouchStopper>();
        stopper.transform.position = new Vector3(-1000f, 0f, 0f);
        scene.TouchStopper = stopper;

        GameObject background = Obj("Background", rootT);
        background.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Background");
        background.AddComponent<TextureScroller>();

        // Each builder gets the component just added to its own named child of the root, so all
        // their objects are created before activation too.
        BuildPools(Obj("_Pools", rootT).AddComponent<PoolManager>());
        BuildTutorial(Obj("_Tutorial", rootT).AddComponent<Tutorial>());
        BuildScreens(Obj("_UI", rootT).AddComponent<InGameUIManager>());
        BuildStories(scene, Obj("_StoryManager", rootT).AddComponent<StoryManager>());

        // Activating the root wakes every object made above at once, with its fields already set.
        root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Registers one ObjectPool per pool type, each with an inactive template. Decorators, enemies
    /// and fragments come from loops over arrays of PoolType values, so adding a value to one of
    /// those arrays also adds a matching template.
    /// </summary>
    static void BuildPools(PoolManager poolManager)
    {
        List<ObjectPool> pools = poolManager.PoolList;

        // A coin is a trigger circle carrying eight sprite frames as children.
        GameObject coin = Prefab("Coin", "Coin");
        coin.AddComponent<CircleCollider2D>().isTrigger = true;
        coin.AddComponent<Coin>();
        SpriteChildren(coin.transform, "coin_sheet_", 8);
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Env_Coin, Prefab = coin });

        // The min and max markers both start at the region's origin.
        GameObject region = Prefab("CoinRegion");
        Obj("min", region.transform);
        Obj("max", region.transform);
        region.AddComponent<CoinController>();
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Env_Coin_Region, Prefab = region });

        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Env_Coin_Explosion, Prefab = Effect("CoinExplosion") });
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.PFX_LS_EnemyKill, Prefab = Effect("EnemyKill") });

        foreach (ObjectPool.PoolType type in new[] { ObjectPool.PoolType.Decor_Tree0, ObjectPool.PoolType.Decor_Plant1 })
        {
            GameObject decor = Prefab(type.ToString());
            decor.AddComponent<SpriteRenderer>();
            // The decorator type comes from the pool name minus its "Decor_" prefix, so
            // Decor_Tree0 parses as Tree0. Enum.Parse throws if Decorator.Type has no member of
            // that name, so the two enums must stay in step.
            decor.AddComponent<Decorator>().DecoratorType = (Decorator.Type)Enum.Parse(typeof(Decorator.Type), type.ToString().Substring("Decor_".Length));
            pools.Add(new ObjectPool { Type = type, Prefab = decor });
        }

        foreach (ObjectPool.PoolType type in new[] { ObjectPool.PoolType.Enemy, ObjectPool.PoolType.Enemy_Cave_Fly, ObjectPool.PoolType.Enemy_Cave_Still, ObjectPool.PoolType.Enemy_Land_Still })
        {
            // Every enemy template is tagged "Enemy", has a radius-1 circle and carries its Spine
            // skeleton on a child named "Character".
            GameObject enemy = Prefab(type.ToString(), "Enemy");
            enemy.AddComponent<CircleCollider2D>().radius = 1f;
            enemy.AddComponent<Rigidbody2D>();
            Enemy e = enemy.AddComponent<Enemy>();
            e.IdleAnimation = "idle";
            e.FallAnimation = "fall";
            e.DieAnimation = "die";
            // Only Enemy_Cave_Fly and Enemy_Cave_Still count as cave enemies; Enemy and
            // Enemy_Land_Still get false.
            e.IsCaveEnemy = type == ObjectPool.PoolType.Enemy_Cave_Fly || type == ObjectPool.PoolType.Enemy_Cave_Still;
            GameObject character = Obj("Character", enemy.transform);
            character.AddComponent<SkeletonAnimation>();
            character.AddComponent<MeshRenderer>();
            pools.Add(new ObjectPool { Type = type, Prefab = enemy });
        }

        foreach (ObjectPool.PoolType type in new[] { ObjectPool.PoolType.Fragment_Crate, ObjectPool.PoolType.Fragment_Plank, ObjectPool.PoolType.Fragment_Trunk })
        {
            GameObject group = Prefab(type.ToString());
            for (int i = 0; i < 3; i++)
            {
                GameObject fragment = Obj("fragment" + i, group.transform);
                // With i running 0 to 2, the three kinematic fragments sit at local x -1, 0 and 1.
                fragment.transform.localPosition = new Vector3(i - 1f, 0f, 0f);
                fragment.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            }
            group.AddComponent<FragmentGroup>();
            pools.Add(new ObjectPool { Type = type, Prefab = group });
        }

        // The notification shows an 8 by 2 background and a TextMesh drawn with the "Font"
        // material; Program reads MsgText to report completed missions.
        GameObject notif = Prefab("MissionNotification");
        Obj("MissionBG", notif.transform).AddComponent<SpriteRenderer>().size = new Vector2(8f, 2f);
        GameObject msg = Obj("Text", notif.transform);
        msg.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Font");
        notif.AddComponent<MissionNotification>().MsgText = msg.AddComponent<TextMesh>();
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.MissionNotif, Prefab = notif });

        GameObject package = Prefab("TutorialPackage");
        package.AddComponent<BoxCollider2D>().isTrigger = true;
        TutorialPackage tp = package.AddComponent<TutorialPackage>();
        // Both marker transforms start at the package's origin.
        tp.GesturePosT = Obj("GesturePosition", package.transform).transform;
        tp.CharacterPosT = Obj("CharacterPosition", package.transform).transform;
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Tutorial_Package, Prefab = package });

        GameObject group2 = Prefab("TutorialGroup");
        group2.AddComponent<TutorialGroup>();
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Tutorial_Group, Prefab = group2 });

        // Tagged "TerrainMainSection", with L and R children. DontInitializeOnAwake is set on the
        // template so every clone carries it, and the material names are given as strings rather
        // than material references.
        GameObject section = Prefab("TerrainSection", "TerrainMainSection");
        Obj("L", section.transform);
        Obj("R", section.transform);
        TerrainSection ts = section.AddComponent<TerrainSection>();
        ts.DontInitializeOnAwake = true;
        ts.ControlPointsRoot = Obj("Control points", section.transform);
        ts.GrassSegmentsRoot = Obj("Grass segments", section.transform);
        ts.TerrainSegmentsRoot = Obj("Terrain segments", section.transform);
        ts.GrassMaterialName = "Grass";
        ts.GrassNightMaterialName = "GrassNight";
        ts.StoneMaterialName = "Stone";
        ts.DarkStoneMaterialName = "DarkStone";
        ts.StoneTileMaterialName = "StoneTile";
        ts.GrassCapMaterialName = "GrassCap";
        ts.GrassCapNightMaterialName = "GrassCapNight";
        ts.StoneCapMaterialName = "StoneCap";
        ts.DarkStoneCapMaterialName = "DarkStoneCap";
        ts.TileCapMaterialName = "TileCap";
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Terrain_Section, Prefab = section });

        // A control point is a bare inactive object tagged "terrain_node", with no components.
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.Terrain_CP, Prefab = Prefab("ControlPoint", "terrain_node") });

        // A bare trigger box with no script of its own.
        GameObject marker = Prefab("CameraTarget");
        marker.AddComponent<BoxCollider2D>().isTrigger = true;
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.CameraTarget, Prefab = marker });

        // Program prints a line when the hero's colliders overlap this trigger.
        GameObject stopPoint = Prefab("HeroStopPoint", "hero_stop_point");
        stopPoint.AddComponent<BoxCollider2D>().isTrigger = true;
        stopPoint.AddComponent<HeroStopPoint>();
        pools.Add(new ObjectPool { Type = ObjectPool.PoolType.HeroStopPoint, Prefab = stopPoint });
    }

    /// <summary>
    /// A particle template that is inactive until cloned, with CFX_AutoDestructShuriken added
    /// beside the particle system.
    /// </summary>
    static GameObject Effect(string name)
    {
        GameObject fx = Prefab(name);
        fx.AddComponent<ParticleSystem>();
        fx.AddComponent<CFX_AutoDestructShuriken>();
        return fx;
    }

    /// <summary>
    /// The hand gets four tap sprite frames. Its DottedLine is made as a sibling under parent, not
    /// as a child of the hand, so it stays active when the hand is switched off below.
    /// </summary>
    static HandGesture Hand(string name, Transform parent)
    {
        GameObject hand = Obj(name, parent);
        SpriteChildren(hand.transform, "hand_tap_", 4);
        HandGesture gesture = hand.AddComponent<HandGesture>();
        gesture.DottedLineT = Obj("DottedLine", parent).transform;
        hand.SetActive(false);
        return gesture;
    }

    /// <summary>
    /// MessagesList gets one object per Tutorial.ID value, in the order Enum.GetValues returns
    /// them, which is by underlying value.
    /// </summary>
    static void BuildTutorial(Tutorial tutorial)
    {
        Transform t = tutorial.transform;
        tutorial.HandGestureScript = Hand("Hand", t);
        tutorial.SecondaryHandGestureScript = Hand("SecondaryHand", t);
        tutorial.SecondaryTapHandGestureScript = Hand("SecondaryTapHand", t);
        tutorial.Character = Obj("TutorialCharacter", t);
        // The tutorial character is created hidden.
        tutorial.Character.SetActive(false);
        foreach (Tutorial.ID id in Enum.GetValues(typeof(Tutorial.ID)))
            tutorial.MessagesList.Add(Obj("Message_" + id, t));
    }

    /// <summary>
    /// Each call appends to PopUpScreenList, so the order of calls in BuildScreens fixes which
    /// screen each list index refers to.
    /// </summary>
    static GameObject Screen<T>(InGameUIManager ui, string name) where T : Component
    {
        GameObject screen = Obj(name, ui.transform);
        screen.AddComponent<T>();
        screen.SetActive(false);
        ui.PopUpScreenList.Add(screen);
        return screen;
    }

    /// <summary>
    /// Index 0 is the Off object and index 1 the On object.
    /// </summary>
    static GameObject[] OffOnButtons(Transform parent, string name)
    {
        return new[] { Obj(name + "Off", parent), Obj(name + "On", parent) };
    }

    static void BuildScreens(InGameUIManager ui)
    {
        // The subtitle text is a plain child of the UI, not a pop-up screen; Program polls its
        // text every frame.
        ui.StorySubtitleText = TextObj("Subtitle", ui.transform);

        // In PopUpScreenID order.
        GameObject pause = Screen<PauseScreen>(ui, "PauseScreen");
        PauseScreen ps = pause.GetComponent<PauseScreen>();
        ps.CoinCountText = TextObj("Coins", pause.transform);
        ps.RetryButtonObj = Obj("Retry", pause.transform);
        ps.ButtonRootT = Obj("Buttons", pause.transform).transform;
        ps.ShikariBanner = Obj("Banner", pause.transform);
        // The two mission lines live under Missions and are not stored on the PauseScreen.
        Transform missions = Obj("Missions", pause.transform).transform;
        TextObj("Mission0", missions);
        TextObj("Mission1", missions);

        SettingsScreen ss = Screen<SettingsScreen>(ui, "SettingsScreen").GetComponent<SettingsScreen>();
        ss.MusicButtons = OffOnButtons(ss.transform, "Music");
        ss.SoundButtons = OffOnButtons(ss.transform, "Sound");
        ss.TutorialButtons = OffOnButtons(ss.transform, "Tutorial");

        GameOverScreen gos = Screen<GameOverScreen>(ui, "GameOverScreen").GetComponent<GameOverScreen>();
        gos.DistanceText = TextObj("Distance", gos.transform);
        gos.CoinText = TextObj("Coins", gos.transform);
        gos.RetryButtonObj = Obj("Retry", gos.transform);

        ReviveScreen rs = Screen<ReviveScreen>(ui, "ReviveScreen").GetComponent<ReviveScreen>();
        rs.CoinButtonObj = Obj("CoinButton", rs.transform);
        rs.VideoButtonObj = Obj("VideoButton", rs.transform);
        rs.CoinToReviveText = TextObj("CoinToRevive", rs.transform);

        LevelUpScreen lus = Screen<LevelUpScreen>(ui, "LevelUpScreen").GetComponent<LevelUpScreen>();
        lus.RewardText = TextObj("Reward", lus.transform);

        MissionResultScreen mrs = Screen<MissionResultScreen>(ui, "MissionResultScreen").GetComponent<MissionResultScreen>();
        mrs.MissionText = TextObj("MissionText", mrs.transform);
        // Three star groups, each holding a star1 and a star2 child, are added to StarGroupLst in
        // order.
        for (int i = 0; i < 3; i++)
        {
            Transform stars = Obj("Stars" + i, mrs.transform).transform;
            Obj("star1", stars);
            Obj("star2", stars);
            mrs.StarGroupLst.Add(stars);
        }

        EnergyRegainScreen ers = Screen<EnergyRegainScreen>(ui, "EnergyRegainScreen").GetComponent<EnergyRegainScreen>();
        ers.EnergyBarFillImage = Obj("Bar", ers.transform).AddComponent<Image>();
        ers.TimeLeftText = TextObj("TimeLeft", ers.transform);

        // Screens with nothing to wire still take their place in PopUpScreenList, which keeps the
        // later screens at their positions.
        Screen<GPSScreen>(ui, "GPSScreen");

        GameObject nameEntry = Screen<NameEntryScreen>(ui, "NameEntryScreen");
        nameEntry.GetComponent<NameEntryScreen>().TextInputField = Obj("Input", nameEntry.transform).AddComponent<InputField>();

        LeaderboardScreen ls = Screen<LeaderboardScreen>(ui, "LeaderboardScreen").GetComponent<LeaderboardScreen>();
        ls.LoadingText = Obj("Loading", ls.transform);
        ls.ErrorMsgText = TextObj("Error", ls.transform).gameObject;
        ls.EntriesRoot = Obj("Entries", ls.transform);
        ls.BlueBar = new Sprite();
        ls.GreenBar = new Sprite();
        // Five leaderboard rows, each with a BG image and Name and Score texts, are added to
        // EntriesList in order.
        for (int i = 0; i < 5; i++)
        {
            GameObject row = Obj("Row" + i, ls.EntriesRoot.transform);
            Obj("BG", row.transform).AddComponent<Image>();
            TextObj("Name", row.transform);
            TextObj("Score", row.transform);
            ls.EntriesList.Add(row);
        }

        Screen<UnlockUtilitiesScreen>(ui, "UnlockUtilitiesScreen");

        GameObject storyScreen = Screen<StoryScreen>(ui, "StoryScreen");
        StoryScreen sts = storyScreen.GetComponent<StoryScreen>();
        sts.PageRootT = Obj("Pages", storyScreen.transform).transform;
        sts.NotEnoughCoinNotifObj = Obj("Notification", storyScreen.transform);
        TextObj("Text", sts.NotEnoughCoinNotifObj.transform);
        // StoryID runs from 1 to 5, matching the child order under PageRootT that Program indexes
        // as episode minus one. The unlock price is (i - 1) * 100, so episode 3 costs 200 coins
        // and episode 5 costs 400.
        for (int i = 1; i <= 5; i++)
        {
            // Created with a RectTransform from the start so that the cast below to set sizeDelta
            // holds; Obj would give a plain Transform.
            GameObject item = new GameObject("Story" + i, typeof(RectTransform));
            item.transform.parent = sts.PageRootT;
            ((RectTransform)item.transform).sizeDelta = new Vector2(400f, 300f);
            item.AddComponent<Image>();
            TextObj("CoinsToUnlockText", Obj("Lock", item.transform).transform);
            TextObj("Title", item.transform);
            TextObj("TitleShadow", item.transform);
            TextObj("DescrText", item.transform);
            StoryMenuItem menuItem = item.AddComponent<StoryMenuItem>();
            menuItem.StoryID = i;
            menuItem.HeaderText = "Episode " + i;
            menuItem.DescrText = "Shambhu's adventure " + i;
            // The first episode is free to unlock.
            menuItem.CoinsToUnlock = (i - 1) * 100;
            // The page dots sit directly under the story screen, one per episode, not under the
            // pages root.
            sts.PageDotImageList.Add(Obj("Dot" + i, storyScreen.transform).AddComponent<Image>());
        }
    }

    /// <summary>
    /// Each episode's dialogues (lines split by '|'), as its script counts on them: episode 3 hands
    /// over at the fifth dialogue spoken, and episode 4's closing line, read with the same index as
    /// the opening ones, is its speaker's first.
    /// </summary>
    static readonly string[][] OpeningDialogues =
    {
        new[] { "Villager: The elephant is loose!" },
        new[] { "Villager: A storm is coming, Shambhu." },
        new[] { "Villager: The road is closed.|Villager: Turn back, Shambhu!", "Villager: Something moves in the grass.", "Villager: A rhino!", "Villager: Nobody move.", "Villager: Run!" },
        new string[0],
        new[] { "Shambhu: Faster, the tiger is behind us!" }
    };
    /// <summary>
    /// Indexed like OpeningDialogues; only episode 4 has a closing line, and the empty arrays add
    /// no end dialogues.
    /// </summary>
    static readonly string[][] ClosingDialogues = { new string[0], new string[0], new string[0], new[] { "Villager: Well done, Shambhu." }, new string[0] };

    static Dialogue NewDialogue(string lines)
    {
        Dialogue dialogue = new Dialogue();
        foreach (string line in lines.Split('|'))
        {
            dialogue.StringsList.Add(line);
            dialogue.DurationList.Add(1.5f);
        }
        return dialogue;
    }

    /// <summary>
    /// For each episode this adds a menu StoryItem and a Story component of the matching type. It
    /// then gives the Story its characters and gives one speaker its dialogues, and afterwards
    /// wires the extras of stories 1, 2 and 5.
    /// </summary>
    static void BuildStories(GameScene scene, StoryManager storyManager)
    {
        Transform stories = Obj("_Stories", storyManager.transform).transform;
        // The entry at index id - 1 is the Story type for episode id.
        Type[] storyTypes = { typeof(Story1), typeof(Story2), typeof(Story3), typeof(Story4), typeof(Story5) };
        for (int id = 1; id <= 5; id++)
        {
            // Every StoryItem gets the same XmlNumString "1".
            storyManager.StoryItemList.Add(new StoryItem { Header = "Episode " + id, Synopsis = "", XmlNumString = "1" });
            GameObject storyObj = Obj("Story" + id, stories);
            Story story = (Story)storyObj.AddComponent(storyTypes[id - 1]);
            story.ID = id;
            // The audio ids added next are parsed from their names. Episode 1 gets St0ry1_2,
            // St0ry1_3 and St0ry1_4, while episode 3 gets St0ry3_1 to St0ry3_3. Enum.Parse throws
            // if AudioFXId lacks one of them.
            scene.Stories[id - 1] = story;
            // Episode 1's first clip is its opening sound, so its dialogue starts at clip 2.
            for (int n = 1; n <= 3; n++)
                story.DialogueAudioList.Add((AudioFXId)Enum.Parse(typeof(AudioFXId), "St0ry" + id + "_" + (id == 1 ? n + 1 : n)));

            // Every Story.Character except Ghost gets an object stored at index (int)c, so
            // Characters must be long enough for the largest value; Ghost's slot is left as it
            // was.
            foreach (Story.Character c in Enum.GetValues(typeof(Story.Character)))
            {
                if (c == Story.Character.Ghost)
                    continue;
                GameObject charObj = Obj(c.ToString(), storyObj.transform);
                // Sets the world position, not the local one, at x -57.7, near the hero's start at
                // x -60.
                charObj.transform.position = new Vector3(-57.7f, 2f, 0f);
                charObj.AddComponent<SkeletonAnimation>();
                IntroCharacter ic = charObj.AddComponent<IntroCharacter>();
                ic.CharacterID = c;
                ic.SceneAnimations = new[] { "scene0", "scene1", "scene2", "scene3", "scene4", "scene5" };
                story.Characters[(int)c] = charObj;
                // Each character starts inactive; Program works out who is on stage from
                // activeSelf.
                charObj.SetActive(false);
            }

            // The episode's speaker, with the chat pointer that its animation shows as it speaks.
            Transform speaker = story.Characters[(int)(id == 5 ? Story.Character.Shambhu : Story.Character.Villager1)].transform;
            // The chat pointer's PolygonCollider2D starts disabled. Program switches it on and off
            // by clock time and leaves polygon colliders out of its contact checks.
            Obj("chat_pointer", speaker).AddComponent<PolygonCollider2D>().enabled = false;
            StoryCharDialogueController dialogue = speaker.gameObject.AddComponent<StoryCharDialogueController>();
            foreach (string lines in OpeningDialogues[id - 1])
                dialogue.DialogueList.Add(NewDialogue(lines));
            foreach (string lines in ClosingDialogues[id - 1])
                dialogue.EndDialogueList.Add(NewDialogue(lines));
        }

        // These casts rely on storyTypes putting Story1, Story2 and Story5 in slots 0, 1 and 4.
        Story1 story1 = (Story1)scene.Stories[0];
        for (int i = 0; i < 3; i++)
            story1.KitchenStrips[i] = Obj("KitchenStrip" + i, story1.transform);
        GameObject ghost = Obj("Ghost", scene.Stories[1].transform);
        ((Story2)scene.Stories[1]).GhostCharacter = ghost.AddComponent<Ghost>();
        ((Story5)scene.Stories[4]).LandingTerrain = Obj("LandingTerrain", scene.Stories[4].transform);
    }

    /* The host's part of physics: the messages the physics engine would send. */

    public static void Trigger(Component receiver, Component other)
    {
        // Sends OnTriggerEnter2D to the scripts on the receiver's object, passing the first
        // Collider2D found on other. DontRequireReceiver makes objects without that method pass
        // silently.
        receiver.gameObject.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
    }

    public static void Collide(Component receiver, Component other, string message = "OnCollisionEnter2D")
    {
        // The message name defaults to OnCollisionEnter2D; the Collision2D is built from the first
        // Collider2D on other.
        receiver.gameObject.SendMessage(message, new Collision2D(other.GetComponent<Collider2D>()), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Runs frames of 1/60 s for the given seconds of real time.
    /// </summary>
    public static void Run(float seconds)
    {
        // The frame count is rounded. 0.5 s gives 30 frames, 0.01 s gives 1 (0.6 rounds up), and
        // 0.005 s gives none, unlike Program.Tick, which always runs at least one frame.
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
            EngineLoop.Tick(1f / 60f);
    }

    /// <summary>
    /// A new scene for a fresh player: every object gone, the player's data and the services reset.
    /// </summary>
    public static GameScene NewGame()
    {
        // Every reset comes before Build, so the components woken by its final activation see no
        // leftover objects, errors, saved data, sign-in or sound events.
        EngineLoop.Reset();
        EngineLoop.Exceptions.Clear();
        PlayerPrefs.DeleteAll();
        Social.SignOut();
        PlayFab.PlayFabTitle.Clear();
        AkSoundEngine.PostedEvents.Clear();
        AkSoundEngine.StopAll();
        return Build();
    }
}
