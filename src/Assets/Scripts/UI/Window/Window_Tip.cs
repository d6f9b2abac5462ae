/*
 * Shows a level's hint as localized text, or its answer as an image scaled to the content width.
 * Both methods read the level from the start window and reset the content position to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Tip : WindowBase
{
    public Image m_TipPic;
    public Text m_TipText;
    public RectTransform m_ContentTrans;

    public void OpenHint()
    {
        m_TipPic.gameObject.SetActive(false);
        m_TipText.gameObject.SetActive(true);

        // Hint texts are keyed by level plus 2000, so level 5 reads key "2005".
        int _index = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_LevelNow + 2000;
        m_TipText.text = LanguageManager.Instance.GetLanguage(_index.ToString());
        m_ContentTrans.anchoredPosition = Vector2.zero;
        // Fixed size for text mode. OpenAnswer keeps this width if it runs next.
        m_ContentTrans.sizeDelta = new Vector2(490, 790);
    }

    public void OpenAnswer()
    {
        m_TipPic.gameObject.SetActive(true);
        m_TipText.gameObject.SetActive(false);

        int _index = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_LevelNow;
        m_TipPic.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, "hint" + _index);
        // Fits the sprite width to the content width. A width of 490 and a 980x1200 texture give a
        // scale of 0.5, so the picture and the content both become 490x600.
        float _scale = m_ContentTrans.sizeDelta.x / m_TipPic.sprite.textureRect.width;
        m_TipPic.rectTransform.sizeDelta = new Vector2(m_ContentTrans.sizeDelta.x, m_TipPic.sprite.textureRect.height * _scale);
        m_ContentTrans.sizeDelta = new Vector2(m_ContentTrans.sizeDelta.x, m_TipPic.sprite.textureRect.height * _scale);
        m_ContentTrans.anchoredPosition = Vector2.zero;
    }
}
