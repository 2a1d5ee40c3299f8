/*
 * On each Event, has SFXMaster play one clip at a fixed world position with the set volume and
 * pitch.
 */
using UnityEngine;

[AddComponentMenu("Events/Play SoundClip")]
public class PlaySoundClip : MonoBehaviour {

    public AudioClip soundClip;
    public Vector3 soundPosition;
    public float soundVolume = 1F;
    public float soundPitch = 1F;

    void Event(object o) { // plays a clip at a position
        SFXMaster.Create(soundClip, soundPosition, soundVolume, soundPitch);
    }
}
