/*
 * Calls the inherited Count each time a collider whose tag equals triggerTag leaves this object's
 * trigger.
 */
using UnityEngine;

public class AreaCounterExit : BaseCounter {

    public string triggerTag = "Player";

    void OnTriggerExit(Collider other)
    {
        if (other.tag == triggerTag)
        {
            Count();
        }
    }
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "trigger");
    }

}
