/*
 * Loads sprites and textures from Resources by folder prefix and picks badge sprites from a
 * character's talent rank. LoadSprite expects a prefab under "Sprite/" that carries a
 * SpriteRenderer and returns that renderer's sprite. When the prefab or renderer is missing it
 * logs an error and returns null. The Texture2D loaders return null when the asset is absent or is
 * not a texture. Count tracks atlas loads still waiting on AssetBundleManager, and the manager
 * persists across scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.U2D;
using UnityEngine.Events;
using System;

public class SpriteManager : ElneRo.MonoBehaviourSingleton<SpriteManager>
{
    private int m_Count;

    public int Count
    {
        get
        {
            return m_Count;
        }
    }

    public void Init()
    {
    }

    public Sprite LoadSprite(string spriteName)
    {
        try
        {
            // A missing prefab or SpriteRenderer throws a NullReferenceException here, which the
            // catch turns into a logged error.
            return Resources.Load<GameObject>("Sprite/" + spriteName).GetComponent<SpriteRenderer>().sprite;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("{0} not found!! Exception : {1}", spriteName, e));
        }
        return null;
    }

    public Texture2D LoadItemTexture(string textureName)
    {
        return Resources.Load("Item/" + textureName) as Texture2D;
    }

    public Texture2D LoadSkillTexture(string textureName)
    {
        return Resources.Load("Skill/" + textureName) as Texture2D;
    }

    public Sprite GetTalentImage(string id)
    {
        var enumTalent = DataManager.Instance.GetCharacterTalent(id);
        // Ranks not listed below fall back to the R sprite.
        switch (enumTalent)
        {
            case ENUM.CharacterTalent.R:
                return LoadSprite("common_icon_character_Level_R");
            case ENUM.CharacterTalent.SR:
                return LoadSprite("common_icon_character_Level_SR");
            case ENUM.CharacterTalent.SSR:
                return LoadSprite("common_icon_character_Level_SSR");
            case ENUM.CharacterTalent.UR:
                return LoadSprite("common_icon_character_Level_UR");
            default:
                return LoadSprite("common_icon_character_Level_R");
        }
    }

    public Sprite GetRarityImage(string id)
    {
        var enumTalent = DataManager.Instance.GetCharacterTalent(id);
        // Same mapping as GetTalentImage but over the "_S_" sprite set, again defaulting to R.
        switch (enumTalent)
        {
            case ENUM.CharacterTalent.R:
                return LoadSprite("common_icon_character_Level_S_R");
            case ENUM.CharacterTalent.SR:
                return LoadSprite("common_icon_character_Level_S_SR");
            case ENUM.CharacterTalent.SSR:
                return LoadSprite("common_icon_character_Level_S_SSR");
            case ENUM.CharacterTalent.UR:
                return LoadSprite("common_icon_character_Level_S_UR");
            default:
                return LoadSprite("common_icon_character_Level_S_R");
        }
    }

    public Sprite GetCurrencySprite(int type)
    {
        // The int is cast to ENUM.Currency and looked up in the constant map; a value with no
        // entry throws KeyNotFoundException.
        return LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)type]);
    }

    public Texture2D GetCharacterTexture(string id)
    {
        return Resources.Load("Character/" + id + "/character") as Texture2D;
    }
    public Texture2D GetCharacterHeadTexture(string id)
    {
        return Resources.Load("Character/" + id + "/head") as Texture2D;
    }

    public Texture2D GetEquipTexture(string icon_name)
    {
            return Resources.Load("Equipment/" + icon_name) as Texture2D;
    }
    

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    void RequestLateBindingAtlas(string tag, System.Action<SpriteAtlas> action)
    {
        StartCoroutine(LoadFromAssetBundle(tag, action));
    }

    /// <summary>
    /// Count stays raised for as long as this coroutine waits, so it reports how many atlas
    /// requests are still pending.
    /// </summary>
    IEnumerator LoadFromAssetBundle(string tag, System.Action<SpriteAtlas> action)
    {
        m_Count++;
        bool isDone = false;
        // The last delegate sets isDone, and WaitUntil then checks it once per frame until the
        // load reports completion.
        AssetBundleManager.Instance.LoadAtlas(tag, action, false, () =>
        {
            isDone = true;
        });
        yield return new WaitUntil(() =>
        {
            bool ret = true;
            return isDone == ret;
        });
        m_Count--;
        // Clamps Count at zero, so it never reports a negative number of pending loads.
        if (m_Count <= 0)
        {
            m_Count = 0;
        }
    }            
   
    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
