/*
 * Starts five independent horizontal tweens when the component first runs, one for each assigned
 * cloud object. Each cloud slides left by the shared _offset from its own starting local x, over
 * its own duration and at constant speed, and repeats loopCount times.
 */
using DG.Tweening;
using UnityEngine;

public class CloudAnimation : MonoBehaviour
{

    public GameObject _cloud1_obj;
    public GameObject _cloud2_obj;
    public GameObject _cloud3_obj;
    public GameObject _cloud4_obj;
    public GameObject _cloud5_obj;
    public float cloudAnimationTime1;
    public float cloudAnimationTime2;
    public float cloudAnimationTime3;
    public float cloudAnimationTime4;
    public float cloudAnimationTime5;
    public float _offset;
    /// <summary>
    /// Passed to DOTween SetLoops, where -1 loops forever; the default restart loop type snaps each
    /// cloud back to its start between cycles.
    /// </summary>
    public int loopCount;

    void Start()
    {
        CloudMoveAnimation();
    }
    private void CloudMoveAnimation()
    {

        // The target x is read only once, here, so with x = 100 and _offset = 300 the cloud moves
        // to -200 on every cycle, even if _offset changes later.
        RectTransform _cloud1_rect = _cloud1_obj.GetComponent<RectTransform>();
        _cloud1_obj.GetComponent<RectTransform>().DOLocalMoveX(_cloud1_rect.localPosition.x - _offset, cloudAnimationTime1).SetLoops(loopCount).SetEase(Ease.Linear);

        RectTransform _cloud2_rect = _cloud2_obj.GetComponent<RectTransform>();
        _cloud2_obj.GetComponent<RectTransform>().DOLocalMoveX(_cloud2_rect.localPosition.x - _offset, cloudAnimationTime2).SetLoops(loopCount).SetEase(Ease.Linear);

        RectTransform _cloud3_rect = _cloud3_obj.GetComponent<RectTransform>();
        _cloud3_obj.GetComponent<RectTransform>().DOLocalMoveX(_cloud3_rect.localPosition.x - _offset, cloudAnimationTime3).SetLoops(loopCount).SetEase(Ease.Linear);

        RectTransform _cloud4_rect = _cloud4_obj.GetComponent<RectTransform>();
        _cloud4_obj.GetComponent<RectTransform>().DOLocalMoveX(_cloud4_rect.localPosition.x - _offset, cloudAnimationTime4).SetLoops(loopCount).SetEase(Ease.Linear);

        RectTransform _cloud5_rect = _cloud5_obj.GetComponent<RectTransform>();
        _cloud5_obj.GetComponent<RectTransform>().DOLocalMoveX(_cloud5_rect.localPosition.x - _offset, cloudAnimationTime5).SetLoops(loopCount).SetEase(Ease.Linear);
    }
}
