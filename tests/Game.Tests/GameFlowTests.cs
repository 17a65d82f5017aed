/*
 * Drives game scenes through GameScene and EngineLoop ticks and checks gameplay results: enemy
 * kills and falls, destructor hits on chains, wood, coins and other tags, stacking mission
 * notices, tutorial packages, groups and hand gestures, the soldier's shield, the touch stopper,
 * rock terrain hits, the title logo, background scrolling and sound settings. Each test starts
 * with GameScene.NewGame and a short run, builds objects with the helpers, and fires collisions or
 * triggers by hand. It then advances time and ends by asserting that EngineLoop caught no
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using ID = Tutorial.ID;

public class GameFlowTests
{
	/// <summary>
	/// Makes an object named and tagged with tag, with a box collider and a 2D rigidbody, at (x, y,
	/// 0) and under parent when one is given; the tag is what varies between calls in these tests.
	/// </summary>
	static Transform Body(string tag, float x = 0f, float y = 0f, Transform parent = null)
	{
		var go = new GameObject(tag) { tag = tag };
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0f);
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Rigidbody2D>();
		return go.transform;
	}

	/// <summary>
	/// Takes an inactive pooled object of that type; callers set its fields or Deploy it before
	/// use.
	/// </summary>
	static GameObject Pooled(ObjectPool.PoolType type) => PoolManager.Instance.FindInActiveObjectOfType(type);

	static Enemy NewEnemy(bool canFly = false)
	{
		Enemy e = Pooled(ObjectPool.PoolType.Enemy).GetComponent<Enemy>();
		// Placed at y 3 so that Kill's Weight at y 5 comes from above; a Weight at y 1, below it,
		// leaves it idle (see Enemy_KillRules).
		e.transform.position = new Vector3(0f, 3f, 0f);
		e.Deploy(canFly);
		return e;
	}

	static void Kill(Enemy e) => GameScene.Collide(e, Body("Weight", 0f, 5f));
	/// <summary>
	/// Name of the animation on track 0 of the enemy's skeleton; the tests expect idle, fall or
	/// die.
	/// </summary>
	static string Anim(Enemy e) => e.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0).Animation.name;
	/// <summary>
	/// First mission in the list, the kill mission whose Progress counts kills.
	/// </summary>
	static Mission Kills => MissionManager.Instance.MissionList[0];
	static Tutorial Tut => Tutorial.Instance;
	static bool On(Component c) => c.gameObject.activeSelf;
	/// <summary>
	/// Playing looks at events running now, while Posts counts every post of an event so far, so it
	/// also sees one-shot sounds.
	/// </summary>
	static bool Playing(string name) => AkSoundEngine.PlayingEvents.ContainsValue(name);
	static int Posts(string name) => AkSoundEngine.PostedEvents.Count(e => e == name);

	/// <summary>
	/// Ticks EngineLoop in fixed 1/60 s steps, s * 60 rounded (0.9 s gives 54 ticks), and samples
	/// the probe after each tick, so a test can check a value over a span of time.
	/// </summary>
	static List<T> Frames<T>(float s, Func<T> probe) => Enumerable.Range(0, Mathf.RoundToInt(s * 60f)).Select(i => { EngineLoop.Tick(1f / 60f); return probe(); }).ToList();

	static Destructor NewDestructor()
	{
		var d = Body("Untagged").gameObject.AddComponent<Destructor>();
		// The short run puts the new Destructor through the loop before a test triggers it.
		GameScene.Run(0.05f);
		return d;
	}

	static TutorialPackage Package(ID id)
	{
		var p = Pooled(ObjectPool.PoolType.Tutorial_Package).GetComponent<TutorialPackage>();
		p.TutorialID = id;
		// Hand at (5, 6) and character at (3, 8); the lesson tests look for these positions on the
		// gesture hand and on Tut.Character.
		p.GesturePosT.position = new Vector3(5f, 6f, 0f);
		p.CharacterPosT.position = new Vector3(3f, 8f, 0f);
		return p;
	}

	static TutorialLock Locked(ID id, int step)
	{
		// Tests watch for this lock to be destroyed, seen as Unity-style == null, when its lesson
		// step runs.
		TutorialLock l = new GameObject("Locked").AddComponent<TutorialLock>();
		l.LockId = id;
		l.Step = step;
		return l;
	}

	static SettingsScreen Settings()
	{
		// Opens the settings pop-up, then takes the SettingsScreen from it.
		InGameUIManager.Instance.TurnSettingsScreen(true);
		return InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.Settings).GetComponent<SettingsScreen>();
	}

	[Fact] // An enemy killed from above
	public void Enemy_KilledFromAbove()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var enemy = NewEnemy();
		Kill(enemy);
		var fx = Object.FindObjectOfType<CFX_AutoDestructShuriken>();
		Assert.Equal(1f, Kills.Progress);
		Assert.Equal("die", Anim(enemy));
		// The effect appears at the enemy's height, y 3, not at the Weight's y 5.
		Assert.Equal(3f, fx.transform.position.y);
		var mr = enemy.GetComponentInChildren<MeshRenderer>();
		// The mesh stays shown for the first 0.9 s after the kill and is hidden on some frame in
		// the next 0.6 s. Enemy and effect are both inactive after a further 0.5 s.
		Assert.DoesNotContain(false, Frames(0.9f, () => mr.enabled));
		Assert.True(On(fx));
		Assert.Contains(false, Frames(0.6f, () => mr.enabled));
		GameScene.Run(0.5f);
		Assert.False(On(enemy) || On(fx));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Kill rules, counted once
	public void Enemy_KillRules()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		// A target of 10 keeps the mission open, so Progress keeps counting past the first kill.
		Kills.TargetValue = 10;
		var enemy = NewEnemy();
		GameScene.Collide(enemy, Body("Weight", 0f, 1f));
		Assert.Equal("idle", Anim(enemy));
		// Two crates from above on the same enemy raise Progress only once, to 1.
		GameScene.Collide(enemy, Body("Crate", 0f, 5f));
		GameScene.Collide(enemy, Body("Crate", 0f, 5f));
		Assert.Equal(1f, Kills.Progress);
		scene.Hero.Run();
		GameScene.Trigger(enemy, scene.Hero); // a dying enemy harms no one
		Assert.True(scene.Hero.IsRunning);
		var crate = Body("Crate", 0f, 5f);
		var d = Body("Untagged", 0f, 5f, crate).gameObject.AddComponent<EnemyDestructor>();
		var third = NewEnemy();
		// The EnemyDestructor under a resting crate leaves the enemy idle. Once the crate has a
		// downward velocity of 5, the same trigger kills it, for Progress 2.
		GameScene.Trigger(d, third);
		Assert.Equal("idle", Anim(third));
		crate.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -5f);
		GameScene.Trigger(d, third);
		Assert.Equal(2f, Kills.Progress);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Falling enemies
	public void Enemy_Drops()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		Kills.TargetValue = 10;
		Enemy flier = NewEnemy(true), slight = NewEnemy(true), still = NewEnemy();
		// Two fliers and one walker; after 0.6 s the first flier is moved to y 1.5 and the other
		// two to y 2.5.
		GameScene.Run(0.6f);
		flier.transform.position = Vector3.up * 1.5f;
		slight.transform.position = still.transform.position = Vector3.up * 2.5f;
		GameScene.Run(0.5f);
		// The flier at 1.5 falls, ending left of 0 and above 1.5 after 0.5 s, while the flier at
		// 2.5 stays idle.
		Assert.Equal("fall", Anim(flier));
		Assert.True(flier.transform.position.x < 0f && flier.transform.position.y > 1.5f);
		Assert.Equal("idle", Anim(slight));
		// Sent far below, the walker dies and Progress reaches 2; 3.6 s later the flier is gone as
		// well.
		still.transform.position = Vector3.down * 31f;
		GameScene.Run(0.1f);
		Assert.Equal(2f, Kills.Progress);
		Assert.Equal("die", Anim(still));
		GameScene.Run(3.6f);
		Assert.False(On(flier));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Chain links; secondary hands
	public void Destructor_TearsChainLink()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var d = NewDestructor();
		var chain = new GameObject("Chain").transform;
		var pivot = Body("Untagged", 0f, 0f, chain).gameObject.AddComponent<ChainPivot>();
		var link = Body("ChainLink1", 2f, 0f, pivot.transform);
		link.gameObject.AddComponent<HingeJoint2D>();
		// The swipe hand gets pivot as its object and the tap hand a spot at (8, 2); both show
		// after the chain-break notice and 0.1 s.
		Tut.StartCoroutine(Tut.PlaySecondaryHandSwipeGesture(Vector3.zero, 10f, pivot.gameObject));
		Tut.PlaySecondaryHandTapGesture(new Vector3(8f, 2f, 0f));
		Tut.NotifyChainBreak(chain.gameObject);
		GameScene.Run(0.1f);
		Assert.True(On(Tut.SecondaryHandGestureScript) && On(Tut.SecondaryTapHandGestureScript));
		// The link is hit twice. Afterwards its hinge is off, it hangs from chain instead of the
		// pivot, and it moves at 125 along x.
		GameScene.Trigger(d, link);
		GameScene.Trigger(d, link);
		Assert.False(link.GetComponent<HingeJoint2D>().enabled);
		Assert.Equal(chain, link.parent);
		Assert.Equal(new Vector2(125f, 0f), link.GetComponent<Rigidbody2D>().velocity);
		GameScene.Run(0.1f);
		// The swipe hand is gone 0.1 s later, but the tap hand stays until
		// NotifyTrunkTapTutorialOver.
		Assert.False(On(Tut.SecondaryHandGestureScript));
		Tut.NotifyTrunkTapTutorialOver();
		Assert.False(On(Tut.SecondaryTapHandGestureScript));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Breakables
	public void Destructor_BreaksWood()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var d = NewDestructor();
		Transform[] wood = { Body("Crate", 1f, 2f), Body("Plank", 3f, 2f), Body("Trunk", 5f, 2f) };
		// Only the plank is widened, to 9.4; its fragment group is then expected at x scale 2,
		// while the crate's and trunk's stay at 1.
		wood[1].localScale = new Vector3(9.4f, 1f, 1f);
		foreach (Transform w in wood)
			GameScene.Trigger(d, w);
		var groups = Object.FindObjectsOfType<FragmentGroup>();
		foreach (Transform w in wood)
		{
			// Each group is found by the name prefix Fragment_ plus its source's tag. Each broken
			// object gives one group at its position, with a dynamic body moving at speed 40.
			var g = groups.Single(x => x.name.StartsWith("Fragment_" + w.tag));
			Assert.False(On(w));
			Assert.Equal(w.position, g.transform.position);
			var rb = g.GetComponentInChildren<Rigidbody2D>();
			Assert.True(rb.bodyType == RigidbodyType2D.Dynamic && Math.Abs(rb.velocity.magnitude - 40f) < 0.01f);
			Assert.Equal(w.tag == "Plank" ? 2f : 1f, g.transform.localScale.x, 3);
		}
		// Fragments are still shown at 3.8 s and gone by 4.1 s.
		GameScene.Run(3.8f);
		Assert.All(groups, g => Assert.True(On(g)));
		GameScene.Run(0.3f);
		Assert.All(groups, g => Assert.False(On(g)));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Hero: coins and the rest
	public void Destructor_CoinsAndOthers()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		LevelXmlGenerator.Instance.LoadLevel(1);
		MainCameraScript.Instance.SetTarget(null, 0f, 0f);
		MainCameraScript.Instance.SetPosition(20f);
		GameScene.Run(0.1f);
		var coins = Object.FindObjectsOfType<Coin>();
		var d = NewDestructor();
		GameScene.Trigger(scene.Hero, coins[0]);
		// The hero's coin counts 1; after the multiplier of 2, the destructor's coin counts 2, for
		// a total of 3.
		Coin.SetValueMultiplier(2);
		GameScene.Trigger(d, coins[1]);
		Assert.False(On(coins[0]) || On(coins[1]));
		Assert.Equal(3, GameDataManager.Instance.CollectedCoinCount);
		var rock = Body("Rock");
		GameScene.Trigger(d, rock);
		Assert.False(On(rock));
		// A destructor hit deactivates a Rock but leaves objects with these tags active.
		foreach (string tag in new[] { "TerrainMainSection", "Player", "terrain_gap_fill", "Shield" })
		{
			var thing = Body(tag);
			GameScene.Trigger(d, thing);
			Assert.True(On(thing));
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Mission notices (static top reset)
	public void Missions_NoticesStackAndFade()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		// Sets the private static OriginY to -1, since a static value would otherwise carry over
		// from earlier tests.
		typeof(MissionNotification).GetField("OriginY", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
		foreach (int n in new[] { 2, 3 })
			MissionManager.Instance.MissionList.Add(new Mission { ID = MissionID.KillEnemy, TargetValue = n });
		Kill(NewEnemy());
		var first = Object.FindObjectOfType<MissionNotification>();
		Assert.Equal("Kill 1 enemies", first.MsgText.text);
		GameScene.Run(0.3f);
		Kill(NewEnemy());
		var second = Object.FindObjectsOfType<MissionNotification>().Single(n => n != first);
		GameScene.Run(0.3f);
		float y = first.transform.localPosition.y;
		// Once the second notice arrives, the first sits at 16 - 2.2 = 13.8 and the second 2.2
		// lower, at 11.6.
		Assert.Equal(16f - 2.2f, y, 3);
		Assert.Equal(y - 2.2f, second.transform.localPosition.y, 3);
		GameScene.Run(1f);
		// About 1.6 s after it appeared, the first notice is part-faded; both notices are gone a
		// second later.
		Assert.InRange(first.GetComponentInChildren<SpriteRenderer>().color.a, 0.1f, 0.9f);
		GameScene.Run(1f);
		Assert.False(On(first) || On(second));
		Kill(NewEnemy());
		GameScene.Run(0.3f);
		// With the stack empty, the third notice takes the first one's height again.
		Assert.Equal(y, Object.FindObjectOfType<MissionNotification>().transform.localPosition.y, 3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // A package plays its lesson, or not
	public void Tutorial_PackagePlaysLesson()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		TutorialLock mine = Locked(ID.TapWood, -1), other = Locked(ID.CutChain, -1);
		var p = Package(ID.TapWood);
		scene.Hero.Run();
		GameScene.Run(0.1f);
		// An enemy passing leaves the package alone; only the hero takes it.
		GameScene.Trigger(p, Body("Enemy"));
		Assert.True(On(p));
		GameScene.Trigger(p, scene.Hero);
		Assert.False(On(p) || Playing("Loop_footsteps_regular"));
		// This lesson stops time and footsteps and shows the hand and the TapWood message, with
		// the character at the package's (3, 8).
		Assert.Equal(0f, Time.timeScale);
		Assert.True(On(Tut.HandGestureScript) && Tut.MessagesList[(int)ID.TapWood].activeSelf);
		Assert.Equal(new Vector3(3f, 8f, 0f), Tut.Character.transform.position);
		GameScene.Run(0.4f);
		Assert.True(mine != null);
		// Between 0.4 and 0.6 s the TapWood lock is destroyed, while the CutChain lock stays.
		GameScene.Run(0.2f);
		Assert.True(mine == null && other != null);
		Tut.NotifyTutorialCompletion(ID.TapWood);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Tut.Character.activeSelf || On(Tut.HandGestureScript) || Tut.MessagesList.Any(m => m.activeSelf));
		Assert.True(Tut.IsTutorialCompleted("TapWood") && Playing("Loop_footsteps_regular"));
		// A completed TapWood package stays active and leaves time running. So does any package
		// once tutorials are turned off in settings.
		var again = Package(ID.TapWood);
		GameScene.Trigger(again, scene.Hero);
		Settings().SetTutorial(false);
		var plank = Package(ID.CutFirstPlank);
		GameScene.Trigger(plank, scene.Hero);
		Assert.True(On(again) && On(plank) && Time.timeScale == 1f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // HandGesture.PlayTapGesture shows each frame in turn
	public void TapGesture_ShowsEveryFrame()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		GameScene.Trigger(Package(ID.TapWood), scene.Hero);
		Transform hand = Tut.HandGestureScript.transform;
		// Four child sprites are sampled over 72 frames, and exactly one is enabled in each frame.
		var shown = Frames(1.2f, () => Enumerable.Range(0, 4).Where(i => hand.GetChild(i).GetComponent<SpriteRenderer>().enabled).ToArray());
		Assert.All(shown, f => Assert.Single(f));
		// Dropping repeats of the previous frame leaves the order in which frames are shown: 0, 1,
		// 2, 3, then back to 0.
		var order = shown.Select(f => f[0]).Where((f, i) => i == 0 || f != shown[i - 1][0]);
		Assert.Equal(new[] { 0, 1, 2, 3, 0 }, order.Take(5));
		Assert.Equal(5f, hand.position.x);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // CutChain lesson
	public void Tutorial_CutChain()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		GameScene.Trigger(Package(ID.CutChain), scene.Hero);
		HandGesture hand = Tut.HandGestureScript;
		// Unlike TapWood, this lesson keeps time running and shows the dotted line.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(On(hand.DottedLineT));
		var xs = Frames(1.5f, () => hand.transform.position.x);
		Assert.All(xs, x => Assert.InRange(x, 0.5f, 9.5f));
		// Over 90 frames the hand stays between 0.5 and 9.5, passes 9, and moves right over its
		// first ten frames.
		Assert.True(xs.Max() > 9f && xs[10] > xs[0]);
		Tut.NotifyTutorialCompletion(ID.CutChain);
		Assert.False(On(hand) || On(hand.DottedLineT));
		// After completion, a new CutChain package still makes this lesson active again.
		GameScene.Trigger(Package(ID.CutChain), scene.Hero);
		Assert.Equal(ID.CutChain, Tut.ActiveTutorialID);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Pick-up lessons
	public void Tutorial_PickUpLessons()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		foreach (string kind in new[] { "Generic", "Fly", "Shield" })
		{
			// For Fly, this gives the ID Fly_PickUp_Collection and the pref key
			// pickup_fly_unlocked.
			var id = Enum.Parse<ID>(kind + "_PickUp_Collection");
			string key = "pickup_" + kind.ToLower() + "_unlocked";
			scene.Hero.Run();
			GameScene.Trigger(Package(id), scene.Hero);
			Assert.False(scene.Hero.IsRunning);
			Assert.Equal(1f, Time.timeScale);
			// The hero stops while time keeps running. The unlock pref is set between 2.9 and 3.1
			// s, when the hero runs again and the lesson counts as completed.
			GameScene.Run(2.9f);
			Assert.Equal(0, PlayerPrefs.GetInt(key, 0));
			GameScene.Run(0.2f);
			Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
			Assert.True(scene.Hero.IsRunning && Tut.IsTutorialCompleted(id.ToString()));
		}
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Group tutorial at a HeroStopPoint
	public void Tutorial_Group()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		LevelXmlGenerator.Instance.LoadLevel(1);
		var step1 = Locked(ID.FirstPuzzle, 1);
		scene.Hero.Run();
		GameScene.Run(0.1f);
		GameScene.Trigger(Object.FindObjectOfType<HeroStopPoint>(), scene.Hero);
		// The stop point halts the hero without showing the character or stopping time.
		Assert.False(scene.Hero.IsRunning || Tut.Character.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		GameScene.Run(1f);
		Assert.True(step1 != null);
		// Completing CutChain moves the group on to FirstPuzzle, whose step-1 lock is destroyed
		// within 0.6 s. After 2.6 s more, no lesson is active and the hero runs again.
		Tut.NotifyTutorialCompletion(ID.CutChain);
		Assert.Equal(ID.FirstPuzzle, Tut.ActiveTutorialID);
		GameScene.Run(0.6f);
		Assert.True(step1 == null);
		GameScene.Run(2.6f);
		Assert.Equal(ID.Invalid, Tut.ActiveTutorialID);
		Assert.True(Tut.IsTutorialCompleted("FirstPuzzle") && scene.Hero.IsRunning);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Tutorial.GetIDFromString reads PuzzleIntro
	public void PuzzleIntroGroup_Loads()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var doc = new XmlDocument();
		doc.LoadXml("<level><tutorial_packages_list><tutorial_group id=\"PuzzleIntro\"><tutorial_package id=\"TapWood\" pos=\"0,3\" hand_pos=\"2,5\" char_pos=\"1,6\" /></tutorial_group></tutorial_packages_list></level>");
		// Loads one group holding one TapWood package under the level's package root; a stop point
		// with the group's ID then shows the hand.
		Tut.LoadFromXml(doc.DocumentElement, LevelXmlGenerator.Instance.TutorialPackagesRoot);
		var stop = Pooled(ObjectPool.PoolType.HeroStopPoint).GetComponent<HeroStopPoint>();
		stop.TutorialID = ID.PuzzleIntro;
		GameScene.Trigger(stop, scene.Hero);
		Assert.True(On(Tut.HandGestureScript));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // The soldier's golden shield
	public void Soldier_GivesShieldOnce()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var go = new GameObject("Soldier");
		Transform normal = Body("NShield", 0f, 0f, go.transform), golden = Body("GShield", 0f, 0f, go.transform);
		var soldier = go.AddComponent<Soldier>();
		soldier.SetGoldenShield(true);
		// Only the hero gets the shield, and the soldier's golden shield is swapped for the normal
		// one.
		GameScene.Trigger(soldier, Body("Enemy"));
		Assert.False(scene.Hero.ShieldObj.activeSelf);
		GameScene.Trigger(soldier, scene.Hero);
		Assert.True(scene.Hero.ShieldObj.activeSelf && On(normal) && !On(golden));
		var enemy = NewEnemy();
		// An enemy touching the shield dies and the shield goes away; a second touch from the hero
		// gives no new shield.
		GameScene.Trigger(enemy, scene.Hero.ShieldObj.transform);
		GameScene.Trigger(soldier, scene.Hero);
		Assert.False(scene.Hero.ShieldObj.activeSelf);
		Assert.Equal("die", Anim(enemy));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // TouchStopper
	public void TouchStopper_EndsStory()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		StoryManager.Instance.ChooseStory(1);
		GameManager.Instance.PauseStoryAndStartGame();
		GameScene.Run(0.5f);
		Transform cam = MainCameraScript.Instance.transform, stopper = scene.TouchStopper.transform;
		// An enemy leaves the camera moving, but the hero stops it. The story then ends, with the
		// hero stopped, between 0.5 and 5 s later.
		GameScene.Trigger(stopper, Body("Enemy"));
		float camX = cam.position.x;
		GameScene.Run(0.2f);
		Assert.NotEqual(camX, cam.position.x);
		GameScene.Trigger(stopper, scene.Hero);
		camX = cam.position.x;
		GameScene.Run(0.5f);
		Assert.Equal(camX, cam.position.x);
		Assert.True(scene.Hero.IsRunning && !scene.Stories[0].IsStoryOver);
		GameScene.Run(4.5f);
		Assert.True(!scene.Hero.IsRunning && scene.Stories[0].IsStoryOver);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // TerrainTouchDetector and Rock
	public void Rock_TerrainTouch()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var go = new GameObject("Rock");
		go.AddComponent<TerrainHitSoundPlayer>();
		var rock = go.AddComponent<Rock>();
		var det = Body("Untagged", 0f, 0f, go.transform).gameObject.AddComponent<TerrainTouchDetector>();
		det.ParentScript = go.AddComponent<ChainAttachable>();
		LevelXmlGenerator.Instance.LoadLevel(1);
		var terrain = LevelXmlGenerator.Instance.TerrainRootT.GetChild(0); // the scene's own section
		// The detector posts nothing when the hero touches it.
		GameScene.Trigger(det, scene.Hero);
		Assert.Equal(0, Posts("Terrain_Hit"));
		GameScene.Collide(rock, terrain);
		Action<float> rest = s => Frames(s, () => { GameScene.Collide(rock, terrain, "OnCollisionStay2D"); return 0; });
		// rest sends OnCollisionStay2D every frame; after 0.3 s of rest, the first terrain trigger
		// posts a hit.
		rest(0.3f);
		GameScene.Trigger(det, terrain);
		Assert.Equal(1, Posts("Terrain_Hit"));
		rest(0.3f);
		// 0.1 s after the stay contacts stop, a trigger posts nothing; 0.25 s after, it posts
		// again.
		GameScene.Run(0.1f);
		GameScene.Trigger(det, terrain);
		Assert.Equal(1, Posts("Terrain_Hit"));
		GameScene.Run(0.15f);
		GameScene.Trigger(det, terrain);
		Assert.Equal(2, Posts("Terrain_Hit"));
		GameScene.Collide(rock, terrain); // a bounce: the contact ends at once
		rest(0.1f);
		// A short 0.1 s rest after the bounce and then 0.6 s off the ground, and the trigger posts
		// a third hit.
		GameScene.Run(0.6f);
		GameScene.Trigger(det, terrain);
		Assert.Equal(3, Posts("Terrain_Hit"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // GameTitleLogo
	public void TitleLogo_Swings()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var logo = new GameObject("GameTitleLogo");
		var group = Body("Untagged", 0f, 0f, logo.transform);
		group.gameObject.AddComponent<HangingGroup>();
		var pivot = Body("ChainPivot", 0f, 0f, group);
		var link = Body("link", 0f, -1f, pivot).GetComponent<Rigidbody2D>();
		// link hangs under the pivot and the attachment is frozen; both start kinematic with drag
		// 5.
		var att = Body("attachment", 0f, -3f, group).GetComponent<Rigidbody2D>();
		att.gameObject.AddComponent<ChainAttachable>();
		att.constraints = RigidbodyConstraints2D.FreezeAll;
		foreach (Rigidbody2D b in new[] { link, att })
		{
			b.bodyType = RigidbodyType2D.Kinematic;
			b.drag = b.angularDrag = 5f;
		}
		logo.AddComponent<GameTitleLogo>().HangingGroupT = group;
		GameScene.Run(0.45f);
		// The bodies turn dynamic between 0.45 and 0.55 s, and the pivot takes HelperData.PivotZ.
		// The frozen constraints are lifted before 0.75 s, with drag still at 5.
		Assert.Equal(RigidbodyType2D.Kinematic, link.bodyType);
		GameScene.Run(0.1f);
		Assert.True(link.bodyType == att.bodyType && att.bodyType == RigidbodyType2D.Dynamic);
		Assert.Equal(HelperData.PivotZ, pivot.position.z);
		Assert.Equal(RigidbodyConstraints2D.FreezeAll, att.constraints);
		GameScene.Run(0.2f);
		Assert.True(att.constraints == RigidbodyConstraints2D.None && att.drag == 5f);
		GameScene.Run(1.1f);
		// By 1.85 s all drag is gone and the attachment swings right at 1 to 10 units a second.
		Assert.Equal(0f, link.drag + link.angularDrag + att.drag + att.angularDrag);
		Assert.InRange(att.velocity.x, 1f, 10f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // TextureScroller
	public void TextureScroller_Scrolls()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var cam = MainCameraScript.Instance;
		cam.SetTarget(null, 0f, 0f);
		// Reading material gives the background its own instance, and that instance's offset is
		// the one watched.
		var mat = GameObject.Find("Background").GetComponent<MeshRenderer>().material;
		GameScene.Run(0.1f);
		float still = mat.mainTextureOffset.x;
		Func<float, List<float>> move = dx => Frames(1f, () => { cam.SetPosition(cam.transform.position.x + dx); return mat.mainTextureOffset.x; });
		// Moving left by 0.5 a frame leaves the offset unchanged.
		Assert.All(move(-0.5f), o => Assert.Equal(still, o));
		var seen = move(5f).Skip(2).ToList(); // 5 units a frame
		// The first two samples are skipped. Adding 1 before % 1 keeps a wrapped step positive:
		// going from 0.98 to 0.039 gives 0.059, which is 1.18 * 0.05 per frame.
		Assert.All(seen.Zip(seen.Skip(1), (a, b) => (b - a + 1f) % 1f), step => Assert.Equal(1.18f * 0.05f, step, 3));
		Assert.True(seen.Min() >= 0f && seen.Max() is > 0.9f and <= 1f);
		Time.timeScale = 0f; // a lesson stops time
		// With time stopped, the offset stays fixed however far the camera moves.
		Assert.Single(move(5f).Distinct());
		Time.timeScale = 1f;
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact] // Settings sound and music
	public void Settings_SoundAndMusic()
	{
		GameScene scene = GameScene.NewGame();
		GameScene.Run(0.1f);
		var settings = Settings();
		scene.Hero.Run();
		Assert.True(Playing("Play_Game_Music") && Playing("Loop_footsteps_regular"));
		settings.SetSound(false);
		// Sound off stops footsteps but not music; music off then stops the music.
		Assert.True(Playing("Play_Game_Music") && !Playing("Loop_footsteps_regular"));
		settings.SetMusic(false);
		Assert.False(Playing("Play_Game_Music"));
		int posted = AkSoundEngine.PostedEvents.Count;
		Kill(NewEnemy());
		WWisePlayer.Instance.PlayGameMusic();
		// While both are off, a kill and PlayGameMusic post no event.
		Assert.Equal(posted, AkSoundEngine.PostedEvents.Count);
		settings.SetSound(true);
		settings.SetMusic(true);
		Assert.True(Playing("Play_Game_Music") && Playing("Loop_footsteps_regular"));
		settings.SetSound(false);
		scene.Hero.StandIdle();
		settings.SetSound(true);
		// Footsteps come back with sound only if the hero is still running.
		Assert.False(Playing("Loop_footsteps_regular"));
		Assert.Empty(EngineLoop.Exceptions);
	}
}
