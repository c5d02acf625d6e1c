// One test for each of the game's features, each through the host's own scene and commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets its own instance, so the prefs file, the captured screen and log and the
/// redirected error stream belong to that test alone; Dispose puts the error stream back and
/// deletes the prefs file.
/// </summary>
public class FeatureTests : IDisposable
{
	// from the start screen to the level select of the last played group
	const string ToSelect = "wait 1\npress ReflectToggle\nwait 1\nclick\nwait 1\n";

	/// <summary>
	/// Build sets this, so every test calls Build before Run or Show.
	/// </summary>
	Host.Scene scene;
	/// <summary>
	/// screen takes what the host's scene prints; log takes Console.Error, where Debug.Log writes,
	/// so the "sound: ..." and "Tracking ..." lines land here.
	/// </summary>
	StringWriter screen = new StringWriter(), log = new StringWriter();
	TextWriter stderr = Console.Error;
	/// <summary>
	/// The Guid makes each test's prefs path unique, so no test reads progress left by another.
	/// </summary>
	string prefs = Path.Combine(Path.GetTempPath(), "featuretests-" + Guid.NewGuid() + ".txt");

	/// <summary>
	/// Redirected before Build so that messages logged while the scene is built are caught too.
	/// </summary>
	public FeatureTests () { Console.SetError(log); }

	public void Dispose () {
		Console.SetError(stderr);
		// File.Delete doesn't throw when the file is missing, so a test that never called Build
		// still disposes cleanly.
		File.Delete(prefs);
	}

	// the host's scene on a fresh prefs file holding the given progress ("key=value")
	void Build (params string[] progress) {
		// Set first so that the SetInt and Save calls below write to this test's file and not to a
		// previous one.
		PlayerPrefs.path = prefs;
		// "beatLevel0=1" splits into key "beatLevel0" and value 1; int.Parse throws on a value
		// that isn't an integer.
		foreach (string kv in progress) PlayerPrefs.SetInt(kv.Split('=')[0], int.Parse(kv.Split('=')[1]));
		// Saved before the scene is built, so the scene starts with this progress.
		PlayerPrefs.Save();
		scene = Host.Scene.Build(prefs, screen);
	}

	void Run (string script) {
		// ToSelect ends with a newline, so its split also yields an empty last line, which goes to
		// scene.Run like any other.
		foreach (string line in script.Split('\n')) scene.Run(line);
	}

	// what `show` prints now
	string Show () {
		// Cleared so the result holds only this show's output; tests that read screen.ToString()
		// directly see everything printed since Build.
		screen.GetStringBuilder().Clear();
		scene.Run("show");
		return screen.ToString();
	}

	[Fact]
	public void StartsOnTheStartScreenWithTheCurtainsOpen () {
		Build();
		Run("wait 1\nshow");
		Assert.Equal("startscreen", scene.game.GetState());
		Assert.Contains("text title: Press ReflectToggle to begin", screen.ToString());
		// An alpha of exactly 0 means the curtain's fade has finished.
		Assert.Equal(0, GameObject.Find("curtains").GetComponent<Renderer>().material.color.a);
	}

	[Fact]
	public void StartScreenFadesToTheTitleCardThenAClickShowsTheUnlockedIcons () {
		// Level 0 beaten and level 1 available, so the select should show one beaten icon and one
		// unbeaten one.
		Build("beatLevel0=1", "levelAvail1=1");
		Run("wait 1\npress ReflectToggle\nwait 1");
		GUIText card = GameObject.Find("titleCard").GetComponent<GUIText>();
		Assert.True(card.enabled);
		Assert.StartsWith("I was lost", card.text);
		Run("click\nwait 1\nshow");
		Assert.False(card.enabled);
		Assert.Equal("levelselect", scene.game.GetState());
		string shown = screen.ToString();
		// The icons sit 100 px apart for 2 world units, 50 px a unit: x -3 gives 250 and x -1
		// gives 350.
		Assert.Contains("object beaten at (-3.0, 0.0, 0.0) screen (250, 300)", shown);
		Assert.Contains("object unbeaten at (-1.0, 0.0, 0.0) screen (350, 300)", shown);
		// 450 would be the next slot at x 1; no level past the two given is available, so nothing
		// is drawn there.
		Assert.DoesNotContain("screen (450, 300)", shown);
		Assert.Contains("object prints(Clone)_print0", shown);
	}

