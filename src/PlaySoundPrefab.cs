/*
 * On each Event, asks SFXMaster to play a sound prefab with a chosen material variant at a fixed
 * position.
 */
using UnityEngine;

[AddComponentMenu("Events/Play SoundPrefab")]
public class PlaySoundPrefab : MonoBehaviour {
    public SoundPrefab soundPrefab;
    public Vector3 soundPosition;
    public SoundPrefab.Materials soundMaterial;

    void Event(object o) {
		
		SFXMaster.CreateFromPrefab(soundPrefab, soundPosition, soundMaterial, 1F);
		
    }
}
