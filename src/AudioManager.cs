/*
 * Plays background music, event music, sound effects and voice lines through AudioSource
 * components that it adds to its own persistent GameObject when first needed. Each category keeps
 * its own list: BGM, event BGM and voice each reuse the single source at index 0, while effects
 * use a pool that recycles idle sources and grows when all are busy. Clips are loaded into the
 * chosen source by the asset bundle manager, whose completion callback starts AudioCheck to play
 * the clip once its data is ready. On/off settings are stored as obscured preferences and applied
 * as volume 1 or 0. DOTween sequences perform half-second fades, and event music pauses the main
 * BGM and resumes it when the event music fades out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class AudioManager : ElneRo.MonoBehaviourSingleton<AudioManager>
{
    #region Member Variable
    /// <summary>
    /// Effect pool; it grows by one source whenever every existing source is playing, and it is
    /// never shrunk.
    /// </summary>
    List<AudioSource> m_EffectList = new List<AudioSource>();
    List<AudioSource> m_BGMList = new List<AudioSource>();
    List<AudioSource> m_VoiceList = new List<AudioSource>();
    List<AudioSource> m_EventBGMList = new List<AudioSource>();

    /// <summary>
    /// Preference keys: "BGM" governs both main and event music, while "Effect" governs both
    /// effects and voice.
    /// </summary>
    readonly string BGM = "BGM";
    readonly string EFFECT = "Effect";
    #endregion

    #region Public Function
    //BGM이 켜져있는지
    public bool IsBGMOn
    {
        // Defaults to true when the key was never saved, so sound starts enabled.
        get { return ObscuredPrefs.GetBool(BGM, true); }
    }

    //Effect Sound가 켜져있는지
    public bool IsEffectOn
    {
        get { return ObscuredPrefs.GetBool(EFFECT, true); }
    }

    //배경음 켜기
    public void EnableBGM(bool isOn)
    {
        ObscuredPrefs.SetBool(BGM, isOn);
        // Applies the setting at once to existing main BGM sources only, since the event source is
        // in a separate list; later playback reads the preference again when it sets volume.
        foreach (var source in m_BGMList)
        {
            source.volume = isOn ? 1 : 0;
        }
    }

    //이펙트 켜기
    public void EnableEffect(bool isOn)
    {
        ObscuredPrefs.SetBool(EFFECT, isOn);

        foreach (var source in m_EffectList)
        {
            source.volume = isOn ? 1 : 0;
        }

        // Voice has no separate setting and follows the effect setting.
        foreach (var source in m_VoiceList)
        {
            source.volume = isOn ? 1 : 0;
        }
    }

    //효과음 재생
    public void PlayEffect(string id)
    {
        // Returns an idle pooled source, whose old clip has already been unloaded, or a newly
        // added one.
        var tempSource = GetAudioSource(m_EffectList);
        tempSource.volume = ObscuredPrefs.GetBool(EFFECT, true) ? 1 : 0;
        
        // An exception thrown by the load call is only logged, so the effect is silently skipped.
        try
        {
            ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSound(id, tempSource, false, () => 
            {
                // Looping is set inside the callback, after loading, and playback then waits in
                // AudioCheck until the data is loaded.
                tempSource.loop = false;
                StartCoroutine(AudioCheck(tempSource));
            });
        }
        catch
        {
            Debug.Log("Released Resources before using");
        }
       
    }

    //음성 재생
    public void PlayVoice(string id)
    {
        var tempSource = GetVoiceAudioSource();
        // Killing tweens targeted at this source cancels a pending StopVoice fade, so its callback
        // cannot stop or clear the new clip. Volume is reset below because that fade may have
        // lowered it.
        DOTween.Kill(tempSource);
        // Only one voice plays at a time; a voice already playing is cut off and its audio data
        // unloaded.
        if (tempSource.isPlaying)
        {
            tempSource.Stop();
            tempSource.clip.UnloadAudioData();
            tempSource.clip = null;
        }


        tempSource.volume = ObscuredPrefs.GetBool(EFFECT, true) ? 1 : 0;

        try
        {
            ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadVoice(id, tempSource, false, () =>
            {
                tempSource.loop = false;
                StartCoroutine(AudioCheck(tempSource));
            });
        }
        catch
        {
            Debug.Log("Released Resources before using");
        }
    }

    public void StopVoice()
    {
        var tempSource = GetVoiceAudioSource();
        if(tempSource.isPlaying)
        {
            var sequence = DOTween.Sequence();

            // SetTarget ties the fade to the voice source so that PlayVoice can cancel it. Volume
            // falls to 0 over 0.5 seconds, then the clip is stopped and unloaded.
            sequence.SetTarget(tempSource).Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, 0f, 0.5f))
                .AppendCallback(() =>
                {
                    tempSource.Stop();
                    tempSource.clip.UnloadAudioData();
                    tempSource.clip = null;
                });
        }
    }

    //배경음 재생
    public void PlayBGM(string id, bool isLoop)
    {
        var tempSource = GetBGMAudioSource();
        // Requesting the clip that is already playing does nothing, so it does not restart;
        // otherwise the new clip replaces it at full or zero volume without a fade.
        if (tempSource.isPlaying && tempSource.clip.name == id)
        {
            return;
        }
        tempSource.volume = ObscuredPrefs.GetBool(BGM, true) ? 1 : 0;

        ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, tempSource, false, () =>
        {
            tempSource.loop = isLoop;
            StartCoroutine(AudioCheck(tempSource));
        });
    }

    //배경음 페이드 인
    void PlayBGMFadeIn(string id, bool isLoop, bool lowerVolume = false)
    {
        var tempSource = GetBGMAudioSource();
        tempSource.volume = 0;

        // Example: with BGM on and lowerVolume true the target is 0.75; with BGM off it is 0
        // whatever lowerVolume says.
        var targetVolume = ObscuredPrefs.GetBool(BGM, true) ? (lowerVolume ? 0.75f : 1) : 0;

        ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, tempSource, false, () =>
        {
            tempSource.loop = isLoop;
            StartCoroutine(AudioCheck(tempSource));

            // The fade from 0 begins only once loading has finished, so silence is heard while the
            // load is in progress.
            var sequence = DOTween.Sequence();

            sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, targetVolume, 0.5f));
        });
    }

    /// <summary>
    /// Plays the given clip right away, with no asset bundle load and no AudioCheck wait, fading
    /// from 0 to the target over 0.5 seconds.
    /// </summary>
    public void PlayBGMFadeIn(AudioClip clip, bool isLoop = true, bool lowerVolume = false)
    {
        var tempSource = GetBGMAudioSource();
        tempSource.clip = clip;
        tempSource.volume = 0;
        tempSource.loop = isLoop;

        var targetVolume = ObscuredPrefs.GetBool(BGM, true) ? (lowerVolume ? 0.75f : 1) : 0;
        tempSource.Play();

        var sequence = DOTween.Sequence();

        sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, targetVolume, 0.5f));
    }

    //배경음 바꾸기 (맵에서 맵이동할 때 사용)
    public void PlayBGMSmooth(string id, bool isLoop = true, bool lowerVolume = false)
    {
        var tempSource = GetBGMAudioSource();
        // A different clip that is still playing is faded out over 0.5 seconds before the new one
        // loads and fades in, so the switch takes about one second plus load time.
        if (tempSource.isPlaying)
        {
            if (tempSource.clip.name == id)
            {
                return;
            }
            
            var sequence = DOTween.Sequence();

            sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, 0, 0.5f))
                .AppendCallback(() =>
                {
                    tempSource.clip.UnloadAudioData();
                    tempSource.clip = null;

                    // Loading starts only after the fade-out completes and the old clip's data is
                    // released.
                    PlayBGMFadeIn(id, isLoop, lowerVolume);
                });
        }
        else
        {
            PlayBGMFadeIn(id, isLoop, lowerVolume);
        }
    }

    //배경음 재생 (이벤트 배경음)
    public void PlayEventBGM(string id, bool isLoop = true)
    {
        // Event music uses its own source, so the main BGM can be paused there and resumed from
        // the same position.
        var tempSource = GetEventAudioSource();

        if (tempSource.isPlaying && id == tempSource.clip.name)
        {
            return;
        }

        // The main BGM pauses at once, before the event clip has loaded.
        PauseBGM(true);
        tempSource.volume = 0;

        // Uses the BGM setting, with no lowered-volume option.
        var targetVolume = ObscuredPrefs.GetBool(BGM, true) ? 1 : 0;

        ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM(id, tempSource, false, () =>
        {
            tempSource.loop = isLoop;
            StartCoroutine(AudioCheck(tempSource));

            var sequence = DOTween.Sequence();

            sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, targetVolume, 0.5f));
        });
    }

    /// <summary>
    /// Pause keeps the playback position and UnPause resumes from it.
    /// </summary>
    public void PauseBGM(bool isPaused)
    {
        if(isPaused)
        {
            GetBGMAudioSource().Pause();
        }
        else
        {
            GetBGMAudioSource().UnPause();
        }
    }

    /// <summary>
    /// The optional action runs after the fade, the stop and the clip release; null is allowed.
    /// </summary>
    public void FadeOutBGM(UnityAction action = null)
    {
        var tempSource = GetBGMAudioSource();
        var sequence = DOTween.Sequence();

        sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, 0, 0.5f))
            .AppendCallback(() =>
            {
                tempSource.Stop();
                if (tempSource.clip != null)
                    tempSource.clip.UnloadAudioData();
                tempSource.clip = null;

                if (action != null)
                    action();
            });
    }

    //EventBGM Page off시 페이드 아웃
    public void FadeOutEventBGM()
    {
        var tempSource = GetEventAudioSource();
        // If no event music is playing, the main BGM is resumed at once without a fade.
        if (tempSource.isPlaying)
        {
            var sequence = DOTween.Sequence();

            sequence.Append(DOTween.To(() => tempSource.volume, x => tempSource.volume = x, 0, 0.5f))
                .AppendCallback(() =>
                {
                    tempSource.Stop();
                    tempSource.clip.UnloadAudioData();
                    tempSource.clip = null;

                    PauseBGM(false);
                });
        }
        else
        {
            PauseBGM(false);
        }
    }
    #endregion

    #region Private Function
    /// <summary>
    /// Creates the source on first use; every BGM call shares index 0.
    /// </summary>
    AudioSource GetBGMAudioSource()
    {
        if(m_BGMList.Count <= 0)
        {
            var tempBgm = gameObject.AddComponent<AudioSource>();
            tempBgm.playOnAwake = false;
            m_BGMList.Add(tempBgm);
        }
        return m_BGMList[0];
    }

    AudioSource GetEventAudioSource()
    {
        if (m_EventBGMList.Count <= 0)
        {
            var tempBgm = gameObject.AddComponent<AudioSource>();
            tempBgm.playOnAwake = false;
            m_EventBGMList.Add(tempBgm);
        }
        return m_EventBGMList[0];
    }

    AudioSource GetVoiceAudioSource()
    {
        if (m_VoiceList.Count <= 0)
        {
            var tempBgm = gameObject.AddComponent<AudioSource>();
            tempBgm.playOnAwake = false;
            m_VoiceList.Add(tempBgm);
        }
        return m_VoiceList[0];
    }

    /// <summary>
    /// Example: two effect sources both playing, so the loop finds none idle and a third is added
    /// and returned. With an empty list, one source is created and the loop returns it.
    /// </summary>
    AudioSource GetAudioSource(List<AudioSource> targetList)
    {
        if (targetList.Count <= 0)
        {
            var tempBgm = gameObject.AddComponent<AudioSource>();
            tempBgm.playOnAwake = false;
            targetList.Add(tempBgm);
        }

        for (int i = 0; i < targetList.Count; i++)
        {
            if (!targetList[i].isPlaying)
            {
                if(targetList[i].clip != null)
                {
                    targetList[i].clip.UnloadAudioData();
                    targetList[i].clip = null;
                }

                return targetList[i];
            }
        }

        var tempAudioSource = gameObject.AddComponent<AudioSource>();
        tempAudioSource.playOnAwake = false;
        targetList.Add(tempAudioSource);

        return tempAudioSource;
    }

    /// <summary>
    /// Plays at once when the data is loaded, waits each frame while it is loading, and only logs
    /// in any other load state.
    /// </summary>
    IEnumerator AudioCheck(AudioSource source)
    {
        //오디오가 로드된 상태면 실행
        if (source.clip.loadState == AudioDataLoadState.Loaded)
        {
            source.Play();
        }
        //로딩중인 상태면 로드 완료될때까지 대기
        else if(source.clip.loadState == AudioDataLoadState.Loading)
        {
            yield return new WaitUntil(() => (source.clip.loadState == AudioDataLoadState.Loaded));
            source.Play();
        }
        else
        {
            Debug.Log("Clip Error");
        }
    }
    #endregion

    protected override void OnAwake()
    {
        // Keeps this object and its sources alive across scene loads, so music continues through
        // scene changes.
        DontDestroyOnLoad(gameObject);
    }
}
