/*
 * Runs a puzzle level loop built on a string state machine (startscreen, levelselect,
 * cuedLevelStart, playing, menu, fading states, ending). Transitions that need a fade set a state
 * and close FadeCurtains, and OnCurtainsClosed finishes them. InitPlaying copies the parsed
 * level's polygon and conveyors so reflections can change them, builds collider, fill and outline
 * meshes, and spawns keys, goals and mirror pickups; DeinitPlayObjects tears that down. In reflect
 * mode, Update reflects a duplicate of the current polygon along a mouse-driven mirror line each
 * frame as a preview, and on confirm commits the reflection and rebuilds collision. Keys and goals
 * call back into OnGetKey and OnTouchCarrot, and a level is beaten only once every key is
 * collected and every goal touched.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

[Serializable]
public class GameController : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; any later instance logs an error and destroys its own component.
	/// </summary>
	[NonSerialized] public static GameController Singleton;

	public Camera hostcam;
	public bool snapReflectAngle = true;
	public bool snapReflectPosition = true;
	/// <summary>
	/// Radians per second while easing toward goalMirrorAngle; one 45 degree step (PI/4) takes
	/// (PI/4)/(3PI/2) = 1/6 second.
	/// </summary>
	float previewRotateSpeed=3*Mathf.PI/2;
	/// <summary>
	/// World units per second that lineStart moves toward the snapped mouse target once within one
	/// unit of it.
	/// </summary>
	float previewTranslateSpeed=15;
	/// <summary>
	/// Radians per second of continuous rotation while a rotate button or the scroll wheel is
	/// active in free mode.
	/// </summary>
	float freeRotateSpeed=Mathf.PI/2;

	public LevelSelect levelSelectScreen;
	public CornerMenu menu;

	public Profile profile;
	public bool freeMode = false;

	public Tracking tracker;

	public MirrorCount mirrorCount;
	Vector2 ssMirrorCountOffset=new Vector2(20,0);

	public GUIText levelNumber;

	public GameObject player;
	public GameObject carrotPrefab;
	public GameObject keyPrefab;
	public GameObject keyFx=null;
	public GameObject ballKeyPrefab;
	public GameObject mirrorPrefab;
	public GameObject background;

	public SafeArea safeArea;
	public GameObject startscreen;

	public MeshFilter mainPolygon;
	public MeshFilter mainOutline;
	public float mainOutlineWidth=0.5f;
	/// <summary>
	/// Reused for every rebuild of the main outline and reallocated to each polygon's edge count.
	/// </summary>
	MeshBuffer outlineBuffer=new MeshBuffer();

	public DynamicMeshCollider rockCollider;
	public MeshFilter rockPolygon;
	public MeshFilter rockOutline;
	public float rockStrokeWidth=0.5f;
	MeshBuffer rockOutlineBuffer=new MeshBuffer();

	public MeshFilter previewPolygon;
	public MeshFilter previewOutline;
	MeshBuffer previewOutlineBuffer=new MeshBuffer();

	public DebugTriangulate debugHost;
	public Renderer mirrorPosIcon;

	public MeshFilter conveyorsMesh;
	public float conveyorsStrokeWidth=0.01f;
	MeshBuffer conveyorsBuffer=new MeshBuffer();

	public Light mainLight;
	public float fadeOutTime=.5f;
	public float fadeInTime=.1f;
	public float fastFadeOutTime=.25f;
	public float fastFadeInTime=.25f;
	bool doFastFade;
	float origLightIntensity;

	public TextAsset levelsText;
	/// <summary>
	/// Levels parsed past this count are dropped in Awake; index maxNumLevels-1 is the level that
	/// can lead to the ending.
	/// </summary>
	const int maxNumLevels=22;

	public AudioClip goalGetSound;
	public AudioClip startReflectSnd;
	public AudioClip cancelReflectSnd;
	public AudioClip confirmReflectSnd;
	public AudioClip goalLockedSound;
	public AudioClip maxedReflectionsSnd;
	public AudioClip freeModeSnd;
	public RotationSounds rotationSounds = new RotationSounds();

	public Color debugColor=Color.red;
	public float debugSecs=0;
	public bool debugUnlimited;
	public bool debugDrawPolygonOutline=false;

	List<LevelInfo> levels;
	int currLevId;
	int goalLevId;
	Mesh2D currLevPoly; // duplicate of level geometry;it gets chopped by reflections
	List<Mesh2D> currConveyors; // these are like currLevPoly;they get reflected. reset to orig on init,resetLevel
	/// <summary>
	/// Compared by exact string everywhere, so a misspelled state matches no branch and input is
	/// ignored.
	/// </summary>
	string gamestate;
	string preFadeState,postFadeState;
	int numKeysGot;
	int numKeys;
	int numCarrotsGot;
	List<GameObject> objectInsts=new List<GameObject>();
	/// <summary>
	/// Star components of the goals spawned for this level; their count is how many goal touches
	/// beat the level.
	/// </summary>
	List<Star> carrotRefs=new List<Star>();
	Conveyors convsInst;	
	bool isReflecting;
	/// <summary>
	/// Set in EnterReflectMode; Update checks it to hide the main meshes and show the preview
	/// meshes.
	/// </summary>
	bool justEnteredReflecting;
	int numReflectionsDone;
	int numReflectionsAllowed;
	/// <summary>
	/// lineStart is the smoothed mirror origin that is drawn and used; goalLineStart is the mouse
	/// target it chases.
	/// </summary>
	Vector2 lineStart=new Vector2(0,0);
	Vector2 goalLineStart=new Vector2(0,0);
	Vector2 lineEnd=new Vector2(0,0);
	/// <summary>
	/// mirrorAngle eases toward goalMirrorAngle in UpdateMirrorAngle; both are radians, PI/2 being
	/// vertical.
	/// </summary>
	float mirrorAngle;
	float goalMirrorAngle;
	Vector3 lastKeyPos;

	List<MouseEventManager.Listener> mouseListeners=new List<MouseEventManager.Listener>();
	MouseEventManager mouseMgr;
	CornerFlapWidget flapWidget;

	public virtual string GetState() { return gamestate; }
	public virtual bool IsFreeMode() { return freeMode; }
		
	/// <summary>
	/// False while the menu is open, because that is a separate "menu" state.
	/// </summary>
	public virtual bool GetIsInLevel() {return gamestate == "playing"; }
	public virtual LevelInfo GetLevel() { return levels[currLevId]; }
	public virtual List<LevelInfo> GetLevels() { return levels; }
	
	public virtual bool GetIsReflecting() { return isReflecting; }
	/// <summary>
	/// Remaining reflections; the mirror counter shows this same difference.
	/// </summary>
	public virtual bool GetHasMirrors() { return numReflectionsAllowed-numReflectionsDone > 0; }
	public virtual Vector2 GetMirrorPos() { return lineStart; }
	public virtual float GetMirrorAngle() { return mirrorAngle; }
	
	public virtual Camera GetHostCam() { return hostcam; }
	/// <summary>
	/// Equality test, so a level with no keys counts as fully unlocked from the start.
	/// </summary>
	public virtual bool GetAllKeysGot() { return numKeysGot == numKeys; }

	/// <summary>
	/// Each call while all keys are held adds one goal touch; when touches equal the number of
	/// spawned goals the level is recorded as beaten and a fade starts.
	/// </summary>
	public virtual void OnTouchCarrot(Star carrot) {
		if(gamestate == "playing") {
			if(GetAllKeysGot()) {
				++numCarrotsGot;
				if(numCarrotsGot==carrotRefs.Count) {
					if(tracker!=null) tracker.PostEvent("beatLevel",string.Empty+currLevId);
					profile.OnBeatLevel(currLevId);
					GetComponent<Connectable>().TriggerEvent("OnBeatCurrentLevel");
					// The ending plays only when the profile reports the game beaten and the level
					// just beaten is the last allowed index (21).
					if(profile.HasBeatGame() && currLevId == maxNumLevels-1)
						FadeToEnding();
					else
						FadeToLevelSelect(false);
				}
			} else {
				// got locked goalie
				BroadcastMessage("OnTouchLockedGoal",this,SendMessageOptions.DontRequireReceiver);
			}
		}		
	}
	
	/// <summary>
	/// Picking up a mirror raises the allowance, not the used count, so the remaining count shown
	/// goes up by one.
	/// </summary>
	public virtual void OnGetMirror(Mirror mirror) {
		if(gamestate == "playing") {
			++numReflectionsAllowed;
			mirrorCount.OnCountChanged(numReflectionsAllowed - numReflectionsDone);
			GetComponent<Connectable>().TriggerEvent("OnGetMirror");	
		}
	}
	
	public virtual void SetFadeAmount(float t) {
		// this is called by an external system to animate the level transition, especially
		// when it needs to transition to the level fast, and then animate fading in after.
		// since we don't use texture/light fade when we do this, we can ignore this message
	}

	/// <summary>
	/// The argument is unboxed to bool, so only a boxed bool is accepted. The fade finishes in
	/// OnCurtainsClosed, which tears down the level.
	/// </summary>
	public virtual void FadeToLevelSelect(object showTitleCard) {
		LevelSelect.main.CueToShow((bool)showTitleCard);
		gamestate = "fadingToLevelSelect";
		FadeCurtains.main.Close();
	}

	public virtual void FadeToEnding() {
		Ending.main.CueToShow();
		gamestate = "fadingToEnding";
		FadeCurtains.main.Close();
	}

	/// <summary>
	/// Only valid after OnCurtainsClosed has moved a fadingToEnding state to ending.
	/// </summary>
	public virtual void OnEndingDone() {
		Utils.Assert(gamestate == "ending");
		FadeToLevelSelect(false);
	}

	public virtual void OnKeysGotChanged() {
		// chicks have lockable state but the actual keys are the ones
		// that need to call the lock/unlock messages
		foreach(Star star in carrotRefs) {
			// Entries are null-checked because goal objects may already have been destroyed.
			if(star!=null) star.SetLocked(!GetAllKeysGot());
		}
  }

	public virtual int GetCurrentLevelId() {
		return currLevId;
	}

	public virtual Vector3 GetLastKeyPos() {
		return lastKeyPos;
	}
	
	/// <summary>
	/// Counts the key, re-locks or unlocks goals, plays the effect at the key's spot, removes the
	/// key and reports its position.
	/// </summary>
	public virtual void OnGetKey(GameObject keyObj) {
		if(gamestate == "playing") {
			++numKeysGot;
			OnKeysGotChanged();
			// Uses >= so the unlock broadcast repeats for any key collected after the count is
			// reached.
			if(numKeysGot >= numKeys) {
				BroadcastMessage("OnUnlockedGoalByKey",this,SendMessageOptions.DontRequireReceiver);
			}
			keyFx.transform.position = keyObj.transform.position;
			keyFx.SendMessage("Play");
			// Unity defers Destroy until the end of the frame, so keyObj's position is still
			// readable for the tracking payload below.
			Destroy(keyObj);
			if(tracker != null) {
				ToStringJsonWriter writer = new ToStringJsonWriter();
				writer.WriteObjectStart();
				writer.Write("keyPos",Utils.ToVector2(keyObj.transform.position));
				writer.WriteObjectEnd();
				tracker.PostEvent("gotKey",writer.GetString());				
			}
			GetComponent<Connectable>().TriggerEvent("OnGetKey");
		}
	}

	/// <summary>
	/// Turns every closed edge loop of polys into a ribbon of the given width, writing into buffer
	/// and then into mesh. Space is reserved for 4 vertices and 2 triangles per edge; each loop
	/// writes 2 vertices per loop vertex.
	/// </summary>
	public virtual void PolysToStroke(Mesh2D polys,float vmax,float width,MeshBuffer buffer,Mesh mesh) {
		bool[] doneEdges = new bool[polys.GetNumEdges()];
		for(int i=0;i<doneEdges.Length;++i) doneEdges[i]=false;

		buffer.Allocate(4*polys.GetNumEdges(),2*polys.GetNumEdges());
		int iv=0;
		int it=0;
		
		while(true) {
			// get next available edge
			int currEdge=0;
			// Picks the lowest-numbered edge not yet covered by an earlier loop; when none remain,
			// every loop is stroked.
			while(currEdge<doneEdges.Length && doneEdges[currEdge])
				++currEdge;
			if(currEdge >= doneEdges.Length) {
				break;
			}
			
			List<int> edgeLoop=polys.GetEdgeLoop(currEdge);
			foreach(int ei in edgeLoop) // mark all done
				doneEdges[ei]=true;
			edgeLoop.Reverse();
			
			// calc edge 2d params
			int numVerts=edgeLoop.Count;
			Vector2[] pts=new Vector2[numVerts];
			for(int i=0;i<edgeLoop.Count;++i) {
				int ei=edgeLoop[i];
				// Each edge contributes only its start point, so pts lists each loop vertex once
				// and the stroke closes the loop itself.
				int edgeStart=polys.edgeA[ei];
				pts[i]=polys.pts[edgeStart];
			}
			float[] coords=new float[numVerts];
			for(int i=0;i<numVerts;++i) {
				// Spreads texture v evenly by vertex index, not by length: a 4-vertex loop with
				// vmax 1 gets 0, 0.333, 0.667, 1.
				coords[i] = 1.0f*i/(numVerts-1) * vmax;
			}
			ProGeo.Stroke2D(pts,coords,0,numVerts-1,true,width,buffer,iv,it);
			iv += 2*numVerts;
			it += 2*numVerts;
		}
		
		buffer.SetAllNormals(new Vector3(0,0,-1));
		buffer.CopyToMesh(mesh);
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Must run after every change to currLevPoly: rebuilds the extruded belt mesh used for
	/// collision (z from -10 to 10), refreshes the collider, then re-triangulates the fill and
	/// redraws the outline.
	/// </summary>
	public virtual void OnCollidingGeometryChanged() {
		// re-init the geometry that has colliders in it
		ProGeo.BuildBeltMesh(currLevPoly.pts,currLevPoly.edgeA,currLevPoly.edgeB,
			-10,10,false,
			GetComponent<MeshFilter>().mesh);
		GetComponent<DynamicMeshCollider>().OnMeshChanged();
		
		ProGeo.TriangulateSimplePolygon(currLevPoly,mainPolygon.mesh,false);
		mainPolygon.mesh.RecalculateNormals();
		PolysToStroke(currLevPoly,1.0f,mainOutlineWidth,outlineBuffer,mainOutline.mesh);
	}
	
	/// <summary>
	/// Strokes each conveyor edge as its own open two-point strip, 4 vertices and 2 triangles per
	/// edge, so the totals below must match that exact layout.
	/// </summary>
	public virtual void UpdateConveyorVisuals(List<Mesh2D> conveyors) {
		// count how many verts we need for all the conveyors
		int totalTris = 0;
		int totalVerts = 0;
		foreach(Mesh2D conveyor in conveyors) {
			totalTris += 2*conveyor.GetNumEdges();
			totalVerts += 4*conveyor.GetNumEdges();
		}
		
		conveyorsBuffer.Allocate(totalVerts,totalTris);
		int it=0;
		int iv=0;
		foreach(Mesh2D conveyor in conveyors) {
			float currPos = 0;
			for(int i=0;i<conveyor.GetNumEdges();++i) {
				Vector2 a = conveyor.GetEdgeStart(i);
				Vector2 b = conveyor.GetEdgeEnd(i);
				//data drawn in cm units and then i shrink down to m units with the extra width param,
				//so make sure we divide back out when texture lookup is meters
				float len=Vector2.Distance(a,b);
				float v=conveyorsStrokeWidth;
				// v runs on along the whole conveyor so the texture stays continuous across edges:
				// with width 0.01, an edge of length 0.05 spans v 0 to 5 and the next starts at 5.
				float[] coords = {
					currPos/v,
					(currPos+len)/v
				};
				Vector2[] pts = {
					a,
					b
				};
				ProGeo.Stroke2D(pts,coords,0,1,false,conveyorsStrokeWidth,conveyorsBuffer,iv,it);
				it += 2;
				iv += 4;
				currPos += len;
			}
		}
		conveyorsBuffer.CopyToMesh(conveyorsMesh.mesh);
		conveyorsMesh.mesh.RecalculateBounds();
		conveyorsMesh.mesh.RecalculateNormals();
	}
		
	/// <summary>
	/// Builds a fresh playable level from the parsed data; anything left from a previous level must
	/// already be gone through DeinitPlayObjects.
	/// </summary>
	public virtual void InitPlaying(int levId) {
		currLevId = levId;
		gamestate = "playing";
		freeMode = false;
		
		menu.EnterHidden();
		ExitReflectMode();

		player.SetActive(true);
		mainPolygon.gameObject.SetActive(true);
		mainOutline.gameObject.SetActive(true);
		rockPolygon.gameObject.SetActive(true);
		rockOutline.gameObject.SetActive(true);
		flapWidget.SetActive(true);
		mouseMgr.SetActive(true);

		previewPolygon.gameObject.SetActive(false);
		previewOutline.gameObject.SetActive(false);

		// Keeps the index inside the parsed list for the lookups below.
		levId=Mathf.Clamp(levId,0,levels.Count-1);
		
		numReflectionsDone=0;

		profile.OnPlayingLevel(levId);

		// Works on a copy so reflections never change the parsed level, letting a reset restore
		// the original shape.
		currLevPoly = levels[levId].geo.Duplicate();
		OnCollidingGeometryChanged();
		
		// deal with static rock geo
		if(levels[levId].rockGeo.pts!=null) {
			ProGeo.BuildBeltMesh(levels[levId].rockGeo,
				-10,10,true,
				rockCollider.GetMesh());
			rockCollider.OnMeshChanged();
		
			ProGeo.TriangulateSimplePolygon(levels[levId].rockGeo,rockPolygon.mesh,false);
			rockPolygon.mesh.RecalculateNormals();
			PolysToStroke(levels[levId].rockGeo,1.0f,rockStrokeWidth,rockOutlineBuffer,rockOutline.mesh);
		} else {
			rockCollider.GetMesh().Clear();
			rockCollider.OnMeshChanged();
			rockPolygon.mesh.Clear();
			rockOutline.mesh.Clear();
		}
		
		currConveyors = new List<Mesh2D>();
		foreach(Mesh2D conveyor in levels[levId].conveyors) {
			currConveyors.Add(conveyor.Duplicate());
		}
		conveyorsMesh.mesh.Clear();
		UpdateConveyorVisuals(currConveyors);
		// Conveyor behaviour uses half the stroke width, matching the drawn strip.
		convsInst.Reset(currConveyors,conveyorsStrokeWidth/2);
		
		player.SetActive(true);
		player.transform.position = levels[levId].playerPos;
		player.GetComponent<Rigidbody>().velocity=new Vector3(0,0,0);
		player.GetComponent<PlayerControl>().Reset();
		
		background.transform.position = levels[levId].areaCenter;
		var backgroundPos = background.transform.position;
		// The background keeps the level's area center in x and y but is pushed back to z 10.
		backgroundPos.z = 10;
		background.transform.position = backgroundPos;
		
		safeArea.transform.position = levels[levId].areaCenter;
		var safeareaPos = safeArea.transform.position;
		safeareaPos.z = player.transform.position.z;
		safeArea.transform.position = safeareaPos;

		// The camera centers on the area and keeps its own depth.
		hostcam.transform.position = Utils.ToVector3(levels[levId].areaCenter,hostcam.transform.position.z);

		numKeys = 0;
		objectInsts.Clear();
		
		// The prefabs are scene templates; they stay inactive and hidden while their copies are
		// explicitly activated and shown below.
		keyPrefab.SetActive(false);
		Utils.HideAll(keyPrefab);
		ballKeyPrefab.SetActive(false);
		Utils.HideAll(ballKeyPrefab);
		mirrorPrefab.SetActive(false);
		Utils.HideAll(mirrorPrefab);
		
		numReflectionsAllowed = levels[levId].maxReflections;
		// Level 0 never activates the counter; DeinitPlayObjects has already deactivated it.
		if(levId>0) {
			mirrorCount.gameObject.SetActive(true);
			mirrorCount.Show();
			mirrorCount.OnCountChanged(numReflectionsAllowed);
		}		
		
		carrotRefs.Clear();
		carrotPrefab.SetActive(false);
		
		// Object types come from the level text: "key" and "ballKey" add to numKeys, "goal" adds a
		// goal, "mirror" adds a reflection pickup.
		foreach(LevelObject obj in levels[levId].objects) {
			GameObject objInst=null;
			if(obj.type == "key") {
				++numKeys;
				objInst = (GameObject)Instantiate(
					keyPrefab,
					obj.pos,
					keyPrefab.transform.rotation
				);
			} else if(obj.type == "goal") {
				objInst = (GameObject)Instantiate(
					carrotPrefab,
					obj.pos,
					carrotPrefab.transform.rotation
				);
				carrotRefs.Add((Star)objInst.GetComponent(typeof(Star)));
			} else if(obj.type == "ballKey") {
				++numKeys;
				objInst = (GameObject)Instantiate(
					ballKeyPrefab,
					obj.pos,
					ballKeyPrefab.transform.rotation
				);
				((Key)objInst.GetComponent(typeof(Key))).playerCollider = (Collider)player.GetComponent(typeof(Collider));
			} else if(obj.type == "mirror") {
				objInst = (GameObject)Instantiate(
					mirrorPrefab,
					obj.pos,
					mirrorPrefab.transform.rotation
				);
				((Mirror)objInst.GetComponent(typeof(Mirror))).receiver=gameObject;
			} else {
				Debug.LogError("Invalid gameobject type from Inkscape export: " + obj.type);
			}
			// Instances are parented here and recorded so DeinitPlayObjects can destroy them.
			objInst.transform.parent = transform;
			objInst.SetActive(true);
			Utils.ShowAll(objInst);
			objectInsts.Add(objInst);
		}
		numKeysGot = 0;
		// Runs after all goals exist, so they start locked whenever the level has at least one
		// key.
		OnKeysGotChanged();
		
		numCarrotsGot=0;
		
		// Shows a 1-based level number out of the number of parsed levels.
		levelNumber.text=("Moment " + (currLevId+1)) + "/" + (levels.Count);
		if(tracker!=null) tracker.PostEvent("startLevel",string.Empty+levId);

		BroadcastMessage("OnLevelChanged",this,SendMessageOptions.DontRequireReceiver);
		GetComponent<Connectable>().TriggerEvent("OnLevelChanged");
		GetComponent<Connectable>().TriggerEvent("OnEnterPlayingState");	
	}

	/// <summary>
	/// Shared by leaving a level and by ResetLevel; it leaves reflect mode first so the preview
	/// meshes are hidden and exit listeners fire.
	/// </summary>
	public virtual void DeinitPlayObjects() {
		if(isReflecting) ExitReflectMode();
		flapWidget.SetActive(false);
		mouseMgr.SetActive(false);
		player.SetActive(false);
		mainPolygon.gameObject.SetActive(false);
		mainOutline.gameObject.SetActive(false);
		rockPolygon.gameObject.SetActive(false);
		rockOutline.gameObject.SetActive(false);
		previewPolygon.gameObject.SetActive(false);
		previewOutline.gameObject.SetActive(false);
		mirrorCount.gameObject.SetActive(false);
		if(menu.GetIsActive()) menu.EnterHidden();

		foreach(GameObject obj in objectInsts) {
			Destroy(obj);
		}
		objectInsts.Clear();
		carrotRefs.Clear();
		GetComponent<Connectable>().TriggerEvent("OnExitPlayingState");	
	}

	public virtual void Awake() {
		if(Singleton != null) {
			Debug.LogError("Multiple game controllers in scene!");
			Destroy(this);
		} else {
			Singleton = this;
			
			// Parses the whole levels asset once; the resulting list is indexed by level id for
			// the rest of the session.
			StringReader reader =  new StringReader(levelsText.text);
			levels = LevelManager.ParseLevels(reader);
			if(levels.Count>maxNumLevels)
				levels.RemoveRange(maxNumLevels,levels.Count-maxNumLevels);
			Debug.Log("Read in " + levels.Count + " levels");
			origLightIntensity = mainLight.intensity;
		}
		rotationSounds.Init();

		convsInst=new Conveyors();

		// Looks the corner flap up by object name; it is the only listener registered with the
		// mouse manager, and both stay inactive until a level starts.
		var flapObject = GameObject.Find("cornerMenuFlap");
		var flapLabel = GameObject.Find("cornerMenuFlapLabel");
		flapWidget=new CornerFlapWidget(flapObject, flapLabel);
		flapWidget.SetActive(false);
		mouseMgr = new MouseEventManager();
		mouseMgr.SetTargets(mouseListeners);
		mouseListeners.Add(flapWidget);
		mouseMgr.SetActive(false);
	}
	
	/// <summary>
	/// Begins at the start screen with play objects hidden, and subscribes to curtain closing
	/// before opening so every later fade reports back here.
	/// </summary>
	public virtual void Start() {
		SetFadeAmount(1);
		gamestate = "startscreen";
		DeinitPlayObjects();
		startscreen.SetActive(true);
		
		Utils.Connect(this,FadeCurtains.main,"OnCurtainsClosed");
		FadeCurtains.main.Open();
	}

	/// <summary>
	/// Finishes whichever fade was requested: starting the cued level and reopening the curtains,
	/// or tearing the level down for level select or the ending.
	/// </summary>
	public virtual void OnCurtainsClosed() {
		if(gamestate == "cuedLevelStart") {
			InitPlaying(goalLevId);
			FadeCurtains.main.Open();
		} else if(gamestate == "fadingToLevelSelect") {
			DeinitPlayObjects();
			startscreen.SetActive(false);
			gamestate = "levelselect";
		} else if(gamestate == "fadingToEnding") {
			DeinitPlayObjects();
			startscreen.SetActive(false);
			gamestate = "ending";
		}
	}
	
	public virtual Vector2 GetMouseXYWorldPos() {
		Ray ray=hostcam.ScreenPointToRay(Input.mousePosition);
		// Intersects the mouse ray with the z = 0 plane: with the camera at z -10 looking along
		// +z, t = 10.
		float t=(-ray.origin.z)/(ray.direction.z);
		Vector3 intersectPt=ray.origin + t*ray.direction;
		return Utils.ToVector2(intersectPt);
	}
	
	public virtual void UpdateMirrorAngle() {
		float angleDelta=previewRotateSpeed * Time.deltaTime;
		// Moves at most angleDelta per frame and lands exactly on the goal once within one step;
		// at 60 fps a 45 degree turn takes about 10 frames.
		if(Mathf.Abs(goalMirrorAngle - mirrorAngle) < angleDelta) {
			mirrorAngle = goalMirrorAngle;
		} else {
			float sign=Mathf.Sign(goalMirrorAngle-mirrorAngle);
			mirrorAngle += angleDelta*sign;
		}
	}
	
	public virtual void UpdateReflectionLine() {
		Vector2 mouseWorldPos=GetMouseXYWorldPos();
		goalLineStart=mouseWorldPos;
		if(freeMode) {
			lineStart=goalLineStart;
		} else {
			if(snapReflectPosition) {
				// Snaps to a half-unit grid: x 1.3 gives Round(2.6)/2 = 1.5.
				goalLineStart.x = Mathf.Round(2*mouseWorldPos.x)/2f;
				goalLineStart.y = Mathf.Round(2*mouseWorldPos.y)/2f;
			}
			Vector2 diff = goalLineStart-lineStart;
			float len = diff.magnitude;
			float speed = Time.deltaTime*previewTranslateSpeed;
			float closeEnoughLimit = 1;
			// Within one frame's travel it lands on the goal; more than one unit away it jumps to
			// one unit short along the same direction (distance 3 leaves 1); otherwise it moves at
			// previewTranslateSpeed.
			if(len<speed)
				lineStart=goalLineStart;
			else if(len>closeEnoughLimit)
				lineStart = goalLineStart - diff*closeEnoughLimit/len;
			else lineStart += speed*diff/len;
		}
		UpdateMirrorAngle();
		// lineEnd is one unit from lineStart along mirrorAngle; only the line's direction matters
		// to the reflection.
		lineEnd = lineStart + new Vector2(Mathf.Cos(mirrorAngle),Mathf.Sin(mirrorAngle));
	}
	
	public virtual void OnPlayerFallout() {
		if(gamestate == "playing") ResetLevel();
	}
	
	/// <summary>
	/// Only records the target level; InitPlaying runs from OnCurtainsClosed once the curtains
	/// close in this state.
	/// </summary>
	public virtual void CueLevelStart(int levId) {
		Utils.Assert(gamestate == "levelselect");
		gamestate = "cuedLevelStart";
		goalLevId = levId;
	}
	
	public virtual void EnterReflectMode() {
		isReflecting=true;
		justEnteredReflecting=true;
		BroadcastMessage("OnEnterReflectMode",this,SendMessageOptions.DontRequireReceiver);
		GetComponent<Connectable>().TriggerEvent("OnEnterReflectMode");	
	}
	
	/// <summary>
	/// Restores the main meshes, which Update swapped out for the preview while reflecting.
	/// </summary>
	public virtual void ExitReflectMode() {
		isReflecting=false;
		BroadcastMessage("OnExitReflectMode",this,SendMessageOptions.DontRequireReceiver);
		GetComponent<Connectable>().TriggerEvent("OnExitReflectMode");	
		mainPolygon.gameObject.SetActive(true);
		mainOutline.gameObject.SetActive(true);
		previewPolygon.gameObject.SetActive(false);
		previewOutline.gameObject.SetActive(false);
	}
	
	public virtual void OnMenuClosed() {
		if(gamestate == "menu") {
			mirrorCount.Show();
			gamestate = "playing";
			mouseMgr.SetActive(true);
			flapWidget.SetActive(true);
		}
	}
		
	/// <summary>
	/// A left click opens the menu only while the mouse manager has a current target, which in
	/// practice is the corner flap.
	/// </summary>
	private void UpdateMenu() {
		if(gamestate == "playing") {
			mouseMgr.Update();
			bool enterFromClick = 
					Input.GetMouseButtonDown(0)
					&& mouseMgr.GetCurrentTarget() != null;
			if(Input.GetButtonDown("Menu") || enterFromClick) {
				menu.EnterActive();
				mirrorCount.Hide();
				gamestate = "menu";
				mouseMgr.SetActive(false);
				flapWidget.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Also works from the menu state, since DeinitPlayObjects hides the menu before the level is
	/// rebuilt.
	/// </summary>
	public virtual void ResetLevel() {
		if(gamestate == "playing" || gamestate == "menu") {
			DeinitPlayObjects();
			InitPlaying(currLevId);
			BroadcastMessage("OnResetLevel",this,SendMessageOptions.DontRequireReceiver);
			if(tracker!=null) tracker.PostEvent("resetLevel",string.Empty+currLevId);
		}
	}
	
		
	public virtual void Update() {
		rotationSounds.Update(Time.deltaTime);
		if(Input.GetButtonDown("MuteMusic")) {
			GetComponent<Connectable>().TriggerEvent("OnToggleMuteMusic");
		}
		if(Input.GetButtonDown("FreeMode")) {
			// Free mode can be toggled only after beating the game or inside the editor; it
			// removes snapping and the reflection limit.
			if(profile.HasBeatGame() || Application.isEditor) {
				freeMode=!freeMode;
				mirrorCount.OnCountChanged(numReflectionsAllowed - numReflectionsDone);			
				AudioSource.PlayClipAtPoint(freeModeSnd,Camera.main.transform.position);
			}
		}
		UpdateMenu();
		if(gamestate == "startscreen") {
			levelNumber.text="";
			if(Input.GetButtonDown("ReflectToggle")) {
				FadeToLevelSelect(true);
			}
		} else if(gamestate == "playing") {
			if(Input.GetButtonDown("Reset")) {
				ResetLevel();
			} else if(Input.GetButtonDown("LevelSelect")) {
				FadeToLevelSelect(false);
			} else if(currLevPoly!=null) {			
				// Leaves the whole Update, so no reflect input is handled while the menu is open.
				if(menu.GetIsActive()) return;
				if(isReflecting) {
					if(justEnteredReflecting) {
						mainPolygon.gameObject.SetActive(false);
						mainOutline.gameObject.SetActive(false);
						previewPolygon.gameObject.SetActive(true);
						previewOutline.gameObject.SetActive(true);
					}
					
					if(mirrorPosIcon!=null) {
						mirrorPosIcon.enabled=true;
						mirrorPosIcon.transform.position = lineStart;
					}
					
					// in the case of mousewheel scrolls
					// d>0 means towards user for normal mice
					float d = Input.GetAxis("Mouse ScrollWheel");
					// A scroll down acts as a clockwise press, a scroll up as counter-clockwise;
					// outside free mode each press moves the target by 45 degrees.
					if(Input.GetButtonDown("RotateMirrorCW") || d<0) { // -45 deg
						if(!freeMode)
							goalMirrorAngle -= Mathf.PI/4;
						rotationSounds.Play(goalMirrorAngle);
					} else if(Input.GetButtonDown("RotateMirrorCCW") || d>0) { // +45 deg
						if(!freeMode)
							goalMirrorAngle += Mathf.PI/4;
						rotationSounds.Play(goalMirrorAngle);
					}
					// Free mode instead rotates continuously while a button is held or the wheel
					// moves.
					if(freeMode) {
						int sign;
						if(Input.GetButton("RotateMirrorCW") || d<0)
							sign=-1;
						else if(Input.GetButton("RotateMirrorCCW") || d>0)
							sign = +1;
						else
							sign=0;
						goalMirrorAngle += sign*freeRotateSpeed*Time.deltaTime;
					}
					
					// apply projection locally so we can preview the reflection
					Mesh2D outlineCopy=currLevPoly.Duplicate();
					UpdateReflectionLine();
					outlineCopy.Reflect(lineStart,lineEnd,false);
					
					List<Mesh2D> previewConveyors=new List<Mesh2D>();
					foreach(Mesh2D conveyor in currConveyors) {
						Mesh2D previewConveyor=conveyor.Duplicate();
						previewConveyor.Reflect(lineStart,lineEnd,false,true);
						previewConveyors.Add(previewConveyor);
					}
					UpdateConveyorVisuals(previewConveyors);
					if(debugDrawPolygonOutline) outlineCopy.DebugDraw(debugColor,debugSecs);
					
					ProGeo.TriangulateSimplePolygon(outlineCopy,previewPolygon.mesh,false);
					previewPolygon.mesh.RecalculateNormals();
					
					if(Input.GetButtonDown("DebugReset") && debugHost!=null) {
						debugHost.Reset(outlineCopy,false);
					}
					
					PolysToStroke(outlineCopy,1.0f,mainOutlineWidth,previewOutlineBuffer,previewOutline.mesh);
					
					// Confirm first jumps the eased angle and position to their targets, then
					// redoes the reflection on a fresh copy so the committed mirror is the target
					// line, not the mid-animation one.
					if(Input.GetButtonDown("ReflectToggle")) {
						AudioSource.PlayClipAtPoint(confirmReflectSnd,hostcam.transform.position);
						mirrorAngle = goalMirrorAngle;
						lineStart = goalLineStart;
						outlineCopy=currLevPoly.Duplicate();
						UpdateReflectionLine();
						outlineCopy.Reflect(lineStart,lineEnd,false);
						
						currLevPoly=outlineCopy;
						OnCollidingGeometryChanged();

						foreach(Mesh2D conveyor in currConveyors) {
							conveyor.Reflect(lineStart,lineEnd,false,true);
						}
						UpdateConveyorVisuals(currConveyors);
						convsInst.Reset(currConveyors,conveyorsStrokeWidth/2);
					
						// The reflection is counted even in free mode.
						++numReflectionsDone;
						mirrorCount.OnCountChanged(numReflectionsAllowed - numReflectionsDone);
						ExitReflectMode();

						if(tracker!=null) {
							ToStringJsonWriter writer=new ToStringJsonWriter();
							writer.WriteObjectStart();
							writer.Write("mirrorAngle",mirrorAngle);
							writer.Write("lineStart",Utils.ToVector2(lineStart));
							writer.Write("playerPos",Utils.ToVector2(player.transform.position));
							writer.WriteObjectEnd();
							tracker.PostEvent("reflect",writer.GetString());
						}
					} else if(Input.GetButtonDown("Cancel")) {
						AudioSource.PlayClipAtPoint(cancelReflectSnd,hostcam.transform.position);
						ExitReflectMode();
						UpdateConveyorVisuals(currConveyors);
					}
				} else if(Input.GetButtonDown("ReflectToggle")) {
					// Free mode ignores the reflection limit.
					bool numOk = numReflectionsDone<numReflectionsAllowed;
					if(numOk || freeMode) {
						AudioSource.PlayClipAtPoint(startReflectSnd,hostcam.transform.position);
						// The line starts at the raw mouse position, pointing vertically; the next
						// UpdateReflectionLine replaces goalLineStart with the snapped mouse
						// target.
						lineStart=GetMouseXYWorldPos();
						goalLineStart=Vector2.zero;
						mirrorAngle=Mathf.PI/2;
						goalMirrorAngle=Mathf.PI/2;
						EnterReflectMode();
					} else {
						AudioSource.PlayClipAtPoint(maxedReflectionsSnd,hostcam.transform.position);
						mirrorCount.OnNotEnoughError();
					}
				}
			}
		}
	}
	
	public virtual void Main() {
	}
}
