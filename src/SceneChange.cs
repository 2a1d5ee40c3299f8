using UnityEngine;

/// <summary>
/// On Johnny: loads the scene named in sceneName.
/// </summary>
public class SceneChange : MonoBehaviour
{
    public string sceneName;

    public void ChangeScene()
    {
        Application.LoadLevel(sceneName);
    }
}
