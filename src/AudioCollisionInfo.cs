/*
 * Holds, for one actor and actee material pair, the actor's share of collision volume.
 */
using UnityEngine;

public class AudioCollisionInfo : ScriptableObject
{
    public string actorMat;
    public string acteeMat;
    public float volumeRate = 0.5f;
}
