using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Check;

public class WorldTests
{
	// a box in world or screen space that logs the mouse's comings and goings
	class Box : MouseEventManager.Listener
	{
		public string name, space = "world";
		public Bounds bounds;
		public List<string> log;
		public Box (string name, float x, float y, float size, List<string> log) { this.name = name; bounds = new Bounds(new Vector3(x, y, 0), new Vector3(size, size, 2)); this.log = log; }
		public Bounds GetBounds () { return bounds; }
		public string GetSpace () { return space; }
		public void OnMouseEnter () { log.Add(name + " enter"); }
		public void OnMouseExit () { log.Add(name + " exit"); }
	}

	[Fact]
	public void MouseEventsEnterTheNewTargetAndExitTheOld () {
		Engine.Reset();
		new GameObject("camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
		List<string> log = new List<string>();
		// C is sized in pixels and spans 700 to 800 by 500 to 600, so (760, 560) lands inside it.
		Box a = new Box("A", 0, 0, 2, log), c = new Box("C", 750, 550, 100, log) { space = "screen" };
		MouseEventManager mgr = new MouseEventManager();
		// The null entry and the larger "under" box share the origin with A, so Update must pass
		// over nulls, and listing order, not size, picks the target.
		mgr.SetTargets(new List<MouseEventManager.Listener> { null, a, new Box("under", 0, 0, 4, log), new Box("B", 3, 0, 2, log), c });
		// the screen's middle is the world's origin: the first target listed there wins
		Input.mousePosition = new Vector3(400, 300, 0);
		mgr.Update();
		// A second Update with the mouse unmoved must not log another enter.
		mgr.Update();
		Assert.Equal(new List<string> { "A enter" }, log);
		// world x 3 (the camera is 5 high, 6.67 wide): B's enter, then A's exit
		Input.mousePosition = new Vector3(580, 300, 0);
		mgr.Update();
		// 200 px up is world y 3.33, above every box, so only B's exit follows and nothing enters.
		Input.mousePosition = new Vector3(400, 500, 0);
		mgr.Update();
		Assert.Equal(new List<string> { "A enter", "B enter", "A exit", "B exit" }, log);
		// screen space, then switched off under the mouse, and on again
		log.Clear();
		Input.mousePosition = new Vector3(760, 560, 0);
		mgr.Update();
		Assert.Same(c, mgr.GetCurrentTarget());
		// Switching off exits the current target, and switching on lets the next Update enter it
		// again.
		mgr.SetActive(false);
		mgr.SetActive(true);
		mgr.Update();
		Assert.Equal(new List<string> { "C enter", "C exit", "C enter" }, log);
	}

	[Fact]
	public void RotationSoundsPickAClipAndPanByAngle () {
		Engine.Reset();
		RotationSounds rs = new RotationSounds { clips = new AudioClip[8] };
		for (int i = 0; i < 8; i++) rs.clips[i] = new AudioClip { name = "rotate" + i };
		rs.Init();
		AudioSource[] src = new AudioSource[8];
		foreach (GameObject go in Engine.Scene()) {
			AudioSource s = go.GetComponent<AudioSource>();
			// Each clip gets its own source in the scene, so sources are indexed by the clip they
			// hold.
			src[Array.IndexOf(rs.clips, s.clip)] = s;
		}
		// a quarter turn is clip 0, panned right; an eighth either side of 0 rad are clips 7 and 5, panned opposite ways
		float[] angles = { Mathf.PI / 2, Mathf.PI / 4, -Mathf.PI / 4, -2 * Mathf.PI };
		// -2π is a full turn, so it must give the same clip as 0 rad (6, between 7 and 5) and no
		// pan.
		int[] clip = { 0, 7, 5, 6 };
		float[] pan = { 1, 0.7071f, -0.7071f, 0 };
		for (int k = 0; k < angles.Length; k++) {
			rs.Play(angles[k]);
			Assert.True(src[clip[k]].isPlaying, "clip " + clip[k] + " for " + angles[k]);
			Assert.Equal(pan[k], src[clip[k]].pan, 3);
		}
	}

	// a game controller that is at a given level, kept out of the scene
	class AtLevel : GameController
	{
		public int level;
		public override int GetCurrentLevelId () { return level; }
	}

	[Fact]
	public void MusicFollowsTheLevelsGroupAndMutes () {
		Engine.Reset();
		// Statics from earlier tests are cleared before the singletons are rebuilt.
		GameController.Singleton = null;
		MusicManager.main = null;
		AtLevel game = new GameObject("game").AddComponent<AtLevel>();
		Connectable events = game.gameObject.AddComponent<Connectable>();
		Engine.MakePrefab(game.gameObject);
		GameController.Singleton = game;
		MusicManager mm = new GameObject("music").AddComponent<MusicManager>();
		mm.reverb = new GameObject("reverb").AddComponent<AudioReverbZone>();
		mm.reverb.transform.parent = mm.transform;
		mm.configXml = new TextAsset("<music><group><clip normal=\"music/group1\"/></group><group><clip normal=\"music/group2\"/></group>"
			+ "<group><clip normal=\"music/group3\"/></group></music>");
		Engine.Load();
		Frames(1);
		List<AudioSource> src = new List<AudioSource>();
		foreach (Transform t in mm.transform)
			if (t.GetComponent<AudioSource>() != null) src.Add(t.GetComponent<AudioSource>());
		Assert.True(src.Count == 3 && src[0].clip.name == "group1" && src[0].isPlaying && !src[1].isPlaying);
		// level 4 of 3 groups plays the second; the first fades out and stops
		game.level = 4;
		events.TriggerEvent("OnEnterPlayingState");
		// This gives the fade enough frames to finish and stop the first source.
		Frames(110);
		Assert.True(!src[0].isPlaying && src[1].isPlaying && !src[2].isPlaying);
		Assert.Equal(0.5f, src[1].volume, 3);
	}

	static PlayerControl MakePlayer () {
		Engine.Reset();
		PlayerControl pc = new GameObject("player").AddComponent<PlayerControl>();
		pc.eventListeners = new GameObject[0];
		Engine.Load();
		pc.Reset();
		return pc;
	}

	static void Ground (PlayerControl pc) {
		// A contact whose normal points up counts as ground. Grounding has to be renewed every
		// frame, and without it the player is Jumping.
		pc.GetComponent<IsGrounded>().OnCollisionStay(new Collision { contacts = new ContactPoint[] { new ContactPoint { normal = Vector3.up } } });
	}

	[Fact]
	public void PlayerAcceleratesWithinItsLimits () {
		PlayerControl pc = MakePlayer();
		Rigidbody rb = pc.rigidbody;
		// walking from rest: up to 5 u/s
		Input.SetAxis("Horizontal", 1);
		for (int i = 0; i < 11; i++) { Ground(pc); Engine.Frame(); }
		Assert.Equal(5, rb.velocity.x, 3);
		// pushed to 10 on the ground with no input: it brakes at no more than 100 u/s^2
		Input.SetAxis("Horizontal", 0);
		rb.velocity = new Vector3(10, 0, 0);
		Ground(pc);
		Engine.Frame();
		// 10 less 8 is one frame's braking at 100 u/s², so each frame here is 0.02 s.
		Assert.Equal(8, rb.velocity.x, 3);
		// in the air with no input it keeps its speed
		Frames(5);
		Assert.Equal(8, rb.velocity.x, 3);
		Assert.Equal(PlayerState.Jumping, pc.state);
	}

	[Fact]
	public void PlayerJumpsOnlyFromTheGroundToItsHeight () {
		PlayerControl pc = MakePlayer();
		Rigidbody rb = pc.rigidbody;
		float g = 40, dt = Time.deltaTime;
		// in the air, Jump does nothing but fall
		Input.PressButton("Jump");
		Engine.Frame();
		Assert.Equal(-g * dt, rb.velocity.y, 3);
		Engine.Frame();
		// on the ground: the velocity that rises 1.2 against gravity 40
		rb.velocity = Vector3.zero;
		float y0 = pc.transform.position.y;
		Input.HoldButton("Jump", true);
		Ground(pc);
		Engine.Frame();
		// One frame of gravity has already been taken off the jump, so it is added back.
		// √(2·40·1.2) is about 9.8.
		float v0 = rb.velocity.y + g * dt;
		Assert.Equal(1.2f, v0 * v0 / (2 * g), 3);
		// held, it doesn't jump again on landing
		Ground(pc);
		Engine.Frame();
		// Two frames of gravity below v0 shows no second jump was added.
		Assert.Equal(v0 - 2 * g * dt, rb.velocity.y, 3);
		float top = y0;
		for (int i = 0; i < 30; i++) { Engine.Frame(); top = Math.Max(top, pc.transform.position.y); }
		// Stepping frame by frame peaks a little under the exact 1.2.
		Assert.InRange(top - y0, 1.05f, 1.2f);
	}

	static Conveyor MakeConveyor (Vector2 p1, Vector2 p2) {
		Conveyor conv = new GameObject("conveyor").AddComponent<Conveyor>();
		conv.Initialize(p1, p2, 0.25f);
		return conv;
	}

	[Fact]
	public void ConveyorCapsuleSpansItsPoints () {
		Engine.Reset();
		// slanted and vertical: the capsule's axis (its up) along the points, its ends a radius past them
		Vector2[][] ends = { new Vector2[] { new Vector2(1, 1), new Vector2(4, 5) }, new Vector2[] { new Vector2(2, 3), new Vector2(2, 1) } };
		foreach (Vector2[] e in ends) {
			Conveyor conv = MakeConveyor(e[0], e[1]);
			CapsuleCollider cap = conv.GetComponent<CapsuleCollider>();
			float len = Vector2.Distance(e[0], e[1]);
			Assert.True(cap.isTrigger);
			// The ends add one 0.25 radius each. For (1,1) to (4,5), length 5 gives height 5.5.
			Assert.Equal(len + 0.5f, cap.height, 4);
			Near((Vector2)((e[0] + e[1]) / 2), conv.transform.position);
			// A zero cross product allows up to point either way along the segment.
			Assert.Equal(0, Vector3.Cross(conv.transform.up, (Vector2)(e[1] - e[0])).magnitude, 3);
		}
	}

	[Fact]
	public void KeysFloatWhileOnAnyConveyor () {
		Engine.Reset();
		Conveyor a = MakeConveyor(new Vector2(0, 0), new Vector2(4, 0)), b = MakeConveyor(new Vector2(0, 1), new Vector2(4, 1));
		Key key = new GameObject("key").AddComponent<Key>();
		Rigidbody rb = key.gameObject.AddComponent<Rigidbody>();
		Collider kc = key.gameObject.AddComponent<SphereCollider>();
		Engine.Load();
		a.gameObject.SendMessage("OnTriggerEnter", kc);
		Assert.False(rb.useGravity);
		b.gameObject.SendMessage("OnTriggerEnter", kc);
		// The key stays afloat while any conveyor still holds it.
		a.gameObject.SendMessage("OnTriggerExit", kc);
		Assert.False(rb.useGravity);
		// the last conveyor under it going away lets it fall
		UnityEngine.Object.Destroy(b.gameObject);
		// Destroy sends no trigger exit, so removing a conveyor must still restore gravity.
		Engine.Frame();
		Assert.True(rb.useGravity);
	}
}
