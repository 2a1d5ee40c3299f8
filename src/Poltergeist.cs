/*
 * Keeps an anger level that rises while reported mistakes outweigh forgiven ones and cools
 * otherwise, and drives the player's fog, vignetting and this object's audio along curves of that
 * level. ReportMistake starts the AngerActions coroutine, which bumps nearby items and flickers
 * nearby lights while two helper coroutines refresh those nearby lists; all three end once isAngry
 * turns false. When anger reaches 1, Update sends Event to this object, resets the level and
 * disables Haunted on every reporting part. Separately, TidyUp runs for the object's lifetime and
 * returns displaced items to their starting pose while neither they nor their home spot are on
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (AudioSource))]
public class Poltergeist : MonoBehaviour 
{	
	/// <summary>
	/// One haunting behaviour: it is eligible only while anger is strictly between minLevel and
	/// maxLevel, and RandomAction never picks circumstantial ones.
	/// </summary>
	[System.Serializable] public class Action
	{
		public float minLevel, maxLevel, duration;
		public bool circumstantial;	
	}
	
	/// <summary>
	/// Runs from 0 to 1; reaching 1 triggers the eruption in Update.
	/// </summary>
	[HideInInspector]
	public float anger;
	public bool debugLog;
	/// <summary>
	/// increasePower is the net sum of reported minus forgiven power; with it at 1 and
	/// secondsToEruption at 60, anger climbs from 0 to 1 in 60 seconds. coolSpeed is how much anger
	/// drops per second once that sum is zero.
	/// </summary>
	public float secondsToEruption, coolSpeed, increasePower;
	private Transform player;
	/// <summary>
	/// True from the first report until the reports cancel out or anger erupts; the anger-action
	/// and nearby-list coroutines loop only while it holds.
	/// </summary>
	private bool isAngry;
	public List<Transform> angryParts;
	public AnimationCurve sound1Volume, sound1Pitch, sound2Volume, sound2Pitch, angerActionRate,
		angerBumpPower, angerFlickerChance, angerShader;
	private GlobalFog playerFog;
	private Vignetting playerVignetting;
	/// <summary>
	/// TidyUp rebuilds its list of displaced items after this many cleanup passes.
	/// </summary>
	private int cleanupsPerListUpdate = 5;
	/// <summary>
	/// This renderer is moved onto an item's home position to test whether that spot is on screen
	/// before the item is put back.
	/// </summary>
	private Renderer visiProbe;
	private bool tidying = true;
	/// <summary>
	/// Items closer than this to the player are not tidied.
	/// </summary>
	public float tidyMinDistance;
	private AudioClip originalClip;

	[HideInInspector]
	public Action chosenAction;
	public Action bumpItem, flipLight, spawnShadow, moveItemToHome, throwItemRandom, throwItemHostile,
		teleportItemAway, teleportItem, teleportHeavyAway, teleportHeavy, flickerFlashlight, tripBacker,
		spawnFocusBall, throwGrabbedItem, snatchCarpet, throwHeavyRandom, throwHeavyHostile,
		blurVision, killImmobilizedPlayer, knockPlayerOver, saySomething, killBacker, killAnyone;
	/// <summary>
	/// allActions is filled once in Awake; RandomAction rebuilds myActions from it.
	/// </summary>
	public List<Action> myActions, allActions;	

	/// <summary>
	/// availableItems holds every hauntable Item found in Awake, split into lightItems (massRef
	/// below 10) and heavyItems; nearbyItems is refreshed each second while angry.
	/// </summary>
	public List<Item> availableItems, lightItems, heavyItems, nearbyItems;
	public List<InteractiveCloth> nearbyCloths;
	public List<LightSwitch> nearbyLightSwitches;

	private int cleanupsSinceLastListUpdate;
	/// <summary>
	/// Seconds between cleanup passes in TidyUp.
	/// </summary>
	public float cleanupRate;
		

	void OnDrawGizmos () 
	{
		Gizmos.DrawIcon (transform.position,"manager");
	}

	/// <summary>
	/// Registers this as the shared instance and takes a snapshot of the scene's Items. Items
	/// created later are therefore never tidied or thrown, though the nearby list can still pick
	/// them up.
	/// </summary>
	void Awake () 
	{	
		FillActionList ();
		FillItemList ();
		Helper.COMPONENTS_Poltergeist = this;
		visiProbe = GetComponentInChildren<Renderer>();
	}
		
	void Start ()
	{
		// TidyUp runs synchronously up to its first yield and does not touch player before it, so
		// assigning player after this line is early enough.
		StartCoroutine (TidyUp ());
		player = Helper.OBJECTS_PlayerBody.transform;		
		// The player body's parent must hold a GlobalFog and a Vignetting among its children,
		// because Update uses both every frame.
		playerFog = player.parent.GetComponentInChildren<GlobalFog>();
		playerVignetting = player.parent.GetComponentInChildren <Vignetting>();
		originalClip = audio.clip;
	}

	void OnGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (visiProbe.transform.position,.5f);
	}

	public void ReportMistake (float power, Transform sender)
	{
		// Power accumulates, so two reports of 0.5 drive anger as fast as one report of 1.
		increasePower += power;
		if (!isAngry) {
			isAngry = true;
			audio.Play ();
			// It is started by name so that Update can stop it with StopCoroutine(string), which
			// only stops coroutines started by name.
			StartCoroutine ("AngerActions");

		}
		// Each reporter is remembered so its Haunted component can be disabled at eruption;
		// ForgiveMistake removes one entry per call.
		angryParts.Add (sender);
	}

	/// <summary>
	/// Must pass the same power as the matching report, or increasePower will not return to zero
	/// and cooling never starts.
	/// </summary>
	public void ForgiveMistake (float power, Transform sender)
	{
		increasePower -= power;
		angryParts.Remove (sender);
	}

	void Update ()
	{
		// Cooling happens once reports and forgives cancel out, up to float rounding.
		if (Mathf.Abs (increasePower) < 0.0001f) {
			isAngry = false;
			// Lerping by deltaTime closes that fraction of the remaining gap each frame, easing
			// toward silence, a fog start of 10, and no fog density or vignetting.
			audio.volume = Mathf.Lerp (audio.volume, 0, Time.deltaTime);
			playerFog.startDistance = Mathf.Lerp (playerFog.startDistance, 10, Time.deltaTime);
			playerFog.globalDensity = Mathf.Lerp (playerFog.globalDensity, 0, Time.deltaTime);
			playerVignetting.intensity = Mathf.Lerp (playerVignetting.intensity, 0, Time.deltaTime);

			// For example, a coolSpeed of 0.1 takes anger from 0.5 to 0 in 5 seconds, after which
			// it is clamped at 0.
			if (anger > 0) {
				anger -= coolSpeed * Time.deltaTime;
			} else {
				anger = 0;
			}
		} else {		
			// Sound and fog follow the curves evaluated at the current anger; for example, an
			// angerShader value of 1 gives fog starting at 3.8 units and a vignetting of 0.6.
			audio.pitch = Mathf.Lerp (audio.pitch, sound1Pitch.Evaluate (anger), Time.deltaTime);
			audio.volume = Mathf.Lerp (audio.volume, sound1Volume.Evaluate (anger), Time.deltaTime);
			anger += (Time.deltaTime * increasePower) / secondsToEruption;

			playerFog.globalDensity = Mathf.Lerp (playerFog.globalDensity, .2f, Time.deltaTime);
			playerFog.startDistance = 4 - (angerShader.Evaluate (anger) * .2f);
			playerVignetting.intensity = angerShader.Evaluate (anger) * .6f;
		}

		// Eruption: anger is clamped, the sound stops and every Event handler on this object is
		// called with this component, then anger, power and isAngry are reset.
		if (anger >= 1) {
			anger = 1;
			audio.Stop ();						
			SendMessage ("Event", this);
			anger = 0;
			increasePower = 0;
			isAngry = false;
			foreach (Transform t in angryParts) {
				// Each reporter must carry a Haunted component.
				t.GetComponent<Haunted>().enabled = false;
			}
			StopCoroutine ("AngerActions");
		}
		
		// Keeps this object on the player's body, so its audio plays from the player's position.
		transform.position = player.position;
	}			

	void UpdateActionList ()
	{
		myActions.Clear ();

		foreach (Action a in allActions) {
			// The bounds are strict, so an action with a minLevel of 0 is not eligible when anger
			// is exactly 0.
			if (a.minLevel < anger && a.maxLevel > anger && !a.circumstantial) {
				myActions.Add (a);
			}
		}
	}

	public IEnumerator TidyUp ()
	{
		// The first list is built at once; later lists are rebuilt after cleanupsPerListUpdate
		// passes.
		var lostItems = UpdateTidyList ();
		yield return 0;
		while (tidying) {
			
			while (cleanupsSinceLastListUpdate<cleanupsPerListUpdate) {
				cleanupsSinceLastListUpdate++;
				// Each pass returns at most one item home.
				foreach (Item i in lostItems) {
					if (!i.IsVisible () && Vector3.Distance (i.primaryRigidbody.transform.position,player.position) > tidyMinDistance && !i.resistReset) {
						// Parks the probe on the home spot and waits a frame so the renderer's
						// visibility reflects the new position.
						visiProbe.transform.position = i.originalPosition;
						yield return 0;
						if (!visiProbe.isVisible) {
							MoveItemToHome (i);
							// The break that follows is needed because the list changed under the
							// foreach, and continuing would make the enumerator throw.
							lostItems.Remove (i);
							if (debugLog)
								print ("moved " + i + " to original position");
							break;
						}
					}
				}
				// A full refresh cycle therefore takes about cleanupsPerListUpdate times
				// cleanupRate, for example 5 × 2 s = 10 s, plus any frames spent probing.
				yield return new WaitForSeconds (cleanupRate);
			}
			lostItems = UpdateTidyList ();
			cleanupsSinceLastListUpdate = 0;
			yield return 0;
		}
	}

	List<Item> UpdateTidyList ()
	{
		var retVal = new List<Item> ();
		foreach (Item i in availableItems) {
			// An item counts as displaced once it is more than 0.2 units from its original
			// position; jointed items and items that resist reset are left out.
			if (Vector3.Distance (i.primaryRigidbody.position, i.originalPosition) > .2f && !i.HasJoint() && !i.resistReset) {
				retVal.Add (i);
			}
		}
		return retVal;
	}

	Rigidbody PlayerIsHoldingSomething ()
	{
		var con = player.GetComponentInChildren <DragRigidbody> ();
		return con.grabbedObject;
	}

	/// <summary>
	/// Uses the same strict level window as UpdateActionList but does not check circumstantial.
	/// </summary>
	bool IsAvailable (Action a)
	{
		return a.maxLevel>anger&&a.minLevel<anger;
	}

	public IEnumerator AngerActions ()
	{
		// Both refreshers stop on their own once isAngry turns false.
		StartCoroutine (UpdateNearbyItemsList ());
		StartCoroutine (UpdateNearbyLightSwitchesList ());

		while (isAngry) {
			// rate is the wait in seconds before the next round, so a lower curve value means more
			// frequent actions.
			float rate = angerActionRate.Evaluate (anger);			
			float flickerChance = angerFlickerChance.Evaluate (anger);

			if (IsAvailable (bumpItem)) {
				BumpItem (angerBumpPower.Evaluate (anger));
			}
			// The roll is uniform in [0,1], so a curve value of 0.25 flickers a light in about a
			// quarter of the rounds.
			if (Random.Range (0, 1f) < flickerChance) {
				FlickerLight ();
			}

			yield return new WaitForSeconds (rate);		
		}
	}

	public void FlickerLight ()
	{
		// The integer Random.Range excludes its upper bound, so any listed switch can be picked;
		// the list must not be empty.
		var myLight = nearbyLightSwitches [Random.Range (0, nearbyLightSwitches.Count)];
		myLight.StartCoroutine (myLight.Flicker ());
	}

	public void RandomAction ()
	{
								
		// Actions are matched by reference against the fields. Chosen actions without a branch
		// here, such as moveItemToHome or killAnyone, do nothing, and bumpItem always uses power 5
		// rather than the curve.
		UpdateActionList ();
		if (myActions.Count > 0) {
			chosenAction = myActions [Random.Range (0, myActions.Count)];

			if (chosenAction == bumpItem) {
				BumpItem (5);
			} else if (chosenAction == flipLight) {
				FlipLight ();
			} else if (chosenAction == spawnShadow) {
				SpawnShadow ();
			} else if (chosenAction == throwItemRandom) {
				ThrowItemRandom ();
			} else if (chosenAction == throwItemHostile) {
				ThrowItemHostile ();
			} else if (chosenAction == teleportItemAway) {
				TeleportItemAway ();
			} else if (chosenAction == teleportItem) {
				TeleportItem ();
			} else if (chosenAction == teleportHeavyAway) {
				TeleportHeavyAway ();
			} else if (chosenAction == teleportHeavy) {
				TeleportHeavy ();
			} else if (chosenAction == flickerFlashlight) {
				StartCoroutine (FlickerFlashlight ());
			} else if (chosenAction == throwHeavyRandom) {
				ThrowHeavyRandom ();
            } else if (chosenAction == throwHeavyHostile) {
                ThrowHeavyHostile();
			} else if (chosenAction == blurVision) {
				BlurVision ();
			} else if (chosenAction == saySomething) {
				SaySomething ();
			}
		}
	}

	public IEnumerator UpdateNearbyItemsList ()
	{
		while (isAngry) {
			nearbyItems.Clear ();
			// Rescans the whole scene every second, so items spawned after Awake can appear in
			// this list.
			foreach (Item i in FindObjectsOfType(typeof(Item))) {
				if (i.IsVisible () && i.tag != "Player" && i.hauntable) {
					nearbyItems.Add (i);
				}
			}
			nearbyCloths.Clear ();
			foreach (InteractiveCloth ic in FindObjectsOfType(typeof(InteractiveCloth))) {
				if (ic.renderer.isVisible) {
					nearbyCloths.Add (ic);
				}
			}
			yield return new WaitForSeconds (1f);
		}
	}

	public IEnumerator UpdateNearbyLightSwitchesList ()
	{
		while (isAngry) {
			nearbyLightSwitches.Clear ();
			foreach (LightSwitch l in FindObjectsOfType(typeof(LightSwitch))) {
				// Keeps switches within 5 units of the player; the list is refreshed every 5
				// seconds.
				if (Vector3.Distance (player.position, l.transform.position) < 5f) {
					nearbyLightSwitches.Add (l);
				}
			}
			yield return new WaitForSeconds (5f);
		}
	}

	void BumpItem (float power)
	{
		// Both nearbyItems and nearbyCloths must be non-empty here.
		var r = nearbyItems [Random.Range (0, nearbyItems.Count)].primaryRigidbody;
		var dir = (player.position-r.position).normalized;
		dir *= power;
		// The vertical force is always 10 whatever the power; for example, power 100 with the
		// player due east pushes 100 east and 10 up.
		dir.y = 10;
		r.AddForce (dir);

		var c = nearbyCloths [Random.Range (0, nearbyCloths.Count)];
		// The cloth gets a random push inside a cube, scaled to a twentieth of the power.
		c.AddForceAtPosition (new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f))*power/20f, c.transform.position, 1f);
	}

	void FlipLight ()
	{		
		// Picks from every switch in the scene, not only the nearby ones.
		var lights = (LightSwitch[])FindObjectsOfType(typeof(LightSwitch));
		var myLight = lights [Random.Range (0, lights.Length)];
		myLight.SendMessage ("Interact", gameObject);
	}

	void SpawnShadow ()
	{
	}

	void MoveItemToHome (Item lostItem)
	{		
		// Velocity is reset only on dynamic bodies; kinematic bodies are just moved.
		if (!lostItem.primaryRigidbody.isKinematic) {
			lostItem.primaryRigidbody.velocity = Vector3.zero;
		}			
		lostItem.primaryRigidbody.position = lostItem.originalPosition;
		lostItem.primaryRigidbody.rotation = lostItem.originalRotation;
	}

	void ThrowItemRandom ()
	{	
		var myItem = lightItems [Random.Range (0, lightItems.Count)];
		// Launches the item upward at 5 units per second, with up to 5 sideways on each horizontal
		// axis.
		myItem.primaryRigidbody.velocity = new Vector3 (Random.Range (-1f, 1f), 1, Random.Range (-1f, 1f)) * 5;
	}

	void ThrowItemHostile ()
	{
		var nearbyLights = new List<Item>();
		foreach (Item i in lightItems) {
			// Only items within 10 units are aimed at the player; if there are none, a random
			// throw happens instead.
			if (Vector3.Distance (i.primaryRigidbody.position, player.position) < 10) {
				nearbyLights.Add (i);
			}
		}

		if (nearbyLights.Count == 0) {
			ThrowItemRandom ();
		} else {
			var myItem = nearbyLights [Random.Range (0, nearbyLights.Count)];
			myItem.primaryRigidbody.velocity =Vector3.Normalize (player.position - myItem.primaryRigidbody.position) * 5;
		}
	}

	void TeleportItemAway ()
	{
		var invisible = new List<Item>();
		foreach(Item i in lightItems){
			// Candidates are within 10 units and not currently drawn by any camera; if there are
			// none, TeleportItem runs instead.
			if (Vector3.Distance(player.position, i.primaryRigidbody.position)<10 & !i.renderer.isVisible){
				invisible.Add(i);
			}
		}

		if (invisible.Count == 0) {
			TeleportItem();
		} else {
			var myItem = invisible[Random.Range(0, invisible.Count)];
		}
	}

	void TeleportItem ()
	{
	}

	void TeleportHeavyAway ()
	{
		var invisible = new List<Item>();
		foreach(Item i in heavyItems){
			if (Vector3.Distance(player.position, i.primaryRigidbody.position)<10 & !i.renderer.isVisible){
				invisible.Add(i);
			}
		}
		
		if (invisible.Count == 0) {
			TeleportHeavy();
		} else {
			var myItem = invisible[Random.Range(0, invisible.Count)];
		}
	}

	void TeleportHeavy ()
	{
	}

	IEnumerator FlickerFlashlight ()
	{	
		// Toggles the first light under the player and toggles it back after 0.2 seconds,
		// restoring its state whether it began on or off.
		var flashlight = player.GetComponentInChildren <Light> ();
		flashlight.enabled = !flashlight.enabled;
		yield return new WaitForSeconds (.2f);
		flashlight.enabled = !flashlight.enabled;
	}
	
	void TripBacker ()
	{
		
	}

	IEnumerator ThrowGrabbedItem (Rigidbody thrown)
	{
		yield return 0;
	}

	void SnatchCarpet (Rigidbody r)
	{
		// The push is horizontal only, up to 5 units per second on each axis.
		r.velocity = new Vector3 (Random.Range (-1f, 1f), 0, Random.Range (-1f, 1f)) * 5;
	}

	void SpawnFocusBall ()
	{
	}

	void ThrowHeavyRandom ()
	{
		var myItem = heavyItems [Random.Range (0, heavyItems.Count)];
		// Heavy items get a gentler random throw, a factor of 3 instead of 5, though hostile heavy
		// throws still use 5.
		myItem.primaryRigidbody.velocity = new Vector3 (Random.Range (-1f, 1f), 1, Random.Range (-1f, 1f)) * 3;
	}

	void ThrowHeavyHostile ()
	{
		var nearbyHeavies = new List<Item>();
		foreach (Item i in heavyItems) {
			if (Vector3.Distance (i.primaryRigidbody.position, player.position) < 10) {
				nearbyHeavies.Add (i);
			}
		}
		
		if (nearbyHeavies.Count == 0) {
			ThrowHeavyRandom ();
		} else {
			var myItem = nearbyHeavies [Random.Range (0, nearbyHeavies.Count)];
			myItem.primaryRigidbody.velocity =Vector3.Normalize (player.position - myItem.primaryRigidbody.position) * 5;
		}
	}
	

	void BlurVision ()
	{	
	}

	void KillImmobilizedPlayer ()
	{
	}

	void SaySomething ()
	{	
	}


	void KillBacker ()
	{	
	}

	void KillAnyone ()
	{	
	}

	void FillActionList ()
	{	
		// Appends to whatever the serialized list already holds, in the order UpdateActionList
		// later filters.
		allActions.Add (bumpItem);
		allActions.Add (flipLight);
		allActions.Add (spawnShadow);
		allActions.Add (moveItemToHome);
		allActions.Add (throwItemRandom);
		allActions.Add (throwItemHostile);
		allActions.Add (teleportItem);
		allActions.Add (teleportItemAway);
		allActions.Add (teleportHeavy);
		allActions.Add (teleportHeavyAway);
		allActions.Add (flickerFlashlight);
		allActions.Add (tripBacker);
		allActions.Add (spawnFocusBall);
		allActions.Add (throwGrabbedItem);
		allActions.Add (snatchCarpet);
		allActions.Add (throwHeavyRandom);
		allActions.Add (throwHeavyHostile);
		allActions.Add (blurVision);
		allActions.Add (killImmobilizedPlayer);
		allActions.Add (knockPlayerOver);
		allActions.Add (saySomething);
		allActions.Add (killBacker);
		allActions.Add (killAnyone);
	}

	void FillItemList ()
	{	
		var allItems = (Item[])FindObjectsOfType (typeof(Item));
		foreach (Item i in allItems) {
			if (i.hauntable) {
				availableItems.Add (i);
				// A massRef below 10 counts as light, so exactly 10 is heavy.
				if (i.massRef < 10) {				
					lightItems.Add (i);
				} else {
					heavyItems.Add (i);
				}
			}
		}
	}
}
