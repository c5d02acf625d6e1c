using System;
using UnityEngine;

// automatically slides/increments a value over time to its eventual "goal" target

[System.Serializable]
public class SlidingValue
{
    public float speed;     // units/s
    
    private float value;
    private float goal;
    private bool isSliding;
    
    public SlidingValue() {
        isSliding = false;
    }
    
    public virtual float Get() {
        return value;
    }
    
    /// <summary>
    /// Does not clear isSliding; an active slide continues from the new value on the next Update.
    /// </summary>
    public virtual void Set(float _value) {
        value = _value;
    }
    
    public virtual void SetSpeed(float _speed) {
        speed = _speed;
    }
    
    public virtual bool GetIsSliding() {
        return isSliding;
    }
    
    public virtual void SlideTo(float _goal) {
        goal = _goal;
        
        // Equal goal stops the slide at once and leaves speed unchanged.
        if (goal == value) {
            isSliding = false;
        } else {
            // reset initial speed sign
            isSliding = true;
            // Keeps the magnitude but points it at the goal, e.g. speed 2, value 5, goal 1 gives
            // -2.
            speed = Mathf.Abs(speed) * Mathf.Sign(goal-value);
        }
    }
    
    public virtual void SlideTo(float _goal, float takeTime) {
        // Speed is chosen so the slide lasts takeTime seconds, e.g. value 0, goal 10, takeTime 2
        // gives 5 units/s.
        SetSpeed((_goal - value) / takeTime);
        SlideTo(_goal);
    }
    
    public virtual void Update(float dt) {
        if (isSliding) {
            // basic Euler pt
            float oldValue = value;
            value += speed*dt;
            
            // if we flipped the side of the goal (e.g. from < to >)...
            if (goal == value || Mathf.Sign(oldValue-goal) != Mathf.Sign(value-goal)) {
                // snap into place
                value = goal;
                
                // and we're done
                isSliding = false;
            }
        }
    }
}
