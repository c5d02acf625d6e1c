using UnityEngine;

[RequireComponent(typeof(IsGrounded))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]

[System.Serializable]
public class PlayerControl : MonoBehaviour {
	

	// inspector
	public GameObject[] eventListeners;
	public bool inputEnabled = true;
	public AudioClip jumpSnd;
	public ParticleSystem landFx;
	public AudioClip landSound;
	public ParticleSystem jumpFx;
	/// <summary>
	/// Compared with the previous step's y velocity, so only landings faster than 5 units/s
	/// downward trigger effects.
	/// </summary>
	public int landFxMaxVelocity = -5; // don't trigger land sound above this
	public Vector3 landFxOffset = new Vector3(0, -0.5f, 0);

	// leave these alone (i'll make them private...)
	int maxMoveRelSpeed=5;
	float moveRelAccel=32.0f;
	int normalGravityMag=40;
	float jumpRelHeight=1.2f; // this is the height when hold down key, otherwise it's about half this.
	float groundTestRelDist=0.05f;
	float maxWalkRelAccel=100.0f, maxInAirRelAccel=100.0f;
	/// <summary>
	/// A counter, not a flag, so overlapping conveyors work. Gravity stays off while it is above 0.
	/// </summary>
	int disableGravityCount=0;

	// debugging flags, leave off
	public bool debugInfiniteJump=false;
	public bool debugXSpeed=false;
	public bool debugGroundSweep=false;
	public bool debugGroundSweepDist=false;
	public float debugSecs=0.1f;
	public Color debugColor=Color.red;
	public bool debugHoldJumping=false;
	public bool debugRightWall=false, debugLeftWall=false, debugNeverUseGravity=false;

	// internal
	float walkingAnimDir=0;
	bool jumpPressedPrevFrame=false;
	float currGoalSpeed=0;
	float prevYSpeed=0;
	public float debugMinYSpeed=0;
	public PlayerState state=PlayerState.Idle;
	public bool scaleGravity=false;


	public float GetWalkingValue() {
		return walkingAnimDir;
	}
	
	
	public void Reset() {
		// turn off all motion
		rigidbody.velocity = new Vector3(0,0,0);
		// Built-in gravity stays off. ApplyGravity adds it by hand each step.
		rigidbody.useGravity = false;
		disableGravityCount = 0;
	}
	
	
	public void Start() {
	}
	
	
	public float GetScale() {
		return 1.0f;
	}

	public float GetEdgeLength() {
		return 1.0f;  // the player is always 1x1x1 block w/rel tiles worlds
	}

	public void AddJumpVelocity(float relJumpHeight, float gravityMag) {
		float absJumpHeight = relJumpHeight * GetScale();
		float g = -1 * gravityMag;
		// v = sqrt(2*h*g). For example, h 1.2 and g 40 give sqrt(96), about 9.8.
		float vel = Mathf.Sqrt(-2 * absJumpHeight * g);

		// Added to the existing velocity rather than replacing it, so leftover vertical speed
		// carries over.
		rigidbody.velocity += Vector3.up * vel;
	}

	public void OnEnterConveyor(Conveyor conv) {
		disableGravityCount++;

		// turn off other velocities on account of being grounded
		rigidbody.velocity = new Vector3(0,0,0);
	}

	public void OnExitConveyor(Conveyor conv) {
		disableGravityCount--;
	}


