/*
 * Fills a 30-by-20 grid of 32-pixel tiles, each showing one of three sample textures picked at
 * random and requested through AssetManager. Only after the Initializer completes does the Start
 * callback build the 600 tiles from the Prefabs/texture resource. Each tile is parented to this
 * object and given an AssetProxy. One shared callback on each proxy's onLoaded hands the loaded
 * object to that tile's SampleTexture. Initialization errors are stored and printed by OnGUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AlmeFen;
using Exception = System.Exception;

public class Sample3 : MonoBehaviour {
    Exception exception;

	void Awake() {
        Manager.hostUrl = "http://203.0.113.10/contents/dev/devuser/";
        Manager.dataVersion = "2.2.7";
        Manager.language = Define.Language.jp;
    }
	
	void Start() {
        var initializer = new Initializer();
        initializer.onCompleted = () => {
            // Uses the proxy it is passed rather than a captured one, so a single delegate serves
            // every tile; a non-Texture2D result sets the texture to null.
            Action<UnityEngine.Object, AssetProxy> callback = (UnityEngine.Object obj, AssetProxy proxy) => {
                proxy.GetComponent<SampleTexture>().texture = obj as Texture2D;
            };

            var array = new List<string>();
            array.Add("Assets/AlmeFen/Samples/Textures/a.png");
            array.Add("Assets/AlmeFen/Samples/Textures/b.png");
            array.Add("Assets/AlmeFen/Samples/Textures/c.png");

            // i is the row and j the column: tile (2, 5) is named texture_02_05 and placed at x =
            // 160, y = 64.
            for(int i = 0; i < 20; ++i) {
                for(int j = 0; j < 30; ++j) {
                    var go = Instantiate(Resources.Load("Prefabs/texture")) as GameObject;
                    // The as cast gives null when the instantiated object is not a GameObject;
                    // that tile is skipped and leaves a gap.
                    if(go == null) {
                        continue;
                    }

                    go.name = string.Format("texture_{0:D2}_{1:D2}", i, j);
                    go.transform.parent = transform;

                    var proxy = go.AddComponent<AssetProxy>();
                    var texture = go.GetComponent<SampleTexture>();
                    texture.rect = new Rect(j * 32, i * 32, 32, 32);

                    proxy.onLoaded += callback;

                    // Integer Random.Range excludes the upper bound, so the index is 0, 1 or 2.
                    AssetManager.Load(array[UnityEngine.Random.Range(0, 3)], proxy);
                }
            }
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
    }
}
