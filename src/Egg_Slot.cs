/*
 * Drives one gacha egg. SetInfo turns a draw result into a tinted egg and a hidden reward icon,
 * and OpenEgg plays the reveal. While the reveal runs it sets GachaShow_Main.inSingleOpen, so
 * clicks on eggs are ignored. When it ends it sets isOpen and calls checkEnd on that panel.
 * talentIndex, chosen in SetInfo, picks which of the three open and background particle systems
 * play, and Init and Reset put the egg back in its closed state for reuse.
 */
using System;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 召喚結束所有的卵控制
/// 不需要考慮是否可連拍 只要關閉所有卵的Raycast
/// 
/// 單卵召喚 關閉自己的Raycast
/// </summary>
public class Egg_Slot : MonoBehaviour, IReset
{
    public GameObject egg_obj;
    public GameObject icon_obj;
    public GameObject UnitIcon_obj;
    public GameObject itemIcon_obj;
    public GameObject changeTip_obj;
    public Image Egg_image;
    public Text eggName_text;
    public Text universalAmount_text;

    APIClass.Gacha_Draw.Draw_List eggData;
    private Vector3 iconSize = new Vector3(0.8f, 0.8f, 1);

    public int EggIndex;
    /// <summary>
    /// Set when CheckRePlaceFrag reports the draw as a replacement; it forces the character branch
    /// in SetInfo and makes OpenEgg show changeTip_obj.
    /// </summary>
    private bool isChange;

    private float closeEggDuration = 1f;
    private float openEggDuration = 1f;

    public bool isOpen;
    public ParticleSystem wholeChar_Particle;

    private Sequence iconSequence;
    public ParticleSystem[] bg_Particle = new ParticleSystem[3];
    public ParticleSystem[] open_Particle = new ParticleSystem[3];

    private int talentIndex;
    /// <summary>
    /// True whenever the character frame is shown, replaced or not; OpenEgg then plays
    /// wholeChar_Particle.
    /// </summary>
    private bool isWhole;

    void Awake()
    {
        EventListener.Get(gameObject).onClick = OnClickFunction;

    }

    public void Reset()
    {
        Init();

        // Clears the rarity sprite and head texture under the character frame, so a reused slot
        // shows nothing stale.
        var itemIconRoot = UnitIcon_obj.transform.Find("Character");
        Utility.GetComponent<Image>(itemIconRoot.gameObject, "Rarity").sprite = null;
        Utility.GetComponent<RawImage>(itemIconRoot.gameObject, "CharHead_RawImage").texture = null;

        itemIcon_obj.GetComponent<Item_OneSlot2>().Reset();
    }
    /// <summary>
    /// 卵初始化
    /// </summary>
    public void SetInfo(APIClass.Gacha_Draw.Draw_List data)
    {
        int talentNum = 0;
        eggData = data;
        string ID = (string)data.reward_id;
        string name = string.Empty;

        // 修改資料
        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item)
        {
            // Item rewards go into the player's inventory as soon as the egg is set up, so calling
            // SetInfo twice for one draw adds the item twice.
            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem((string)data.reward_id, (int)data.reward_qty);
        }

        if (MonoBehaviourSingleton<DataManager>.Instance.CheckRePlaceFrag(data))
        {
            isChange = true;
            Utility.GetComponent<Text>(changeTip_obj, "Msg_Text").text = Localization.GetString("023000032");
            // A replaced fragment is shown as its character: with ID "frag_X" the lookup key
            // becomes "X".
            ID = ID.Replace("frag_", string.Empty);
            isWhole = true; //獲得重複角色判斷值為true => 全屏 
        }

