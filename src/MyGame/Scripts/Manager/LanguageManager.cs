/*
 * Loads localized text for one language and serves it by ID, as a lazily created singleton. Init
 * picks a language column from the device language, and InitLanguage reads the GameData_Language
 * JSON from the gamedatas bundle into a dictionary keyed by each row's first column. Lookups take
 * a string ID or a LanguageID, whose numeric value is used as the key, so value 5 looks up "5".
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager
{
    private static LanguageManager m_Instance;
    //语言配置缓存
    private Dictionary<string, string> m_LanguageDic = new Dictionary<string, string>();
    //当前语言
    public int m_LanguageNow { get; private set; }

    public static LanguageManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LanguageManager();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
        InitLanguage(GetNowLanguage());
    }

    #region 语言区
    private void InitLanguage(int language)
    {
        //清空缓存
        m_LanguageDic.Clear();
        TextAsset languages = AssetBundleManager.Instance.LoadAsset<TextAsset>(AssetBundleNames.gamedatas, "GameData_Language");
        GameDatas gameDatas = JsonUtility.FromJson<GameDatas>(languages.text);
        //缓存部分
        for (int i = 0; i < gameDatas.Datas.Length; i++)
        {
            // Data[0] is the key and Data[language] is the text, so the LanguageType values must
            // match the column order; for example, value 2 reads the third column. Add throws on a
            // duplicate key.
            m_LanguageDic.Add(gameDatas.Datas[i].Data[0], gameDatas.Datas[i].Data[language]);
        }
        m_LanguageNow = language;
    }

    //获取语言
    public string GetLanguage(string languageID)
    {
        string result = string.Empty;
        // On a miss, TryGetValue sets result to null, overwriting string.Empty, so the caller
        // receives null after the error is logged.
        if (!m_LanguageDic.TryGetValue(languageID, out result))
        {
            Debug.LogError(string.Format("ID = {0} Language Not Found", languageID));
        }
        return result;
    }

    public string GetLanguage(LanguageID languageID)
    {
        return GetLanguage(((int)languageID).ToString());
    }

    public bool ContainsKey(string languageID)
    {
        return m_LanguageDic.ContainsKey(languageID);
    }

    public int GetNowLanguage()
    {
        switch (Application.systemLanguage)
        {
            // All three Chinese variants map to Simplified Chinese, and any unlisted language
            // falls back to English.
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                return (int)LanguageType.ChineseSimplified;
            case SystemLanguage.English:
                return (int)LanguageType.English;
            case SystemLanguage.Korean:
                return (int)LanguageType.Korean;
            case SystemLanguage.Japanese:
                return (int)LanguageType.Japanese;
            default:
                return (int)LanguageType.English; ;
        }
    }
    #endregion
}
