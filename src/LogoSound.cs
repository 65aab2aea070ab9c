/*
 * Exposes a public method that starts playback of the assigned AudioSource.
 */
using UnityEngine;

public class LogoSound : MonoBehaviour
{
    public AudioSource audio;
    public void PlaySound()
    {
        audio.Play();
    }
}
