/*
 * Keeps contents hidden until Break, which shows them at the bank's position and rotation and
 * passes on the bank's velocity when both have rigidbodies.
 */
using UnityEngine;

public class PiggyBank : MonoBehaviour
{
	public GameObject contents;
	
	void Start ()
	{
		contents.active = false;
	}
	
	void Break ()
	{
		contents.active = true;
		contents.transform.position = transform.position;
		contents.transform.rotation = transform.rotation;
		if (rigidbody && contents.rigidbody)
		{
			contents.rigidbody.velocity = rigidbody.velocity;
		}
	}
}
