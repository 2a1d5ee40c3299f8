/*
 * Destroys this object when something hits it at or above requiredSpeed. It first releases it from
 * the player's drag grip, then plays a break sound at its position.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
	
	public float requiredSpeed;
	public SoundPrefab breakSound;
	public SoundPrefab.Materials material;
	//use if special effects on break are required
	public bool sendMessage;

	void OnCollisionEnter (Collision coll)
	{
		if (coll.relativeVelocity.magnitude >= requiredSpeed) {			
			var rb = transform.rigidbody;
			if(rb != null && Helper.COMPONENTS_DragRigidbody.grabbedObject == rb){
				Helper.COMPONENTS_DragRigidbody.isGrabbing = false;
			}
			SFXMaster.CreateFromPrefab (breakSound, transform.position, material, 1f);
			if (sendMessage) {
				// SendMessage reaches every component on this object before Destroy takes effect
				// at the end of the frame, so Break handlers still find it intact.
				SendMessage ("Break");
			}
			Destroy (gameObject);
		}
	}
}
