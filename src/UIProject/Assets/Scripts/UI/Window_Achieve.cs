/*
 * Achievement popup: OpenAchieve fills the icon and the localized title from the achievement name.
 * OnOpen freezes Time.timeScale only while a game is running, and OnClose always sets it back to
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Achieve : WindowBase
{
    public Image m_Icon;
    public Text m_Text;

    public override void OnOpen()
    {
        base.OnOpen();
        if (WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_GameNow)
        {
            Time.timeScale = 0;
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        Time.timeScale = 1;
    }

    public void OpenAchieve(string achieveName)
    {
        m_Icon.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, achieveName);
        m_Text.text = LanguageManager.Instance.GetLanguage(LanguageID.TxtAchieve) + LanguageManager.Instance.GetLanguage(achieveName);
    }
}
