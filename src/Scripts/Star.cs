/*
 * Handles the goal star: it shows the lock or the star sprite, plays the locked sound or collects
 * itself on touch, and swaps in an alternate texture on the FreeMode button.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[System.Serializable]
public class Star : MonoBehaviour {
	
	// inspectors
	public ParticleSystem getFx;
	public AudioClip getSound;
	public AudioClip lockedSound;
	public Renderer lockSprite;
	
	public Renderer starSprite;
	public GameController game;

	public Texture[] altTextures;
	public float[] altScales;

	/// <summary>
	/// Null means the original texture is showing, and non-null means an alternate is showing and
	/// this holds the texture to restore.
	/// </summary>
	Texture origTexture;

	
	public void Start () {
		origTexture = null;
	}

	
	public void Update() {
		if (Input.GetButtonDown("FreeMode")) {
			// debugging
			if (Profile.main.HasBeatGame() || Application.isEditor) {
				if (origTexture == null) {
					Utils.Assert(altTextures.Length == altScales.Length);
					
					origTexture = starSprite.material.mainTexture;
					int levId = GameController.Singleton.GetCurrentLevelId();
					// Picks the alternate by level; for example, level 7 with 3 textures gives
					// index 1, and the scale comes from the same index in altScales.
					int idx = levId  % altTextures.Length;
					starSprite.material.mainTexture = altTextures[idx];
					
					float scale = altScales[idx];
					starSprite.transform.localScale = new Vector3(scale, scale, 1);
				}
				else {
					starSprite.material.mainTexture = origTexture;
					origTexture = null;
					starSprite.transform.localScale = new Vector3(1,1,1);
				}
			}		
		}
	}
	
	
	// called by game controller
	public void SetLocked(bool locked) {
		// animate the lock on the carrot if it's locked
		lockSprite.enabled = locked;
		starSprite.enabled = !locked;
	}
	

	public void OnUnlockedGoalByKey() {
		starSprite.SendMessage("Play");
	}


	public void OnTriggerEnter(Collider other) {
		PlayerControl p = (PlayerControl) other.GetComponent(typeof(PlayerControl));

		if (p != null) {
			// The game is told about every touch before the key check, so it sees locked touches
			// too.
			game.OnTouchCarrot(this);

			if (!game.GetAllKeysGot()) {
				AudioSource.PlayClipAtPoint(lockedSound, Camera.main.transform.position);
			}
			else {
				// not locked!
				AudioSource.PlayClipAtPoint(getSound, Camera.main.transform.position);

				getFx.transform.position = transform.position;
				getFx.Play();
				// The destroy runs after the effect is moved and played, and OnDestroy then
				// releases the sprite's material.
				Destroy(gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Reading renderer.material makes a per-object material copy, so it is destroyed together with
	/// the star.
	/// </summary>
	public void OnDestroy() {
		// the star's material clone leaks if not destroyed
		DestroyImmediate(starSprite.renderer.material);
	}
}
