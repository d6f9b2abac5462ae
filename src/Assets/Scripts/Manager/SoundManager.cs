/*
 * Plays background music and sound effects for the game from a single component that is added to
 * the GameManager object on first access. Init must run before any play call, because it creates
 * the listener and the two audio sources: a looping one for music and one for effects. Clips are
 * loaded by their SoundName from the sounds asset bundle the first time they are needed, then
 * cached so later calls skip the bundle. Effects go to the second source either as overlapping
 * one-shots or as a single assigned clip that may loop. Volumes are set from the GameManager sound
 * flags only during Init.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager m_Instance;
    public static SoundManager Instance
    {
        get
        {
            // The instance is created lazily by attaching the component to the GameManager object;
            // no existing SoundManager in the scene is searched for.
            if (m_Instance == null)
            {
                m_Instance = GameManager.Instance.gameObject.AddComponent<SoundManager>();
            }
            return m_Instance;
        }
    }

    //音频监听
    public AudioListener m_AudioListener;
    //背景音乐
    public AudioSource m_ASBGM;
    //音效
    public AudioSource m_ASEffect;
    //音频片段
    private Dictionary<SoundName, AudioClip> m_ACDic = new Dictionary<SoundName, AudioClip>();

    public void Init()
    {
        m_AudioListener = gameObject.AddComponent<AudioListener>();
        m_ASBGM = gameObject.AddComponent<AudioSource>();
        m_ASEffect = gameObject.AddComponent<AudioSource>();
        m_ASBGM.loop = true;
        m_ASEffect.playOnAwake = m_ASBGM.playOnAwake = false;
        // Each volume is either full or silent, based on flags that are read only here, so
        // changing those flags later has no effect until Init runs again.
        m_ASBGM.volume = GameManager.m_SoundBGM ? 1 : 0;
        m_ASEffect.volume = GameManager.m_SoundEffect ? 1 : 0;
    }

    #region 音效处理
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="soundName"></param>
    public void PlayBGM(SoundName soundName, float pitch = 1)
    {
        AudioClip clip;
        // On a cache miss the clip is loaded by the enum member's name and stored, so each sound
        // is fetched from the bundle once.
        if (!m_ACDic.TryGetValue(soundName, out clip))
        {
            clip = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, soundName.ToString());
            m_ACDic.Add(soundName, clip);
        }
        // Any running tween on the music source is killed without completing, and then the pitch
        // fades to the target over one second, so a new call replaces an earlier fade instead of
        // stacking with it; the fade also runs when the same clip keeps playing.
        m_ASBGM.DOKill(false);
        m_ASBGM.DOPitch(pitch, 1);
        //如果当前音效正在播放,那么直接替换音效即可
        if (m_ASBGM.isPlaying)
        {
            // Requesting the clip that is already playing returns early, so the music does not
            // restart from the beginning.
            if (m_ASBGM.clip == clip)
            {
                return;
            }
            else
            {
                m_ASBGM.clip = clip;
                m_ASBGM.Play();
            }
        }
        //没有播放
        else
        {
            m_ASBGM.clip = clip;
            m_ASBGM.Play();
        }
    }
    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="soundName"></param>
    /// 
    public void PlayEffect(SoundName soundName,float volumeScale = 1)
    {
        AudioClip clip;
        if (!m_ACDic.TryGetValue(soundName, out clip))
        {
            clip = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, soundName.ToString());
            m_ACDic.Add(soundName, clip);
        }
        // PlayOneShot layers the clip over whatever the source is playing; volumeScale multiplies
        // the source volume, so effects stay silent when Init set that volume to 0.
        m_ASEffect.PlayOneShot(clip, volumeScale);
    }
    public void PlayEffect(string soundName)
    {
        // Enum.Parse throws if the text does not match a SoundName member name exactly, including
        // case.
        SoundName name = (SoundName)System.Enum.Parse(typeof(SoundName), soundName);
        PlayEffect(name, 1);
    }
    /// <summary>
    /// 也是播放音效,掉屋顶的声音需要循环
    /// </summary>
    /// <param name="soundName"></param>
    /// <param name="loop"></param>
    public void PlayEffect(SoundName soundName, bool loop)
    {
        AudioClip clip;
        if (!m_ACDic.TryGetValue(soundName, out clip))
        {
            clip = AssetBundleManager.Instance.LoadAsset<AudioClip>(AssetBundleNames.sounds, soundName.ToString());
            m_ACDic.Add(soundName, clip);
        }
        // This overload shares the one-shot source: it replaces the assigned clip, and the loop
        // flag stays on the source until StopEffectLoop or a call with false.
        m_ASEffect.loop = loop;
        m_ASEffect.clip = clip;
        m_ASEffect.Play();
    }

    public void StopEffectLoop()
    {
        // Only the loop flag is cleared, so the current clip plays to its end and then stops,
        // whereas StopEffect cuts it off immediately.
        m_ASEffect.loop = false;
    }
    /// <summary>
    /// 停止音效
    /// </summary>
    public void StopEffect()
    {
        m_ASEffect.Stop();
    }
    /// <summary>
    /// 停止播放背景音乐
    /// </summary>
    public void StopBGM()
    {
        m_ASBGM.Stop();
    }
    /// <summary>
    /// 静音
    /// </summary>
    /// <param name="IsMute"></param>
    public void Mute(bool IsMute)
    {
        // Muting leaves volumes and playback untouched, so unmuting resumes at the volumes set in
        // Init.
        m_ASBGM.mute = m_ASEffect.mute = IsMute;
    }
    #endregion
}
