using UnityEngine;

/// <summary>
/// On "Player": holds the player's body at its rotation while lockBodyRotation.
/// </summary>
public class PlayerPhysics : MonoBehaviour
{
    public bool lockBodyRotation;

    private Quaternion bodyRotation;

    void Awake()
    {
        Helper.COMPONENTS_PlayerPhysics = this;
    }

    void Start()
    {
        SetupStart();
    }

    /// <summary>
    /// Takes the rigidbody's present rotation as the one to hold.
    /// </summary>
    public void SetupStart()
    {
        bodyRotation = rigidbody.rotation;
    }

    void FixedUpdate()
    {
        if (lockBodyRotation)
        {
            rigidbody.rotation = bodyRotation;
            rigidbody.angularVelocity = Vector3.zero;
        }
    }
}
