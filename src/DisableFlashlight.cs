using UnityEngine;
using System.Collections;

[AddComponentMenu("Events/Disable Flashlight")]
public class DisableFlashlight : MonoBehaviour {

    public float timeDisabled; // time you cant toggle for

    /// <summary>
    /// Puts back the light the player last chose, not simply on, once timeDisabled has passed.
    /// </summary>
    public IEnumerator TurnBackOn() {
        yield return new WaitForSeconds(timeDisabled); // wait
        Helper.COMPONENTS_Aim.canToggleLight = true; // can toggle again

        Helper.COMPONENTS_Aim.light.enabled = Helper.COMPONENTS_Aim.wantsToBeEnabled; // turn the light back to what its own wants state is
    }

    public void Event(object o) { // when called
        // Blocks toggling first so the player cannot switch the light back on during the wait.
        Helper.COMPONENTS_Aim.canToggleLight = false; // turn off light
        Helper.COMPONENTS_Aim.light.enabled = false;
        StopCoroutine("TurnBackOn");
        StartCoroutine("TurnBackOn"); // wait and turn it back on (automatically)
    }
}
