/*
 * At startup this copies the inspector values into InputHandler, locks the cursor and runs
 * InputHandler's coroutines.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour 
{
	public float mouseSensitivity = 300f;
	public bool showCursor = true;
	
	void Start()
	{
		InputHandler.mouseSensitivity = mouseSensitivity;
		Screen.lockCursor = true;
		Screen.showCursor = showCursor;
		// These coroutines are tied to this component and stop if its object is disabled or
		// destroyed.
		StartCoroutine(InputHandler.LockCursor());
		StartCoroutine(InputHandler.UpdateInput());
	}
}
