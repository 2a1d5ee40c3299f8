/*
 * Calls the inherited Count whenever a LookAtExit message arrives.
 */
using UnityEngine;

public class LookCounterExit : BaseCounter
{

    void LookAtExit()
    {
        Count();
    }
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "trigger icon");
    }
}
