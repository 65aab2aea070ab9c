/*
 * Listens to Manager.onError while this component exists, shows the last error as text, and offers
 * a button that calls Manager.RemoveCaches.
 */
using UnityEngine;

public class Sample4 : MonoBehaviour {

	private System.Exception exception;

	void Awake() {
		AlmeFen.Manager.onError += OnError;
	}

	// Use this for initialization
	void Start () {

	}
	/// <summary>
	/// Unsubscribing stops the static event from calling into a destroyed component.
	/// </summary>
	void OnDestroy() {
		AlmeFen.Manager.onError -= OnError;
	}

	void OnGUI() {
		if (exception != null) {
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), exception.ToString());
		}
		if (GUI.Button(new Rect(Screen.width-256, 0, 256, 128), "RemoveCaches")) {
			AlmeFen.Manager.RemoveCaches();
		}
	}

	void OnError(string str, System.Exception e) {
		exception = e;
	}
}
