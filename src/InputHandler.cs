using UnityEngine;
using System.Collections;

/// <summary>
/// The game's own cursor, as the system cursor is locked. Positions are in screen pixels.
/// </summary>
public static class InputHandler
{
    public static float mouseSensitivity = 1;

    private static Vector3 mousePosition = Helper.MidScreen;
    private static Vector3 deltaMousePosition;
    private static Vector3 deltaActualMousePosition;
    private static bool isLocked;

    public static Vector3 MousePosition {
        get { return mousePosition; }
    }

    /// <summary>
    /// This frame's cursor move, zero while the mouse is locked.
    /// </summary>
    public static Vector3 DeltaMousePosition {
        get { return deltaMousePosition; }
    }

    /// <summary>
    /// This frame's mouse move, even while the mouse is locked.
    /// </summary>
    public static Vector3 DeltaActualMousePosition {
        get { return deltaActualMousePosition; }
    }

    /// <summary>
    /// Keeps the cursor on screen.
    /// </summary>
    public static void SetMousePosition(Vector3 position)
    {
        mousePosition = new Vector3(Mathf.Max(0, Mathf.Min(position.x, Screen.width)), Mathf.Max(0, Mathf.Min(position.y, Screen.height)), 0);
    }

    public static void LockMouse(bool locked)
    {
        isLocked = locked;
    }

    public static IEnumerator UpdateInput()
    {
        while (true)
        {
            deltaActualMousePosition = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0) * mouseSensitivity * Time.deltaTime;
            deltaMousePosition = isLocked ? Vector3.zero : deltaActualMousePosition;
            SetMousePosition(mousePosition + deltaMousePosition);
            yield return 0;
        }
    }

    public static IEnumerator LockCursor()
    {
        while (true)
        {
            Screen.lockCursor = true;
            yield return 0;
        }
    }
}
