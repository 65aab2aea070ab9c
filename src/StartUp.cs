/*
 * Registers the scene listener, then shows the title panel at start.
 */
using ElneRo;
using UnityEngine;

public class StartUp : MonoBehaviour
{
    void Start()
    {
        GameManager.Instance.RegisterSceneListener();
        PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Title, 0f);
    }
}