        // Items add 10 to their item talent before the CharacterTalent lookup, while characters
        // and replaced fragments use the character talent directly.
        talentNum = (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange) ?
            MonoBehaviourSingleton<DataManager>.Instance.GetItemTalent(ID) + 10 : (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(ID).talent;

        CheckEggColor(talentNum);

        name = (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange) ? MonoBehaviourSingleton<DataManager>.Instance.GetItemName(ID) : MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(ID);

        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)data.reward_id) == (int)ENUM.GACHA_ITEM_TYPE.WEAPON || MonoBehaviourSingleton<DataManager>.Instance.GetItemType((string)data.reward_id) == (int)ENUM.GACHA_ITEM_TYPE.AVATAR)
            {
                itemIcon_obj.GetComponent<Item_OneSlot2>().SetInfo((string)data.reward_id, (int)data.reward_qty, (int)data.reward_lv, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            }
            else
            {
                itemIcon_obj.GetComponent<Item_OneSlot2>().SetInfo((string)data.reward_id, (int)data.reward_qty, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            }
        }
        else
        {
            // Flags the main panel that unit data changed; this step and the character frame setup
            // run for both characters and replaced fragments.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main).isUpdateUnit = true;
            isWhole = true;
            universalAmount_text.text = Utility.LoadString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(ID).frag_replace);
            UnitIcon_obj.GetComponent<CharacterFrame>().SetInfo(ID, 1, 1, 1);
        }
        // The two conditions are complements, so exactly one of the item icon and the character
        // frame is active.
        itemIcon_obj.SetActive((MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && !isChange) ? true : false);
        UnitIcon_obj.SetActive((MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)data.reward_type) != ENUM.GACHA_REWARD_TYPE.Item || isChange) ? true : false);

        eggName_text.text = name;
    }
    /// <summary>
    /// 卵顏色區分
    /// </summary>
    private void CheckEggColor(int talent)
    {
        string path = string.Empty;
        // R maps to the first sprite and particle slot and SR to the second, SSR and UR share the
        // third, and any other talent falls back to the first.
        switch (GetUnitTalent(talent))
        {
            case ENUM.CharacterTalent.R:
                path = "img_ui_Jinja_Magatama1";
                talentIndex = 0;
                break;
            case ENUM.CharacterTalent.SR:
                path = "img_ui_Jinja_Magatama2";
                talentIndex = 1;
                break;
            case ENUM.CharacterTalent.SSR:
            case ENUM.CharacterTalent.UR:
                path = "img_ui_Jinja_Magatama3";
                talentIndex = 2;
                break;
            default:
                path = "img_ui_Jinja_Magatama1";
                talentIndex = 0;
                break;
        }
        Egg_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(path);
    }
    /// <summary>
    /// 檢查是否已有該角色
    /// 該角色是否符合
    /// </summary>
    private bool CheckSpAnimation()
    {
        // True only for a Unit reward the player does not yet own whose talent is at least SR;
        // CheckHaveUnit is asked when the egg opens, not when SetInfo ran.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType((int)eggData.reward_type) == ENUM.GACHA_REWARD_TYPE.Unit && !(MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit((string)eggData.reward_id)) && (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData((string)eggData.reward_id).talent >= (int)ENUM.CharacterTalent.SR)
        {
            return true;
        }
        return false;
    }

    private ENUM.CharacterTalent GetUnitTalent(int value)
    {
        // The value is turned into text by Utility.LoadString and parsed as a CharacterTalent name
        // or number; Enum.Parse throws if the text matches no member.
        return (ENUM.CharacterTalent)Enum.Parse(typeof(ENUM.CharacterTalent), Utility.LoadString(value));
    }
    /// <summary>
    /// 關閉卵
    /// </summary>
    public void OpenGacha()
    {
        egg_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), closeEggDuration);
    }

    private void OnClickFunction(GameObject btn)
    {
        // While a reveal sequence is running, clicks are ignored, so reveals started by clicks
        // never overlap; a direct call to OpenEgg skips this check.
        if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main).inSingleOpen)
            return;
        OpenEgg(false);

    }
    /// <summary>
    /// 開啟卵內容
    /// </summary>
    public void OpenEgg(bool skip)
    {

        Sequence mySerquence = DOTween.Sequence();
        // Captured by the tween getter and setter below; it goes from 0 to 1 alongside the icon
        // scale, and OnUpdate copies it onto the icon's transparency.
        float alpha = 0;

        mySerquence.PrependCallback(() =>
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main).inSingleOpen = true;
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("gacha_open");
            open_Particle[talentIndex].Play();//粒子噴散
            // The looping egg animation is stopped and the child named Animation is put back at
            // its origin before the burst.
            StopAnima();
            Utility.GetGameObject(gameObject, "Animation").transform.localPosition = Vector3.zero;
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            // After the 0.5 second wait the egg vanishes at once, then the icon pops to iconSize
            // with an elastic ease over openEggDuration.
            egg_obj.GetComponent<RectTransform>().localScale = new Vector2(0, 0);//清除卵
        }).Append(icon_obj.GetComponent<RectTransform>().DOScale(iconSize, openEggDuration)
            .SetEase(Ease.OutElastic)//把icon彈出來
        ).Join(DOTween.To(() => alpha, x => alpha = x, 1, 1f).SetEase(Ease.OutBack).OnUpdate((() =>
        {
            Utility.SetAlpha(icon_obj.transform, alpha);
        }))).AppendCallback(() =>
        {
            //是否播放特殊動態畫面
            if (CheckSpAnimation() && !skip)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewUnit, new object[] { eggData.reward_id, true });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewUnit);
            }
            eggName_text.gameObject.SetActive(true);
            if (isChange)
            {
                changeTip_obj.SetActive(true);
            }
            isOpen = true;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main).checkEnd();

            if (isWhole)
            {
                wholeChar_Particle.Play();
            }

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaShow_Main>(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main).inSingleOpen = false;
        });
    }

    public void PlayBgParticle()
    {
        // Uses the talentIndex chosen by the last SetInfo, so it must follow SetInfo to play the
        // right colour.
        bg_Particle[talentIndex].Play();

    }

    /// <summary>
    /// 卵的動態播放
    /// </summary>
    public void PlayAnima()
    {
        gameObject.GetComponent<Animation>().Play("eggmove");
    }
    public void StopAnima()
    {
        gameObject.GetComponent<Animation>().Stop();
    }

    public void Init()
    {
        StopAnima();
        egg_obj.transform.localScale = Vector3.one;
        // The egg is fully visible and the icon hidden at zero scale, which is the state OpenEgg
        // animates from.
        icon_obj.transform.localScale = Vector3.zero;
        eggName_text.gameObject.SetActive(false);
        changeTip_obj.SetActive(false);
        EggIndex = 0;
        isOpen = false;
        isChange = false;
        isWhole = false;
        Egg_image.raycastTarget = false;
    }
}
