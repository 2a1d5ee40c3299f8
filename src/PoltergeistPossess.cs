/*
 * Moves an invisible marker from object to object, alternating between a resting ("racketing")
 * phase on the current target and a hop to a new target found by raycasting in a random direction.
 * Gradual mode travels to the target at gradualSpeed and, on arrival, kicks the target's rigidbody
 * or sends Event to tagged objects. Immediate mode snaps to the target and only waits out a
 * distance-based timer. timer holds the current phase's countdown, and lifelineTimer accumulates
 * time over failed searches until it forces a jump to lifelineTarget.
 */
using UnityEngine;
using System;

public class PoltergeistPossess : MonoBehaviour 
{			
	public enum Preference
	{
		None, Interact, InteractOnly, Racket
	}
	
	public bool debugLog;
	public Preference preference;
	public bool immediateMovement;
	public bool displayDummy;
	public GameObject target;
	public float reach, racketStrength, racketVSPlayerFreq, racketCD, 
		immediateInitCD, immediateDistCD, gradualSpeed;
	public GameObject lifelineTarget;
	public bool useLifeline;
	public float lifelineTime;
	private float timer;
	private float lifelineTimer;
	private bool isRacketing;


	/// <summary>
	/// Starts in the resting phase with a full cooldown, so the first hop waits racketCD seconds.
	/// </summary>
	void Start ()
	{
		isRacketing = true;
		timer = racketCD;
		transform.position = target.transform.position;
		GetComponentInChildren (typeof(MeshRenderer)).renderer.enabled = displayDummy;
	}

	void Update ()
	{
		if (immediateMovement) {
			ImmediateMovement ();
		} else {
			GradualMovement ();
		}
	}

	void GradualMovement ()
	{
		if (isRacketing) {				
			transform.position = target.transform.position;	
			if (debugLog)
				Debug.Log ("PG - racketing: " + target.name + ", time: " + timer);
			// Once the countdown has run out, timer is no longer decremented, so FindNewTarget is
			// retried every frame until it succeeds.
			if (timer <= 0) {
				GameObject hit;
				if (FindNewTarget (out hit)) {
					lifelineTimer = 0;
					target = hit.transform.gameObject;
					isRacketing = false;
					if (debugLog)
						Debug.Log ("PG - new target: " + target.name);
				}
			}			
			else {
				//if nothing to latch on, wait for a bit
				timer -= Time.deltaTime;
			} 
		} else {
			var direction = target.transform.position - transform.position;
			if (debugLog)
				Debug.Log ("PG - moving towards: " + target.name + ", distance: " + direction);
			// Arrival is when the remaining gap is shorter than one frame's step, which avoids
			// overshooting; for example, at speed 4 and 0.02 s per frame, the marker snaps within
			// 0.08 units.
			if (direction.magnitude < gradualSpeed * Time.deltaTime) {					
				transform.position = target.transform.position;
				isRacketing = true;
				timer = racketCD;				
				if (target.CompareTag ("PoltergeistPossess")) {
					target.SendMessage ("Event", -1);
				} else {
					// Random.value lies in [0,1], so racketVSPlayerFreq is the chance of pushing
					// toward the player. For example, 0.3 with racketStrength 5 gives a 5-unit
					// impulse at the player about 30% of the time, and otherwise a random impulse
					// of length up to 5.
					var power = racketStrength * (racketVSPlayerFreq > UnityEngine.Random.value
												  ? (Helper.OBJECTS_PlayerBody.transform.position - transform.position).normalized
																: UnityEngine.Random.insideUnitSphere);													  
					// Relies on an untagged target having a rigidbody.
					target.rigidbody.AddForce(power, ForceMode.Impulse);
				}
			} else {
				transform.position += (direction.normalized * gradualSpeed * Time.deltaTime);
			}
		}
	}

	void ImmediateMovement ()
	{
		transform.position = target.transform.position;
		timer -= Time.deltaTime;
		if (timer <= 0) {
			if (isRacketing) {
				GameObject hit;
				if (FindNewTarget (out hit)) {
					lifelineTimer = 0;
					// Computed before target is replaced, so the distance runs from the old target
					// to the new one; for example, init 0.5 and dist 0.1 with a 10-unit hop give
					// 1.5 s.
					timer = immediateInitCD + immediateDistCD * (target.transform.position - hit.transform.position).magnitude;
					target = hit.transform.gameObject;
					isRacketing = false;
					if(debugLog)
						Debug.Log ("PG - new target: " + target.name);
				}
			} else {
				// In this mode the resting phase begins without any impulse or Event; the marker
				// only follows the target.
				isRacketing = true;
				timer = racketCD;
			}
		}
	}

	bool FindNewTarget (out GameObject hit)
	{
		//randomize direction
		var dir = UnityEngine.Random.insideUnitSphere;
		//fill result list
		var hits = Physics.RaycastAll (transform.position, dir, reach);
		
		switch (preference) {
		case Preference.InteractOnly:
		{
			// This mode ignores the raycast and scans every tagged object within reach of the
			// current target, taking the first one in FindGameObjectsWithTag order.
			foreach (GameObject jump in GameObject.FindGameObjectsWithTag ("PoltergeistPossess")) {
				var d = target.transform.position - jump.transform.position;
				if (d.magnitude < reach && jump.transform.gameObject != target && jump.name != "Player") {
					hit = jump;
					return true;
				}				
			}
			hit = null;
			break;
		}
		case Preference.Interact:
		{
			// Tagged objects are tried first, then any rigidbody; the Racket preference below
			// reverses this order.
			if (FindNewTargetInteract (hits, out hit) || FindNewTargetRacket (hits, out hit)) {					
				return true;
			}
			break;
		}
		case Preference.Racket:
		{
			if (FindNewTargetRacket (hits,out hit) || FindNewTargetInteract (hits,out hit)) {					
				return true;
			}
			break;
		}
		default:
		{
			// Takes the first hit that has a rigidbody or the tag, skipping the current target and
			// anything named Player; RaycastAll does not sort its hits by distance.
			foreach (RaycastHit h in hits) {
				if (h.rigidbody != null || h.transform.tag == "PoltergeistPossess") {
					if (h.transform.gameObject != target && h.transform.name != "Player") {
						hit = h.transform.gameObject;
						return true;
					}
				}
			}
			hit = null;
			break;
		}
		}

		// Each failed search adds a frame to lifelineTimer, apart from the racket cooldown;
		// reaching lifelineTime forces a jump to lifelineTarget.
		if (useLifeline) {
			lifelineTimer += Time.deltaTime;
			if (lifelineTimer>=lifelineTime) {
				hit = lifelineTarget;
				if (debugLog)
					Debug.Log ("PG - Lifeline to: " + hit.name);
				return true;
			}
		}

		if (debugLog)
			Debug.Log ("PG - failing from: " + target.name + ", dir: " + dir);

		return false;
	}

	bool FindNewTargetRacket (RaycastHit[] hits, out GameObject hit)
	{
		//find first hit target with rigidbody
		foreach (RaycastHit h in hits) {
			if (h.transform.rigidbody != null && h.transform.gameObject != target && h.transform.name != "Player") {
				hit = h.transform.gameObject;
				return true;
			}
		}
		hit = null;
		return false;

		
	}

	bool FindNewTargetInteract (RaycastHit[] hits, out GameObject hit)
	{
		//find first hit target with tag
		foreach (RaycastHit h in hits) {
			if (h.transform.tag == "PoltergeistPossess" && h.transform.gameObject != target && h.transform.name != "Player") {
				hit = h.transform.gameObject;
				return true;
			}
		}
		hit = null;
		return false;
	}
}
