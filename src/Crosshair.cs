using UnityEngine;

/// <summary>
/// Draws the cursor with the texture that tells whether the player aims, can grab or grabs.
/// </summary>
public class Crosshair : MonoBehaviour
{
    public Texture aimingTexture;
    public Texture grabbableTexture;
    public Texture grabbingTexture;
    public float size = 32;

    private Texture current;

    public void Aiming()
    {
        current = aimingTexture;
    }

    public void Grabbable()
    {
        current = grabbableTexture;
    }

    public void Grabbing()
    {
        current = grabbingTexture;
    }

    void OnGUI()
    {
        if (current != null)
        {
            // GUI rows count down from the top of the screen.
            GUI.DrawTexture(new Rect(InputHandler.MousePosition.x - size / 2, Screen.height - InputHandler.MousePosition.y - size / 2, size, size), current);
        }
    }
}
