/*
 * Calls the inherited Count each time a collider whose tag equals triggerTag enters this object's
 * trigger.
 */
using UnityEngine;

public class AreaCounterEnter : BaseCounter {

    public string triggerTag = "Player";

    void OnTriggerEnter(Collider other)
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
