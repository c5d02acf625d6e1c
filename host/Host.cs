// The start: a console host doing Unity's part and no more. It builds the game's scene in code from the
// game's own classes (Unity scenes are not written), runs the frame loop through the engine stand-in,
// turns typed commands into input and physics contacts, and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Entry point: one scene whose progress file is playerprefs.txt, with everything it shows
	/// written to the console.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Each line of standard input is one command, and the loop ends at end of input.
		/// </summary>
		public static void Main(string[] args) {
			Scene scene = Scene.Build("playerprefs.txt", Console.Out);
			for (string line = Console.In.ReadLine(); line != null; line = Console.In.ReadLine())
				scene.Run(line);
		}
	}

	/// <summary>
	/// Holds the built scene and what the host tracks between commands: the overlaps it was told of
	/// and the ground under the player.
	/// </summary>
	public class Scene
	{
		public GameController game;
		public GameObject player;
		TextWriter output;
		/// <summary>
		/// Objects the player was told to overlap, each with its collider as passed to the player
		/// in trigger messages; an entry stays until a leave command or until its object is
		/// destroyed.
		/// </summary>
		Dictionary<GameObject, Collider> touching = new Dictionary<GameObject, Collider>();
		/// <summary>
		/// Height taken at the last land command; grounded stays true until the player moves up or
		/// rises above it.
		/// </summary>
		float groundY;
		bool grounded;

		// builds the scene the game's scripts expect, wakes it and runs its first frame
		public static Scene Build(string prefsPath, TextWriter output) {
			// Reset empties the scene and turns loading on, so the components that Make adds are
			// not woken as they are added.
			Engine.Reset();
			// These static fields, and the sweep step below, outlive a scene, so each is cleared
			// before a new one is built in the same process.
			GameController.Singleton = null;
			LevelSelect.main = null;
			FadeCurtains.main = null;
			Ending.main = null;
			MusicManager.main = null;
			Profile.main = null;
			TitleCards.main = null;
			ProGeo.s_debugSweepStep = 0;
			// Setting the path drops the cached values, so the next read loads this file.
			PlayerPrefs.path = prefsPath;
			Scene scene = new Scene { output = output };
			scene.Make();
			// Load runs only after Make has set every field, so each Awake sees its references in
			// place; it wakes objects in the order they were made, and prefabs are no longer in
			// the scene to be woken.
			Engine.Load();
			// Set after Reset, which clears it, and before the first Frame, so that frame already
			// runs Contacts.
			Engine.fixedStep = scene.Contacts;
			// The first frame calls Start on each woken script and runs one round of updates, with
			// time at 0.02.
			Engine.Frame();
			return scene;
		}

		/// <summary>
		/// The parent is set first, so x and y are local to it; components added while loading are
		/// woken later by Load.
		/// </summary>
		static GameObject Obj(string name, Transform parent, float x, float y, params Type[] components) {
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, 0);
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// GUIText takes x and y as fractions of the screen, as in Unity, so 0.5, 0.6 is centred
		/// and a little above the middle.
		/// </summary>
		static GUIText Text(string name, Transform parent, float x, float y, string text) {
			GUIText t = Obj(name, parent, x, y, typeof(GUIText)).GetComponent<GUIText>();
			t.text = text;
			t.fontSize = 16;
			return t;
		}

		static AudioClip Clip(string name) { return new AudioClip { name = name }; }

		/// <summary>
		/// The active flag is set before the object leaves the scene, because copies take it over;
		/// once out of the objects list, the prefab is never seen by Load, Frame or Show.
		/// </summary>
		static GameObject Prefab(GameObject go, bool active) {
			go.SetActive(active);
			Engine.MakePrefab(go);
			return go;
		}

		void Make() {
			// The keys' connections target this object, so OnGetKey reaches the controller.
			GameObject gcObj = Obj("gameController", null, 0, 0, typeof(GameController), typeof(MeshFilter), typeof(DynamicMeshCollider), typeof(Connectable));
			GameController gc = game = gcObj.GetComponent<GameController>();
			ReflectingWidget widget = Obj("reflectingWidget", gcObj.transform, 0, 0, typeof(ReflectingWidget)).GetComponent<ReflectingWidget>();
			widget.game = gc;
			widget.gfx = Obj("mirrorLine", widget.transform, 0, 0, typeof(Renderer), typeof(FadeAnim));
			Obj("reflectShade", gcObj.transform, 0, 0, typeof(Renderer), typeof(FadeAnim), typeof(FadeWithReflectMode));

			GameObject cam = Obj("mainCamera", null, 0, 0, typeof(Camera));
			cam.transform.position = new Vector3(0, 0, -10);
			cam.GetComponent<Camera>().orthographicSize = 6;
			gc.hostcam = cam.GetComponent<Camera>();
			// The flap is a child of the camera at z -10, so local z 10 puts it at world z 0; this
			// replaces the z of 0 that Obj set.
			Obj("cornerMenuFlap", cam.transform, 7.5f, 5.5f, typeof(Renderer)).transform.localPosition = new Vector3(7.5f, 5.5f, 10);
			Text("cornerMenuFlapLabel", null, 0.93f, 0.9f, "Menu");
			GameObject curtains = Obj("curtains", cam.transform, 0, 0, typeof(FadeCurtains), typeof(Renderer));
			curtains.GetComponent<Renderer>().material.color = Color.black;

			GameObject start = Obj("startScreen", null, 0, 0, typeof(GameScreen));
			Text("title", start.transform, 0.5f, 0.6f, "Press ReflectToggle to begin");
			gc.startscreen = start;

			Profile profile = gc.profile = Obj("profile", null, 0, 0, typeof(Profile)).GetComponent<Profile>();
			Tracking tracker = gc.tracker = Obj("tracking", null, 0, 0, typeof(Tracking)).GetComponent<Tracking>();

			GameObject ls = Obj("levelSelect", cam.transform, 0, 0, typeof(LevelSelect));
			// Local z 10 under the camera, as for the flap.
			ls.transform.localPosition = new Vector3(0, 0, 10);
			LevelSelect select = gc.levelSelectScreen = ls.GetComponent<LevelSelect>();
			select.profile = profile;
			select.widgetSpacing = 2;
			select.levelNumber = Text("levelSelectNumber", null, 0.5f, 0.6f, "");
			select.mainText = Text("levelSelectText", null, 0.5f, 0.85f, "");
			select.notBeatErrorSound = Clip("notBeatError");
			select.enterLevelSound = Clip("enterLevel");
			select.nextIcon = Obj("nextArrow", ls.transform, 6, -3, typeof(Renderer));
			select.prevIcon = Obj("prevArrow", ls.transform, -6, -3, typeof(Renderer));
			select.printsStart = Obj("printsStart", ls.transform, -7, -1).transform;
			select.printsEnd = Obj("printsEnd", ls.transform, 7, -1).transform;
			// Node, curve and prints prefabs stay active, so their copies start active and are
			// woken when made.
			select.printsGen.nodePrefab = Prefab(Obj("node", null, 0, 0), true);
			select.printsGen.curvePrefab = Prefab(Obj("curve", null, 0, 0, typeof(SubdivisionCurve)), true).GetComponent<SubdivisionCurve>();
			Footprints prints = select.printsGen.printsPrefab = Prefab(Obj("prints", null, 0, 0, typeof(Footprints)), true).GetComponent<Footprints>();
			prints.curveGen.enabled = true;
			prints.curveGen.stepPrefab = Prefab(Obj("step", null, 0, 0, typeof(Renderer), typeof(Pulser)), true);
			prints.curveGen.stepPrefab.GetComponent<Pulser>().playOnAwake = true;
			// Seven icons, levelwidget1 to levelwidget7, each with an unbeaten child offset 0.2 in
			// x and a beaten child.
			for (int i = 1; i <= 7; i++) {
				LevelIcon icon = Obj("levelwidget" + i, ls.transform, 0, 0, typeof(LevelIcon)).GetComponent<LevelIcon>();
				icon.unbeatIcon = Obj("unbeaten", icon.transform, 0, 0, typeof(Renderer), typeof(PositionAnimation));
				icon.unbeatIcon.GetComponent<PositionAnimation>().offset = new Vector3(0.2f, 0, 0);
				icon.beatIcon = Obj("beaten", icon.transform, 0, 0, typeof(Renderer));
			}

			Text("titleCard", null, 0.5f, 0.5f, "").gameObject.AddComponent<TitleCards>();
			Ending ending = Obj("ending", null, 0, 0, typeof(GUITexture), typeof(Ending)).GetComponent<Ending>();
			ending.slides.Add(new Texture { name = "slide1" });
			ending.slides.Add(new Texture { name = "slide2" });
			ending.music = Obj("endingMusic", ending.transform, 0, 0, typeof(MuteOnPause)).GetComponent<AudioSource>();
			ending.music.clip = Clip("ending");

			MusicManager music = Obj("musicManager", null, 0, 0, typeof(MusicManager)).GetComponent<MusicManager>();
			// Null when no music file is found, and also when the file found is audio, since that
			// loads as an AudioClip and as gives null.
			music.configXml = Resources.Load("music") as TextAsset;
			music.reverb = Obj("reverb", music.transform, 0, 0, typeof(AudioReverbZone)).GetComponent<AudioReverbZone>();

			CornerMenu menu = gc.menu = Obj("cornerMenu", null, 0, 0, typeof(CornerMenu)).GetComponent<CornerMenu>();
			menu.game = gc;
			menu.music = music;
			menu.profile = profile;
			menu.errorSound = Clip("error");
			menu.flapAnim = Obj("flap", menu.transform, 0, 0, typeof(tk2dAnimatedSprite)).GetComponent<tk2dAnimatedSprite>();
			menu.flapAnim.clipNames = new string[] { "open" };
			// Pairs of object name and label.
			string[] items = { "back", "Back", "credits", "Credits", "music", "Music", "reset", "Reset", "select", "Level Select", "skip", "Skip Level" };
			// i steps by 2, so each item sits 0.05 below the last: back at 0.8, credits at 0.75,
			// down to skip at 0.55.
			for (int i = 0; i < items.Length; i += 2) Text(items[i], menu.transform, 0.85f, 0.8f - i * 0.025f, items[i + 1]);

			MirrorCount count = gc.mirrorCount = Obj("mirrorCount", null, 0, 0, typeof(MirrorCount), typeof(PositionAnimation)).GetComponent<MirrorCount>();
			count.GetComponent<PositionAnimation>().offset = new Vector3(0.2f, 0, 0);
			count.game = gc;
			count.text = Text("mirrorCountText", count.transform, 0, 0, "");
			count.icon = Obj("mirrorCountIcon", count.transform, 0, 0, typeof(Renderer));

			gc.levelNumber = Text("levelNumber", null, 0.08f, 0.95f, "");
			gc.levelNumber.gameObject.AddComponent<GUITextShadow>();

			player = gc.player = Obj("player", null, 0, 0, typeof(PlayerControl), typeof(PlayerAnim));
			player.GetComponent<PlayerControl>().eventListeners = new GameObject[0];
			player.GetComponent<PlayerControl>().jumpSnd = Clip("jump");
			PlayerAnim anim = player.GetComponent<PlayerAnim>();
			anim.player = player.GetComponent<PlayerControl>();
			anim.anim = Obj("sprite", player.transform, 0, 0, typeof(Renderer), typeof(tk2dAnimatedSprite)).GetComponent<tk2dAnimatedSprite>();
			anim.anim.clipNames = new string[] { "idle", "walkLeft", "walkRight", "jumpLeft", "jumpRight", "jumpStraight" };

			GameObject goalFx = Obj("goalFx", null, 0, 0, typeof(ParticleSystem));
			GameObject carrot = Obj("carrot", null, 0, 0, typeof(SphereCollider), typeof(Star));
			Star star = carrot.GetComponent<Star>();
			star.game = gc;
			star.getFx = goalFx.GetComponent<ParticleSystem>();
			star.getSound = Clip("goalGet");
			star.lockedSound = Clip("goalLocked");
			star.lockSprite = Obj("lock", carrot.transform, 0, 0, typeof(Renderer)).GetComponent<Renderer>();
			star.starSprite = Obj("star", carrot.transform, 0, 0, typeof(Renderer), typeof(Pulser)).GetComponent<Renderer>();
			star.starSprite.material.mainTexture = new Texture { name = "star" };
			star.altTextures = new Texture[] { new Texture { name = "altStar" } };
			star.altScales = new float[] { 1.5f };
			// The carrot, both keys and the mirror become inactive prefabs, so each copy starts
			// inactive and Clone does not wake it.
			gc.carrotPrefab = Prefab(carrot, false);
			gc.keyPrefab = Prefab(Key("key", gcObj), false);
			gc.ballKeyPrefab = Prefab(Key("ballKey", gcObj), false);
			Mirror mirror = Obj("mirror", null, 0, 0, typeof(SphereCollider), typeof(Mirror), typeof(Renderer)).GetComponent<Mirror>();
			// The target lies outside the prefab, so every copy made by Clone keeps pointing at
			// this same scene icon.
			mirror.flyTarget = count.icon.transform;
			mirror.mainCam = gc.hostcam;
			mirror.tracker = tracker;
			mirror.onGetSound = Clip("getMirror");
			gc.mirrorPrefab = Prefab(mirror.gameObject, false);
			gc.keyFx = Obj("keyFx", null, 0, 0, typeof(Renderer), typeof(Pulser));

			gc.background = Obj("background", null, 0, 0, typeof(Renderer));
			SafeArea safe = gc.safeArea = Obj("safeArea", null, 0, 0, typeof(SafeArea), typeof(BoxCollider)).GetComponent<SafeArea>();
			safe.controller = gc;
			safe.GetComponent<BoxCollider>().isTrigger = true;
			safe.GetComponent<BoxCollider>().size = new Vector3(14, 14, 20);

			gc.mainPolygon = MeshObj("mainPolygon");
			gc.mainOutline = MeshObj("mainOutline");
			gc.rockPolygon = MeshObj("rockPolygon");
			gc.rockOutline = MeshObj("rockOutline");
			gc.previewPolygon = MeshObj("previewPolygon");
			gc.previewOutline = MeshObj("previewOutline");
			gc.conveyorsMesh = MeshObj("conveyors");
			gc.rockCollider = Obj("rockCollider", null, 0, 0, typeof(DynamicMeshCollider)).GetComponent<DynamicMeshCollider>();
			gc.debugHost = Obj("debugTriangulate", null, 0, 0, typeof(DebugTriangulate)).GetComponent<DebugTriangulate>();
			gc.mirrorPosIcon = Obj("mirrorPosIcon", null, 0, 0, typeof(Renderer)).GetComponent<Renderer>();
			gc.mirrorPosIcon.enabled = false;
			gc.mainLight = Obj("light", null, 0, 0, typeof(Light)).GetComponent<Light>();
			gc.levelsText = Resources.Load("levels") as TextAsset;
			gc.goalGetSound = Clip("goalGet");
			gc.startReflectSnd = Clip("startReflect");
			gc.cancelReflectSnd = Clip("cancelReflect");
			gc.confirmReflectSnd = Clip("confirmReflect");
			gc.goalLockedSound = Clip("goalLocked");
			gc.maxedReflectionsSnd = Clip("maxedReflections");
			gc.freeModeSnd = Clip("freeMode");
			// Eight rotation clips, rotate0 to rotate7.
			gc.rotationSounds.clips = new AudioClip[8];
			for (int i = 0; i < 8; i++) gc.rotationSounds.clips[i] = Clip("rotate" + i);

			SecretHead secret = Obj("secretHead", null, 0, 0, typeof(SecretHead)).GetComponent<SecretHead>();
			secret.head = Obj("head", secret.transform, 0, 0, typeof(Renderer));
		}

		static MeshFilter MeshObj(string name) {
			return Obj(name, null, 0, 0, typeof(MeshFilter), typeof(Renderer)).GetComponent<MeshFilter>();
		}

		// a key whose OnTouchedPlayer reaches the game controller's OnGetKey
		static GameObject Key(string name, GameObject gc) {
			GameObject key = Obj(name, null, 0, 0, typeof(Rigidbody), typeof(SphereCollider), typeof(Key), typeof(Connectable), typeof(Renderer));
			key.GetComponent<SphereCollider>().isTrigger = true;
			key.GetComponent<Rigidbody>().useGravity = false;
			key.GetComponent<Key>().touchLockedAnim = Obj("touchLocked", key.transform, 0, 0, typeof(Renderer), typeof(Pulser));
			// The target is outside the prefab, so in each copy the Connection is copied with its
			// target still the scene's controller; TriggerEvent then sends OnGetKey with the key's
			// own object as argument.
			key.GetComponent<Connectable>().connections.Add(new Connectable.Connection { eventName = "OnTouchedPlayer", target = gc, message = "OnGetKey" });
			return key;
		}

		// the physics engine's part: overlaps the host was told of, and the ground under the player
		void Contacts() {
			// Iterates over a copy because entries for destroyed objects are removed inside the
			// loop.
			foreach (KeyValuePair<GameObject, Collider> t in new List<KeyValuePair<GameObject, Collider>>(touching)) {
				// Unity's bool test on an Object is false once the object is destroyed, so such an
				// entry is dropped without any message.
				if (!t.Key) { touching.Remove(t.Key); continue; }
				// Each remaining overlap is reported as OnTriggerStay on every fixed step until a
				// leave command.
				Trigger(t.Key, t.Value, "OnTriggerStay");
			}
			// Ground exists only after a land command, and not while the player is inactive.
			if (!grounded || !player.activeInHierarchy) return;
			Rigidbody rb = player.GetComponent<Rigidbody>();
			// Moving up, or standing above the recorded height, as after a jump, ends contact
			// until the next land command.
			if (rb.velocity.y > 0 || player.transform.position.y > groundY) { grounded = false; return; }
			// The player is held on the ground: falling speed is zeroed and y is snapped back,
			// e.g. a drop to 1.98 under groundY 2 returns to 2.
			rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
			player.transform.position = new Vector3(player.transform.position.x, groundY, player.transform.position.z);
			player.SendMessage("OnCollisionStay", Ground(), SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The other object hears first, with the player's collider; the player hears only while
		/// active, with the collider stored for that object, null if it has none.
		/// </summary>
		void Trigger(GameObject other, Collider otherCollider, string message) {
			Collider playerCollider = player.GetComponent<Collider>();
			other.SendMessage(message, playerCollider, SendMessageOptions.DontRequireReceiver);
			if (player.activeInHierarchy) player.SendMessage(message, otherCollider, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The ground reads as a hit on the controller's object, with one contact at the player's
		/// feet and an upward normal.
		/// </summary>
		Collision Ground() {
			return new Collision { gameObject = game.gameObject, contacts = new ContactPoint[] { new ContactPoint { point = player.transform.position, normal = Vector3.up } } };
		}

		// the first active object of that name, or a copy of it
		static GameObject Named(string name) {
			// Copies made by Instantiate carry the suffix (Clone), so touch key finds key(Clone)
			// when no object is named key.
			return GameObject.Find(name) ?? GameObject.Find(name + "(Clone)");
		}

		/// <summary>
		/// The first word is the command and the rest its argument; commands that give one-frame
		/// input run one frame at once, because the end of every frame clears that input.
		/// </summary>
		public void Run(string line) {
			line = line.Trim();
			// Blank lines and lines starting with # are ignored.
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] parts = line.Split(new char[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : "";
			// Multi-word arguments split on single spaces, as axis and mouse need: axis Horizontal
			// 1 gives name Horizontal and value 1.
			string[] args = arg.Split(' ');
			switch (parts[0]) {
				case "wait":
					// Seconds become whole frames: with deltaTime 0.02, wait 1 runs 50 frames, and
					// wait 0.01 rounds 0.5 to even, so it runs none.
					for (int n = (int)Math.Round(Float(arg) / Time.deltaTime); n > 0; n--) Engine.Frame();
					break;
				case "press": Input.PressButton(arg); Engine.Frame(); break;
				case "click": Input.ClickMouse(); Engine.Frame(); break;
				case "scroll": Input.SetAxisForFrame("Mouse ScrollWheel", Float(arg)); Engine.Frame(); break;
				case "type": Input.inputString = arg; Engine.Frame(); break;
				// Hold marks the button down for the next frame too, while holding keeps GetButton
				// true across frames; neither hold nor release runs a frame.
				case "hold": Input.HoldButton(arg, true); break;
				case "release": Input.HoldButton(arg, false); break;
				// The axis keeps its value until set again; a missing value throws, since args has
				// no second entry.
				case "axis": Input.SetAxis(args[0], Float(args[1])); break;
				case "mouse": Input.mousePosition = new Vector3(Float(args[0]), Float(args[1]), 0); break;
				case "touch": {
					GameObject other = Named(arg);
					if (other == null) { output.WriteLine("no active object named " + arg); break; }
					// Touching the same object again replaces its entry and sends OnTriggerEnter
					// once more.
					touching[other] = other.GetComponent<Collider>();
					Trigger(other, touching[other], "OnTriggerEnter");
					break;
				}
				case "leave": {
					GameObject other = Named(arg);
					// Only an overlap made by touch can be left.
					if (other == null || !touching.ContainsKey(other)) { output.WriteLine("not touching " + arg); break; }
					Collider c = touching[other];
					touching.Remove(other);
					Trigger(other, c, "OnTriggerExit");
					break;
				}
				case "land":
					// The ground height is wherever the player stands now.
					grounded = true;
					groundY = player.transform.position.y;
					player.SendMessage("OnCollisionEnter", Ground(), SendMessageOptions.DontRequireReceiver);
					break;
				case "show": Show(); break;
				// The whole line is echoed, so an unknown command is shown as typed.
				default: output.WriteLine("unknown command: " + line); break;
			}
		}

		/// <summary>
		/// The invariant culture keeps the decimal point a dot; a malformed number throws
		/// FormatException, which Run does not catch, so it ends the program.
		/// </summary>
		static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// what the screen shows: state, texts, drawn objects with their meshes, clips and textures, playing sounds
		public void Show() {
			output.WriteLine("state " + game.GetState());
			Camera cam = Camera.main;
			foreach (GameObject go in Engine.Scene()) {
				// Inactive objects are skipped entirely, with their texts, meshes and sounds.
				if (!go.activeInHierarchy) continue;
				GUIText text = go.GetComponent<GUIText>();
				// Newlines are escaped so that each text stays on one output line.
				if (text != null && text.enabled)
					output.WriteLine("text " + go.name + ": " + text.text.Replace("\n", "\\n"));
				Renderer r = go.GetComponent<Renderer>();
				MeshFilter mf = go.GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				// A mesh counts only when it has vertices, so an emptied level mesh is not listed.
				bool hasMesh = mesh != null && mesh.vertexCount > 0;
				bool drawn = r != null && r.enabled;
				GUITexture gt = go.GetComponent<GUITexture>();
				// The texture comes from the renderer's material when that is drawn, otherwise
				// from an enabled GUITexture.
				Texture tex = drawn ? r.material.mainTexture : gt != null && gt.enabled ? gt.texture : null;
				// An object is listed when any one holds: an enabled renderer, a mesh with
				// vertices, or a texture.
				if (drawn || hasMesh || tex != null) {
					Vector3 p = go.transform.position, s = cam.WorldToScreenPoint(p);
					string line = string.Format(CultureInfo.InvariantCulture, "object {0} at {1} screen ({2:F0}, {3:F0})", go.name, p, s.x, s.y);
					if (drawn) line += string.Format(CultureInfo.InvariantCulture, " alpha {0:F2}", r.material.color.a);
					// Triangle count is the index count over 3: 6 indices give 2 tris.
					if (hasMesh) line += " mesh " + mesh.vertexCount + " verts " + mesh.triangles.Length / 3 + " tris";
					tk2dAnimatedSprite sprite = go.GetComponent<tk2dAnimatedSprite>();
					// The clip name is looked up by the sprite's current clipId in its clipNames.
					if (sprite != null) line += " clip " + sprite.clipNames[sprite.clipId];
					if (tex != null) line += " texture " + tex.name;
					output.WriteLine(line);
				}
				AudioSource src = go.GetComponent<AudioSource>();
				// Only sources that are playing are listed, with no clip printed as (none).
				if (src != null && src.isPlaying)
					output.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0}: {1} volume {2:F2}", go.name, src.clip != null ? src.clip.name : "(none)", src.volume));
			}
		}
	}
}