	[Fact]
	public void HoveringAnIconShowsItsNumberAndReflectToggleLoadsTheLevel () {
		// Level ids start at 0, so id 21 is shown as "22" and "Moment 22/22".
		Build("levelAvail21=1", "currentLevelId=21");
		Run(ToSelect + "mouse 400 300\nwait 0.1");
		Assert.Equal("22", GameObject.Find("levelSelectNumber").GetComponent<GUIText>().text);
		Run("press ReflectToggle\nwait 1");
		Assert.Equal("playing", scene.game.GetState());
		Assert.Equal("Moment 22/22", scene.game.levelNumber.text);
		Mesh poly = scene.game.mainPolygon.sharedMesh;
		// A simple polygon of n vertices without holes triangulates into n - 2 triangles.
		Assert.Equal(poly.vertexCount - 2, poly.triangles.Length / 3);
		Assert.True(scene.game.mainOutline.sharedMesh.vertexCount > 0);
		Assert.True(scene.game.rockPolygon.sharedMesh.vertexCount > 0);
		Assert.NotNull(GameObject.Find("key(Clone)"));
		Assert.NotNull(GameObject.Find("carrot(Clone)"));
		Assert.NotNull(GameObject.Find("mirror(Clone)"));
		Assert.True(scene.game.conveyorsMesh.sharedMesh.vertexCount > 0);
		Assert.NotNull(GameObject.Find("conv 0 edge 0").GetComponent<Conveyor>());
	}

	[Fact]
	public void ReflectModeFollowsTheMouseTurnsConfirmsCancelsAndShakesWithNoMirrorsLeft () {
		Build("levelAvail1=1");
		Run(ToSelect + "mouse 350 300\npress ReflectToggle\nwait 1\nland");
		Mesh poly = scene.game.mainPolygon.sharedMesh;
		// The count before any reflection, compared after a cancel and after a confirm below.
		int tris = poly.triangles.Length;
		Run("mouse 400 300\npress ReflectToggle\nwait 0.5");
		Assert.True(scene.game.GetIsReflecting());
		Assert.Equal(new Vector2(18.5f, -6), scene.game.GetMirrorPos());
		Run("mouse 425 300\nwait 0.5\npress RotateMirrorCW\nwait 0.5");
		// Moving the mouse 25 px right moves the mirror from 18.5 to 19, the same 50 px a unit as
		// the level select.
		Assert.Equal(new Vector2(19, -6), scene.game.GetMirrorPos());
		Assert.Equal(Mathf.PI / 4, scene.game.GetMirrorAngle(), 4);
		Run("scroll 1\nwait 0.5");
		// RotateMirrorCW turned it to π/4 and one scroll step adds another π/4.
		Assert.Equal(Mathf.PI / 2, scene.game.GetMirrorAngle(), 4);
		// each turn's sound fades the last one out
		string shown = Show();
		Assert.Contains(": rotate0 volume 1.00", shown);
		Assert.DoesNotContain(": rotate7", shown);
		Run("press Cancel\nwait 0.2");
		Assert.False(scene.game.GetIsReflecting());
		// Cancelling leaves the level polygon exactly as it was.
		Assert.Equal(tris, poly.triangles.Length);
		Run("press ReflectToggle\nwait 0.2\npress ReflectToggle\nwait 0.2");
		// Entering and confirming reflects the level, so its triangles change and the one mirror
		// is used up.
		Assert.NotEqual(tris, poly.triangles.Length);
		Assert.Equal("x0", scene.game.mirrorCount.text.text);
		// With no mirrors left the toggle is refused: no reflect mode, the counter shakes and
		// maxedReflections sounds.
		Run("press ReflectToggle\nwait 0.1");
		Assert.False(scene.game.GetIsReflecting());
		Assert.True(scene.game.mirrorCount.GetComponent<PositionAnimation>().anim.IsPlaying());
		Assert.Contains("sound: maxedReflections", log.ToString());
	}

	[Fact]
	public void ALockedGoalRefusesTheKeyUnlocksItAndTheUnlockedGoalBeatsTheLevel () {
		Build();
		// Level 0 needs the key: touching the carrot first plays goalLocked and keeps the level
		// going.
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 1\nland\ntouch carrot\nwait 0.1");
		Assert.Contains("sound: goalLocked", log.ToString());
		Assert.NotNull(GameObject.Find("carrot(Clone)"));
		Assert.Equal("playing", scene.game.GetState());
		Run("touch key\nwait 0.1");
		Assert.Null(GameObject.Find("key(Clone)"));
		// Taking the key swaps the goal's lock for its star.
		Assert.True(GameObject.Find("star").GetComponent<Renderer>().enabled);
		Assert.False(GameObject.Find("lock").GetComponent<Renderer>().enabled);
		Run("touch carrot\nwait 1");
		Assert.Contains("sound: goalGet", log.ToString());
		Assert.Equal("levelselect", scene.game.GetState());
		Assert.True(scene.game.profile.HasBeatLevel(0));
		Assert.True(scene.game.profile.IsLevelUnlocked(1));
	}

