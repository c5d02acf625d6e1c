/*
 * Latches a grounded flag when any contact of a collision has a normal whose y exceeds minNormalY,
 * and hands it out once through QueryGroundedPerFrame, which clears it. FixedUpdate wakes a
 * sleeping Rigidbody so OnCollisionStay keeps being called while it rests.
 */
using UnityEngine;

public class IsGrounded : MonoBehaviour
{
    public float minNormalY = 0.9f;
    public bool debug;
    public float debugLineSecs = 0.1f;
    public Color debugColor = Color.red;

    private bool isGrounded;

    public virtual void FixedUpdate()
    {
        if (GetComponent<Rigidbody>().IsSleeping())
            GetComponent<Rigidbody>().WakeUp();
    }

    public void OnCollisionStay(Collision col)
    {
        if (isGrounded) return;
        for (int i = 0; i < col.contacts.Length; ++i)
        {
            if (col.contacts[i].normal.y > minNormalY)
            {
                if (debug)
                {
                    Debug.DrawRay(col.contacts[i].point, col.contacts[i].normal, debugColor, debugLineSecs);
                    Debug.Log("IsGrounded TRUE n = " + col.contacts[i].normal);
                }
                isGrounded = true;
                break;
            }
        }
    }

    public void OnCollisionEnter(Collision col)
    {
        OnCollisionStay(col);
    }

    public bool QueryGroundedPerFrame()
    {
        bool ret = isGrounded;
        // Because the flag is cleared here, a caller sees true only if a qualifying contact
        // arrived since its last query.
        isGrounded = false;
        return ret;
    }
}
