/*
 * Sets up the gameplay test scene on Awake: logging on, a 60 fps target with vsync off, sprite
 * init, then the Gameplay panel.
 */
using UnityEngine;

public class Gameplay_Test : MonoBehaviour
{
    void Awake()
    {
        Debug.unityLogger.logEnabled = true;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.Init();

        Ready();
    }

    void Ready()
    {
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Gameplay);
    }
}
