/*
 * Tests level loading, coin groups, terrain sections and the clean-up of objects the camera has
 * passed, in a simulated scene. Each test builds a fresh scene with GameScene.NewGame and advances
 * simulated time with GameScene.Run. It moves the camera with View, because coin groups and
 * sections spawn, clear and return to the pool according to the camera's edges. Positions are read
 * through helpers that format them invariantly to one decimal and sort them, so the expected
 * strings do not depend on scene order. Each test ends by checking that no exception was thrown
 * inside a simulated frame.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static ObjectPool;

public class LevelTests
{
    static LevelXmlGenerator Gen => LevelXmlGenerator.Instance;

    // The camera stopped with its left edge at minX.
    static void View(float minX)
    {
        // Clears the follow target first, so that nothing but this method moves the camera. Then
        // it shifts the camera by the gap between the wanted left edge and the current one. For
        // example, a camera at x 10 with MinX 2, asked for minX 30, moves to 10 + 30 - 2 = 38.
        MainCameraScript c = MainCameraScript.Instance;
        c.SetTarget(null, 0f, 0f);
        c.SetPosition(c.transform.position.x + minX - c.MinX);
    }

    // Level 1 loaded with the camera's left edge at minX.
    static void Load(float minX)
    {
        // The camera is placed before the load so that objects spawn against the view the test
        // wants. The following 0.1 s gives the spawners one pass.
        View(minX);
        Gen.LoadLevel(1);
        GameScene.Run(0.1f);
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects by default, so coins sitting unused in the pool are
    /// not counted.
    /// </summary>
    static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>
    /// Invariant formatting keeps a decimal point under any current culture. A coin at (21.5, 5.5)
    /// reads "21.5,5.5".
    /// </summary>
    static string At(Component c) => FormattableString.Invariant($"{c.transform.position.x:0.0},{c.transform.position.y:0.0}");

    /// <summary>
    /// The ordinal sort makes the joined string independent of scene order. It compares text rather
    /// than numbers, so "27.5,…" comes before "51.5,…" but "100.0,…" would come before "21.5,…".
    /// </summary>
    static string Coins() => string.Join(" ", All<Coin>().Select(At).OrderBy(s => s, StringComparer.Ordinal));

    /// <summary>
    /// Returns the terrain section at child index i of the terrain root, which is the first section
    /// by default.
    /// </summary>
    static TerrainSection Section(int i = 0) => Gen.TerrainRootT.GetChild(i).GetComponent<TerrainSection>();

    /// <summary>
    /// Enumerating a Transform yields only its direct children, in sibling order.
    /// </summary>
    static Transform[] Kids(Transform t) => t.Cast<Transform>().ToArray();

    /// <summary>
    /// First throws when no direct child has that name, which fails the test at this point.
    /// </summary>
    static GameObject Child(Transform t, string name) => Kids(t).First(c => c.name == name).gameObject;

    /// <summary>
    /// Uses activeSelf, which is the object's own flag regardless of its parents. It prints 1 or 0
    /// per object in the order given.
    /// </summary>
    static string Active(params GameObject[] gos) => string.Join(" ", gos.Select(o => o.activeSelf ? 1 : 0));

    // Material names of the grass and ground meshes whose vertices pass the filter.
    static string Mats(TerrainSection s, Func<Vector3[], bool> where) => M(s.GrassSegmentsRoot, where) + "|" + M(s.TerrainSegmentsRoot, where);

    /// <summary>
    /// The filter receives each mesh's vertex array, which callers index at 0 and 2. Material names
    /// are de-duplicated and sorted ordinally, so a root holding GrassCap and Grass meshes reads
    /// "Grass GrassCap".
    /// </summary>
    static string M(GameObject root, Func<Vector3[], bool> where) => string.Join(" ", root.GetComponentsInChildren<MeshFilter>()
        .Where(f => where(f.mesh.vertices)).Select(f => f.GetComponent<MeshRenderer>().sharedMaterial.name).Distinct().OrderBy(n => n, StringComparer.Ordinal));

    /// <summary>
    /// Takes an object from the pool, puts it under an export root and places it at (x, 0, 0).
    /// ExportLevel finds objects by where they sit in the hierarchy.
    /// </summary>
    static GameObject Take(PoolType type, Transform parent, float x)
    {
        GameObject go = PoolManager.Instance.FindInActiveObjectOfType(type);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, 0f, 0f);
        return go;
    }

    /// <summary>
    /// The attribute names Shape prints, always in this order whatever their order in the element.
    /// Attributes not listed here are not compared.
    /// </summary>
    static readonly string[] Keys = { "l_pos", "r_pos", "night_r_pos", "ghost_act_pos", "hero_stop_point", "hero_stop_dur", "pos", "id",
        "type", "min_point", "max_point", "is_diagonal", "can_fly", "is_cave_enemy", "char_pos" };

    /// <summary>
    /// Builds a recursive signature "name(values)[children]". Missing attributes are dropped, and
    /// only element children count, so text and comment nodes are ignored. For example,
    /// &lt;control_point pos='10.00,0.00'/&gt; reads "control_point(10.00,0.00)[]".
    /// </summary>
    static string Shape(XmlNode n) => n.Name + "(" + string.Join(" ", Keys.Select(k => n.Attributes[k]?.Value).Where(v => v != null)) + ")["
        + string.Join(" ", n.ChildNodes.OfType<XmlElement>().Select(Shape)) + "]";

    [Fact]
    public void CoinGroupsLayOutAsGridAndDiagonalRows()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        GameManager.Instance.PauseStoryAndStartGame();
        GameScene.Run(0.1f);
        // The first group is a 4 × 2 grid stepped 2 units in x and y. The diagonal group's second
        // coin sits (1.2, 1.6) from its first, a step of length 2.
        Assert.Equal("21.5,5.5 21.5,7.5 23.5,5.5 23.5,7.5 25.5,5.5 25.5,7.5 27.5,5.5 27.5,7.5 51.5,5.5 52.7,7.1", Coins());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CoinGroupWaitsForItsMinCornerTwoUnitsPastTheView()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // The view's width in world units is twice the orthographic half-height times the aspect
        // ratio.
        float w = 2f * Camera.main.orthographicSize * Camera.main.aspect;
        // Puts the camera's right edge at 17.9, which is 2.1 units short of the first group's min
        // corner at x 20. No coin should spawn yet.
        Load(20f - 2.1f - w);
        GameScene.Run(0.5f);
        Assert.Empty(All<Coin>());
        // The right edge is now at 18.1, 1.9 units short of the corner, so the 4 × 2 grid spawns.
        // The diagonal group further right does not.
        View(20f - 1.9f - w);
        GameScene.Run(0.1f);
        Assert.Equal(8, All<Coin>().Length);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CoinFramesAnimateFromStaggeredStarts()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Load(0f);
        // A coin's frame is the index of its first enabled sprite child, or -1 if none is enabled.
        Func<Coin, int> frame = c => Array.FindIndex(c.GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
        int[] before = All<Coin>().Select(frame).ToArray();
        GameScene.Run(5f / 60f);
        // Expects every coin to advance exactly one frame in 5/60 s and to wrap after 8 frames, so
        // frame 7 goes to 0.
        Assert.Equal(before.Select(f => (f + 1) % 8), All<Coin>().Select(frame));
        // More than one distinct starting frame shows the coins do not all start in step.
        Assert.True(before.Distinct().Count() > 1);
        // Exactly one coin sprite is enabled per coin across the 10 coins.
        Assert.Equal(10, All<SpriteRenderer>().Count(r => r.enabled && r.name.StartsWith("coin")));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MagnetPullsCoinsWithinTwentyUnits()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Load(0f);
        // From (32, 3), the coin at (51.5, 5.5) is about 19.7 units away, inside the 20-unit
        // reach. The coin at (52.7, 7.1) is over 20.7 away.
        scene.Hero.transform.position = new Vector3(32f, 3f, HelperData.HeroZ);
        Coin.SetMagnetPower(true);
        GameScene.Run(1f);
        // After 1 s, every coin left of x 52 should already have been drawn to within a few units
        // of the hero.
        Assert.All(All<Coin>().Where(c => c.transform.position.x < 52f), c => Assert.InRange(c.transform.position.x, 29f, 34f));
        GameScene.Run(1.5f);
        // By 2.5 s all coins within reach have been pulled in and collected. Only the coin out of
        // reach remains.
        Assert.Equal("52.7,7.1", Coins());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CoinsLeaveWhenCollectedOrLeftBehind()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Load(0f);
        Coin[] diagonal = All<Coin>().Where(c => c.transform.position.x > 50f).ToArray();
        // Collecting the coin spawns one pickup effect at the coin's position and posts the
        // "Coins" sound once.
        GameScene.Trigger(scene.Hero, diagonal[0]);
        Assert.Equal("51.5,5.5", At(All<CFX_AutoDestructShuriken>().Single()));
        Assert.Equal(1, AkSoundEngine.PostedEvents.Count(e => e == "Coins"));
        // With the left edge at 29.4, the grid columns at 21.5 to 25.5 are more than 2 units
        // behind and go. The column at 27.5, only 1.9 behind, stays.
        View(29.4f);
        GameScene.Run(0.1f);
        Assert.Equal("27.5,5.5 27.5,7.5 52.7,7.1", Coins());
        GameScene.Trigger(scene.Hero, diagonal[1]);
        // At 29.6 the last column is 2.1 behind and goes. Within 2 s the emptied groups and the
        // effect are gone as well.
        View(29.6f);
        GameScene.Run(2f);
        Assert.Empty(All<Coin>());
        Assert.Empty(All<CoinController>());
        Assert.Empty(All<CFX_AutoDestructShuriken>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CoinGroupsInPlayKeepTheirCoinsWhenTheNextLevelLoads()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Load(0f);
        // A second load does not clear the groups that are still in play.
        Gen.LoadLevel(1); // the next level, at x 120
        // With the left edge at 30, the grid is left behind, but the diagonal group's coins
        // survive the reload.
        View(30f);
        GameScene.Run(0.1f);
        Assert.Equal("51.5,5.5 52.7,7.1", Coins());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ExportWritesTheLevelUnderTheRoots()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // Builds one object of each exported kind by hand, with the section's right marker moved
        // to x 50. The expected text shows the formats: terrain values with two decimals,
        // decorators, enemies and tutorials with three, and is_diagonal, can_fly and is_cave_enemy
        // written as 1.
        GameObject section = Take(PoolType.Terrain_Section, Gen.TerrainRootT, 0f);
        section.transform.Find("R").position = new Vector3(50f, 0f, 0f);
        Take(PoolType.Terrain_CP, section.GetComponent<TerrainSection>().ControlPointsRoot.transform, 10f);
        Take(PoolType.Env_Coin_Region, Gen.CoinRegionRootT, 20f).GetComponent<CoinController>().IsDiagonal = true;
        Take(PoolType.Decor_Tree0, Gen.DecoratorRootT, 12f).GetComponent<Decorator>().DecoratorType = Decorator.Type.Tree0;
        Take(PoolType.Enemy_Cave_Fly, Gen.EnemiesRootT, 40f).GetComponent<Enemy>().CanFly = true;
        Take(PoolType.Tutorial_Package, Gen.TutorialPackagesRoot.transform, 35f).GetComponent<TutorialPackage>().TutorialID = Tutorial.ID.TapWood;
        Assert.Equal("level()[terrain_section(0.00,0.00 50.00,0.00)[control_points()[control_point(10.00,0.00)[]]] "
            + "coin_group_list()[coin_controller(20.00,0.00,0.00 20.00,0.00,0.00 1)[]] "
            + "decorator_list()[decorator(12.000,0.000,0.000 Tree0)[]] enemy_list()[enemy(40.000,0.000,0.000 1 1)[]] "
            + "tutorial_packages_list()[tutorial_package(35.000,0.000,0.000 TapWood 35.000,0.000,0.000)[]]]", Shape(Gen.ExportLevel().DocumentElement));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LevelLoadsAtTheOffset()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // The load should start at this offset and then move the offset on to the level's right
        // end, which is where a following level would begin.
        Gen.LevelPositionOffset = new Vector3(100f, 0f, 0f);
        Load(-400f);
        // The section spans 100 to 220, and the offset has advanced to 220.
        Assert.Equal((100f, 220f, 220f), (Section().LeftLimitX, Section().RightLimitX, Gen.LevelPositionOffset.x));
        Assert.Equal(new[] { "120.0,4.0", "150.0,4.0" }, Kids(Gen.CoinRegionRootT).Select(t => At(t.Find("min"))));
        Assert.Equal(new[] { "112.0,2.0", "144.0,1.5" }, Kids(Gen.DecoratorRootT).Select(At));
        Enemy[] enemies = Gen.EnemiesRootT.GetComponentsInChildren<Enemy>();
        Assert.Equal(new[] { "Enemy(Clone) 140.0,3.0 True", "Enemy_Land_Still(Clone) 170.0,2.5 False" }, enemies.Select(e => e.name + " " + At(e) + " " + e.CanFly));
        // Each loaded enemy starts with "idle" playing on animation track 0.
        Assert.All(enemies, e => Assert.Equal("idle", e.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0).Animation.name));
        Assert.Equal(Tutorial.ID.FirstPuzzle, Gen.TutorialPackagesRoot.GetComponentInChildren<TutorialGroup>().TutorialID);
        Assert.Equal("TapWood 135.0,3.0 CutChain 192.0,3.0 Generic_PickUp_Collection 196.0,3.0",
            string.Join(" ", Gen.TutorialPackagesRoot.GetComponentsInChildren<TutorialPackage>().Select(p => p.TutorialID + " " + At(p))));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LoadThenExportGivesBackTheSameElements()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // On a device whose numbers take a decimal comma, the file is read and written the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Gen.LoadLevel(1);
            XmlDocument file = new XmlDocument();
            file.LoadXml(Resources.Load<TextAsset>("Levels/1").text);
            Gen.EnemiesRootT.GetChild(0).GetComponent<Rigidbody2D>().gravityScale = 0.5f;
            XmlDocument saved = Gen.ExportLevel();
            // Equal shapes under a comma-decimal culture show that numbers are read and written
            // without using the current culture.
            Assert.Equal(Shape(file.DocumentElement), Shape(saved.DocumentElement));
            // Loading the export into the same root adds after the level's two enemies, so child 2
            // is the reloaded copy of child 0. That copy carries the changed gravity scale.
            Enemy.LoadFromXml(saved.DocumentElement, Gen.EnemiesRootT);
            Assert.Equal(0.5f, Gen.EnemiesRootT.GetChild(2).GetComponent<Rigidbody2D>().gravityScale);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ExportAfterLoadWritesEachCoinGroupOnce()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Gen.LoadLevel(1);
        Gen.LoadLevel(1);
        XmlNode coins = Gen.ExportLevel().DocumentElement.SelectSingleNode("coin_group_list");
        // Even after two loads, the export lists the level's two groups once, and the count
        // attribute matches the number of child elements.
        Assert.Equal("2 2", coins.Attributes["count"].Value + " " + coins.ChildNodes.Count);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NightModeDarkensAndTutorialsOffLoadNone()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        GameDataManager.Instance.IsTutorialOn = false;
        Gen.IsInNightMode = true;
        Gen.LoadLevel(1);
        Assert.Equal(0, Gen.TutorialPackagesRoot.transform.childCount);
        // Night mode paints every decorator sprite black and gives the whole section night grass
        // and dark stone.
        Assert.All(Gen.DecoratorRootT.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.black, r.color));
        Assert.Equal("GrassCapNight GrassNight|DarkStone DarkStoneCap", Mats(Section(), v => true));
        scene.Hero.Run();
        // The stop point still halts the hero, but with tutorials off no tutorial opens. The hero
        // runs again after the 3 s hold.
        GameScene.Trigger(Section().GetComponentInChildren<HeroStopPoint>(), scene.Hero);
        Assert.False(scene.Hero.IsRunning);
        Assert.Equal(Tutorial.ID.Invalid, Tutorial.Instance.ActiveTutorialID);
        GameScene.Run(3.1f);
        Assert.True(scene.Hero.IsRunning);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SectionGetsColliderMeshesAndMarkers()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Gen.LoadLevel(1);
        TerrainSection s = Section();
        EdgeCollider2D edge = s.GetComponent<EdgeCollider2D>();
        Assert.Same(TerrainMaker.Instance.GrassMaterial, edge.sharedMaterial);
        // The edge collider starts and ends at y -10 and rises to the hump height between.
        Assert.Equal((-10f, -10f), (edge.points.First().y, edge.points.Last().y));
        Assert.InRange(edge.points.Max(p => p.y), 5f, 6f); // the grass follows the humps
        // Meshes left of x 100 keep the day materials, and meshes right of 101 use night ones. The
        // Night_R marker sits at 100.
        Assert.Equal("Grass GrassCap|Stone StoneCap", Mats(s, v => Math.Max(v[0].x, v[2].x) < 100f));
        Assert.Equal("GrassCapNight GrassNight|DarkStone DarkStoneCap", Mats(s, v => Math.Min(v[0].x, v[2].x) > 101f));
        Assert.Equal("100.0,0.0 80.0,4.0", At(Child(s.transform, "Night_R").transform) + " " + At(Child(s.transform, "Ghost_activator").transform));
        HeroStopPoint stop = s.GetComponentInChildren<HeroStopPoint>();
        Assert.Equal("90.0,3.0 3 FirstPuzzle 5", At(stop) + " " + stop.TimeLimit + " " + stop.TutorialID + " " + s.RespawnMarkerX);
        // A section that wakes with no control points root set finds its own and builds at once.
        s.gameObject.SetActive(false);
        s.ControlPointsRoot = null;
        s.DontInitializeOnAwake = false;
        GameObject copy = UnityEngine.Object.Instantiate(s.gameObject);
        copy.SetActive(true);
        // The self-initialised copy builds the same collider points as the loaded section.
        Assert.Equal(edge.points, copy.GetComponent<EdgeCollider2D>().points);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StoneInvertedAndFloatingSettingsShapeSections()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        // Builds a 60-unit section with a 2-unit hump at its middle. is_floating is 1 only when
        // the attributes mention "base". The same attributes are copied onto the control_points
        // element.
        Func<int, string, string> sec = (x, a) => $"<terrain_section l_pos='{x},0' r_pos='{x + 60},0' {a}><control_points "
            + $"is_floating='{(a.Contains("base") ? 1 : 0)}' {a}><control_point pos='{x},0'/><control_point pos='{x + 30},2'/><control_point pos='{x + 60},0'/></control_points></terrain_section>";
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<level>" + sec(0, "is_all_stone_seg='1' is_inverted='1' local_base_y='-3'") + sec(100, "stone_l_pos='120,0' stone_r_pos='140,0'") + "</level>");
        // Set so that the direct call below behaves as a load from a level file.
        Gen.IsLevelLoadedFromXml = true;
        // The return value is the right end of the last section: 100 + 60 = 160.
        Assert.Equal(160f, TerrainMaker.Instance.LoadFromXml(doc.DocumentElement, Gen.TerrainRootT, Vector3.zero));
        Assert.Equal("StoneTile TileCap|DarkStone DarkStoneCap", Mats(Section(), v => true));
        // Inverted ground hangs from the local base at y -3 and runs from right to left.
        Assert.All(Section().TerrainSegmentsRoot.GetComponentsInChildren<MeshFilter>(), f => Assert.True(f.mesh.vertices[0].y == -3f && f.mesh.vertices[0].x > f.mesh.vertices[2].x));
        // Between its stone markers at 120 and 140, the plain section adds stone tiles over its
        // grass.
        Assert.Equal("Grass GrassCap StoneTile|DarkStone Stone StoneCap", Mats(Section(1), v => true));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PassedSectionGoesBackFortyUnitsLater()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Gen.LoadLevel(1);
        TerrainSection s = Section();
        Func<int> meshes = () => s.GrassSegmentsRoot.transform.childCount + s.TerrainSegmentsRoot.transform.childCount;
        int built = meshes();
        // Level 1's section ends at 120. A left edge at 159 is 39 units past that end: the section
        // stays active but its meshes and control points are cleared.
        View(159f);
        GameScene.Run(1f);
        Assert.Equal("1 0 0", Active(s.gameObject) + " " + meshes() + " " + s.ControlPointsRoot.transform.childCount);
        // At 41 units past the end the section goes back to the pool.
        View(161f);
        GameScene.Run(1f);
        Assert.False(s.gameObject.activeSelf);
        // In gap-fill mode 80 units; the reused section is cleaned again.
        TerrainMaker.Instance.IsGapFillModeOn = true;
        Gen.LoadLevel(1);
        // The same pooled section is reused at the next offset, 120 to 240, and rebuilds the same
        // number of meshes.
        Assert.Equal((120f, built), (Section().LeftLimitX, meshes()));
        // In gap-fill mode the limit is 80: a left edge at 319 is 79 past 240 and the section
        // stays, while 321 is 81 past and it goes.
        View(319f);
        GameScene.Run(1f);
        Assert.True(s.gameObject.activeSelf);
        View(321f);
        GameScene.Run(1f);
        Assert.False(s.gameObject.activeSelf);
        // Reused for a plain section: none of the last level's markers or night.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<level><terrain_section l_pos='0,0' r_pos='60,0'><control_points is_floating='0'><control_point pos='0,0'/><control_point pos='60,0'/></control_points></terrain_section></level>");
        TerrainMaker.Instance.LoadFromXml(doc.DocumentElement, Gen.TerrainRootT, new Vector3(400f, 0f, 0f));
        // Reused again for a bare section, it keeps only its five base children and day materials.
        Assert.True(s.gameObject.activeSelf);
        Assert.Equal(new[] { "L", "R", "Control points", "Grass segments", "Terrain segments" }, Kids(s.transform).Select(t => t.name));
        Assert.Equal("Grass GrassCap|Stone StoneCap", Mats(s, v => true));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PlankHittingTheTerrainPlaysItsSound()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Gen.LoadLevel(1);
        TerrainHitSoundPlayer player = new GameObject("Plank", typeof(BoxCollider2D)).AddComponent<TerrainHitSoundPlayer>();
        player.tag = "Plank";
        GameScene.Collide(Section(), player);
        player.SetSoundState(false);
        GameScene.Collide(Section(), player);
        player.SetSoundState(true);
        player.tag = "Untagged";
        GameScene.Collide(Section(), player);
        // Only the first hit counts. It comes from a "Plank"-tagged object with sound on; the hit
        // with sound off and the untagged hit post nothing.
        Assert.Equal(1, AkSoundEngine.PostedEvents.Count(e => e == player.SoundEventName));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StopPointHoldsTheHeroAndPlaysItsTutorial()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        GameManager.Instance.PauseStoryAndStartGame();
        GameScene.Run(0.1f);
        GameScene.Trigger(Section().GetComponentInChildren<HeroStopPoint>(), scene.Hero);
        Assert.False(scene.Hero.IsRunning);
        Assert.Equal(Tutorial.ID.FirstPuzzle, Tutorial.Instance.ActiveTutorialID);
        // The hold lasts 3 s: at 3.0 s the hero is still stopped, and by 3.2 s it runs again.
        GameScene.Run(2.9f);
        Assert.False(scene.Hero.IsRunning);
        GameScene.Run(0.2f);
        Assert.True(scene.Hero.IsRunning);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CleanerReturnsObjectsLeftBehind()
    {
        GameScene scene = GameScene.NewGame();
        GameScene.Run(0.1f);
        Load(50f);
        Transform s = Section().transform;
        // The order is both enemies (x 40 and 70), both decorators (x 12 and 44), then Night_R
        // (100), Ghost_activator (80) and Hero_stop_point (90). The left edge is at 50.
        GameObject[] all = Kids(Gen.EnemiesRootT).Concat(Kids(Gen.DecoratorRootT)).Select(t => t.gameObject)
            .Concat(new[] { Child(s, "Night_R"), Child(s, "Ghost_activator"), Child(s, "Hero_stop_point") }).ToArray();
        GameScene.Run(9.8f);
        Assert.Equal("1 1 1 1 1 1 1", Active(all));
        GameScene.Run(0.2f);
        // Between 9.8 and 10 s the enemy 10 units behind the left edge is returned. The enemy
        // ahead of the edge stays.
        Assert.Equal("0 1 1 1 1 1 1", Active(all));
        GameScene.Run(5f);
        // By 15 s more, the two decorators behind the edge are returned as well.
        Assert.Equal("0 1 0 0 1 1 1", Active(all));
        View(101f);
        GameScene.Run(15.1f);
        // Once the edge is past them all, everything is returned except the stop point.
        Assert.Equal("0 0 0 0 0 0 1", Active(all));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
