/*
 * Keeps a fixed set of child GameObjects, each with an AudioSource, and reuses them in round-robin
 * order for one-shot sounds. SetupPool finds or creates them by the pattern owner name plus "
 * Audio_" plus index, so rebuilding picks up objects already in the scene. ChangePoolSize and
 * SetupPool(Transform) destroy the current set before rebuilding.
 */
using UnityEngine;

public class AudioSourcePool : ScriptableObject
{
    private GameObject[] audioGOs;
    private AudioSource[] audioSources;
    private byte audioIndex;
    private int poolSize;

    public AudioSourcePool(int poolSize)
    {
        this.poolSize = poolSize;
        this.audioIndex = 0;
    }

    private void SetupPool(int size, Transform owner)
    {
        poolSize = size;
        audioIndex = 0;
        audioGOs = new GameObject[poolSize];
        audioSources = new AudioSource[poolSize];
        GameObject existing;
        for (byte x = 0; x < poolSize; x++)
        {
            // An object left from an earlier setup under the same name is reused rather than
            // duplicated.
            existing = GameObject.Find(owner.name + " Audio_" + x);
            if (existing != null)
            {
                audioGOs[x] = existing;
            }
            else
            {
                audioGOs[x] = new GameObject(owner.name + " Audio_" + x);
            }
            audioGOs[x].transform.parent = owner;
            audioSources[x] = audioGOs[x].AddComponent<AudioSource>();
            audioSources[x].volume = 1F;
        }
        // Deletes leftovers beyond the new size: shrinking from 32 to 16 removes Audio_16 upward,
        // stopping at the first missing index.
        int i = poolSize;
        while ((existing = GameObject.Find(owner.name + " Audio_" + i)) != null)
        {
            DestroyImmediate(existing);
            i++;
        }
    }

    public bool FindFree(out AudioSource source, out GameObject sourceGO)
    {
        // Round-robin search from where the last call stopped; it reports no free source once every
        // one of them is playing.
        byte start = audioIndex;
        do
        {
            source = audioSources[audioIndex];
            sourceGO = audioGOs[audioIndex];
            audioIndex++;
            if (audioIndex >= poolSize) audioIndex = 0;
            // It gives up only when the scan has come back to its start and that source is also
            // busy; a free source leaves the index just past it for the next call.
            if (audioIndex == start && source.isPlaying)
            {
                return false;
            }
        } while (source.isPlaying);
        return true;
    }

    public void StopAll()
    {
        for (int i = 0; i < poolSize; i++)
        {
            audioSources[i].Stop();
        }
    }

    public void ChangePoolSize(int newValue, Transform owner)
    {
        for (int i = 0; i < poolSize; i++)
        {
            DestroyImmediate(audioGOs[i]);
        }

        SetupPool(newValue, owner);
    }

    public void SetupPool(Transform owner)
    {
        for (int i = 0; i < poolSize; i++)
        {
            DestroyImmediate(audioGOs[i]);
        }

        SetupPool(poolSize, owner);
    }
}
