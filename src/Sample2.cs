/*
 * Loads and releases each of three sample textures on its own. Awake and Start set the static
 * Manager settings and run the Initializer, and OnGUI shows any error and stops until
 * initialization succeeds. For each texture, OnGUI shows a Load button while its field is null.
 * Pressing it queues that file's data with its own callback and runs the Loader. Once the callback
 * stores the texture, the slot draws it and shows a Release button in the same rectangle.
 */
using System;
using UnityEngine;
using AlmeFen;
using Exception = System.Exception;

public class Sample2 : MonoBehaviour {

    Texture2D textureA;
    Texture2D textureB;
    Texture2D textureC;
    Exception exception;
    bool isEnable;

    void Awake() {
        Manager.hostUrl = "http://203.0.113.10/contents/dev/devuser/";
        Manager.dataVersion = "2.2.7";
        Manager.language = Define.Language.jp;
    }
	
	void Start() {
        var initializer = new Initializer();
        initializer.onCompleted = () => {
            isEnable = true;
        };
        initializer.onError = (string path, Exception e) => {
            exception = e;
        };
        initializer.Load();
    }

    void OnGUI() {
        if(exception != null) {
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), exception.ToString());
        }

        if(isEnable == false) {
            return;
        }

        // Slot buttons sit side by side along the bottom edge at x = 0, 256 and 512, and Load and
        // Release share one rectangle, so only one of the pair is shown at a time.
        if(textureA == null) {
            if(GUI.Button(new Rect(0, Screen.height - 128, 256, 128), "LoadA")) {
                Loader.Add(Manager.GetData("Assets/AlmeFen/Samples/Textures/a.png"), OnLoadedA);
                Loader.Run();
            }
        } else {
            GUI.DrawTexture(new Rect(0, 0, 256, 256), textureA);

            if(GUI.Button(new Rect(0, Screen.height - 128, 256, 128), "ReleaseA")) {
                Manager.Unload("Assets/AlmeFen/Samples/Textures/a.png");
            }
        }

        if(textureB == null) {
            if(GUI.Button(new Rect(256, Screen.height - 128, 256, 128), "LoadB")) {
                Loader.Add(Manager.GetData("Assets/AlmeFen/Samples/Textures/b.png"), OnLoadedB);
                Loader.Run();
            }
        } else {
            GUI.DrawTexture(new Rect(Screen.width * 0.5f - 128, Screen.height * 0.5f - 128, 256, 256), textureB);

            if(GUI.Button(new Rect(256, Screen.height - 128, 256, 128), "ReleaseB")) {
                Manager.Unload("Assets/AlmeFen/Samples/Textures/b.png");
            }
        }

        if(textureC == null) {
            if(GUI.Button(new Rect(512, Screen.height - 128, 256, 128), "LoadC")) {
                Loader.Add(Manager.GetData("Assets/AlmeFen/Samples/Textures/c.png"), OnLoadedC);
                Loader.Run();
            }
        } else {
            GUI.DrawTexture(new Rect(Screen.width - 256, Screen.height - 256, 256, 256), textureC);

            if(GUI.Button(new Rect(512, Screen.height - 128, 256, 128), "ReleaseC")) {
                Manager.Unload("Assets/AlmeFen/Samples/Textures/c.png");
            }
        }
    }

    /// <summary>
    /// Receives the Data queued by LoadA; the Manager.Load result is kept only when it is a
    /// Texture2D, since as gives null otherwise, which leaves the LoadA button showing.
    /// </summary>
    void OnLoadedA(Data data) {
        textureA = Manager.Load(data) as Texture2D;
    }

    /// <summary>
    /// Same pattern for b.png, whose texture is drawn centred on the screen.
    /// </summary>
    void OnLoadedB(Data data) {
        textureB = Manager.Load(data) as Texture2D;
    }

    /// <summary>
    /// Same pattern for c.png, whose texture is drawn in the bottom-right corner.
    /// </summary>
    void OnLoadedC(Data data) {
        textureC = Manager.Load(data) as Texture2D;
    }
}
