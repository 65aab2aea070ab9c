/*
 * On click, enables this object's Animation and plays its "ButtonShake" clip, stopping any other
 * clip.
 */
using ElneRo;
using UnityEngine;

public class ButtonShake : MonoBehaviour {

    void Start () {
        EventListener.Get(gameObject).onClick += Shake;
    }
    void Shake (GameObject btn)
    {
        btn.GetComponent<Animation>().enabled = true;
        btn.GetComponent<Animation>().Play("ButtonShake", PlayMode.StopAll);
    }
}
