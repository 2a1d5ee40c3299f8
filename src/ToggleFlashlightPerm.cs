/*
 * Each Event flips whether the flashlight may be toggled, sets the light to match, and records the
 * flag in state slot 3.
 */
using UnityEngine;

[AddComponentMenu("Events/Toggle Flashlight Permanently")]
public class ToggleFlashlightPerm : MonoBehaviour {


    public void Event(object o) {
        Helper.COMPONENTS_Aim.canToggleLight = !Helper.COMPONENTS_Aim.canToggleLight;
        Helper.COMPONENTS_Aim.light.enabled = Helper.COMPONENTS_Aim.canToggleLight;
        Helper.COMPONENTS_StateHolder.states[3].ValueBool = Helper.COMPONENTS_Aim.canToggleLight;


    }
}
