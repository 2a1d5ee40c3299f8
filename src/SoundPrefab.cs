using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sound effect's object: it plays its AudioSource when it starts and goes when the clip is over.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundPrefab : MonoBehaviour
{
    /// <summary>
    /// None is the default and CUSTOM the marker for an Item's own material.
    /// </summary>
    public enum Materials { None, Wood, Metal, Plastic, Stone, Rubber, Ceramic, Glass, Pad, Cloth, Flesh, CUSTOM }

    /// <summary>
    /// The clip for each material, indexed by Materials.
    /// </summary>
    public List<AudioClip> materialSounds;

    void Start()
    {
        audio.Play();
        Destroy(gameObject, audio.clip != null ? audio.clip.length : 0);
    }

    /// <summary>
    /// Keeps the prefab's own clip where the list has none for the material.
    /// </summary>
    public void SetSoundMaterial(Materials material)
    {
        if ((int)material < materialSounds.Count && materialSounds[(int)material] != null)
        {
            audio.clip = materialSounds[(int)material];
        }
    }
}
