using UnityEngine;

[AddComponentMenu("Events/Set Lights")]
public class SetLights : MonoBehaviour {

    public LightSwitch lightSwitch; // light we want to turn on or off
    public bool on; // are they on or off?

	/// <summary>
	/// Sets a fixed state, so sending it again changes nothing.
	/// </summary>
	public void Event(object o) {
		lightSwitch.SetLights(on);
	}
}
