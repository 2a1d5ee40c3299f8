/*
 * Watches an object's pose each frame and tells other components on the same GameObject when it
 * reaches a target position and angle while CheckStateValues passes. Start builds a separate
 * trigger sphere at positionTarget, with radius positionExactness and a TargetLocation whose actor
 * is this GameObject. Update sets fullySatisfied and TargetLocationLeft clears it, so Event(true)
 * and Event(false) alternate.
 */
using UnityEngine;

/// <summary>
/// Sends Event(true) once when position, angle and states all come to hold, and Event(false) once
/// after the item leaves the target sphere.
/// </summary>
public class CorrectPosition : StateChecker
{
    public bool debugLog;
    public float maxVelocity;
    /// <summary>
    /// One value sets both the distance limit in Update and the trigger sphere's radius.
    /// </summary>
    public float positionExactness=1;
    public bool useTargetPosition;
    public Vector3 positionTarget;
    private bool positionSatisfied;
    /// <summary>
    /// Limit in degrees for Quaternion.Angle; with 1, a 0.5 degree difference passes and 1.5 does
    /// not.
    /// </summary>
    public float angleExactness=1;
    public bool useTargetAngle;
    public Vector3 angleTarget;
    private bool angleSatisfied;
    /// <summary>
    /// When set, the Y Euler angle is replaced by the target's before comparing, so only X and Z
    /// tilt count.
    /// </summary>
    public bool ignoreYRotation;
    public bool allowGrab;
    private bool fullySatisfied;
    Item item;

    void Start()
    {
        item = GetComponent<Item>();

        //trigger
        GameObject targetTrigger = new GameObject("TargetLocation - " + name);
        TargetLocation targetScript = targetTrigger.AddComponent(typeof(TargetLocation)) as TargetLocation;
        targetScript.actor = this.gameObject;
        SphereCollider c = targetTrigger.AddComponent(typeof(SphereCollider)) as SphereCollider;
        c.isTrigger = true;
        // The sphere is placed in world space and is not parented, so it stays put while the
        // object moves.
        c.transform.position = positionTarget;
        c.radius = positionExactness;
        // On the Ignore Raycast layer, the helper sphere is skipped by raycasts.
        c.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

    }

    void Update()
    {
        if (useTargetAngle)
        {
            if (ignoreYRotation)
            {
                // Example: target (0,90,0) and object (5,30,0) give norm (5,90,0), about 5 degrees
                // apart, so the 60 degree yaw gap is ignored.
                Vector3 norm = new Vector3(transform.eulerAngles.x, angleTarget.y, transform.eulerAngles.z);
                angleSatisfied = Quaternion.Angle(Quaternion.Euler(angleTarget), Quaternion.Euler(norm)) < angleExactness;
            }
            else
                angleSatisfied = Quaternion.Angle(Quaternion.Euler(angleTarget), transform.rotation) < angleExactness;
        }
        if (useTargetPosition)
        {
            positionSatisfied = (positionTarget - transform.position).magnitude < positionExactness;
        }

        // A check that is turned off counts as met; with both off, only CheckStateValues decides.
        if(angleSatisfied||!useTargetAngle)
        {
            if(positionSatisfied||!useTargetPosition)
            {
                if(!fullySatisfied&&CheckStateValues())
                {
                    fullySatisfied=true;
                    // Sent once; TargetLocationLeft clears fullySatisfied, so it is sent again on
                    // the next return.
                    gameObject.SendMessage("Event",true,SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    /// <summary>
    /// Only place that clears fullySatisfied; losing the angle or a state alone does not, so
    /// Event(false) follows only this call.
    /// </summary>
    void TargetLocationLeft()
    {
        if(fullySatisfied)
        {
            fullySatisfied=false;
            gameObject.SendMessage("Event",false,SendMessageOptions.DontRequireReceiver);
        }
    }
    void OnDrawGizmosSelected()
    {
        if (useTargetPosition)
        {
            Gizmos.DrawWireSphere(positionTarget, positionExactness);
        }
        if (useTargetAngle)
        {
            // Uses angleTarget's Euler values as a direction vector, starting at positionTarget
            // when position is checked.
            Gizmos.DrawRay(useTargetPosition ? positionTarget : transform.position, angleTarget);
        }
    }
}
