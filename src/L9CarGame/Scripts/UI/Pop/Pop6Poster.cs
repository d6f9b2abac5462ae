/*
 * A poster popup that localizes its texts and, while open, runs the game five times faster and
 * lets the start window change direction.
 */
using UnityEngine;
using UnityEngine.UI;
public class Pop6Poster : PopBase
{
    public Text[] m_LnaguageTexts;
    public string[] m_LanguageTextID;
    public override void   Init()
    {
        base.Init();
        for (int i = 0; i < m_LnaguageTexts.Length; i++)
        {
           
            m_LnaguageTexts[i].text = LanguageManager.Instance.GetLanguage(m_LanguageTextID[i]);
        }
    }
    public override void OnOpen()
    {
        base.OnOpen();
        // Time.timeScale is global, so all scaled time speeds up until OnClose sets it back to 1.
        Time.timeScale = 5f;
        WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_ChangeDirectionAble = true;
    }
    public override void OnClose()
    {
        base.OnClose();
        Time.timeScale = 1f;
        WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_ChangeDirectionAble = false;
    }
}
