using System;
using UnityEngine;

// For animations that have to step through a serie of intervals
// Each "slice" has its own time
// Call CheckSlice each tick until it is false. It will
// automatically progress through the slices and return true
// at the beginning of each one, for the times you specify

[System.Serializable]
public class SlicedAnimation
{
    private int currSlice;
    private float currSliceStart;
    private float currSliceDuration;
    
    private bool justStartedQueryDone;
    
    private int currCheckSlice;
    
    public SlicedAnimation() {
        // -1 marks "not playing".
        currSlice = -1;
        currCheckSlice = -1;
    }
    
    public virtual void Stop() {
        currSlice = -1;
    }

    public virtual void Play() {
        currSliceStart = Time.time;
        currSlice = 0;   
        
        justStartedQueryDone = false;
    }
    
    public virtual bool CheckSlice(float duration) {
        // are we currently examining this slice?
        if (currSlice == currCheckSlice++)
            // yes: have we satisfied its duration?
            if (Time.time - currSliceStart > duration) {
                // yes: move on to the next one
                currSlice++;
                // Equals currSliceStart + duration, so overshoot carries into the next slice, e.g.
                // start 10, duration 1, now 11.3 makes the next slice start at 11.
                currSliceStart = Time.time - (Time.time - currSliceStart - duration);
                
                justStartedQueryDone = false;
                // Returns false so the next CheckSlice in the same chain evaluates the new slice
                // this same frame.
                return false;
            } else {
                currSliceDuration = duration;
                return true;
            }

        // not our business
        return false;
    }
    
    public virtual float GetSliceElapsed() {
        return Time.time - currSliceStart;   
    }
    
    public virtual float GetSliceFraction() {
        // currSliceDuration is set only when CheckSlice returns true, e.g. 0.25 s into a 1 s slice
        // gives 0.25.
        return GetSliceElapsed() / currSliceDuration;
    }
    
    /// <summary>
    /// True once per slice; Play and each slice advance re-arm it.
    /// </summary>
    public virtual bool JustStartedSlice() {
        if (!justStartedQueryDone) {
            justStartedQueryDone = true;
            return true;
        }
        return false;
    }
    
    public virtual void BeginUpdate() {
        currCheckSlice = 0;
    }
    
    public virtual void EndUpdate() {
    }
    
    // A sample Update method to show how it works
    public virtual void Update() {
        BeginUpdate();
        
        if (CheckSlice(1))
            Debug.Log("3..");
        else if (CheckSlice(1))
            Debug.Log("2..");
        else if (CheckSlice(1))
            Debug.Log("1..");
        else if (CheckSlice(0))
            Debug.Log("BLAST OFF!");
        
        EndUpdate();
    }
}
