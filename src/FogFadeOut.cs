using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Events/Fog Fadeout")]
public class FogFadeOut : MonoBehaviour {


    public AnimationCurve fogStartDistance;
    public AnimationCurve soundVolume;
    public AnimationCurve soundPitch;
    private GlobalFog fog;

    void Start() {
        fog = Camera.main.GetComponent<GlobalFog>();
    }

    private void Event(object o) {
        StartCoroutine(Fadeout());
    }

    public IEnumerator Fadeout() {

        float timer = 0F;

        // Runs for as long as the curve lasts, so the last key's time sets how long the fade
        // takes.
        while (fogStartDistance.length > 0 && timer < fogStartDistance[fogStartDistance.length - 1].time) { // while the fog is still bigger than it should be

            // Density is fixed at 0.2 on every frame of the fade.
            fog.globalDensity = .2F;

            fog.startDistance = fogStartDistance.Evaluate(timer); // display it correctly
            audio.volume = soundVolume.Evaluate(timer);
            audio.pitch = soundPitch.Evaluate(timer);

            timer += Time.deltaTime; // progress the fog up
            yield return 0;
        }

        End();


    }

    public void End() {
        FPSWalker walker = Helper.OBJECTS_PlayerBody.GetComponent<FPSWalker>(); // get the new man player script
        walker.enabled = true; // told it to move

        PlayerPhysics playerPhysics = Helper.COMPONENTS_PlayerPhysics; // find the new manphsyics
        playerPhysics.rigidbody.constraints = RigidbodyConstraints.FreezeRotation; // freeze the rotation in case he just did

        foreach (Transform t in playerPhysics.GetComponentsInChildren<Transform>()) { // go through each of my pieces
            // Straightens every child, the body included, before the body rotation is set below.
            t.rotation = Quaternion.identity; // make sure they are straight
        }

		// The body faces 90 degrees about the vertical axis; lockBodyRotation then holds it there.
		playerPhysics.rigidbody.rotation = Quaternion.Euler(0,90,0); // baws head straight
		
		playerPhysics.lockBodyRotation = true;
		playerPhysics.SetupStart();


    }



}
