/*
 * Picks the sprite animation for the player each frame from PlayerControl's state, its walking
 * direction (-1, 0 or 1) and, while airborne, the rigidbody's vertical speed.
 */
using UnityEngine;

[System.Serializable]
public class PlayerAnim : MonoBehaviour {
	
	public tk2dAnimatedSprite anim;
	public PlayerControl player;
	int lastJumpDir = 0;
	
	
	public void Start() {}
	
	
	/// <summary>
	/// Compares clip ids first, so calling this every frame does not restart a clip that is already
	/// playing.
	/// </summary>
	public void PlayIdem(string clip) {
		var id = anim.GetClipIdByName(clip);
		if (id != anim.clipId) anim.Play(id);
	}
	
	
	public void Update() {
		float wal = player.GetWalkingValue();

		// figure out state
		if (player.state == PlayerState.Idle) {
			PlayIdem("idle");
			lastJumpDir = 0;
		}
		else if (player.state == PlayerState.Walking) {
			lastJumpDir = 0;

			if (wal < 0) PlayIdem("walkLeft");
			else if (wal > 0) PlayIdem("walkRight");
		}
		else if (player.state == PlayerState.Jumping) {
			// Keeps the last nonzero direction, so releasing the key mid-air keeps the left or
			// right jump pose.
			if (wal != 0)
				lastJumpDir = (int)wal;

			float rigidBodyYVel = ((Rigidbody)player.gameObject.GetComponent(typeof(Rigidbody))).velocity.y;
			// Rising uses the jump clips, while falling reuses the walk or idle clips.
			if (rigidBodyYVel > 0) {
				if (lastJumpDir < 0) PlayIdem("jumpLeft");
				else if (lastJumpDir > 0) PlayIdem("jumpRight");
				else PlayIdem("jumpStraight");
			}
			else {
				// falling
				if (lastJumpDir < 0) PlayIdem("walkLeft");
				else if (lastJumpDir > 0) PlayIdem("walkRight");
				else PlayIdem("idle");
			}
		}
	}
}
