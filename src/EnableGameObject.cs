/*
 * Switches an assigned object on or off when Event runs, based on the effect setting.
 */
using UnityEngine;

[AddComponentMenu("Events/Enable GameObject")]
public class EnableGameObject : MonoBehaviour {

    public enabledisable effect;

    public enum enabledisable {
        Enable, Disable
    }

    /// <summary>
    /// This field hides the inherited gameObject, so Event acts on the assigned object and not on
    /// this one.
    /// </summary>
    public GameObject gameObject;

    private void Event() {
        if (effect == enabledisable.Enable) {
            gameObject.active = true;
        }
        else {
            gameObject.active = false;
        }
    }

}
