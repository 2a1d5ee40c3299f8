/*
 * Forwards Event(bool) to the listening object as an EventCounter or EventUncounter message,
 * passing this GameObject.
 */
using UnityEngine;

public class EventCounter : MonoBehaviour
{
    public EventCounterListener listeningObject;

    public void Event(bool activated)
    {
        if (activated)
        {
            listeningObject.SendMessage("EventCounter", gameObject);
        }
        else
        {
            listeningObject.SendMessage("EventUncounter", gameObject);
        }
    }
}
