/*
 * Makes a Light flicker like fire by wandering its position around the start point and growing
 * range and intensity with the distance moved. Kindle begins a fade-in and Extinguish a fade-out.
 * ChangeCourse picks a new per-frame step at random intervals, and Update applies that step and
 * the fades.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Light))]
public class FireFlicker : MonoBehaviour
{
	public enum lightState
	{
		starting,
		active,
		ending,
	}
	
	private lightState state;
	
	private Vector3 startPos;

	public Vector3 speed;
	
	public float movement;
	public float moveSpeed;
	
	public float distance;
	public float distanceSpeed;
	
	public float changeIntervalMin;
	public float changeIntervalMax;
	
	private float baseRange;
	private float baseIntensity;

	public float rangeFactor;
	public float intensityFactor;
	
	public float startTime;
	public float dieTime;
	private float timer;

	void Start ()
	{
		startPos = transform.position;
		baseRange = light.range;
		baseIntensity = light.intensity;
		Kindle();
	}
	
	public void Kindle()
	{
		 light.enabled = true;
		StopCoroutine ("ChangeCourse");
		StartCoroutine ("ChangeCourse");
		timer = startTime;
		state = lightState.starting;
	}
	
	public void Extinguish()
	{
		timer = dieTime;
		state = lightState.ending;
	}

	IEnumerator ChangeCourse ()
	{
		while (true)
		{
			if ((Vector3.Distance (transform.position, startPos)) < movement)
			{
				// Inside the movement radius the step takes a random direction with non-negative
				// components; outside it heads back to startPos. It is scaled by the deltaTime of
				// the frame it was picked in, then added unchanged every frame until the next
				// pick.
				speed = Vector3.Normalize (new Vector3 (Random.Range (0f, 1f), Random.Range (0f,1f),Random.Range (0f,1f))) * moveSpeed * Time.deltaTime;
			}
			else
			{
				speed = Vector3.Normalize (startPos - transform.position) * moveSpeed * Time.deltaTime;
			}
			yield return new WaitForSeconds (Random.Range (changeIntervalMin,changeIntervalMax));
		}
	}

	void Update ()
	{
		transform.position += speed;
		light.range = baseRange + Vector3.Distance (startPos, transform.position) *rangeFactor ;
		light.intensity = baseIntensity + Vector3.Distance (startPos, transform.position) *intensityFactor;
		
		if (state == lightState.starting)
		{
			timer -= Time.deltaTime;
			// The fade-in factor rises from 0 to 1: with startTime 2 and timer 1.5, (2 - 1.5) / 2
			// = 0.25. It overwrites the distance-based values set above.
			float factor = (startTime - timer) / startTime;
			light.range = baseRange * factor;
			light.intensity = baseIntensity * factor;
			if (timer <= 0f)
			{
				state = lightState.active;
			}
		}
		else if (state == lightState.ending)
		{
			timer -= Time.deltaTime;
			// Clamping at zero keeps range and intensity from going negative; after the light is
			// disabled it still keeps moving.
			float factor = Mathf.Max (timer, 0f) / dieTime;
			light.range = baseRange * factor;
			light.intensity = baseIntensity * factor;
			if (timer <= 0f)
			{
				light.enabled = false;
			}
		}
	}
}
