/*
 * Makes a row of arrow images pulse in a ripple. On enable, every image is reset to white at
 * one-third alpha. A coroutine then starts an endless fade to full white on each image in array
 * order, waiting arrowAnimationGap seconds between starts. On disable, the tweens targeting each
 * image are killed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
//箭頭提示器，用來操作指引箭頭的閃爍效果
//箭頭由一個UnityEngine.UI.Image呈現，並依照由左到右，逐漸加深顏色
public class ArrowHint : MonoBehaviour {
    //在列表中的位置必須是由左到右
    public Image[] arrowGraphic;

    public float arrowAnimationGap = 0.2f;
    public float arrowAnimationOnceTime = 0.6f;

    private Color startColor = new Color(1f,1f,1f,1f/3f);
    private Color endColor = new Color(1f,1f,1f,1f);

    private void OnEnable()
    {
        InitArrowsColor();
        StartCoroutine(StartAnimation());
    }

    private void OnDisable()
    {
        StopAnimation();
    }

    private void StopAnimation()
    {
        for(int i = 0; i < arrowGraphic.Length; ++i)
        {
           DOTween.Kill(arrowGraphic[i]);
        }
    }

    private void InitArrowsColor()
    {
        for (int i = 0; i < arrowGraphic.Length; ++i)
        {
            arrowGraphic[i].color = startColor;
        }
    }

    IEnumerator StartAnimation()
    {
        for (int i = 0; i < arrowGraphic.Length; ++i)
        {
            // SetLoops(-1, Yoyo) fades up over arrowAnimationOnceTime and back down, forever. With
            // the defaults, the third arrow starts 0.4 s after the first, so the pulses stay
            // staggered.
            arrowGraphic[i].DOColor(endColor, arrowAnimationOnceTime).SetLoops(-1, LoopType.Yoyo);
            yield return new WaitForSeconds(arrowAnimationGap);
        }
    }
}
