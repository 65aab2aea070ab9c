/*
 * Sets up the AlmeFen Manager, then lets the user load or release a whole texture directory with
 * two buttons. Awake sets the Manager settings. Start runs an Initializer whose callbacks set
 * isEnable on success or store the exception on failure. OnGUI prints any stored exception and
 * draws nothing else until isEnable is true. A Load press queues the directory and runs the
 * Loader, which calls OnFinished to fetch the three textures by path for drawing top-left, centred
 * and bottom-right.
 */
using System;
using UnityEngine;
using AlmeFen;
using Exception = System.Exception;

public class Sample1 : MonoBehaviour {

    Texture2D textureA;
    Texture2D textureB;
    Texture2D textureC;
    Exception exception;
    bool isEnable;

	/// <summary>
	/// Manager settings are static and set in Awake, so they are in place before Start creates the
	/// Initializer.
	/// </summary>
	void Awake() {
        Manager.hostUrl = "http://203.0.113.10/contents/dev/devuser/";
        Manager.dataVersion = "2.2.8";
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
        
        if(textureA != null) {
            GUI.DrawTexture(new Rect(0, 0, 256, 256), textureA);
        }

        if(textureB != null) {
            // Centres the 256-pixel square: on a 1024x768 screen it starts at (384, 256).
            GUI.DrawTexture(new Rect(Screen.width * 0.5f - 128, Screen.height * 0.5f - 128, 256, 256), textureB);
        }

        if(textureC != null) {
            GUI.DrawTexture(new Rect(Screen.width - 256, Screen.height - 256, 256, 256), textureC);
        }

        if(GUI.Button(new Rect(Screen.width - 256, 0, 256, 128), "Load")) {
            Loader.Add(Manager.GetDirectoryData("Assets/AlmeFen/Samples/Textures/"));
            Loader.Run(OnFinished, null, null, true);
        }

        if(GUI.Button(new Rect(Screen.width - 256, 128, 256, 128), "Release")) {
            Manager.UnloadDirectory("Assets/AlmeFen/Samples/Textures/");
        }
    }

    void OnFinished() {
        // The as casts give null for a non-texture result, and a null field is simply not drawn.
        textureA = Manager.Load("Assets/AlmeFen/Samples/Textures/a.png") as Texture2D;
        textureB = Manager.Load("Assets/AlmeFen/Samples/Textures/b.png") as Texture2D;
        textureC = Manager.Load("Assets/AlmeFen/Samples/Textures/c.png") as Texture2D;
    }
}
