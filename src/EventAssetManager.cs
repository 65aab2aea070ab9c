using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Spine.Unity;

/// <summary>
/// The asset manager of the story events: characters, backgrounds and sounds come from the same
/// folders as AssetBundleManager's, plus the story's spine effects, particle effects and videos.
/// Its Preload batches are counted apart from AssetBundleManager's.
/// </summary>
public class EventAssetManager : AssetBundleManagerBase<EventAssetManager>
{
    private const string SPINE_EFFECT_PATH = "SpineEffect/";
    private const string PARTICLE_PATH = "Particle/";
    private const string VIDEO_PATH = "Video/";

    public void LoadSpineEffect(string id, SkeletonGraphic target = null, bool isCache = false, UnityAction onLoaded = null)
    {
        LoadSkeleton(SPINE_EFFECT_PATH, id, target, isCache, onLoaded);
    }

    /// <summary>
    /// The effect prefab is placed as a child of target.
    /// </summary>
    public void LoadParticleEffect(string id, GameObject target, bool isCache, UnityAction onLoaded)
    {
        System.Action<Object> apply = Fill(target, (t, obj) =>
        {
            GameObject prefab = obj as GameObject;
            if (prefab != null)
            {
                GameObject effect = Instantiate(prefab, t.transform, false);
                effect.name = prefab.name;
            }
        });
        Load(PARTICLE_PATH + id + ".prefab", typeof(GameObject), apply, isCache, onLoaded, target != null);
    }

    /// <summary>
    /// The video file is fetched into the cache and the player is pointed at it there.
    /// </summary>
    public void LoadVideo(string id, VideoPlayer target)
    {
        string path = VIDEO_PATH + id + ".mp4";
        UnityAction onFetched = () =>
        {
            if (target != null)
            {
                target.url = AlmeFen.Manager.AssetPath + path;
            }
        };
        Load(path, null, null, false, onFetched, target != null, true);
    }
}
