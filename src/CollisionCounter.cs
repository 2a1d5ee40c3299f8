/*
 * Tracks the objects currently touching this one: each enter adds an entry and each exit removes
 * one, so repeated enters from one object need as many exits.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionCounter : MonoBehaviour 
{
	private List<GameObject> collisions = new List<GameObject>();

	public bool IsColliding {
		get {
			return collisions.Count>0;
		}
	}

	void OnCollisionEnter (Collision c)
	{
		collisions.Add (c.gameObject);
	}

	void OnCollisionExit (Collision c)
	{
		collisions.Remove (c.gameObject);
	}
}
