/*
 * Shows step-by-step hint pictures for the current level and gates each one behind a reward ad.
 * OnOpen picks the step count and the starting index. RefreshHint then either shows the hint and
 * opens the window, or closes it and sends the player through the ad or appraise prompts. Those
 * prompts' callback saves the hint's flag and calls RefreshHint again. The window only becomes
 * visible through the base.OnOpen at the end of RefreshHint.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Hint : WindowBase
{
    public Image m_HintPic;
    public Image[] m_NextPrevs;
    public Image m_WatchADSign;
    public Text m_HintText;
    private string m_LevelName;
    private int m_HintIndex = 0;
    private int m_HintMax;

    public override void OnOpen()
    {
        LevelBase level = LevelManager.Instance.m_LevelNow;
        if (level == null)
        {
            // With no level running, the next level's prefab is loaded only to read its step
            // count, and hints start at 0. For example, m_LevelNow 2 loads Level3 while the keys
            // use L2. If the prefab is missing, the window never opens.
            GameObject levelGo = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "Level" + (WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_LevelNow + 1));
            if (levelGo == null)
            {
                return;
            }
            level = levelGo.GetComponent<LevelBase>();
            m_HintIndex = 0;
        }
        else
        {
            m_HintIndex = level.m_StepNow;
        }
        m_HintMax = level.m_StepMax;
        m_LevelName = "L" + WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_LevelNow;
        RefreshHint();
    }

    /// <summary>
    /// Closing marks the guide as seen and always restores Time.timeScale to 1.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        Time.timeScale = 1;
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGuide, true.ToString());
    }

    public void GetHintCallback(string keyName)
    {
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, keyName, true.ToString());
        RefreshHint();
    }

    public void RefreshHint()
    {
        // Keys such as L2H0 name the hint's sprite, its text and its unlock flag. The global
        // get-answer flag unlocks every hint.
        string keyName = m_LevelName + "H" + m_HintIndex;
        if (!GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGetAnswer, string.Empty).ToBool() && !GameDataManager.GetSerializeData(AppConst.GameGlobalFile, keyName, string.Empty).ToBool())
        {
            // For a locked hint with the ad flag unset, the watch-ad prompt is shown. Once the
            // flag is set, a reward ad plays directly if appraise is hidden or already done;
            // otherwise the appraise prompt comes first.
            OnClose();
            if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyWatchedAD, string.Empty).ToBool())
            {
                if (AppConst.HideAppraise)
                {
                    AdManager.Instance.ShowRewardAd(() => { GetHintCallback(keyName); });
                }
                else
                {
                    if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyAppraise, string.Empty).ToBool())
                    {
                        AdManager.Instance.ShowRewardAd(() => { GetHintCallback(keyName); });
                    }
                    else
                    {
                        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowAppraise(keyName, () => { GetHintCallback(keyName); });
                    }
                }
            }
            else
            {
                WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowWatchAD(keyName, () => { GetHintCallback(keyName); });
            }
            return;
        }
        m_HintPic.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, keyName);
        m_HintText.text = LanguageManager.Instance.GetLanguage(keyName);
        // m_NextPrevs[1] is Prev and m_NextPrevs[0] is Next. For example, with m_HintMax 4, index
        // 3 hides Next.
        if (m_HintIndex <= 0)
        {
            //Prev不可用
            m_NextPrevs[1].enabled = false;
        }
        else
        {
            m_NextPrevs[1].enabled = true;
        }

        if (m_HintIndex >= m_HintMax - 1)
        {
            //Next不可用
            m_NextPrevs[0].enabled = m_WatchADSign.enabled = false;
        }
        else
        {
            m_NextPrevs[0].enabled = true;
            // The ad sign on Next shows only while the following hint is still locked.
            if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGetAnswer, string.Empty).ToBool())
            {
                m_WatchADSign.enabled = false;
            }
            else if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, (m_LevelName + "H" + (m_HintIndex + 1)), string.Empty).ToBool())
            {
                m_WatchADSign.enabled = false;
            }
            else
            {
                m_WatchADSign.enabled = true;
            }
        }

        if (WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_GameNow)
        {
            Time.timeScale = 0;
        }
        base.OnOpen();
    }

    /// <summary>
    /// index is added as a step, such as +1 or -1. The new index is kept even when that hint is
    /// locked and the window closes.
    /// </summary>
    public void Btn_NextPrev(int index)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        m_HintIndex += index;
        RefreshHint();
    }
}
