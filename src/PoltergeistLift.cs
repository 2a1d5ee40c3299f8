/*
 * While a non-kinematic rigidbody stays in this trigger, pushes it upward with a force that grows
 * linearly with how far its origin sits below this object's origin. Bodies above get no force; for
 * example, with liftPower 10, a body 2 units below receives 20 upward.
 */
using UnityEngine;

public class PoltergeistLift : MonoBehaviour 
{
	public float liftPower;
	public bool liftBalanced;

	void Start () 
	{
	}

	void OnTriggerStay (Collider other)
	{
		if (other.rigidbody && !other.rigidbody.isKinematic) {
			other.rigidbody.WakeUp ();
			if(liftBalanced){
				other.rigidbody.AddForce (
					Vector3.up * liftPower * Mathf.Max (0, transform.position.y - other.transform.position.y));
			} else {				
				// Applying the force at the midpoint between the body's centre and its bound point
				// nearest this object tilts the body as it rises, whereas the balanced branch
				// pushes at the centre of mass.
				other.rigidbody.AddForceAtPosition (
						Vector3.up * liftPower * Mathf.Max (0, transform.position.y - other.transform.position.y), 
						(other.rigidbody.ClosestPointOnBounds (transform.position)+other.rigidbody.position)/2);
			}		
		}
	}
}
