/*
 * Each physics step, unless LockControl is set or SetControl(false) was called, turns the
 * Horizontal and Vertical axes into a velocity in this body's own frame, scaled by speed, and sets
 * it on the player's rigidbody; IsMoving tells whether that step moved it.
 */
using UnityEngine;

/// <summary>
/// Walks the player: sets the horizontal velocity of the "Player" rigidbody from the axes, relative
/// to the body.
/// </summary>
public class FPSWalker : MonoBehaviour
{
    public float speed = 3;
    [System.NonSerialized] public bool LockControl;

    private bool hasControl = true;
    private bool isMoving;

    public bool IsMoving {
        get { return isMoving; }
    }

    public bool WantsToGoForward {
        get { return Input.GetAxis("Vertical") > 0; }
    }

    public bool WantsToGoBackward {
        get { return Input.GetAxis("Vertical") < 0; }
    }

    void Awake()
    {
        Helper.COMPONENTS_Walker = this;
    }

    public void SetControl(bool control)
    {
        hasControl = control;
    }

    void FixedUpdate()
    {
        isMoving = false;
        if (LockControl || !hasControl) return;

        Rigidbody body = Helper.OBJECTS_Player.rigidbody;
        // Not normalized: with both axes at 1 the horizontal speed is 3 times the square root of
        // 2, about 4.24, at the default speed.
        Vector3 move = transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"))) * speed;
        body.velocity = new Vector3(move.x, body.velocity.y, move.z);
        isMoving = move.x != 0 || move.z != 0;
    }
}
