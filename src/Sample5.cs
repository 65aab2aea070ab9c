/*
 * Configures Manager, loads the bundle list through Initializer, and once that completes shows
 * buttons that queue a texture directory on Loader either as download only or as a full load, or
 * release it. Both load buttons run with OnFinished, which reads three textures through
 * Manager.Load.
 */
using UnityEngine;

public class Sample5 : MonoBehaviour {

	private Texture2D textureA = null;
	private Texture2D textureB = null;
	private Texture2D textureC = null;

	private System.Exception exception	= null;
	private bool isEnable				= false;

	/// <summary>
	/// Set in Awake so they are ready before Start, where the list's first line is compared with
	/// dataVersion.
	/// </summary>
	void Awake() {
		AlmeFen.Manager.hostUrl = "http://assets.example/contents/dev/user/";
		AlmeFen.Manager.dataVersion = "2.2.7";
		AlmeFen.Manager.language = AlmeFen.Define.Language.jp;
	}

	void Start() {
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
		// Buttons stay hidden until the list is parsed, since directory lookups need the pack
		// tables.
		if (!isEnable) {
			return;
		}
		if (textureA != null) {
			GUI.DrawTexture (new Rect(0, 0, 256, 256), textureA);
		}
		if (textureB != null) {
			GUI.DrawTexture (new Rect(Screen.width*0.5f-128, Screen.height*0.5f-128, 256, 256), textureB);
		}
		if (textureC != null) {
			GUI.DrawTexture (new Rect(Screen.width-256, Screen.height-256, 256, 256), textureC);
		}

		if (GUI.Button(new Rect(Screen.width-256, 0, 256, 128), "Download")) {
			// The third argument makes these download-only entries.
			AlmeFen.Loader.Add(AlmeFen.Manager.GetDirectoryData("Assets/AlmeFen/Samples/Textures/"), null, true);
			AlmeFen.Loader.Run(this.OnFinished);
		}
		if (GUI.Button(new Rect(Screen.width-256, 128, 256, 128), "Load")) {
			AlmeFen.Loader.Add(AlmeFen.Manager.GetDirectoryData("Assets/AlmeFen/Samples/Textures/"));
			AlmeFen.Loader.Run(this.OnFinished);
		}
		if (GUI.Button(new Rect(Screen.width-256, 256, 256, 128), "Release")) {
			AlmeFen.Manager.UnloadDirectory("Assets/AlmeFen/Samples/Textures/", true);
		}
	}

	void OnFinished() {
		// The as cast gives null when the result is missing or not a Texture2D, and null textures
		// are not drawn.
		textureA = AlmeFen.Manager.Load("Assets/AlmeFen/Samples/Textures/a.png") as Texture2D;
		textureB = AlmeFen.Manager.Load("Assets/AlmeFen/Samples/Textures/b.png") as Texture2D;
		textureC = AlmeFen.Manager.Load("Assets/AlmeFen/Samples/Textures/c.png") as Texture2D;
	}
}
