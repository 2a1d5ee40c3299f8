using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Events/Blackout")]
public class Blackout : MonoBehaviour {


    /// <summary>
    /// Read once in Start, so a change after Start does not change the gap between lights.
    /// </summary>
    public float secondsBetweenLightOut = 1F; // this is the time between each light switching
    private WaitForSeconds waitSecondsBetweenLightOut; // this is the thing we're actually going to wait
	
	public bool spawnFlashlight; // this clumsily makes the flashlight appear in the player's hand when lights go out
	public Transform flashlight; // the flashlight model in the scene, disabled off
    public AudioClip flashlightClick; // pops into the scene using this

    public void Start() {
        waitSecondsBetweenLightOut = new WaitForSeconds(secondsBetweenLightOut); // have to seperate it because cant get the variable outside of unity
    }

    public void Event(object o) {
        StartCoroutine(KillLights());
    }
	
	public void KillImmediate() { // used if you load in the game and lights should be off
		LightSwitch[] switches = (LightSwitch[])FindObjectsOfType(typeof(LightSwitch));
		foreach (LightSwitch ls in switches) {
			ls.DisableLights();
		}
	}

    // this iteratively finds each of the lights on the thing, then selects the one farthest from the player to put out
    // it then takes it out of the list and does it again until all the lights are out.
    private IEnumerator KillLights() { 

        // The search runs when the event fires, so lights created later are not part of the
        // sequence.
        List<LightSwitch> lights = new List<LightSwitch>();
        lights.AddRange((LightSwitch[])FindObjectsOfType(typeof(LightSwitch))); // adds in all the lights

        // With three lights and a 1 second gap, the last goes out at 2 seconds and the loop ends
        // at 3.
        while (lights.Count > 0) {
            KillFarthest(lights);
            yield return waitSecondsBetweenLightOut;
        }

        // The state is set only after every light is out, so stopping the coroutine early leaves
        // it unset.
        Helper.COMPONENTS_StateHolder.SetValue("Blackout", 1); // sets that he has seen the blackout

        yield return new WaitForSeconds(1F); // pauses before spawning the flashlight

        if (spawnFlashlight) SpawnFlashlight();

    }

    // this function finds the farthest light and kills it
    private void KillFarthest(List<LightSwitch> lights) {
        // Seeding with the first entry means a list of one kills that light; ties keep the earlier
        // one.
        LightSwitch farthest = lights[0]; // start with something (stupid unity)

        foreach (LightSwitch ls in lights) { // finds the lightswitch farthest from the player
            if (Vector3.Distance(Helper.OBJECTS_PlayerBody.transform.position, ls.transform.position)
                  > Vector3.Distance(Helper.OBJECTS_PlayerBody.transform.position, farthest.transform.position)) {
                farthest = ls;
            }
        }
        lights.Remove(farthest); // removes it from the list so it isnt selected again
        farthest.Kill(); // kills the switch
    }

    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "scare");
    }
	private void SpawnFlashlight() {
		
		flashlight.gameObject.active = true;
		// The first child has to be turned on separately, since it may be inactive on its own.
		flashlight.GetChild(0).gameObject.active = true; // dirty hack
        AudioSource.PlayClipAtPoint(flashlightClick, flashlight.position);
	}
	
}
