/*
 * Adds public hooks to a flashback that unlock and open one door and switch two sets of lights on
 * or off. Only the first set also changes its first light's shadow strength.
 */
using UnityEngine;

public class Flashback1 : Flashback { // test flashback derived class


    public Door door;
    public LightSwitch lightswitch;
    public LightSwitch lightswitch2;

    void Start() {
    }

    public void OpenDoor() {
        door.item.primaryRigidbody.isKinematic = false;
        door.Unlock();
        door.StartCoroutine(door.Open(20, 90)); // fixes door
    }

    public void LightsOn() {
        lightswitch.SetLights(true);
        // Lit shadows are softened to 0.5, and LightsOff puts them back to full strength 1.
        lightswitch.lights[0].shadowStrength = 0.5F;
    }
    public void LightsOff() {
        lightswitch.SetLights(false);
        lightswitch.lights[0].shadowStrength = 1F;
    }


    public void LightsOn2() {
        lightswitch2.SetLights(true);
    }
    public void LightsOff2() {
        lightswitch2.SetLights(false);
    }


}
