/*
 * Shoves the player's body each time Event runs. The first call stops walking, clears velocity and
 * unfreezes rotation, and every call then pushes at a point above the player.
 */
using UnityEngine;

[AddComponentMenu("Events/Push Down Stairs")]
public class PushDownStairs : MonoBehaviour {

    private FPSWalker player;
    public Vector3 force;
    private float timer;
    private bool firstTime = true;


    void Event() {

        // Setup runs only once, and later calls reuse the cached walker.
        if (firstTime) { // initialization bs

            player = Helper.OBJECTS_PlayerBody.GetComponent<FPSWalker>();
            // Velocity and force go to the parent's rigidbody, so the walker must sit under that
            // body.
            player.transform.parent.rigidbody.velocity = Vector3.zero;

            player.enabled = false; // turns off player control of movement
            player.transform.parent.rigidbody.constraints = RigidbodyConstraints.None; // no freeze

            Helper.COMPONENTS_PlayerPhysics.lockBodyRotation = false;
            firstTime = false;
        }

        //perpetually adds force
        player.transform.parent.rigidbody.AddForceAtPosition(force * Time.deltaTime, (player.transform.position + Vector3.up));

    }

    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "danger");
    }


}
