using UnityEngine;

public class TargetLocation : MonoBehaviour {

    public GameObject actor; // this is the object that has to be in trigger
	// when in doubt, use the player

    void OnTriggerEnter(Collider other) {
        // Equals is called on actor, so actor must be assigned or every trigger throws.
        if (actor.Equals(other.gameObject)) // if the colliding object is the actor
        {
            actor.SendMessage("TargetLocationReached"); // tell the action that they are in place
        }
    }
    void OnTriggerExit(Collider other) {
        if (actor.Equals(other.gameObject)) // if the colliding object is the actor
        {
            actor.SendMessage("TargetLocationLeft"); // tell the action that they have left
        }
    }
}
