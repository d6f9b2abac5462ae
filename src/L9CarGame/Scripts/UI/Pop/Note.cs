/*
 * A bag popup that fills each text with the localized string whose ID sits at the same index.
 */
using UnityEngine;
using UnityEngine.UI;
public class Note : BagPopBase
{
    public Text[] m_LnaguageTexts;
    public string[] m_LanguageTextID;
    public override void Init()
    {
        base.Init();
        // m_LanguageTextID must be at least as long as m_LnaguageTexts.
        for (int i = 0; i < m_LnaguageTexts.Length; i++)
        {
            m_LnaguageTexts[i].text = LanguageManager.Instance.GetLanguage(m_LanguageTextID[i]);
        }
    }
}