	[Fact]
	public void TouchingAMirrorFliesItToTheCounterAndAddsAReflection () {
		Build("levelAvail3=1");
		Run(ToSelect + "mouse 550 300\npress ReflectToggle\nwait 1\nland\ntouch mirror\nwait 0.2");
		Vector3 target = scene.game.mirrorCount.icon.transform.position;
		// After 0.2 s the mirror is nearer the counter's icon than its start at (44.5, -8), so it
		// is moving toward it.
		Assert.True(Vector2.Distance(GameObject.Find("mirror(Clone)").transform.position, target) < Vector2.Distance(new Vector2(44.5f, -8), target));
		Run("wait 0.5");
		Assert.Null(GameObject.Find("mirror(Clone)"));
		// The picked mirror adds one, making two.
		Assert.Equal("x2", scene.game.mirrorCount.text.text);
		// Enter, confirm, enter again: one mirror is used and the second still allows reflect
		// mode.
		Run("press ReflectToggle\nwait 0.2\npress ReflectToggle\nwait 0.2\npress ReflectToggle\nwait 0.2");
		Assert.True(scene.game.GetIsReflecting());
	}

	[Fact]
	public void TheResetButtonAndFallingOutOfTheSafeAreaRestartTheLevel () {
		Build();
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 1\nland\naxis Horizontal 1\ntouch key\nwait 0.5\npress Reset");
		Assert.NotNull(GameObject.Find("key(Clone)"));
		// Reset puts back the key and returns the player to (2.7, -7.4) though it had walked
		// right.
		Assert.Equal(new Vector3(2.7f, -7.4f, 0), scene.player.transform.position);
		Run("axis Horizontal 0\nwait 0.1");
		Assert.True(scene.player.transform.position.y > -8);
		// Leaving the safe area restarts the level as Reset does, so there are two resetLevel
		// events, one from each.
		Run("touch key\nwait 0.1\ntouch safeArea\nwait 0.5\nleave safeArea\nwait 0.1");
		Assert.NotNull(GameObject.Find("key(Clone)"));
		Assert.Equal(2, scene.game.tracker.events.FindAll(e => e.category == "resetLevel").Count);
	}

	[Fact]
	public void TheCornerMenuOpensFromTheButtonOrTheFlapAndRunsItsItems () {
		Build("levelAvail1=1");
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 1\nland\npress Menu\nwait 0.1");
		Assert.Equal("menu", scene.game.GetState());
		// On level 0, which isn't beaten, the skip item can't be used, and clicking it at y 330
		// only plays the error sound.
		Assert.Equal("(Can't Skip)", GameObject.Find("skip").GetComponent<GUIText>().text);
		Run("mouse 680 330\nwait 0.1\nclick\nwait 0.1");
		Assert.Contains("sound: error", log.ToString());
		Run("mouse 680 420\nwait 0.1\nclick\nwait 0.1");
		// The item at y 420 mutes the music source.
		Assert.Equal(0, GameObject.Find("normalClip").GetComponent<AudioSource>().volume);
		Run("mouse 680 390\nwait 0.1\nclick\nwait 0.1");
		Assert.Equal("playing", scene.game.GetState());
		// The item at y 390 restarts the level, recorded as a resetLevel event.
		Assert.Equal("resetLevel", scene.game.tracker.events[scene.game.tracker.events.Count - 1].category);
		// The corner flap opens the same menu as the Menu button.
		Run("mouse 775 575\nwait 0.1\nclick\nwait 0.1");
		Assert.Equal("menu", scene.game.GetState());
		Run("mouse 680 480\nwait 0.1\nclick\nwait 0.1");
		Assert.Equal("playing", scene.game.GetState());
		Run("press Menu\nwait 0.1\nmouse 680 360\nwait 0.1\nclick\nwait 1\nmouse 350 300\npress ReflectToggle\nwait 1");
		Assert.Equal("Moment 2/22", scene.game.levelNumber.text);
		// On level 1 the same item that refused before goes back to level select and unlocks level
		// 2.
		Run("press Menu\nwait 0.1\nmouse 680 330\nwait 0.1\nclick\nwait 1");
		Assert.Equal("levelselect", scene.game.GetState());
		Assert.True(scene.game.profile.IsLevelUnlocked(2));
	}

