/*
 * Clicking the option button plays the door's "CloseDoor" clip, and the public ChangeBg steps the
 * lobby background through the textures array in a loop.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class ChangeLobbyBg : MonoBehaviour {

    public GameObject option_btn;
    public Texture[] backgrounds;
    public RawImage bg_rawImage;
    public Animation door_animation;
    private int bg_index = 0;

    // Use this for initialization
    void Start () {
        EventListener.Get(option_btn).onClick += CloseDoor;
    }

    public void ChangeBg () {
        // After the last texture this wraps back to the first, so with three textures the index
        // goes 1, 2, 0.
        bg_index = bg_index + 1 >= backgrounds.Length ? 0 : bg_index + 1;
        bg_rawImage.texture = backgrounds[bg_index];
    }

    private void CloseDoor(GameObject btn) {
        door_animation.enabled = true;
        door_animation.Play("CloseDoor", PlayMode.StopAll);
    }
}
