/*
 * Plays the limit-break success popup. SetInfo reads the unit id and display-mode flag, resolves
 * the new quality key, and fills the material slots, stat rows and before/after quality names. In
 * resets every animated element and loads the character as a texture or a Spine skeleton. OnIn
 * then builds one DOTween sequence that dims the screen, burns each material slot, flies each
 * flame to the character, and slides the result panels in. The fire coroutines index
 * fireEffect_particle, fireRoot_obj and mats_obj with the same index, so those arrays must line
 * up. The tap button skips the sequence until isShowEnd is set, and after that it closes the
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using ElneRo;

public class Popup_LimitBreakSuccess : GamePanel
{
    /// <summary>
    /// One particle per material slot. Loops driven by mats_obj.Length index this array, so it
    /// needs at least as many entries as mats_obj.
    /// </summary>
    public ParticleSystem[] fireEffect_particle;
    public ParticleSystem slash_particle;
    public ParticleSystem levelUp_particle;
    public ParticleSystem hit_particle;
    public GameObject moveEnd_obj;
    public GameObject[] fireRoot_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public GameObject state_obj;
    public GameObject updateBoard_obj;
    public GameObject limit_obj;
    public GameObject tabTip_obj;
    public GameObject[] mats_obj;

    public Vector3[] fireRootList;
    public GameObject tab_btn;
    public RawImage unit_image;
    public Image mask_image;
    public Image bg_image;
    public Text tip_text;
    public Text newQuality_text;
    public Text oldQuality_text;
    public SkeletonGraphic spine_Skeleton;

    private readonly string EFFECT_ITEM_TAG = "EFFECT_ITEM";
    private List<GameObject> effectList = new List<GameObject>();
    private string unitID = string.Empty;
    private string qualityKey = string.Empty;
    private bool isRawImage = true;
    /// <summary>
    /// Anchored position that unit_image is put back to on every In, so a previous showing cannot
    /// leave it moved.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226f, 9f);
    /// <summary>
    /// Rebuilt by Animation and completed by SkipAnimation. It is not tagged with an id, so
    /// DOTween.Kill(this) does not reach it.
    /// </summary>
    private Sequence limitBreakSequence;

    private APIClass.Master_Data_Seldom.Char_Quality_Data quality_data;

    /// <summary>
    /// Becomes true only in the sequence's last callback, or when SkipAnimation completes the
    /// sequence. It decides whether a tap skips or closes.
    /// </summary>
    private bool isShowEnd = false;

    private void Start()
    {
        EventListener.Get(tab_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        // Clears the texture, skeleton asset and alpha before the new character loads, so the
        // previous unit never flashes on screen.
        AnimationInit();

        // In Spine mode the skeleton only becomes usable after its asset arrives, so the idle
        // animation starts from the load callback through WaitUnitSpine.
        if (isRawImage)
            AssetBundleManager.Instance.LoadCharacter(unitID, unit_image);
        else
            AssetBundleManager.Instance.LoadCharacterSpine(unitID, spine_Skeleton, false, () =>
            {
                StartCoroutine(WaitUnitSpine());
            });

        // moveEnd_obj is placed at the character; in Spine mode only the skeleton's x is kept and
        // y is set to 0.
        if (isRawImage)
            moveEnd_obj.transform.localPosition = unit_image.transform.localPosition;
        else
            moveEnd_obj.transform.localPosition = new Vector3(spine_Skeleton.transform.localPosition.x, 0f, 0f);

        unit_image.GetComponent<RectTransform>().anchoredPosition = defaultPosi;

        // This runs in both modes and targets unit_image, even when the Spine skeleton is the one
        // that ends up visible.
        GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID.ToString(), unit_image);

        base.In();
    }

    protected override void OnIn()
    {
        Animation();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data must hold at least two items: [0] the unit id and [1] the texture-versus-Spine
        // flag (defaulting to Spine).
        unitID = Utility.LoadString(_data[0], string.Empty);
        isRawImage = Utility.LoadBool(_data[1], false);
        // The unit's current quality level, which is already the post-break one. The popup's
        // SetInfo subtracts one from it to show the previous stage.
        qualityKey = DataManager.Instance.GetUnitData(unitID).quality_lv.ToString();
        quality_data = GameAPI.Instance.GetMaster_Data_Seldom().char_quality_data.GetData(qualityKey);

        SetIcon();
        SetState();
        // Calls the private parameterless SetInfo, not this override, so it does not recurse.
        SetInfo();
    }

    IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        // Polls every frame until Initialize has produced an AnimationState, because setting the
        // animation earlier would dereference null.
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);

        // The texture is hidden only after idle is playing, so the character stays covered while
        // the skeleton initializes.
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(true);
    }

    private void SetIcon()
    {
        //限界後素材道具圖
        List<string> material_List = new List<string>();
        List<int> frame_List = new List<int>();
        // Material icons follow the dictionary key order of this quality's material table. The
        // breath item is always appended last.
        foreach (var s in GameAPI.Instance.GetMaster_Data_Seldom().char_quality_data.GetData(qualityKey).material.Keys)
        {
            material_List.Add(DataManager.Instance.GetItemData(s).icon_resource);
            frame_List.Add(DataManager.Instance.GetItemData(s).quality);
        }

        //吐息固定
        material_List.Add(DataManager.Instance.GetItemData("breath").icon_resource);
        frame_List.Add(DataManager.Instance.GetItemData("breath").quality);

        // Slots are filled by index, so material_List needs at least mats_obj.Length entries. For
        // example, two table materials plus breath give three entries, enough for three slots.
        for (int i = 0; i < mats_obj.Length; i++)
        {
            //圖片部分
            Utility.GetComponent<Image>(mats_obj[i], "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + frame_List[i].ToString());
            AssetBundleManager.Instance.LoadUI(material_List[i], Utility.GetComponent<RawImage>(mats_obj[i], "Item_RawImage"), true);
        }

    }
    private void SetState()
    {
        //this stats direct from Character Data 
        CharacterStatManager.Data stat = CharacterStatManager.Instance.ConvertToData(unitID, DataManager.Instance.GetUnitData(unitID));
        int totalP = CharacterStatManager.Instance.GetPower(unitID);

        ObjValueManager.Instance.SetText(power_obj, Localization.GetString("036000033"), totalP.ToString());

        Utility.GetComponent<Image>(power_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_0");

        // Physical units show p_atk under index 1 and others show m_atk under index 2. hp, p_def
        // and m_def use 3 to 5. The same index picks the title, the value format and the icon
        // suffix.
        if (DataManager.Instance.GetCharCareerType(unitID) == ENUM.CharCareerType.PHYSICAL)
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(1);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString(1, CharacterStatManager.Instance.StatValue(stat, ENUM.StatType.p_atk), false);
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 1.ToString());

        }
        else
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(2);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString(2, CharacterStatManager.Instance.StatValue(stat, ENUM.StatType.m_atk), false);
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 2.ToString());
        }

        Utility.GetComponent<Text>(hp_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(3);
        Utility.GetComponent<Text>(hp_obj, "Value_Text").text = DataManager.Instance.GetValueString(3, CharacterStatManager.Instance.StatValue(stat, ENUM.StatType.hp), false);
        Utility.GetComponent<Image>(hp_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 3.ToString());

        Utility.GetComponent<Text>(pDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(4);
        Utility.GetComponent<Text>(pDef_obj, "Value_Text").text = DataManager.Instance.GetValueString(4, CharacterStatManager.Instance.StatValue(stat, ENUM.StatType.p_def), false);
        Utility.GetComponent<Image>(pDef_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 4.ToString());

        Utility.GetComponent<Text>(mDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(5);
        Utility.GetComponent<Text>(mDef_obj, "Value_Text").text = DataManager.Instance.GetValueString(5, CharacterStatManager.Instance.StatValue(stat, ENUM.StatType.m_def), false);
        Utility.GetComponent<Image>(mDef_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 5.ToString());

    }

    private void SetInfo()
    {
        tip_text.text = Localization.GetString("036000151");

        //升階後顏色
        string color = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityKey).color;
        int quality_star = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityKey).quality_star;
        // A star count of 2 gives " + 2" after the name, and 0 gives nothing.
        string star_str = quality_star > 0 ? " + " + quality_star : string.Empty;
        newQuality_text.text = Localization.GetString(DataManager.Instance.GetCharacterData(unitID).name) + star_str;
        newQuality_text.color = Utility.HexToColor(color);

        //升階前狀態
        string oldKey = (int.Parse(qualityKey) - 1).ToString();
        color = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(oldKey).color;
        quality_star = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(oldKey).quality_star;
        star_str = quality_star > 0 ? " + " + quality_star : string.Empty;
        oldQuality_text.text = Localization.GetString(DataManager.Instance.GetCharacterData(unitID).name) + star_str;
        oldQuality_text.color = Utility.HexToColor(color);
    }

    private void Animation()
    {
        // Kills any earlier sequence before building a new one, so reopening the popup does not
        // run two timelines at once.
        limitBreakSequence.Kill();
        limitBreakSequence = DOTween.Sequence();

        // Both joined fades below write this one captured value, and each fade's OnUpdate pushes
        // it to its own panel.
        float alpha = 0f;

        // Runs at time zero and makes the character fully opaque. Its Mask_Image child, set to
        // alpha 0 in AnimationInit, is what later fades in.
        limitBreakSequence.PrependCallback(() =>
        {
            //顯示角色
            if (isRawImage)
            {
                unit_image.color = new Color(1f, 1f, 1f, 1f);
                unit_image.gameObject.SetActive(true);
            }
            else
            {
                spine_Skeleton.color = new Color(1f, 1f, 1f, 1f);
                spine_Skeleton.gameObject.SetActive(true);
            }
        })
        //黑色遮罩顯示
        .Append(mask_image.DOColor(new Color(0f, 0f, 0f, 0.5f), 0.5f))
        .AppendCallback(() =>
        {
            //火焰
            ShowFires();
        }).
        AppendInterval(3.5f)//顯示火焰一定時間
        .AppendCallback(() =>
        {
            //火焰移動
            MoveFireEffect();
        })
       .AppendInterval(4f)
       .AppendCallback(() =>
       {
           //打到角色
           hit_particle.Play();
           // The flames raised the mask alpha in quarter steps. The hit drops it back to 0 to
           // reveal the character.
           Utility.SetAlpha(CheckSDUnit(), 0f);

           AudioManager.Instance.PlayEffect("bat_ma_ic03");
       })
        .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0f, 221f), 0.25f).SetEase(Ease.OutBack))
        .Append(limit_obj.GetComponent<RectTransform>().DOLocalMoveX(0f, 0.25f).SetEase(Ease.OutBack))
        .Append(state_obj.GetComponent<RectTransform>().DOLocalMoveX(390.5f, 0.25f).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f)
            .OnUpdate(() =>
            {
                Utility.SetAlpha(limit_obj.transform, alpha);
            })
        ).Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.25f)
            .OnUpdate(() =>
            {
                Utility.SetAlpha(state_obj.transform, alpha);
            })
        ).AppendCallback(() =>
        {
            // Only now does a tap close the popup instead of skipping.
            tabTip_obj.SetActive(true);
            isShowEnd = true;
        });


    }

    private void ShowFires()
    {
        for (int i = 0; i < mats_obj.Length; i++)
        {
            StartCoroutine(PlayFireEffect(i));
        }
    }
    private void MoveFireEffect()
    {
        // Passed on as tween durations in seconds, not as speeds.
        float moveSpeed = 1f;
        float rotSpeed = 1f;
        for (int i = 0; i < mats_obj.Length; i++)
        {
            StartCoroutine(MoveFireEffect(i, moveSpeed, rotSpeed));
        }
    }

    private IEnumerator PlayFireEffect(int index)
    {

        // Staggers the slots 0.75 s apart: slot 0 at once, slot 1 at 0.75 s, slot 2 at 1.5 s.
        yield return new WaitForSeconds(index * 0.75f);

        float alpha = 1f;

        AudioManager.Instance.PlayEffect("bat_ma_fi01");

        fireEffect_particle[index].Play();

        // Fades the whole material slot from alpha 1 to 0 over one second while its flame plays.
        DOTween.To(() => alpha, x => alpha = x, 0f, 1f)
          .OnUpdate(() =>
          {
              Utility.SetAlpha(mats_obj[index].transform.transform, alpha);
          });

    }

    private IEnumerator MoveFireEffect(int index, float moveSpeed, float rotSpeed)
    {
        yield return new WaitForSeconds(index * 0.5f);

        // The mask steps from index*0.25 to (index+1)*0.25. Slot 2 goes from 0.5 to 0.75, so four
        // slots bring the mask to 1 in turn.
        float alpha = index * 0.25f;

        // Reparenting under the fire root makes the move to local zero land on the root, and
        // rotating the root spins the flame with it.
        fireEffect_particle[index].transform.SetParent(fireRoot_obj[index].transform);

        // Tagged with this panel so SkipAnimation's DOTween.Kill(this) stops these per-flame
        // sequences.
        Sequence rotSequence = DOTween.Sequence().SetId(this);

        AudioManager.Instance.PlayEffect("bat_ma_fi05");

        rotSequence
            .Append(fireEffect_particle[index].GetComponent<RectTransform>().DOLocalMove(new Vector3(0f, 0f, 0f), moveSpeed))
            .Join(fireRoot_obj[index].GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 360f), rotSpeed, RotateMode.FastBeyond360))
            .AppendCallback(() =>
            {
                fireEffect_particle[index].Stop();
                slash_particle.Play();
                levelUp_particle.Play();
            })
            .Append(DOTween.To(() => alpha, x => alpha = x, (index + 1) * 0.25f, 0.25f)
                .OnUpdate(() =>
                {
                    Utility.SetAlpha(CheckSDUnit(), alpha);
                })
            );
    }

    /// <summary>
    /// Returns the Mask_Image child of whichever character view the mode uses. Every mask alpha
    /// change goes through it.
    /// </summary>
    private Transform CheckSDUnit()
    {
        if (isRawImage)
        {
            return Utility.GetComponent<Transform>(unit_image.gameObject, "Mask_Image");
        }
        else
        {
            return Utility.GetComponent<Transform>(spine_Skeleton.gameObject, "Mask_Image");
        }
    }

    private void SkipAnimation()
    {
        // Completing with callbacks fires every remaining callback at once, including ShowFires,
        // MoveFireEffect and the final isShowEnd step. Only afterwards are the coroutines they
        // started stopped, and the tagged sequences killed, so this order matters.
        limitBreakSequence.Complete(true);

        StopAllCoroutines();
        DOTween.Kill(this);

        // Hides flames and slots left partly animated by the skip. The loop runs to
        // fireEffect_particle.Length but also indexes mats_obj.
        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(false);
            mats_obj[i].SetActive(false);
        }
    }

    private void AnimationInit()
    {
        effectList.Clear();
        unit_image.texture = null;
        spine_Skeleton.skeletonDataAsset = null;
        unit_image.color = new Color(1f, 1f, 1f, 0f);
        spine_Skeleton.color = new Color(1f, 1f, 1f, 0f);
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);

        // Parks both panels offscreen on opposite sides; the sequence slides them back to x 0 and
        // x 390.5.
        limit_obj.transform.localPosition = new Vector3(1000f, 0f, 0f);
        state_obj.transform.localPosition = new Vector3(-1000f, 0f, 0f);

        for (int i = 0; i < mats_obj.Length; i++)
        {
            fireRoot_obj[i].transform.localRotation = Quaternion.identity;
            Utility.SetAlpha(mats_obj[i].transform.transform, 1f);

            // Undoes MoveFireEffect's reparenting so each flame starts again on its own material
            // slot.
            fireEffect_particle[i].transform.SetParent(mats_obj[i].transform);
            fireEffect_particle[i].transform.localPosition = Vector3.zero;
        }

        tabTip_obj.SetActive(false);
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        isShowEnd = false;

        Utility.SetAlpha(CheckSDUnit(), 0f);

        // Reactivates the flames and slots that SkipAnimation may have hidden on an earlier
        // showing.
        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(true);
            mats_obj[i].SetActive(true);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == tab_btn)
        {
            // A first tap during playback skips to the end state. A tap after isShowEnd closes the
            // popup and tells the forging panel's limit-break view that the show is over.
            if (isShowEnd)
            {
                AudioManager.Instance.PlayEffect("sys_ui_con01");

                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.LimitBreakSuccess);
                PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charLimitBreak.OnLimitbreakShowEnd();
            }
            else
            {
                SkipAnimation();
            }
        }
    }
}