	public void ApplyGravity() {
		if (disableGravityCount > 0 || debugNeverUseGravity) return;

		// Scaling by mass makes the acceleration independent of mass. GetScale returns 1, so
		// scaleGravity has no effect for now.
		rigidbody.AddForce(rigidbody.mass * (new Vector3(0, -1, 0)) * normalGravityMag * (scaleGravity ? GetScale() : 1.0f));
	}
	
	
	public bool DoPerFrameIsGroundedQuery() {
		return ((IsGrounded)GetComponent(typeof(IsGrounded))).QueryGroundedPerFrame();
	}
	
	
	// return true iff the character is touching a ground surface.  Used to check
	// more precisely that we are between frames.
	// returns true if hitting more than minNormalY normal
	public bool IsGroundedSweepTest() {
		Rigidbody rb = rigidbody;
		
		if (debugGroundSweepDist)
			Debug.DrawLine(rb.transform.position, 
			               rb.transform.position - rb.transform.up * (groundTestRelDist*GetEdgeLength()), 
			               debugColor, debugSecs);


		var rh = new RaycastHit();
		if(rb.SweepTest(rb.transform.up * -1, out rh, groundTestRelDist*GetEdgeLength())) {
			// Only surfaces whose normal.y exceeds minNormalY count as ground. Steeper slopes do
			// not.
			bool touchingGround =  rh.normal.y > ((IsGrounded)GetComponent(typeof(IsGrounded))).minNormalY;
			if (debugGroundSweep) {

				if (touchingGround) {
					Debug.DrawRay(rh.point, rh.normal, debugColor, debugSecs);
					Debug.Log("IsGroundedSweepTest TRUE pt = " + rh.point + " normal = " + rh.normal);
				}
			}
			return touchingGround;
		}
		return false;
	}
	
	
	// dir is a direction unit vector
	public bool IsHittingWallSweepTest(Vector3 dir, bool debug) {
		Rigidbody rb = rigidbody;
		var rh = new RaycastHit();

		if(rb.SweepTest(dir, out rh, groundTestRelDist*GetEdgeLength())) {
			// A dot product below -0.7 means the surface faces back against dir within about 45
			// degrees.
			bool hittingWall = Vector3.Dot(rh.normal, dir) < -0.7f;
			if (hittingWall) {
				if (debug)
					Debug.DrawRay(rh.point, rh.normal, debugColor, debugSecs);
			}
			return hittingWall;
		}
		return false;
	}
	
	
	public void Update() {}
	
	
	// choose between state transitions -- call before physics happen
	public void FixedUpdate() {
		bool isGrounded = DoPerFrameIsGroundedQuery();
		// press left/right/space
		float horIn = !inputEnabled ? 0 : Input.GetAxisRaw("Horizontal");
		float goalSpeed = 0;
		float currSpeed = rigidbody.velocity.x;


		// horizontal movement
		if (Mathf.Abs(horIn) > 0) {
			// moving in a direction
			goalSpeed = GetEdgeLength() * maxMoveRelSpeed * horIn;

			// update anim state
			walkingAnimDir = horIn > 0 ? 1 : -1;
		}
		else {
			// not moving in a direction
			walkingAnimDir = 0;

			if (isGrounded) {
				goalSpeed = 0;
			}
			else {
				// In the air with no input, the goal is the current speed, so momentum is kept.
				goalSpeed = currSpeed;
			}
		}


		// simulate acceleration by only changing the goal speed by a specified amount
		
		if (Mathf.Abs(goalSpeed - currSpeed) < Mathf.Abs(goalSpeed - currGoalSpeed))
			currGoalSpeed = currSpeed;
		
		// currGoalSpeed moves at most dv toward the goal per step. For example, 32 * 0.02 s gives
		// 0.64.
		float dv = GetEdgeLength() * moveRelAccel * Time.deltaTime;
		float dv2 = Mathf.Clamp(goalSpeed - currGoalSpeed, -dv, dv);

		currGoalSpeed += dv2;

		
		// test for wall blockages

		var flagShouldSetAccel = true;
		
		if (!isGrounded) {
			var hitTestLeft = IsHittingWallSweepTest(new Vector3(-1,0,0), debugLeftWall);
			var hitTestRight = IsHittingWallSweepTest(new Vector3(1,0,0), debugRightWall);
			// && binds tighter than ||, so each side pairs a direction with its own wall test.
			if (currGoalSpeed>0 && hitTestRight || currGoalSpeed < 0 && hitTestLeft)
			{
				// hitting the wall in mid-air.
				flagShouldSetAccel = false;
			}

		} else {
			flagShouldSetAccel = true;
		}

		if (flagShouldSetAccel) {
			// The acceleration needed to reach currGoalSpeed in one step, then clamped, and
			// applied as mass * a.
			float a = (currGoalSpeed - currSpeed)/Time.deltaTime;
			float maxAccel = GetEdgeLength() * (!isGrounded ? maxInAirRelAccel : maxWalkRelAccel);
			
			float a2 = Mathf.Clamp(a, -maxAccel, maxAccel);
			
			rigidbody.AddForce(rigidbody.mass * transform.right * a2);
		}

		if (debugXSpeed)
			Debug.Log("x speed = " + rigidbody.velocity.x + " scale = " + GetScale());

		// jumping
		if (inputEnabled && Input.GetButton("Jump"))
		if (!jumpPressedPrevFrame || debugHoldJumping) {
			// ok to jump
			if (debugInfiniteJump || isGrounded) {
				AddJumpVelocity(jumpRelHeight, normalGravityMag);
				
				// send messages anyone listening (see TutorialPopup.cs)
				foreach (GameObject listener in eventListeners)
					listener.SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);

				if (jumpSnd != null)
					AudioSource.PlayClipAtPoint(jumpSnd, transform.position);

				if (jumpFx != null)
					jumpFx.Play();
			}
		}

		// landed sound effect
		if (isGrounded && prevYSpeed < landFxMaxVelocity) {
			if (landFx != null) {
				landFx.transform.position = transform.position + landFxOffset;
				landFx.Play();
			}
			if (landSound != null) {
				AudioSource.PlayClipAtPoint(landSound, transform.position);
			}
		}
		
		prevYSpeed = rigidbody.velocity.y;
		debugMinYSpeed = Mathf.Min(prevYSpeed, debugMinYSpeed);
		
		// Read after the jump logic so the next step can tell a fresh press from a held one.
		jumpPressedPrevFrame = Input.GetButton("Jump");

		// Applied after any jump velocity has been added this step.
		ApplyGravity();


		// update state
		if (isGrounded) {
			if (horIn == 0) state = PlayerState.Idle;
			else state = PlayerState.Walking;
		}
		else {
			state = PlayerState.Jumping;
		}
	}
}