	[Fact]
	public void TheNextArrowNeedsTheGroupFinishedAndThePreviousArrowGoesBack () {
		Build("beatLevel0=1", "beatLevel1=1", "beatLevel2=1", "levelAvail1=1", "levelAvail2=1", "levelAvail3=1");
		Run(ToSelect);
		// Levels 0 to 2 are beaten but 3 isn't, so the group isn't finished and the arrow is
		// absent.
		Assert.Null(GameObject.Find("nextArrow"));
		Run("mouse 550 300\nwait 0.1\npress ReflectToggle\nwait 1\ntouch carrot\nwait 1");
		Assert.NotNull(GameObject.Find("nextArrow"));
		Run("mouse 700 150\nwait 0.1");
		// Hovering the arrow shows ">>" where an icon would show its number.
		Assert.Equal(">>", GameObject.Find("levelSelectNumber").GetComponent<GUIText>().text);
		Run("press ReflectToggle\nwait 1");
		GUIText card = GameObject.Find("titleCard").GetComponent<GUIText>();
		Assert.StartsWith("I was alone", card.text);
		Run("click\nwait 1");
		Assert.Equal(1, LevelSelect.main.GetCurrentGroup());
		Run("mouse 100 150\nwait 0.1\npress ReflectToggle\nwait 1");
		Assert.StartsWith("I was lost", card.text);
		Run("click\nwait 1");
		Assert.Equal(0, LevelSelect.main.GetCurrentGroup());
	}

	[Fact]
	public void BeatingTheLastLevelPlaysTheEndingThenFreeModeUnlimitsReflections () {
		// 23 entries: levels 0 to 20 beaten (21 entries), then level 21 available and current.
		string[] progress = new string[23];
		for (int i = 0; i < 21; i++) progress[i] = "beatLevel" + i + "=1";
		progress[21] = "levelAvail21=1";
		progress[22] = "currentLevelId=21";
		Build(progress);
		Run(ToSelect + "mouse 400 300\npress ReflectToggle\nwait 1\nland\ntouch key\nwait 0.1\ntouch carrot\nwait 1");
		Assert.Equal("ending", scene.game.GetState());
		// The ending runs on a timeline: music by 4 s, slide2 by 13 s, music stopped and level
		// select by 26 s.
		Run("wait 4");
		Assert.True(Ending.main.music.isPlaying);
		Assert.Contains(" texture slide1", Show());
		Run("wait 9");
		Assert.Contains(" texture slide2", Show());
		Run("wait 13");
		Assert.False(Ending.main.music.isPlaying);
		Assert.Equal("levelselect", scene.game.GetState());
		Assert.StartsWith("Congrats, you finished the game!", GameObject.Find("levelSelectText").GetComponent<GUIText>().text);
		Run("mouse 400 300\nwait 0.1\npress ReflectToggle\nwait 1\nland\ntouch key\nwait 0.1\npress FreeMode");
		// Free mode shows ":)" for the count and the alternate star texture.
		Assert.Equal(":)", scene.game.mirrorCount.text.text);
		Assert.Contains(" alpha 1.00 texture altStar", Show());
		for (int i = 0; i < 5; i++) Run("press ReflectToggle\nwait 0.1\npress ReflectToggle\nwait 0.1");
		// Five enter-and-confirm pairs give five reflect events, none refused in free mode.
		Assert.Equal(5, scene.game.tracker.events.FindAll(e => e.category == "reflect").Count);
		Run("press FreeMode");
		// Leaving free mode shows the count those reflections left, here below zero.
		Assert.Equal("x-2", scene.game.mirrorCount.text.text);
		Assert.Contains(" alpha 1.00 texture star", Show());
	}

	[Fact]
	public void MusicPlaysTheFirstGroupFadesInReflectModeAndMutes () {
		Build();
		Run("wait 3");
		AudioSource music = GameObject.Find("normalClip").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("group1", music.clip.name);
		// Music plays at full volume on the start screen, halves in a level and halves again in
		// reflect mode.
		Assert.Equal(1, music.volume, 2);
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 2\nland");
		Assert.Equal(0.5f, music.volume, 2);
		Run("press ReflectToggle\nwait 1");
		Assert.Equal(0.25f, music.volume, 2);
		Run("press Cancel\nwait 1\npress MuteMusic\nwait 0.1");
		Assert.Equal(0, music.volume);
		Run("press MuteMusic\nwait 0.1");
		// Unmuting restores the level's 0.5, not full volume.
		Assert.Equal(0.5f, music.volume, 2);
	}

