/*
 * Gathers physics data for a grabbable scene object. In Awake it picks a primary Rigidbody, totals
 * a reference mass, records the starting pose and notes whether a child joint exists. Collection
 * objects sum every child body and take the heaviest as primary unless one is preset; single
 * objects use their own body or the first found in children. Shadow casting on child renderers
 * follows the quality level against ShadowPrio, and collisions are passed to a shared audio
 * system.
 */
using UnityEngine;
using System;

public class Item : MonoBehaviour
{
    public bool resistReset;
    public bool collection;
    public bool archive;
    [HideInInspector]
    public Rigidbody primaryRigidbody;
    [HideInInspector]
    public float massRef;
    [NonSerialized]
    public Quaternion originalRotation;
    [NonSerialized]
    public Vector3 originalPosition;
    public bool hauntable = true;

    public bool useCustomMaterial;
    [HideInInspector]
    public string customMaterial;
	
    /// <summary>
    /// Child renderers cast shadows only while the current quality level is at least this value.
    /// </summary>
    public QualityLevel ShadowPrio = QualityLevel.Simple;
    private bool isJointed;

    public bool debugAudio;

    void OnEnable(){
        CheckShadowLevel();
    }

    void Awake()
    {
        CheckShadowLevel();

        if (!collection)
		{
			//single objects: the object's own rigidbody is used
			primaryRigidbody = rigidbody;

			//rigidbody wasn't found? grab the first one in children
			if (primaryRigidbody == null)
			{
				primaryRigidbody = GetComponentInChildren<Rigidbody>();
			}

			//assign it to the mass reference
			if (primaryRigidbody != null)
			{
				massRef = primaryRigidbody.mass;
			}
		}
		else
		{
			//collections: all rigidbody masses are added together
			Component[] rigidbodyComponents = GetComponentsInChildren(typeof(Rigidbody));
			
			//if null the primary rigidbody is the heaviest rigidbody
			if (primaryRigidbody == null)
			{
				foreach (Rigidbody item in rigidbodyComponents)
				{
					// Strict greater-than: with equal masses the first body found stays primary.
					if (primaryRigidbody == null || item.mass > primaryRigidbody.mass)
					{
						primaryRigidbody = item;			
					}
				}
			}

			//add up all rigidbodies mass
			foreach (Rigidbody item in rigidbodyComponents)
			{
				massRef += item.mass;
			}
		}

		//log an error if none is found
		if (primaryRigidbody == null)
        {
            Debug.LogError("Item collections need to specify a primary rigidbody!");
        }
		else
		{
			//remember the original rotation and position
			originalRotation = primaryRigidbody.rotation;
			// Taken from the rigidbody, not the transform, so for collections this is the primary
			// body's pose.
			originalPosition = primaryRigidbody.position;
		}
		
        // Only these four joint types are checked, anywhere under the object.
        if (GetComponentInChildren<HingeJoint>() || GetComponentInChildren<FixedJoint>() || GetComponentInChildren<ConfigurableJoint>() || GetComponentInChildren<SpringJoint>())
        {
            isJointed = true;
        }

    }

    public bool HasJoint()
    {
        return isJointed;
    }
    public void CheckShadowLevel()
    {
        var renderers = this.GetComponentsInChildren<Renderer>();
        foreach(var item in renderers){
            // Example: with ShadowPrio Simple, level Fastest turns shadows off, while Simple or
            // higher turns them on.
            if(QualitySettings.currentLevel < ShadowPrio){
                item.castShadows = false;
            }
            else{
                item.castShadows = true;
            }
        }
    }
    public bool IsVisible()
    {
        var renderers = this.GetComponentsInChildren<Renderer>();
        foreach (var item in renderers)
        {
            // True as soon as any child renderer is visible to some camera, which in the editor
            // includes the scene view.
            if (item.isVisible)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsGrabbed()
    {
        // Every child rigidbody, not only the primary, is compared against the shared drag
        // component's grabbed object.
        if (!Helper.COMPONENTS_DragRigidbody.isGrabbing)
            return false;
        var rbs = GetComponentsInChildren<Rigidbody>();
        foreach (var item in rbs)
        {
            if (item == Helper.COMPONENTS_DragRigidbody.grabbedObject)
            {

                return true;
            }
        }
        return false;
    }
    void OnCollisionEnter(Collision c){
        Helper.COMPONENTS_AudioSystem.Collision(c,debugAudio);
    }
}
