/*
 * Holds one collision sound prefab per surface material and a collision threshold as scene
 * settings, and marks its object in the editor with the "manager" gizmo icon.
 */
using UnityEngine;

public class SoundSettings : MonoBehaviour{
    public SoundPrefab woodCollision;
    public SoundPrefab metalCollision;
    public SoundPrefab plasticCollision;
    public SoundPrefab stoneCollision;
    public SoundPrefab rubberCollision;
    public SoundPrefab ceramicCollision;
    public SoundPrefab glassCollision;
    public SoundPrefab padCollision;
    public SoundPrefab clothCollision;
    public SoundPrefab fleshCollision;
    public float collisionThreshold = 0f;

    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "manager");    
    }
}