	[Fact]
	public void HorizontalWalksJumpJumpsWhenGroundedAndTheClipFollows () {
		Build();
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 1\nland\nwait 0.1");
		Assert.Contains(" clip idle", Show());
		float x = scene.player.transform.position.x;
		Run("axis Horizontal 1\nwait 0.5");
		Assert.True(scene.player.transform.position.x > x + 1);
		Assert.Contains(" clip walkRight", Show());
		Run("axis Horizontal 0\npress Jump\nwait 0.1");
		Assert.True(scene.player.GetComponent<Rigidbody>().velocity.y > 0);
		Assert.Contains(" clip jumpStraight", Show());
		Run("press Jump\nwait 0.1");
		// Splitting on "sound: jump" gives two parts for exactly one occurrence, so the second
		// press, in the air, doesn't jump.
		Assert.Equal(2, log.ToString().Split("sound: jump").Length);
	}

	[Fact]
	public void TouchingAConveyorCarriesThePlayerAlongItWithoutGravity () {
		Build("levelAvail7=1", "currentLevelId=7");
		Run(ToSelect + "mouse 550 300\npress ReflectToggle\nwait 1\ntouch conv 0 edge 0\nwait 0.5");
		Rigidbody body = scene.player.GetComponent<Rigidbody>();
		Vector3 v = body.velocity, p = scene.player.transform.position;
		Run("wait 0.02");
		Assert.Equal(3, v.x, 3);
		Assert.True(v.y > 0);
		// Over 0.02 s the position moves by exactly v times 0.02, so gravity isn't being added
		// while on the conveyor.
		Assert.True(Vector3.Distance(p + v * 0.02f, scene.player.transform.position) < 1e-4f);
		Run("leave conv 0 edge 0\nwait 0.5");
		// Once it leaves the conveyor, the vertical speed falls by more than 15 in 0.5 s.
		Assert.True(body.velocity.y < v.y - 15);
	}

	[Fact]
	public void TrackingKeepsEachEventWithItsJson () {
		Build("levelAvail9=1", "currentLevelId=9");
		Run(ToSelect + "mouse 300 300\npress ReflectToggle\nwait 1\nland\ntouch mirror\nwait 1\nmouse 400 300\npress ReflectToggle\nwait 0.5\npress ReflectToggle\nwait 0.1\npress Reset\nwait 0.1\ntouch key\nwait 0.1\ntouch carrot\nwait 0.1");
		// StartsWith lets the reflect entry stop after lineStart; Reset logs startLevel before
		// resetLevel.
		string[] expected = { "startLevel 9", "gotMirror {\"mirrorPos\":[56.0,-19.5]}", "reflect {\"mirrorAngle\":1.5707963705062866,\"lineStart\":[56.0,-18.5]", "startLevel 9", "resetLevel 9", "gotKey {\"keyPos\":[52.0,-20.5]}", "beatLevel 9" };
		Assert.Equal(expected.Length, scene.game.tracker.events.Count);
		for (int i = 0; i < expected.Length; i++)
			Assert.StartsWith(expected[i], scene.game.tracker.events[i].category + " " + scene.game.tracker.events[i].dataJson);
	}

	[Fact]
	public void TypingVexaShowsTheSecretHead () {
		Build();
		// The word arrives in pieces; the head appears only once the last letter is typed.
		Run("wait 0.1\ntype ve\ntype x");
		Assert.Null(GameObject.Find("head"));
		Run("type a\nwait 0.1");
		Assert.NotNull(GameObject.Find("head"));
	}

	[Fact]
	public void DebugResetHandsThePreviewToDebugTriangulateAndDebugNextSteps () {
		Build();
		Run(ToSelect + "mouse 250 300\npress ReflectToggle\nwait 1\nland\nmouse 400 300\npress ReflectToggle\nwait 0.5\npress DebugReset");
		DebugTriangulate debug = scene.game.debugHost;
		// DebugReset hands the preview polygon to the debug triangulator, which starts with the
		// same vertex count.
		Assert.Equal(scene.game.previewPolygon.sharedMesh.vertexCount, debug.polys.GetNumVertices());
		Assert.False(debug.isDone);
		// At most 30 DebugNext steps are allowed for it to finish, each logging "Stepping".
		for (int i = 0; i < 30 && !debug.isDone; i++) Run("press DebugNext");
		Assert.True(debug.isDone);
		Assert.Contains("Stepping", log.ToString());
	}
}
