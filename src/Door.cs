/*
 * Drives a hinged door held by its Item: each frame it checks whether the door was grabbed or has
 * swung back near closedAngle. On each change it flips closed, plays clips, fades the looping
 * audio source between two volumes, and adds or destroys a FixedJoint that pins the door while
 * shut. Open and Close are coroutines that push torque along the hinge axis each frame, and
 * isOpening and isClosing let one cancel the other. While the door is open, curtains take wind
 * from the WeatherMan found in Start. A curse reports one mistake to the Poltergeist on entering
 * the forbidden state and forgives it once on leaving.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Item))]
public class Door : MonoBehaviour
{
	public bool closed = true;
	public bool locked = false;
	
	[HideInInspector]
	public Item item;

	private Joint joint;
	public Vector3 closedAngle;
	
	private FixedJoint lockJoint;

	public AudioClip openSound;
	public AudioClip closeSound;
	public AnimationCurve slamVolume;
	public AudioClip slamSound;
	public AudioClip lockSound;
	public AudioClip unlockSound;
	public AudioClip cantOpenSound;

	public bool cursedOpen = false;
	public bool cursedClosed = false;
	public float cursePower = 1f;
	
	private FixedJoint myLock;
	
	private Poltergeist rosalie;
	
	public float openedSoundVolume;
	public float closedSoundVolume;
	
	public bool overrideSoundWithWeather;
	private WeatherMan weather;
	
	/// <summary>
	/// Target shared by OpenSounds and CloseSounds; the one started last overwrites it, so an older
	/// fade still running then heads to the new target too.
	/// </summary>
	private float wantedVolume;
	
	/// <summary>
	/// Set while a mistake is reported and not yet forgiven, so ReportMistake and ForgiveMistake
	/// run only on transitions, not every frame.
	/// </summary>
	private bool isAngry = false;

	public InteractiveCloth[] curtains;

	public bool isOpening = false;
	public bool isClosing = false;

	void Awake () 
	{
		item = this.GetComponent <Item> ();
		rosalie = (Poltergeist) FindObjectOfType (typeof (Poltergeist));
	}
	
	void Start () 
	{
		if (closed)
		{
			if (audio)
			{
				audio.volume = closedSoundVolume;
			}
			// Lock the door so it doesn't move when other objects are bumped into it
			myLock = (FixedJoint) item.primaryRigidbody.gameObject.AddComponent (typeof (FixedJoint));
		}
		else
		{
			if (audio)
			{
				audio.volume = openedSoundVolume;
			}
		}
		
		weather = (WeatherMan) FindObjectOfType (typeof (WeatherMan));
		if (overrideSoundWithWeather && audio)
		{
			weather.audios.Add (audio);
		}
	}
	
	void Update()
	{
		// Grabbing a closed, unlocked door is what opens it here; a locked door is never released
		// by this branch.
		if (closed && !locked && item.IsGrabbed())
		{
			closed = false;
			SFXMaster.Create (openSound, item.primaryRigidbody.position);
			
			if (audio)
			{
				StartCoroutine ("OpenSounds");
			}
			
			if (myLock != null)
			{
				Destroy (myLock);
			}

			foreach (InteractiveCloth cloth in curtains) 
			{
				Vector3 wind = transform.forward.normalized; 
				// Curtains take their wind from the current weather entry that Start found.
				float windRandom = weather.weathers[(int)weather.currentWeather].windRandomStrength; 
				print (wind);
				cloth.externalAcceleration = wind * weather.weathers[(int)weather.currentWeather].windStrength;
				cloth.randomAcceleration	= new Vector3(windRandom, windRandom, windRandom);
			}
		}
		else
		{
			// A door within 5 degrees of closedAngle, not held and not being pushed by Open counts
			// as shut; the isOpening check keeps Open's first frames, still near the closed pose,
			// from snapping it shut again.
			if (Quaternion.Angle (item.primaryRigidbody.transform.localRotation, Quaternion.Euler (closedAngle)) < 5f && !closed && !item.IsGrabbed() && !isOpening)
			{
				// Crude way of detecting when the door went to the closed position
				SFXMaster.Create (closeSound, item.primaryRigidbody.position);
				// The hinge's angular speed is fed through the slamVolume curve, so a fast swing
				// can map to a louder slam than a gentle one.
				SFXMaster.Create (slamSound, item.primaryRigidbody.position, slamVolume.Evaluate (item.primaryRigidbody.angularVelocity.magnitude));
				closed = true;
				
				if (audio)
				{
					StartCoroutine ("CloseSounds");
				}
			
				// Only adds a joint when none exists, so repeated closes never stack joints.
				if (myLock == null)
				{
					myLock = (FixedJoint) item.primaryRigidbody.gameObject.AddComponent (typeof (FixedJoint));
				}
				foreach (InteractiveCloth cloth in curtains) 
				{
					cloth.externalAcceleration = Vector3.zero;
					cloth.randomAcceleration = Vector3.zero;
				}
			}
		}
		
		if ((cursedOpen && !closed) || (cursedClosed && closed))
		{
			if (!isAngry)
				rosalie.ReportMistake (cursePower, item.primaryRigidbody.transform);
			isAngry = true;
		}
		else
		{
			if (isAngry)
				rosalie.ForgiveMistake (cursePower, item.primaryRigidbody.transform);
			
			isAngry = false;
		}
	}
	
	public void Interact ()
	{
		if (locked && closed)
		{
			AudioSource.PlayClipAtPoint (cantOpenSound, transform.position);
		}
	}
	
	public void Lock ()
	{
		if (!locked)
		{
			locked = true;
		}
	}
	
	public void Unlock ()
	{
		if (locked)
		{
			locked = false;
		}
	}
	
	public IEnumerator Close (float force)
	{
		if (!isClosing)
		{
			isClosing = true;
			isOpening = false;
			while (!closed && !isOpening)
			{
				// Torque points against the sign of the hinge's upper limit, back toward closed;
				// the loop ends once Update sees the door near closedAngle and sets closed, or
				// when Open sets isOpening.
				item.primaryRigidbody.AddRelativeTorque (item.primaryRigidbody.hingeJoint.axis * force * - Mathf.Sign (item.primaryRigidbody.hingeJoint.limits.max));
				yield return 0;
			}
			isClosing = false;
		}
	}
	
	public IEnumerator Open (float force, float angle)
	{
		if (!isOpening)
		{
			isOpening = true;
			isClosing = false;
			// Pushes while unlocked, while the angle between this object's forward and the
			// rigidbody's forward is below both the requested angle and the hinge limit's
			// magnitude, and until Close starts; e.g. angle 60 with limit 90 stops near 60.
			while (!locked && 
				  Vector3.Angle (transform.forward, item.primaryRigidbody.transform.forward) < angle && 
				  Vector3.Angle (transform.forward, item.primaryRigidbody.transform.forward) < Mathf.Abs (item.primaryRigidbody.hingeJoint.limits.max) &&
				  !isClosing)
			{
				// Clearing closed and the pinning joint each frame lets the torque actually move
				// the door.
				closed = false;
				if (myLock != null)
				{
					Destroy (myLock);
				}
				item.primaryRigidbody.AddRelativeTorque (item.primaryRigidbody.hingeJoint.axis * force * Mathf.Sign (item.primaryRigidbody.hingeJoint.limits.max));
				yield return 0;
			}
			isOpening = false;
		}
	}
	
	public IEnumerator OpenSounds()
	{
		wantedVolume = openedSoundVolume;
		// Lerp by deltaTime closes a fraction of the remaining gap each frame; the loop exits only
		// when the volume equals the target exactly.
		while (audio.volume != wantedVolume)
		{
			audio.volume = Mathf.Lerp (audio.volume, wantedVolume, Time.deltaTime);
			yield return 0;
		}
	}
	
	public IEnumerator CloseSounds()
	{
		wantedVolume = closedSoundVolume;
		while (audio.volume != wantedVolume)
		{
			audio.volume = Mathf.Lerp (audio.volume, wantedVolume, Time.deltaTime);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Marks cursed doors with a danger icon in the scene view.
	/// </summary>
	void OnDrawGizmos()
	{
		if (cursedOpen || cursedClosed)
		{
			Gizmos.DrawIcon (transform.position, "danger");
		}
	}
}
