/*
 * Calls the inherited Count on every physics step that a collider tagged triggerTag stays inside
 * the trigger, and calls Reset when it leaves.
 */
using UnityEngine;

public class AreaCounterStay : BaseCounterStay {

    public string triggerTag = "Player";

    void OnTriggerExit(Collider other)
    {
        if (other.tag == triggerTag)
        {
           Reset();
        }
    }
    void OnTriggerStay(Collider other)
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
