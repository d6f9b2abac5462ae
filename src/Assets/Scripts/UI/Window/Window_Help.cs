/*
 * Runs the help window for the current level, which offers a hint and an answer. On open it reads
 * the level from the start window. It shows the mask only when neither the global flag nor the
 * stored per-level "Hint" value unlocks the hint. It then either hides the result window's banner
 * or pauses time while a game runs, and closing reverses both. Both buttons follow one chain: free
 * with the global flag, reopen if already unlocked, otherwise go through a reward ad, an appraise
 * prompt once the stored watch count reaches 3, or a watch-ad prompt. The callbacks store the
 * unlock per level and open the tip window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Help : WindowBase
{
    /// <summary>
    /// Covers the hint button while this level's hint is locked. Only OnOpen and HintCallback
    /// change it.
    /// </summary>
    public Image m_Mask;

    /// <summary>
    /// Set on each open and used to build the per-level "Hint" and "Answer" keys.
    /// </summary>
    private int m_LevelNow;
    /// <summary>
    /// Cached on open so that OnClose brings the banner back only when the result window is still
    /// active.
    /// </summary>
    private Window_Result m_Result;

    public override void OnOpen()
    {
        base.OnOpen();

        m_LevelNow = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_LevelNow;

        // Either the global flag or a stored "Hint" value for this level hides the mask. With
        // neither, it stays shown.
        if (GameManager.m_GetAnswer)
        {
            m_Mask.enabled = false;
        }
        else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "Hint" + m_LevelNow, string.Empty).ToBool())
        {
            m_Mask.enabled = false;
        }
        else
        {
            m_Mask.enabled = true;
        }

        m_Result = WindowManager.Instance.GetWindow<Window_Result>(WindowName.Window_Result);
        // Over an active result window the banner is hidden and time keeps running. Only a running
        // game pauses, since timeScale 0 freezes scaled time until OnClose.
        if (m_Result != null && m_Result.gameObject.activeInHierarchy)
        {
            AdManager.Instance.HideBannerMed();
        }
        else if (WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_GameNow)
        {
            Time.timeScale = 0;
        }
    }

    public override void OnClose()
    {
        base.OnClose();

        // Resets timeScale to 1 on every close, even when OnOpen did not pause.
        Time.timeScale = 1;

        if (m_Result != null && m_Result.gameObject.activeInHierarchy)
        {
            AdManager.Instance.ShowBannerMed();
        }
    }

    public void HintCallback()
    {
        // Stores "True" under a key such as "Hint5", so later opens and clicks on level 5 skip the
        // ad path.
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, "Hint" + m_LevelNow, true.ToString());
        WindowManager.Instance.OpenWindow<Window_Tip>(WindowName.Window_Tip).OpenHint();
        m_Mask.enabled = false;
    }

    public void AnswerCallback()
    {
        // The answer has no mask to clear, unlike the hint.
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, "Answer" + m_LevelNow, true.ToString());
        WindowManager.Instance.OpenWindow<Window_Tip>(WindowName.Window_Tip).OpenAnswer();
    }

    public void Btn_GetHint()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);

        // Btn_GetAnswer repeats this chain with the "Answer" key and AnswerCallback.
        if (GameManager.m_GetAnswer)
        {
            HintCallback();
        }
        else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "Hint" + m_LevelNow, string.Empty).ToBool())
        {
            WindowManager.Instance.OpenWindow<Window_Tip>(WindowName.Window_Tip).OpenHint();
        }
        else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchedAD, string.Empty).ToBool())
        {
            if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyAppraise, string.Empty).ToBool())
            {
                AdManager.Instance.ShowRewardAd(HintCallback);
            }
            else
            {
                // The watch count is saved before the choice and is shared by hint and answer
                // clicks. For example, a stored 2 becomes 3, which reaches the threshold, so the
                // appraise prompt opens instead of the ad.
                int count = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchAdCount, string.Empty).ToInt() + 1;
                GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchAdCount, count.ToString());
                if (count >= 3)
                {
                    WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAppraise(string.Empty, HintCallback);
                }
                else
                {
                    AdManager.Instance.ShowRewardAd(HintCallback);
                }
            }
        }
        else
        {
            // With neither flag set, a prompt opens and is handed HintCallback.
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowWatchAD(string.Empty, HintCallback);
        }
    }

    public void Btn_GetAnswer()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);

        if (GameManager.m_GetAnswer)
        {
            AnswerCallback();
        }
        else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "Answer" + m_LevelNow, string.Empty).ToBool())
        {
            WindowManager.Instance.OpenWindow<Window_Tip>(WindowName.Window_Tip).OpenAnswer();
        }
        else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchedAD, string.Empty).ToBool())
        {
            if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyAppraise, string.Empty).ToBool())
            {
                AdManager.Instance.ShowRewardAd(AnswerCallback);
            }
            else
            {
                int count = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchAdCount, string.Empty).ToInt() + 1;
                GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchAdCount, count.ToString());
                if (count >= 3)
                {
                    WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAppraise(string.Empty, AnswerCallback);
                }
                else
                {
                    AdManager.Instance.ShowRewardAd(AnswerCallback);
                }
            }
        }
        else
        {
            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowWatchAD(string.Empty, AnswerCallback);
        }
    }
}
