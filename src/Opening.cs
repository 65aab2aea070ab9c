/*
 * Plays the video from this object's VideoPlayer through its RawImage. It loads the Title scene
 * when playback stops or, once playback has started, when the object is clicked.
 */
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Opening : MonoBehaviour
{
    public GameObject skip_Obj;
    private RawImage rawImage;
    private VideoPlayer player;
    /// <summary>
    /// Stays false until the video is prepared and playing, so clicks during preparation are
    /// ignored.
    /// </summary>
    private bool m_CanClick = false;

    private void Start()
    {
        EventListener.Get(gameObject).onClick = OnClick;
        SpriteManager.Instance.Init();
        player = GetComponent<VideoPlayer>();
        rawImage = GetComponent<RawImage>();
        StartCoroutine(Video());
    }

    private void EnableSkip()
    {
        m_CanClick = true;
    }

    IEnumerator Video()
    {
        player.Prepare();
        yield return new WaitUntil(() => player.isPrepared);
        // The player's texture is only taken once preparation has finished, which is why it is
        // assigned after the wait.
        rawImage.texture = player.texture;
        player.Play();
        EnableSkip();
        yield return new WaitUntil(() => player != null && player.isPlaying == false);
        // 영상 종료 후 씬로드
        SceneManager.LoadScene("Title");
    }

    private void OnClick(GameObject btn)
    {
        if(m_CanClick)
        {
            player.Stop();
            // 영상 종료 후 씬로드
            SceneManager.LoadScene("Title");
        }
    }
}
