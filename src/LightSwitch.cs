using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// The LightSwitch class. Switches lights on and off using interactivity goop,
/// or use SendMessage ("Event")
/// </summary>
public class LightSwitch : MonoBehaviour
{
	/// <summary>
	/// List of the lights attached to the switch
	/// </summary>
	public List<Light> lights;
	
	/// <summary>
	/// Amount to rotate the switch when activated
	/// </summary>
	public float switchRotate = 0;
	
	/// <summary>
	/// Whether the switch is dead and may not be activated
	/// </summary>
	[System.NonSerialized]
	public bool dead = false;
	
	/// <summary>
	/// The sound the switch makes when it's activated
	/// </summary>
	public AudioClip flipSound;
	
	/// <summary>
	/// Sounds of the switch dying and killing the lights
	/// </summary>
	public AudioClip deathSound;
	
	/// <summary>
	/// Flickering of the lights, and its AnimationCurve that dictates strength
	/// </summary>
	public AnimationCurve flicker;
	/// <summary>
	/// Guards Flicker so overlapping calls don't run two curves at once.
	/// </summary>
	public bool flickering;
	
	/// <summary>
	/// Whether part of the switch connects to a State
	/// </summary>
	public bool connectedToState = false;
	/// <summary>
	/// State ID to connect to
	/// </summary>
	public int connectedState;
	
	public void OnCollisionEnter (Collision c)
	{
		ToggleLights();
	}
	
	public void Interact ()
	{
		ToggleLights();
	}
	
	public void Event (object o)
	{
		ToggleLights();
	}
	
	public IEnumerator Flicker ()
	{
		if (!flickering)
		{
			flickering = true;
			float startTime = Time.time;

			// Store original strengths
			List<float> originalStrengths = new List<float>();
			foreach (Light l in lights)
			{
				originalStrengths.Add (l.intensity);
			}

			// Intensities are scaled from the values stored at start, so the curve's value 1 means
			// original strength; they are not restored afterwards.
			while (flicker.length > 0 && Time.time - startTime < flicker[flicker.length - 1].time)
			{
				foreach (Light l in lights)
				{
					l.intensity = flicker.Evaluate (Time.time - startTime) * originalStrengths[lights.IndexOf (l)];
				}
				yield return 0;
			}
			
			flickering = false;
		}
	}
	
	/// <summary>
	/// Sets a definite state rather than toggling; the connected state stores the inverse of isOn,
	/// and the switch turns only when the state changes.
	/// </summary>
	public void SetLights (bool on)
	{
		bool changed = isOn != on;
		isOn = on;
		foreach (Light l in lights)
		{
			l.enabled = isOn;
		}
		if (connectedToState)
		{
			Helper.COMPONENTS_StateHolder.states[connectedState].ValueBool = !isOn;
		}
		if (switchRotate != 0 && changed)
		{
			if (isOn)
			{
				transform.Rotate (switchRotate, 0, 0);
			}
			else
			{
				transform.Rotate (-switchRotate, 0, 0);
			}
		}
		if (dead)
		{
			Kill ();
		}
		if (flipSound != null)
			SFXMaster.Create (flipSound, transform.position, 1f, isOn ? 1f : 0.8f);
	}
	
	
	/// <summary>
	/// Starts true, so the first toggle turns the switch off whatever the lights' enabled flags
	/// are.
	/// </summary>
	private bool isOn = true;
	
	private void ToggleLights ()
	{
		isOn = !isOn;
		foreach (Light l in lights)
		{
			// Each light flips its own flag, so lights that were out of step with isOn stay out of
			// step.
			l.enabled = !l.enabled;
		}
		if (connectedToState)
		{
			Helper.COMPONENTS_StateHolder.states[connectedState].ValueBool = !isOn;
		}
		if (switchRotate != 0)
		{
			if (isOn)
			{
				transform.Rotate (switchRotate, 0, 0);
			}
			else
			{
				transform.Rotate (-switchRotate, 0, 0);
			}
		}
		if (dead)
		{
			Kill ();
		}
		if (flipSound != null)
			SFXMaster.Create (flipSound, transform.position, 1f, isOn ? 1f : 0.8f);
		
		// With sendOnlyOnce the target receives Event only on the first toggle.
		if (sendEventTo != null && !(sendOnlyOnce && alreadySent)) {
			sendEventTo.SendMessage("Event", new object());
			alreadySent = true;
		}
	}

	public GameObject sendEventTo;
	public bool sendOnlyOnce;
	private bool alreadySent = false;
	
	public void DisableLights ()
	{
		foreach (Light l in lights)
		{
			l.enabled = false;
		}
		if (connectedToState)
		{
			Helper.COMPONENTS_StateHolder.states[connectedState].ValueBool = false;
		}
	}
	
	/// <summary>
	/// Death sound only plays on the first kill; repeated kills still switch lights off.
	/// </summary>
	public void Kill ()
	{
		DisableLights();
		if (!dead && deathSound != null)
			AudioSource.PlayClipAtPoint (deathSound, transform.position);
		dead = true;
		if (connectedToState)
		{
			Helper.COMPONENTS_StateHolder.states[connectedState].ValueBool = false;
		}
	}
	
	public void Revive ()
	{
		foreach (Light l in lights)
		{
			l.enabled = true;
		}
		dead = false;
		if (connectedToState)
		{
			Helper.COMPONENTS_StateHolder.states[connectedState].ValueBool = true;
		}
	}
}
