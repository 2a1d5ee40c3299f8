/*
 * Each physics step that a body stays inside this trigger, it is woken and pushed upward at the
 * point on its bounds nearest this object.
 */
using UnityEngine;

public class HunterColl : MonoBehaviour {

	void OnTriggerStay(Collider other)
	{
		print("collides");
		
		Rigidbody r = null;
		// A collider without a rigidbody of its own falls back to its parent's rigidbody.
		if(other.rigidbody)
		{
			r = other.rigidbody;
		}
		else if(other.transform.parent != null && other.transform.parent.rigidbody)
		{
			r = other.transform.parent.rigidbody;
		}
		
		if(r != null)
		{
			r.WakeUp();
			r.AddForceAtPosition(Vector3.up * 100 * Time.deltaTime, r.ClosestPointOnBounds(transform.position));
		}
	}
}
