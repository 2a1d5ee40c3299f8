/*
 * On each LookAtExit, sends Event(-1) to this GameObject if CheckStateValues passes; it never
 * disables itself.
 */
using UnityEngine;

public class LookOneShotExit : StateChecker
{
    void LookAtExit()
    {
        if (CheckStateValues())
        {
            gameObject.SendMessage("Event", -1);
        }
    }
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "trigger icon");
    }
}
