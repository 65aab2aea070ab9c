using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using ElneRo;

/// <summary>
/// Casts the battle's visual effects: particles (hits, status visuals) and Spine effects
/// (spawns, deaths, skill projectiles), on a unit or at a point of the battle field. Prefabs come
/// from Resources/Effect/Particle/ and Resources/Effect/Spine/ when there are any; otherwise the
/// effect is a bare object named after its resource, and a Spine effect's skeleton asset is named
/// after the resource too (its animation lengths and keys come from that skeleton's data).
/// </summary>
public class EffectManager : MonoBehaviourSingleton<EffectManager>
{
    private const string PARTICLE_PATH = "Effect/Particle/";
    private const string SPINE_PATH = "Effect/Spine/";

    /// <summary>
    /// Effects are drawn just above the unit they are cast on.
    /// </summary>
    private const int SORTING_OFFSET = 1;

    private List<Effect> m_EffectList = new List<Effect>();

    /// <summary>
    /// The lasting visuals of the statuses (status_data.status_effect): they loop until the status
    /// ends and StatusManager destroys them.
    /// </summary>
    private HashSet<string> m_LoopEffects;

    protected override void OnAwake()
    {
        GameplayManager.Instance.onSpeed += OnSpeed;
    }

    private void OnSpeed(float speed)
    {
        m_EffectList.RemoveAll(e => e == null);
        foreach (Effect effect in m_EffectList)
        {
            effect.SetSpeed(speed);
        }
    }

    /// <summary>
    /// A particle on toAI (at its bone when given; the field has no bone positions, so on the unit).
    /// onComplete runs when it has played; onDestroy when it goes away.
    /// </summary>
    public Effect CastParticleEffect(string res, BasicAI fromAI, BasicAI toAI, string boneName = "", bool isLoop = false, Action onComplete = null, Action onDestroy = null)
    {
        return CastParticleEffectWithPos(res, fromAI, Position(fromAI, toAI), OrderOver(toAI), isLoop, onComplete, onDestroy);
    }

    /// <summary>
    /// A particle at a point of the field, drawn at the given sorting order.
    /// </summary>
    public Effect CastParticleEffectWithPos(string res, BasicAI fromAI, Vector2 pos, int sortingOrder, bool isLoop = false, Action onComplete = null, Action onDestroy = null)
    {
        Effect effect = Create(PARTICLE_PATH, res, pos, sortingOrder);
        effect.PlayParticle(isLoop || IsLoopEffect(res), onComplete, onDestroy);
        return effect;
    }

    /// <summary>
    /// A Spine effect on toAI playing animation once. A projectile (projectileType above 0) sets
    /// off at fromAI. With skillID, it lands that skill's hit on toAI. onComplete runs at its end.
    /// </summary>
    public Effect CastSpineEffect(string res, BasicAI fromAI, BasicAI toAI, string animation, string boneName, int projectileType, string skillID = "", Action onComplete = null)
    {
        return PlaySpine(res, fromAI, toAI, Position(fromAI, toAI), projectileType, OrderOver(toAI), animation, skillID, onComplete);
    }

    /// <summary>
    /// A Spine effect at a point of the field (the middle of several targets), drawn at the given
    /// sorting order. With skillID, it lands that skill's hit (on every target of the skill).
    /// </summary>
    public Effect CastSpineEffectWithPos(string res, BasicAI fromAI, Vector2 pos, int sortingOrder, string animation, string boneName, int projectileType, string skillID = "", Action onComplete = null)
    {
        return PlaySpine(res, fromAI, null, pos, projectileType, sortingOrder, animation, skillID, onComplete);
    }

    /// <summary>
    /// A projectile (projectileType above 0, with a caster) starts at the caster and flies to
    /// destination; anything else plays at destination.
    /// </summary>
    private Effect PlaySpine(string res, BasicAI fromAI, BasicAI toAI, Vector2 destination, int projectileType, int order, string animation, string skillID, Action onComplete)
    {
        bool isProjectile = projectileType > 0 && fromAI != null;
        Effect effect = Create(SPINE_PATH, res, isProjectile ? fromAI.Position : destination, order);
        SkeletonGraphic skeleton = effect.gameObject.GetOrAddComponent<SkeletonGraphic>();
        if (skeleton.skeletonDataAsset == null)
        {
            SkeletonDataAsset asset = (SkeletonDataAsset)ScriptableObject.CreateInstance(typeof(SkeletonDataAsset).FullName);
            asset.name = res;
            skeleton.skeletonDataAsset = asset;
        }
        effect.PlaySpine(skeleton, animation, fromAI, toAI, skillID, isProjectile, destination, onComplete);
        return effect;
    }

    /// <summary>
    /// The effect object on the battle field at position, from its prefab or bare.
    /// </summary>
    private Effect Create(string path, string res, Vector2 position, int order)
    {
        GameObject prefab = Utility.StringCheck(res) ? Resources.Load<GameObject>(path + res) : null;
        GameObject obj = prefab != null ? Instantiate(prefab) : new GameObject(res, typeof(RectTransform));
        obj.name = res;
        obj.transform.SetParent(GameplayManager.Instance.GetFieldTransform(), false);
        obj.transform.localScale = Vector3.one;
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.anchoredPosition = position;

        Canvas canvas = obj.GetOrAddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.overrideSorting = true;
        canvas.sortingOrder = order;

        Effect effect = obj.GetOrAddComponent<Effect>();
        m_EffectList.RemoveAll(e => e == null);
        m_EffectList.Add(effect);
        return effect;
    }

    /// <summary>
    /// Where an effect cast on toAI plays: on toAI, else on its caster.
    /// </summary>
    private static Vector2 Position(BasicAI fromAI, BasicAI toAI)
    {
        return toAI != null ? toAI.Position : (fromAI != null ? fromAI.Position : Vector2.zero);
    }

    private static int OrderOver(BasicAI toAI)
    {
        return (toAI != null ? toAI.SortingOrder : 0) + SORTING_OFFSET;
    }

    private bool IsLoopEffect(string res)
    {
        if (m_LoopEffects == null)
        {
            m_LoopEffects = new HashSet<string>();
            var statuses = GameAPI.Instance.GetMaster_Data_Seldom().status_data;
            if (statuses != null)
            {
                foreach (string key in statuses.data_Dict.Keys)
                {
                    var status = statuses.GetData(key);
                    if (status != null && Utility.StringCheck(status.status_effect))
                    {
                        m_LoopEffects.Add(status.status_effect);
                    }
                }
            }
        }
        return res != null && m_LoopEffects.Contains(res);
    }
}
