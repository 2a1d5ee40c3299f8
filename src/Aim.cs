using UnityEngine;

/// <summary>
/// Holds the flashlight and tells what the cursor ray hits that it is looked at: LookAtEnter,
/// LookAtStay(pathVector) each frame after, LookAtExit when the ray leaves it.
/// </summary>
[RequireComponent(typeof(Light))]
public class Aim : MonoBehaviour
{
    public bool canToggleLight = true;
    public bool wantsToBeEnabled;

    private GameObject lookedAt;

    void Awake()
    {
        Helper.COMPONENTS_Aim = this;
    }

    void Update()
    {
        if (canToggleLight && Input.GetButtonDown("Flashlight"))
        {
            wantsToBeEnabled = !wantsToBeEnabled;
            light.enabled = wantsToBeEnabled;
        }

        RaycastHit hit;
        GameObject hitObject = null;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(InputHandler.MousePosition), out hit))
        {
            hitObject = hit.collider.gameObject;
        }

        if (hitObject != lookedAt)
        {
            if (lookedAt != null) lookedAt.SendMessage("LookAtExit", SendMessageOptions.DontRequireReceiver);
            if (hitObject != null) hitObject.SendMessage("LookAtEnter", SendMessageOptions.DontRequireReceiver);
            lookedAt = hitObject;
        }
        else if (hitObject != null)
        {
            // The path runs from the camera to the hit point.
            hitObject.SendMessage("LookAtStay", hit.point - Camera.main.transform.position, SendMessageOptions.DontRequireReceiver);
        }
    }
}
