/*
 * On Start, switches this object off, and optionally every descendant's object as well.
 */
using UnityEngine;

public class DeactivateOnStartup : MonoBehaviour 
{
	public bool kidsToo;

	void Start () 
	{
		if (kidsToo) {
			foreach (Transform t in GetComponentsInChildren<Transform>()) {
				t.gameObject.active = false;
			}
		}
		gameObject.active = false;
	}
}
