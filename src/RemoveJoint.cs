using UnityEngine;

[AddComponentMenu("Events/Remove Joint")]
public class RemoveJoint : MonoBehaviour {

    public Joint joint;
    public float timeDelay;
    public bool detachAll = false;

    void Event(object o) {
        // Only the assigned joint goes; detachAll also removes joints on every child of its
        // object.
        if (!detachAll)
            Destroy(joint, timeDelay); // this will delay the destroying of the joint
        else
            Detach(joint.transform); // kills all joints in the joint's transform, but not the thing its nested in

    }

    void Detach(Transform t) {
        foreach(Joint j in t.GetComponentsInChildren<Joint>()) {
            Destroy(j, timeDelay);
        }
    }

}
