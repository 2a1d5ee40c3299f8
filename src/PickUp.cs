/*
 * Interact disables the object's colliders and gravity, then Take moves it against the camera's
 * forward direction, toward the viewer, for pickupTime seconds and destroys it.
 */
using UnityEngine;
using System.Collections;

public class PickUp : MonoBehaviour
{
	public float initialMoveSpeed;
	public float pickupTime;

	public void Interact()
	{
		foreach (var col in GetComponentsInChildren <Collider>())
		{
			col.enabled = false;
		}
		foreach (var rb in GetComponentsInChildren <Rigidbody>())
		{
			rb.useGravity = false;
		}
		StartCoroutine (Take());
	}
	
	public IEnumerator Take ()
	{
		float timer = 0;
		float moveSpeed = initialMoveSpeed;
		while (timer < pickupTime)
		{
			transform.position -= Camera.main.transform.forward * moveSpeed * Time.deltaTime;
			timer += Time.deltaTime;
			yield return 0;
		}
		Destroy (gameObject);
		
		// Destroy takes effect at the end of the frame, so this message still reaches the object's
		// components.
		SendMessage("Event", new object());
	}
}
