/*
 * Calls the inherited Count whenever a LookAtEnter message arrives.
 */
using UnityEngine;

public class LookCounterEnter : BaseCounter
{
    void LookAtEnter()
    {
        Count();
    }
    void OnDrawGizmos()
    {        
        Gizmos.DrawIcon(transform.position, "trigger icon");
    }
}
