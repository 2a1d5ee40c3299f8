/*
 * Triggers a scene change through the SceneChange component when a collision's summed impact force
 * reaches deathImpactMagnitude.
 */
using UnityEngine;

public class Death : MonoBehaviour {
	// Fields
	// ----------------

	public float deathImpactMagnitude;
	
	// Methods
	// ----------------

	void Start () {

	}
	
	void Update () {
	
	}

	void OnCollisionEnter (Collision c) {
		// Reaching the threshold exactly also counts.
		if(c.impactForceSum.magnitude >= deathImpactMagnitude) {
			// Boom, headshot.
			print("start fade!");
			Helper.OBJECTS_Johnny.GetComponent("SceneChange").SendMessage("ChangeScene");
		}
	}
}
