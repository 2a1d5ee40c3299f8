using UnityEngine;

public class Spinner : MonoBehaviour {

	public float rotateSpeed;
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Pitch is fixed at 10 and roll at 0; only yaw advances, by rotateSpeed degrees per
		// second.
		transform.rotation = Quaternion.Euler(new Vector3(10,transform.rotation.eulerAngles.y+Time.deltaTime*rotateSpeed,0));
	}
}
