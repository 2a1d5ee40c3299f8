/*
 * Counts each LookAtStay message, optionally only when the received path vector is near
 * requiredDirection and short enough, and resets on LookAtExit.
 */
using UnityEngine;

public class LookCounterStay : BaseCounterStay
{

    public bool requireDirection;
    public Vector3 requiredDirection;
    public float directionSensitivity;
    public bool requireDistance;
    public float requiredDistance;

    void LookAtExit()
    {
        Reset();
    }
    void LookAtStay(Vector3 pathVector)
    {
        if(debugLog)
            Debug.DrawLine(transform.position, requiredDirection, Color.green);
        if(debugLog)
            Debug.Log("LookAt dist: " + (requiredDirection - pathVector) + " - LookAt dir: " + pathVector + ", precision: " + ((requiredDirection - pathVector).magnitude));
        if (requireDirection)
        {
            // A vector difference, not an angle: required (0,0,1) and path (0,0,3) differ by 2, so
            // length matters as well as direction.
            if ((requiredDirection - pathVector).magnitude > directionSensitivity)
            {
                return;
            }
        }
 
        if (requireDistance)
        {
            // The path vector's length serves as the distance; e.g. (3,4,0) has length 5.
            if (pathVector.magnitude > requiredDistance)
            {
                return;
            }
        }
        Count();
    }
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "trigger icon");
    }
}
