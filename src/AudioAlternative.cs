/*
 * One weighted clip choice; material and forceLimit link it back to its force group.
 */
using UnityEngine;

public class AudioAlternative : ScriptableObject
{
    public AudioSystem.AudioProbabilityRanges probabilityRange;
    public float probabilityActual;
    public AudioClip audioClip;

    public string material;
    public float forceLimit;
}
