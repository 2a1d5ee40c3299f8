/*
 * Turns the alternatives' weights into cumulative probabilities and samples one clip from them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AudioForceGroup : ScriptableObject
{
    public float forceLimit;
    public string material;
    public List<AudioAlternative> soundEffects = new List<AudioAlternative>();

    public void CalcProbabilities(Dictionary<AudioSystem.AudioProbabilityRanges, float> probabilityRanges)
    {
        float total = soundEffects.Sum(x => probabilityRanges[x.probabilityRange]);

        float probMin = 0;
        foreach (var se in soundEffects)
        {
            // Each probabilityActual is a running sum of normalized weights: weights 1 and 3 give
            // 0.25 and 1.0.
            se.probabilityActual = probMin + probabilityRanges[se.probabilityRange]/total;
            probMin = se.probabilityActual;
        }
        // An empty list leaves the sum at 0, and float rounding can miss 1 slightly; either case
        // logs the warning.
        if (probMin != 1F)
        {
            Debug.LogWarning("Total probability at " + probMin + " for AudioForceGroup: " + material + " - " + forceLimit);
        }
    }

    public AudioClip GetSoundEffect()
    {
        float rand = Random.Range(0F, 1F);
        for (int i = 0; i < soundEffects.Count; i++)
        {
            // The first cumulative value at or above the roll wins: a roll of 0.6 against 0.25 and
            // 1.0 returns the second clip.
            if (soundEffects[i].probabilityActual >= rand)
            {
                return soundEffects[i].audioClip;
            }
        }
        return null;
    }
}
