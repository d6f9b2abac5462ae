/*
 * Message box with either one OK button or Yes and No buttons. Each Show method resets both
 * callbacks through OpenCWOk or OpenCWYesNo before setting its own, so callbacks never carry over
 * between uses. Both buttons close the window first, then run their callback if one is set, then
 * play the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_CW : WindowBase
{
    public Text m_CWContent;
    public GameObject m_BtnNoGo;
    private Action m_YesCallback;
    internal Action m_NoCallback;

    //YES NO按钮
    public void Btn_CWYes()
    {
        OnClose();
        if (m_YesCallback != null)
        {
            m_YesCallback();
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
    }

    //YES NO按钮
    public void Btn_CWNo()
    {
        OnClose();
        if (m_NoCallback != null)
        {
            m_NoCallback();
        }
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
    }

    private void OpenCWOk()
    {
        m_BtnNoGo.SetActive(false);
        m_YesCallback = m_NoCallback = null;
    }

    private void OpenCWYesNo()
    {
        m_BtnNoGo.SetActive(true);
        m_YesCallback = m_NoCallback = null;
    }

    public void ShowLackAD()
    {
        OpenCWOk();
        m_CWContent.text = LanguageManager.Instance.GetLanguage(LanguageID.TxtLackAD);
    }

    public void ShowLackNet()
    {
        OpenCWOk();
        m_CWContent.text = LanguageManager.Instance.GetLanguage(LanguageID.TxtLackNet);
    }

    public void ShowWatchAD(string keyName, Action yesCallback)
    {
        OpenCWYesNo();
        m_CWContent.text = LanguageManager.Instance.GetLanguage(LanguageID.TxtWatchAD);
        m_YesCallback = () =>
        {
            // The watched-ad flag is saved as soon as Yes is pressed, before the reward ad runs.
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchedAD, true.ToString());
            AdManager.Instance.ShowRewardAd(yesCallback);
        };
    }

    public void ShowAppraise(string keyName, Action yesCallback)
    {
        OpenCWYesNo();
        m_CWContent.text = LanguageManager.Instance.GetLanguage(LanguageID.TxtAppraise);
        m_YesCallback = () =>
        {
            // Pauses the game, saves the appraise flag and opens AppConst.LikeUrl. It then hands
            // yesCallback to DelayRealTime with a delay of 1.
            Time.timeScale = 0;
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyAppraise, true.ToString());
            float delayTime = 1f;
            Application.OpenURL(AppConst.LikeUrl);
            CoroutineManager.Instance.DelayRealTime(delayTime, yesCallback);
        };
    }
}
