/*
 * When a collider tagged triggerTag leaves and CheckStateValues passes, disables this component
 * and sends Event(-1), so later exits are ignored.
 */
using UnityEngine;

public class AreaOnShotExit : StateChecker {

    public string triggerTag = "Player";

    void OnTriggerExit(Collider other)
    {
        if (enabled && other.tag == triggerTag)
        {
            if(CheckStateValues())
            {
                // The enabled test above is what blocks repeats, since trigger callbacks still
                // reach a disabled component.
                enabled=false;
                gameObject.SendMessage("Event",-1);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "trigger");
    }


}
