/*
 * Same setup as the directory sample, with verbose output on, but each Load button fetches one
 * texture through its own SimplexLoader component. The completion callback picks the texture field
 * by file name, release buttons call Manager.Unload, and OnFinished destroys the loader that
 * finished.
 */
using UnityEngine;

public class Sample6 : MonoBehaviour {
	
	private Texture2D textureA = null;
	private Texture2D textureB = null;
	private Texture2D textureC = null;

	private System.Exception exception	= null;
	private bool isEnable				= false;
	
	void Awake() {
		AlmeFen.Manager.hostUrl = "http://assets.example/contents/dev/user/";
		AlmeFen.Manager.dataVersion = "2.2.7";
		AlmeFen.Manager.language = AlmeFen.Define.Language.jp;
	}

	// Use this for initialization
	void Start () {
		AlmeFen.Verbose.IsEnabled = true;

		var ini = new AlmeFen.Initializer();
		ini.onCompleted =
			() => {
				isEnable = true;
			};
		ini.onError =
			(string path, System.Exception e) => {
				exception = e;
			};
		ini.Load();
	}
	
	void OnGUI() {
		if (exception != null) {
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), exception.ToString());
		}
		if (!isEnable) {
			return;
		}

		if (textureA != null)
			GUI.DrawTexture (new Rect(0, 0, 256, 256), textureA);
		if (textureB != null)
			GUI.DrawTexture (new Rect(Screen.width*0.5f-128, Screen.height*0.5f-128, 256, 256), textureB);
		if (textureC != null)
			GUI.DrawTexture (new Rect(Screen.width-256, Screen.height-256, 256, 256), textureC);

		// The button offers Load while the field is null and Release once a texture is set.
		if (textureA == null) {
			if (GUI.Button (new Rect (0, Screen.height - 128, 256, 128), "LoadA")) {
				Load ("Assets/AlmeFen/Samples/Textures/a.png");
			}
		} else {
			GUI.DrawTexture (new Rect(0, 0, 256, 256), textureA);
			if (GUI.Button (new Rect (0, Screen.height - 128, 256, 128), "ReleaseA")) {
				AlmeFen.Manager.Unload("Assets/AlmeFen/Samples/Textures/a.png", true);
			}
        }
		if (textureB == null) {
			if (GUI.Button (new Rect (256, Screen.height - 128, 256, 128), "LoadB")) {
				Load ("Assets/AlmeFen/Samples/Textures/b.png");
			}
		} else {
			GUI.DrawTexture (new Rect(Screen.width*0.5f-128, Screen.height*0.5f-128, 256, 256), textureB);
			if (GUI.Button (new Rect (256, Screen.height - 128, 256, 128), "ReleaseB")) {
				AlmeFen.Manager.Unload("Assets/AlmeFen/Samples/Textures/b.png", true);
			}
		}
		if (textureC == null) {
			if (GUI.Button (new Rect (512, Screen.height - 128, 256, 128), "LoadC")) {
				Load ("Assets/AlmeFen/Samples/Textures/c.png");
			}
		} else {
			GUI.DrawTexture (new Rect(Screen.width-256, Screen.height-256, 256, 256), textureC);
			if (GUI.Button (new Rect (512, Screen.height - 128, 256, 128), "ReleaseC")) {
			AlmeFen.Manager.Unload("Assets/AlmeFen/Samples/Textures/c.png", true);
			}
		}
	}
	
	/// <summary>
	/// One callback serves all three textures because it picks the field by fileName.
	/// </summary>
	void Load(string filePath) {
		System.Action<AlmeFen.Data> onCompleted =
			(_data) => {
				if (_data.fileName == "a.png") {
					textureA = AlmeFen.Manager.Load(_data) as Texture2D;
				} else
				if (_data.fileName == "b.png") {
					textureB = AlmeFen.Manager.Load(_data) as Texture2D;
				} else
				if (_data.fileName == "c.png") {
					textureC = AlmeFen.Manager.Load(_data) as Texture2D;
				}
			};
		// A new SimplexLoader component is added for each request.
		var loader = this.gameObject.AddComponent<AlmeFen.SimplexLoader>();
		loader.Add(AlmeFen.Manager.GetData(filePath), onCompleted, false);
		// OnFinished receives the loader so it can destroy exactly that component.
		loader.Run(this.OnFinished, this.OnError, this.OnWarning, true);
	}
	
	void OnError(string url, System.Exception ex) {
		exception = ex;
	}
	/// <summary>
	/// Warnings go to the same field and are shown like errors.
	/// </summary>
	void OnWarning(string url, System.Exception ex) {
		exception = ex;
	}
	void OnFinished(AlmeFen.SimplexLoader simplexLoader) {
		if (simplexLoader != null) {
			Object.Destroy(simplexLoader);
		}
	}
}
