/*
 * Represents one reusable bag slot and the item data behind it. Init binds the slot to its bag
 * window and caches the icon transform; Refresh fills and shows the slot and adds it to the
 * window's busy items, while Clear empties and hides it, removes it from the busy items and pushes
 * it onto the window's free stack. A click selects the slot through the window, and dragging a
 * Drag-type item starts the window's drag once. ItemInfo is built from a row of strings: the name,
 * a sprite name in the textures bundle, and a numeric item type.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BagItem : MonoBehaviour, IPointerClickHandler,IDragHandler
{
    public Image m_Icon;
    public ItemInfo m_Info { get; private set; }
    public Window_Bag m_WindowBag { get; private set; }
    private RectTransform m_IconTrans;

    public void Init(Window_Bag bag)
    {
        m_WindowBag = bag;
        m_IconTrans = m_Icon.rectTransform;
    }
    /// <summary>
    /// 赋予道具
    /// </summary>
    /// <param name="info"></param>
    public void Refresh(ItemInfo info)
    {
        m_Info = info;
        m_Icon.sprite = info.m_Sprite;
        gameObject.SetActive(true);
        // Refresh and Clear keep the slot in exactly one of the window's collections, busy or
        // free, which the window uses to reuse slots.
        m_WindowBag.m_BusyItems.Add(this);
    }

    /// <summary>
    /// 清空道具
    /// </summary>
    public void Clear()
    {
        m_Info = null;
        m_Icon.sprite = null;
        m_Icon.enabled = false;
        gameObject.SetActive(false);
        m_WindowBag.m_BusyItems.Remove(this);
        m_WindowBag.m_FreeItems.Push(this);
    }

    /// <summary>
    /// 被选择效果
    /// </summary>
    public void Select()
    {
        // Only the icon is scaled, to 1.75 times; UnSelect restores scale 1.
        m_IconTrans.localScale = new Vector3(1.75F, 1.75F, 1.75F);
    }
    /// <summary>
    /// 取消选择效果
    /// </summary>
    public void UnSelect()
    {
        m_IconTrans.localScale = Vector3.one;
    }
    /// <summary>
    /// 点击效果
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        //选择这个道具
        m_WindowBag.SelectItem(this);
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_Info.m_ItemType == ItemType.Drag)
        {
            // OnDrag fires on every pointer move, so the m_IsDraged check lets DragStart and the
            // sound run only once per drag.
            if (!m_WindowBag.m_IsDraged)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
                m_WindowBag.DragStart(this);
            }
        }
    }
}
[System.Serializable]
public class ItemInfo
{
    public string m_ItemName;
    public ItemType m_ItemType;
    public Sprite m_Sprite;

    public ItemInfo(string[] infos)
    {
        m_ItemName = infos[0];
        m_Sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(AssetBundleNames.textures, infos[1]);
        // A missing or non-numeric type parses as 0 through ToInt, giving the ItemType with value
        // 0.
        m_ItemType = (ItemType)infos[2].ToInt();
    }
}
