/*
 * Lowers a piano key by depressionDepth when something enters its trigger and raises it when that
 * leaves, telling the Piano to play or stop its note. Update slides the key at depressionSpeed and
 * snaps it to the end position.
 */
using UnityEngine;

public class PianoKey : MonoBehaviour
{
	const float depressionDepth = 0.1f;

	private Piano piano;
	
	private bool isTargeted;
	private float note;
	
	private Vector3 startPos;
	private bool depressed;
	private bool moving;
	private float depressionSpeed = 1f;

	void Start ()
	{
		startPos = transform.localPosition;
		// Looks for the Piano on the parent first, then on the grandparent, so a key may sit one
		// level deeper under a grouping object.
		if (transform.parent.GetComponent <Piano>())
		{
			piano = transform.parent.GetComponent <Piano>();
		}
		else
		{
			piano = transform.parent.parent.GetComponent <Piano>();
		}
	}
	
	public void SetNote (float Note)
	{
		note = Note;
	}
	
	void Update ()
	{
		if (moving)
		{
			if (depressed)
			{
				// With speed 1 and depth 0.1 a press takes about a tenth of a second; the snap
				// below removes any overshoot from the last step.
				if (transform.localPosition.y > startPos.y - depressionDepth)
				{
					transform.localPosition -= new Vector3 (0,depressionSpeed * Time.deltaTime, 0);
				}
				else
				{
					transform.localPosition = startPos + new Vector3 (0,-depressionDepth,0);
					moving = false;
				}
			}
			else
			{
				if (transform.localPosition.y < startPos.y)
				{
					transform.localPosition += new Vector3 (0,depressionSpeed * Time.deltaTime, 0);
				}
				else
				{
					transform.localPosition = startPos;
					moving = false;
				}
			}
		}
	}
	
	void Interact()
	{
		depressed = true;
		moving = true;
		piano.PlayNote (note);
	}
	
	void CeaseInteract ()
	{
		depressed = false;
		moving = true;
		piano.StopNote (note);
	}
	
	void OnTriggerEnter()
	{	
		Interact();
	}
	
	void OnTriggerExit ()
	{	
		CeaseInteract();		
	}
}
