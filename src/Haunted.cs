/*
 * Turns an object into a trap that reacts to the player. Each frame it checks whichever triggers
 * are enabled: being visible, being grabbed, the player's distance, its own speed, or another
 * item's distance. While any trigger holds, a red light on this object (and on the other item, if
 * one is set) brightens. When none holds, the light fades. The first frame of each triggered
 * stretch reports a mistake to the poltergeist, and the first calm frame afterwards forgives it.
 * The lights are created in Start, so Update depends on Start having run first.
 */
using UnityEngine;

public class Haunted : MonoBehaviour {

	public bool reactsToBeingSeen;
	public bool reactsToBeingTouched;
	public bool reactsToBeingMoved;
	public float sensitivity;
	public bool reactsToBeingClose;
	public bool closeReverse;
	public float radius;
	public bool reactsToSound;
	public bool reactsToBeingHeld;
	public bool reactsToImpact;
	public float impactSensitivity;
	public bool reactsToOtherThing;
	public Item otherThing;
	public float otherThingRadius;
	public bool otherReverse;
	
	public float angerMultiplier = 1;

	private Transform player;
	private Light aura;
	private Light otherAura;
	/// <summary>
	/// Starting true means the first trigger reports a mistake, and each report is later paired
	/// with exactly one forgive.
	/// </summary>
	private bool hasCalmed = true;

	/// <summary>
	/// Brightening at 0.5 per second, a light takes about two seconds to climb from 0 to auraMax;
	/// fading at 1 per second undoes that in about one second.
	/// </summary>
	private static float auraSpeed = 0.5f;
	private static float auraUnspeed = 1f;//how fast the light diminishes
	private static float auraMax = 1;
	// Use this for initialization
	void Start () 
	{
		player = Helper.OBJECTS_PlayerBody.transform;
		aura = (Light)gameObject.AddComponent(typeof(Light));
		aura.color = Color.red;
		aura.intensity = 0;
		aura.shadows = LightShadows.None;

		if(reactsToOtherThing)
		{
			// The second light sits on the other item's primary rigidbody object, so it glows
			// there and not on this object.
			otherAura = (Light)otherThing.primaryRigidbody.gameObject.AddComponent(typeof(Light));
			otherAura.color = Color.red;
			otherAura.intensity = 0;
			otherAura.shadows = LightShadows.None;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Light range follows the poltergeist's anger, so anger 2 gives a range of 30.
		aura.range = Helper.COMPONENTS_Poltergeist.anger * 15;
		if(reactsToOtherThing && otherAura != null)
		{
			otherAura.range = Helper.COMPONENTS_Poltergeist.anger * 15;
		}
		if((reactsToBeingSeen && renderer.isVisible)//is viewed && reacts to view
			|| (reactsToBeingHeld && Helper.COMPONENTS_DragRigidbody.grabbedObject == rigidbody)//is held && reaacts to being held
			|| (reactsToBeingClose && Vector3.Distance(player.position, transform.position) < radius != closeReverse)//is close and reverse equivalency and reacts to being close
			|| (reactsToBeingMoved && rigidbody.velocity.magnitude > sensitivity)//is being moved && reacts to being moved
			|| (reactsToOtherThing && Vector3.Distance(otherThing.primaryRigidbody.transform.position, transform.position) < otherThingRadius != otherReverse))//other is close and reverse equiv
		{
			// Reporting only while hasCalmed is true means a held trigger counts once, not once
			// per frame.
			if(hasCalmed)
			{
				Helper.COMPONENTS_Poltergeist.ReportMistake(angerMultiplier, transform);
			}
			hasCalmed = false;

			Angry();
		}
		else
		{
			aura.intensity -= auraUnspeed * Time.deltaTime;
			if(reactsToOtherThing)
			{
				otherAura.intensity -= auraUnspeed * Time.deltaTime;
			}
			if(!hasCalmed)
			{
				Helper.COMPONENTS_Poltergeist.ForgiveMistake(angerMultiplier, transform);
				hasCalmed = true;
			}
		}
	}
	
	void OnCollisionEnter(Collision c)
	{
	
	}
	
	void Angry()
	{
		// Both lights step up together, so the other light mirrors this one; the final step can
		// overshoot auraMax slightly.
		if(aura.intensity < auraMax)
		{
			aura.intensity += auraSpeed * Time.deltaTime;
			if(reactsToOtherThing)
			{
				otherAura.intensity += auraSpeed * Time.deltaTime;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "danger");
		if(reactsToOtherThing && otherThing != null)
		{
			Gizmos.DrawIcon(otherThing.transform.position, "danger");
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if(reactsToBeingClose)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, radius);
		}
		if(reactsToOtherThing)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, otherThing.transform.position);
		}
	}
}
