using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Runs in the editor too, so Update and the locking below work while the scene is being edited.
/// </summary>
[ExecuteInEditMode]
public abstract class Flashback : MonoBehaviour {

    //=========REGULAR USE=========
    public List<ItemReset> thingsToReset; // put things in here that you wish to be reset if you want a replay
    public List<Transform> thingsToAnimate; // put things in this array that you wish to be animated
    public bool lockEditorMovement; // this locks the flashback from moving while its in the editor
    private Vector3 lastPosition;
	
    
    //=========WHEN INSTATIATED=========
    [HideInInspector]
    public List<Transform> originalParents; // this is making a record of the original parents of things
    [HideInInspector]
    public List<Rigidbody> originallyKinematic; // the bodies that were kinematic before they were adopted

    public void OnEnable() {
        lastPosition = transform.position;
    }

    //this will add anything as a thing to reset if their parent isn't a thing to reset
    public void Remember(Transform[] transforms, bool rigidsOnly) {
		
        // Old entries for the same transform are gathered and removed after the loop, so each
        // remembered transform keeps only its newest snapshot.
        List<ItemReset> forReduction = new List<ItemReset>(); // this list will be used to remove things that are not currently listed but may have been
        foreach (Transform t in transforms) { // this goes through list of all transforms that are selected

            Transform p = t;
            bool foundRigidbody = false;
			
            while (p.parent != null) {
				if (p.rigidbody) {
					foundRigidbody = true;
					break;
				}
                p = p.parent;
            }
            if (foundRigidbody || !rigidsOnly) { // scripts now remove reset objects without rigidbody parents

                // Only entries present before this call can be found here, because the new entry
                // is added after the scan.
                foreach (ItemReset i in thingsToReset) {
                    if (i.transform == t) {
                        forReduction.Add(i);
                    } // if this item is being added, it gets added to a list that will remove it from reset list if extraneous
                }

                ItemReset item = new ItemReset(); // creates a new reset item
                thingsToReset.Add(item); // adds it to the list

                item.transform = t.transform; // assigns transform
                item.position = t.localPosition; // assigns position
                item.angle = t.localRotation.eulerAngles; // assigns angle
            }
        }
        // Removing inside the foreach above would break the enumeration, so removal waits for this
        // separate pass.
        foreach (ItemReset i in forReduction) { if (thingsToReset.Contains(i)) thingsToReset.Remove(i); } // this removes any item lingering after being replaced or whatever
    }

    // this will identify found objects in array as things not to reset
    public void Forget(Transform[] transforms) {
        List<ItemReset> forReduction = new List<ItemReset>();
        foreach (Transform t in transforms) {
            foreach (ItemReset i in thingsToReset) {
                if (i.transform == t) forReduction.Add(i);
            }
        }
        foreach (ItemReset i in forReduction) { if (thingsToReset.Contains(i)) thingsToReset.Remove(i); }
    }


    //=========WHEN FIRED=========
    public void Event() {
        // Positions are restored before adoption, so reset objects start the animation from their
        // stored local pose.
        ResetPositions(); // this resets items in res
        AdoptThings(); // this puts defined items as children of this so it will animate it (hopefully)
        RemoveStuff();
		
        // Very low mass lets the moved objects push the player rather than be stopped by it;
        // EndFlashback puts it back to 0.2.
        Helper.OBJECTS_Player.rigidbody.mass = 0.001F; // when moving items around, this puts the player below them in priority
		
        if (animation != null) // this starts the animation, if it exists
        {
            if (animation.clip != null) {
                animation.Play();
            }
            else
                print("flashback lacks animation clip!");
        }
        else
            print("flashback lacks animation component!");
    }

    public void Update() {

        if (lockEditorMovement) { // prevent the flashback from moving around in editor
			
            // lastPosition is taken in LateUpdate, so any move made this frame is undone to where
            // the flashback ended last frame.
            if (this.transform.position != lastPosition) {
                print("this flashback is locked, so as not to move its animation!");
                this.transform.position = lastPosition;
            }
            if (this.transform.localScale != new Vector3(1F, 1F, 1F)) {
                print("flashback scaling suppressed.");
                this.transform.localScale = new Vector3(1F, 1F, 1F);
            }
            if (this.transform.rotation != Quaternion.identity) {
                print("flashback rotation suppressed.");
                this.transform.rotation = Quaternion.identity;
            }
        }

    }

    public void LateUpdate() {
        lastPosition = this.transform.position;
    }


    //=========SEPARATED FUNCTIONS=========
    //DO NOT INHERITY
    private void RemoveStuff() {
    }

    //DO NOT INHERIT
    private void ResetPositions() {
        foreach (ItemReset i in thingsToReset) { // goes through list of items to reset
            // A destroyed transform compares equal to null in Unity, so the entry is skipped and
            // only logged.
            if (i.transform == null) { // if its destroyed
                print("Something that was to be reset has been deleted! Update your flashback lists!");
            }
            else {
                // Kinematic bodies are left alone, since setting velocity on them has no effect.
                if (i.transform.rigidbody && !i.transform.rigidbody.isKinematic) {
                    i.transform.rigidbody.velocity = Vector3.zero; // derezes any item
                } 

                // Values are local, so they only land in the right spot if the parent is the same
                // as when they were stored.
                i.transform.localPosition = i.position; // this resets position
                i.transform.localRotation = Quaternion.Euler(i.angle); // resets angle
            }
        }
    }

    

    //OVERRIDE
    public virtual IEnumerator Dialogue() {
        yield return 0;
    }


    //DO NOT INHERIT
    public void AdoptThings() {
        // Parents are saved by index in thingsToAnimate; ReturnAllToParents depends on that list
        // staying in the same order.
        originalParents = new List<Transform>();
        originallyKinematic = new List<Rigidbody>();
        foreach (Transform t in thingsToAnimate) // holds the currrent neighbor relatioships
        {
            originalParents.Add(t.parent);
        }
        foreach (Transform t in thingsToAnimate) // now just make the current node their parent
        {
            t.parent = this.transform;

            foreach (Rigidbody r in t.GetComponentsInChildren<Rigidbody>()) {
                // Kinematic bodies follow the animated parent instead of being moved by physics
                // while it plays.
                if (r.isKinematic) originallyKinematic.Add(r);
                r.isKinematic = true;
            }

        }
    }
    public void ReturnAllToParents() {
        foreach (Transform t in thingsToAnimate) {
            // IndexOf gives the first match, so a transform listed twice always gets the first
            // saved parent.
            t.parent = originalParents[thingsToAnimate.IndexOf(t)];

            foreach (Rigidbody r in t.GetComponentsInChildren<Rigidbody>()) {
                r.isKinematic = originallyKinematic.Contains(r);
            }
        }
    }
    public void ReturnItemToParents(Transform t)
    {
            t.parent = originalParents[thingsToAnimate.IndexOf(t)];
    }

    private void EndFlashback() { // this was an animation event function for ending a cutscene and returning objects
        Helper.OBJECTS_Player.rigidbody.mass = 0.2F; // resets mass of player to mass of rigidbodies
    }


    public void PlaySound(AudioClip clip) {
        AudioSource.PlayClipAtPoint(clip, this.transform.position);
    }
    [System.Serializable]
    public class ItemReset {
        public Transform transform;
        public Vector3 position;
        public Vector3 angle;
    }


    /*GIZMOS*/
    private void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "flashback");
    }
    private void OnDrawGizmosSelected() {
        foreach (Transform t in thingsToAnimate) {
            Gizmos.DrawLine(transform.position, t.position);
        }
    }
}
