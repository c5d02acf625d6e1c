using UnityEngine;

using System;

[System.Serializable]
public class CurveGenInfo
{
	public bool enabled = false;
	public float stepsPerSec = 2.5f;
	public float stepDistance = 0.5f;
	
	public SubdivisionCurve curve;
	public GameObject stepPrefab; // footprint, in this case
	/// <summary>
	/// Steps alternate between +stepWidth/2 and -stepWidth/2 from the curve.
	/// </summary>
	public float stepWidth = 0.2f; // how wide, side to side, perpendicular to the curve direction, the steps should be offset from the center
}

[System.Serializable]
public class Footprints : MonoBehaviour {
	public ParameterAnimation playback = new ParameterAnimation();
	
	// these can be named whatever, but they must exist on all footprint children
	public string triggerMessage = "Play"; // send this to all children when playback passes their timestamp
	public string stopMessage = "Stop"; // set timesatmp less than children's trigger timestamps to start over. for also telling footprint component to stop
	public string endMessage = "SkipToEnd"; // sent to all children when animation ends (and to parent)
	public bool isBroadcast = false; // setting true can avoid duplicate messages if the controller for this component is attached to the parent
	
	public CurveGenInfo curveGen = new CurveGenInfo();
	
	/// <summary>
	/// This is also the index of the next child to trigger, so children fire in hierarchy order.
	/// </summary>
	int numTriggered = 0; // childen that have been signaled to play
	string state = "uninit";
	
	
	public virtual void Awake()
	{
		playback.Awake();
		state = "uninit";
	}

	/// <summary>
	/// Every entry point calls this, so steps are built once whichever of Start, Play, Stop or
	/// SkipToEnd runs first. While generation is disabled, state stays "uninit".
	/// </summary>
	void CreateStepsIdem()
	{
		if(state != "uninit" || !curveGen.enabled) return;
		// The count is floored, so length 3.2 with stepDistance 0.5 gives 6 steps and none at the
		// curve's end.
		float totalSteps = Mathf.Floor(curveGen.curve.GetTotalLength()/curveGen.stepDistance);
		if(totalSteps > 0)
		{
			for(int i=0; i<totalSteps;i++)
			{
				// create a new node and add necessary info
				float curStep = i*curveGen.stepDistance;
				float curStepNorm = curStep/curveGen.curve.GetTotalLength();
				Vector3 curStepXY = curveGen.curve.GetSmoothedPoint(curStepNorm);
				
				// (i+1)*stepDistance never exceeds the length, so nextStepNorm stays at most 1.
				float nextStep = (i+1)*curveGen.stepDistance;
				float nextStepNorm = nextStep/curveGen.curve.GetTotalLength();
				Vector3 nextStepXY = curveGen.curve.GetSmoothedPoint(nextStepNorm);
				
				Vector3 fwdDir = nextStepXY - curStepXY;
				Vector3 perpDir = Math2D.PerpCCW(fwdDir).normalized;
				Quaternion rot = new Quaternion();
				// Forward is +z and up is the sideways direction, so each print is turned across
				// the path.
				rot.SetLookRotation(new Vector3(0, 0, 1), perpDir);
				
				// Even steps go to the -perp side and odd steps to the +perp side.
				int sideways = (i%2 == 0)?-1:1; // offset, left/right, left/right, etc
				curStepXY += perpDir*sideways*curveGen.stepWidth/2;
				
				GameObject newNode = (GameObject)Instantiate(curveGen.stepPrefab, curStepXY, rot);
		        newNode.name = gameObject.name + "_print" + i;               
		        newNode.transform.parent = transform;
		    }
		}
		// For example, 6 steps at 2.5 per second give 2.4 s. If stepsPerSec is 0 or less, the
		// existing duration is kept.
		if(curveGen.stepsPerSec > 0)
			playback.duration = totalSteps/curveGen.stepsPerSec;
		// This is set even when no steps were made, so generation is never retried.
		state = "ready";
	}
		
    public virtual void Start()
    {
	    CreateStepsIdem();
    }
    
	public virtual void Play()
	{
		CreateStepsIdem();
		// Resetting makes Update retrigger children from the first.
		numTriggered = 0;
		playback.Play();
	}
	
	public virtual void Stop()
	{
		CreateStepsIdem();
		playback.Stop();
		foreach(Transform child in transform) // tell children to stop
		{
			if(isBroadcast)
				child.gameObject.BroadcastMessage(stopMessage);
			else
				child.gameObject.SendMessage(stopMessage);
		}
	}
	
	public virtual void SkipToEnd()
	{
		CreateStepsIdem();
		// don't want ot use playbcak.SkipToEnd since it sends messages automatically
		playback.SetLinearFraction(1);
		// numTriggered ends at childCount, so Update triggers nothing more afterwards.
		numTriggered = 0;
		while(numTriggered < transform.childCount)
		{
			Transform child = transform.GetChild(numTriggered);
			if(isBroadcast)
				child.BroadcastMessage(endMessage, SendMessageOptions.DontRequireReceiver);
			else
				child.SendMessage(endMessage, SendMessageOptions.DontRequireReceiver);
			++numTriggered;
		}
	}
	
	
	public virtual void Update () {
		playback.Update();
		float playbackFraction = playback.GetFraction();
		float childFrac = 1.0f*numTriggered/transform.childCount;
		// Child k fires once the fraction passes k/childCount. With 4 children, child 1 fires
		// after 0.25. With no children, the loop never runs.
		for(; numTriggered < transform.childCount && childFrac < playbackFraction; childFrac = 1.0f*numTriggered/transform.childCount)
		{
			Transform child = transform.GetChild(numTriggered);
			if(isBroadcast)
				child.BroadcastMessage(triggerMessage);
			else
				child.SendMessage(triggerMessage);
			++numTriggered;
		}
	}
}
