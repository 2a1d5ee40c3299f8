/*
 * Holds one material's force groups, expected in ascending forceLimit order, and picks a clip from
 * the highest group whose limit the impact force strictly exceeds.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioCollisionGroup : ScriptableObject
{
    [SerializeField]
    public string material;
    public List<AudioForceGroup> forceGroups = new List<AudioForceGroup>();

    public float LowestForceRequired { 
        get { 
            return forceGroups.Count == 0 ? float.MaxValue : forceGroups[0].forceLimit;
        }
    }

    public void Setup(Dictionary<AudioSystem.AudioProbabilityRanges, float> probabilityRanges)
    {
        foreach (var fg in forceGroups)
        {
            fg.CalcProbabilities(probabilityRanges);
        }
    }

    public AudioClip GetSoundEffect(float force)
    {
        // Example: with limits 1 and 3, a force of 2 picks the first group, and a force of exactly
        // 1 matches none and returns null.
        for (int i = forceGroups.Count - 1; i >= 0; i--)
        {
            if (forceGroups[i].forceLimit < force)
            {
                return forceGroups[i].GetSoundEffect();
            }

        }
        return null;
    }
}
