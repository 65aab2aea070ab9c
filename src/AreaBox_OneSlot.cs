/*
 * Shows one treasure box in an area and opens its confirm popup when tapped. SetInfo stores the
 * box key and area type, then RefreshAreaBoxUI asks DataManager for the box's open state and picks
 * the closed or opened sprite along with the gold and waiting-particle objects. The first time a
 * box is seen in the CanOpen state, its key is written to player prefs and a squash-and-open tween
 * plays; later refreshes show the opened, waiting look directly. Reset clears the sprite and ends
 * the tween so the slot can be reused.
 */
using DG.Tweening;
using ElneRo;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AreaBox_OneSlot : MonoBehaviourExtend, IReset
{
    public Image boxImage;
    public GameObject goldImageObj;

    private string areaBoxKey;
    private ENUM.AreaType areaType;

    private const string BOX_OPENED_IMG_NAME = "battle_button_treasurechest2";
    private const string BOX_CLOSED_IMG_NAME = "battle_button_treasurechest1";

    private ENUM.BoxOpenType boxOpenType;

    private Sequence boxSequence;

    public ParticleSystem coin_particle;
    public GameObject waitForReceiveParticleObj;

    public float BoxScaleSpeed1;
    public float BoxScaleSpeed2;

    private void Awake()
    {
        // Tapping passes the key, area type, current sprite name and this component to the confirm
        // popup, so SetInfo must have run before the first tap.
        EventListener.Get(gameObject).onClick = delegate (GameObject go)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(
                ENUM.PopPanelType.TreasureBoxConfirm, 
                areaBoxKey,
                areaType, 
                boxImage.sprite.name,
                gameObject.GetComponent<AreaBox_OneSlot>(),
                null);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        };
    }

    public void SetInfo(ENUM.AreaType _areaType, String _areaBoxKey)
    {
        areaType = _areaType;

        gameObject.name = _areaBoxKey;
        areaBoxKey = _areaBoxKey;
        RefreshAreaBoxUI();
    }

    public void RefreshAreaBoxUI()
    {
        boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(areaBoxKey);
        switch (boxOpenType)
        {
            case ENUM.BoxOpenType.CanNotOpen:
                boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_CLOSED_IMG_NAME);
                goldImageObj.SetActive(false);
                waitForReceiveParticleObj.SetActive(false);
                break;
            case ENUM.BoxOpenType.CanOpen:
                // The prefs key joins the show-ids constant with the player uid, so the record is
                // per player; finding areaBoxKey there means the reveal animation has already
                // played once.
                if (MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Area_Box_Show_Ids + CONST.Player_Uid, areaBoxKey))
                { 
                    boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                    goldImageObj.SetActive(true);
                    waitForReceiveParticleObj.SetActive(true);
                }
                else
                {
                    // The key is saved before the tween starts, so a refresh during or after it
                    // shows the static state instead of replaying the reveal.
                    MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Area_Box_Show_Ids + CONST.Player_Uid, areaBoxKey);
                    AreaBoxAnimation();
                }
                break;
            case ENUM.BoxOpenType.Opened:
                boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                goldImageObj.SetActive(false);
                waitForReceiveParticleObj.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Runs AnimationInit at the start, squashes to (1.2, 0.7) over BoxScaleSpeed1, restores to 1
    /// over BoxScaleSpeed2, then shows the opened box and plays the coin burst; with 0.2 and 0.3
    /// the whole reveal takes 0.5 s.
    /// </summary>
    private void AreaBoxAnimation()
    {
        boxSequence = DOTween.Sequence();
        boxSequence.PrependCallback(() =>
        {
            AnimationInit();
        })
            .Append(boxImage.transform.DOScale(new Vector3(1.2f, 0.7f, 1f), BoxScaleSpeed1))
            .Append(boxImage.transform.DOScale(new Vector3(1f, 1f, 1f), BoxScaleSpeed2))
            .AppendCallback(() =>
            {
                boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                goldImageObj.SetActive(true);
                waitForReceiveParticleObj.SetActive(true);
                coin_particle.Play();
            });
    }

    private void AnimationInit()
    {
        boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_CLOSED_IMG_NAME);
        goldImageObj.SetActive(false);
    }

    public void Reset()
    {
        boxImage.sprite = null;
        // Kill(true) completes the sequence before removing it.
        boxSequence.Kill(true);
    }
}
