/*
 * On Event, plays the target animation, after swapping in a specific clip if one is set. Calls
 * made while the animation is playing change the clip but do not restart it.
 */
using UnityEngine;

[AddComponentMenu("Events/Start Animation")]
public class StartAnimation : MonoBehaviour {

    public Animation target;
    public AnimationClip specificAnimation;
    public bool scaryIcon;
    public float animationSpeed = 1F;

    void Event(object o) {
        if (specificAnimation != null) {
            target.clip = specificAnimation;
        }

        if (!target.isPlaying) {
            // Speed is applied only when playback starts, so a new animationSpeed takes effect on
            // the next play.
            foreach (AnimationState state in target.animation) {
                state.speed = animationSpeed;
            }
            target.Play();
        }
    }

    void OnDrawGizmos() {
        if (scaryIcon) Gizmos.DrawIcon(transform.position, "scare");
    }



}
