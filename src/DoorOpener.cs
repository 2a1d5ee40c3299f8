/*
 * Handles an "Event" message by locking or unlocking its Door, with lock taking precedence, then
 * starting Close or Open on the door, with close taking precedence.
 */
using UnityEngine;

public class DoorOpener : MonoBehaviour
{
	public Door door;
	
	public bool closes;
	public bool opens;
	public float openAngle;
	
	public float force;
	
	public bool locks;
	public bool unlocks;
	
	
	void Event (object o)
	{
		if (locks)
		{
			door.Lock();
		}
		else if (unlocks)
		{
			door.Unlock();
		}
		if (closes)
		{
			door.StartCoroutine (door.Close (force));
		}
		else if (opens)
		{
			door.StartCoroutine (door.Open (force, openAngle));
		}
	}
}
