/*
 * Creates one-shot sound objects and maps physics material names to SoundPrefab material kinds.
 * The map is built once in the static constructor, and both lookup overloads share it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class SFXMaster {

    static SFXMaster() {
        // Only Wood is registered, so every other material name maps to None.
        Dictionary<string, SoundPrefab.Materials> m = new Dictionary<string, SoundPrefab.Materials>();
        m.Add(SoundPrefab.Materials.Wood.ToString(), SoundPrefab.Materials.Wood);

        materialNames = m;
    }

    private static Dictionary<string, SoundPrefab.Materials> materialNames;

    public static void Create(AudioClip sound, Vector3 pos, float volume = 1, float pitch = 1)
    {
        // Builds a new object on each call; playback and cleanup are left to the SoundPrefab
        // component added to it.
        GameObject soundPlayer = new GameObject("SoundEffect");
        soundPlayer.transform.position = pos;
        soundPlayer.AddComponent<AudioSource>();
        soundPlayer.audio.volume = volume;
        soundPlayer.audio.clip = sound;
        soundPlayer.audio.pitch = pitch;
        soundPlayer.AddComponent<SoundPrefab>();
    }

    public static void CreateFromPrefab(SoundPrefab sound, Vector3 pos, SoundPrefab.Materials soundMaterial, float volume = 1) {

        if (sound != null)
        {
            // A null prefab spawns nothing.
            SoundPrefab spawnSound = (SoundPrefab)Object.Instantiate(sound, pos, Quaternion.identity);

            spawnSound.SetSoundMaterial(soundMaterial);
        }
    }

    public static SoundPrefab.Materials MaterialPhysicsToSound(PhysicMaterial mat) {
        SoundPrefab.Materials m;
        if (mat != null && materialNames.TryGetValue(mat.name, out m))
        {
            return m;
        }else{
            return SoundPrefab.Materials.None;
        }
    }

    public static SoundPrefab.Materials MaterialPhysicsToSound(string name)
    {
        SoundPrefab.Materials m;
        // The lookup matches names exactly, and a null name throws from the dictionary.
        if (materialNames.TryGetValue(name, out m))
        {
            return m;
        }
        else
        {
            return SoundPrefab.Materials.None;
        }
    }

}
