/*
 * Flashes a group of lights when Event runs, and one curve drives light intensity, scene ambient
 * light and a shader float over time. Start hides the lights and finds the WeatherMan, whose
 * current ambient colour is the base for each flash. Event shows the lights and restarts the
 * Lightning coroutine. That coroutine starts the delayed thunder, runs until the curve's last key
 * time and then hides the lights again.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Events/Lightning Blast")]
public class LightningBlast : MonoBehaviour {
    public Light[] lightning;
    public AudioClip thunder;
    public float thunderDelay = 1;
    public float thunderVolume = 1;
    public AnimationCurve lightningTime;
    public float lightPower;
    public float ambientLightPower;

    public bool hiddenScream;
    public float hiddenScreamVolume;
    public AudioClip scream;

    public Renderer[] texturesToChange;
    public bool changeAllWithSameMaterial;

    private WeatherMan weather;

    void Start() {
        foreach (Light l in lightning) {
            l.enabled = false;
        }

        weather = (WeatherMan)FindObjectOfType(typeof(WeatherMan));
    }

    void Event(object o) {
        foreach (Light l in lightning) {
            l.enabled = true;
        }

        // Stopping by name first makes a new strike restart the flash from time zero instead of
        // running beside the old one.
        StopCoroutine("Lightning");
        StartCoroutine("Lightning");
    }

    public IEnumerator Lightning() {
        float startTime = Time.time;
        Color startAmbient = weather.weathers[(int)weather.currentWeather].ambientColor;

        StartCoroutine("ThunderSound");

        // An empty curve skips the loop. Otherwise the last key's time is the flash length, so
        // keys ending at 0.5 give half a second.
        while (lightningTime.length > 0 && Time.time - startTime < lightningTime[lightningTime.length - 1].time) {
            foreach (Light l in lightning) {
                l.intensity = lightningTime.Evaluate(Time.time - startTime) * lightPower;
            }

            // Adds grey, scaled by the curve value times ambientLightPower, to the weather's base
            // ambient colour.
            RenderSettings.ambientLight = startAmbient + new Color(1F, 1F, 1F, 1F) * (lightningTime.Evaluate(Time.time - startTime) * ambientLightPower);
            foreach (Renderer t in texturesToChange) {

                // sharedMaterial changes every renderer that uses that material, while material
                // gives this renderer its own copy.
                if (changeAllWithSameMaterial) {
                    t.sharedMaterial.SetFloat("_ratio", lightningTime.Evaluate(Time.time - startTime));
                }
                else {
                    t.material.SetFloat("_ratio", lightningTime.Evaluate(Time.time - startTime));
                }
            }
            yield return 0;
        }

        foreach (Light l in lightning) {
            l.enabled = false;
        }
    }

	
	
    public IEnumerator ThunderSound() {
        yield return new WaitForSeconds(thunderDelay);
        SFXMaster.Create(thunder, Helper.OBJECTS_Player.transform.position, thunderVolume, 1);

        // The scream plays at the first lightning light, so the array needs at least one entry.
        if (hiddenScream) SFXMaster.Create(scream, lightning[0].transform.position, hiddenScreamVolume, 1);
    }

    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "scare");
    }
}
