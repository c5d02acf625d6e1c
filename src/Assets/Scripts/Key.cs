/*
 * Raises the Connectable event OnTouchedPlayer whenever something carrying a PlayerControl touches
 * the key. It detects this through collision, through trigger entry, or, when
 * doPerFrameSphereCheck is set, through an overlap test each physics step. It also turns off the
 * Rigidbody's gravity while the key is on one or more conveyors, and sends Play to touchLockedAnim
 * when a locked goal is touched.
 */
using UnityEngine;

[RequireComponent(typeof(RigidbodyNeverSleep))]
public class Key : MonoBehaviour
{

    public bool doPerFrameSphereCheck;

    private int disableGravityCount = 0;

    public GameObject touchLockedAnim;
    public Collider playerCollider;

    void Start()
    {
        // Physics ignores contact between this key's collider and playerCollider, so neither
        // pushes the other.
        if (playerCollider != null)
            Physics.IgnoreCollision(GetComponent<Collider>(), playerCollider);
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        if (doPerFrameSphereCheck)
        {
            SphereCollider sc = GetComponent<SphereCollider>();
            if (sc != null)
            {
                // The sphere center adds sc.center to the world position without rotation or
                // scale, and the radius is unscaled. The event fires once for each matching
                // collider found, so it can fire several times in one step.
                Collider[] colliders = Physics.OverlapSphere(sc.center + transform.position, sc.radius);
                foreach (Collider c in colliders)
                {
                    PlayerControl player = (PlayerControl)c.gameObject.GetComponent(typeof(PlayerControl));
                    if (player != null)
                        GetComponent<Connectable>().TriggerEvent("OnTouchedPlayer");
                }
            }
            else
            {
                BoxCollider bc = GetComponent<BoxCollider>();
                if (bc != null)
                {
                    // A box collider is stood in for by a sphere of fixed radius 0.5 around its
                    // offset center.
                    Collider[] colliders = Physics.OverlapSphere(bc.center + transform.position, 0.5f);
                    foreach (Collider c in colliders)
                    {
                        PlayerControl player = (PlayerControl)c.gameObject.GetComponent(typeof(PlayerControl));
                        if (player != null)
                            GetComponent<Connectable>().TriggerEvent("OnTouchedPlayer");
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        PlayerControl player = (PlayerControl)collision.gameObject.GetComponent(typeof(PlayerControl));
        if (player != null)
            GetComponent<Connectable>().TriggerEvent("OnTouchedPlayer");
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerControl player = (PlayerControl)other.GetComponent(typeof(PlayerControl));
        if (player != null)
            GetComponent<Connectable>().TriggerEvent("OnTouchedPlayer");
    }

    void OnEnterConveyor()
    {
        if (GetComponent<Rigidbody>())
        {
            // A counter rather than a flag lets conveyors overlap: entering two and leaving one
            // leaves the count at 1, so gravity stays off.
            disableGravityCount += 1;
            GetComponent<Rigidbody>().useGravity = disableGravityCount <= 0;
        }
    }
    void OnExitConveyor()
    {
        if (GetComponent<Rigidbody>())
        {
            disableGravityCount -= 1;
            GetComponent<Rigidbody>().useGravity = disableGravityCount <= 0;
        }
    }

    void OnTouchLockedGoal()
    {
        if (touchLockedAnim != null)
            touchLockedAnim.SendMessage("Play");
    }
}
