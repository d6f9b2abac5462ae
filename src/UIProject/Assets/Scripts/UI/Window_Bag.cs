/*
 * Runs the inventory bar. It hands out BagItem slots from a pool, tracks at most one selected item
 * and drags a floating copy of an item's icon under the pointer. It also opens or closes the
 * level's pop-up for BagPop items through LevelManager. Slots come from m_FreeItems or a new
 * prefab instance. Floating icons are pooled in m_Floating and return there when a drag ends or a
 * fly-in tween finishes. Clearing the selection empties m_BagText, and selecting an item shows
 * that item's localized name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Window_Bag : WindowBase
{
    public RectTransform m_RootTrans;
    public RectTransform m_ContentTrans;
    public GameObject m_BagItemPrefab;
    private Image m_DragFloating;
    public Text m_BagText;
    public BagItem m_SelectedItem { get; private set; }
    public bool m_IsDraged { get; private set; }

    internal Tweener m_BagTweener;
    internal List<BagItem> m_BusyItems = new List<BagItem>();
    internal Stack<BagItem> m_FreeItems = new Stack<BagItem>();
    private Stack<Image> m_Floating = new Stack<Image>();
    public bool m_IsDragItemNow { get; private set; }

    public override void Init(WindowName Name)
    {
        base.Init(Name);
        // Lifts the bar by UIRoot's m_UpPos, so UIRoot.Init must already have run. The slide tween
        // then brings the bar in from y -800 over 1 second each time the window opens.
        m_RootTrans.anchoredPosition = new Vector2(m_RootTrans.anchoredPosition.x, m_RootTrans.anchoredPosition.y + UIRoot.Instance.m_UpPos);
        m_BagTweener = m_RootTrans.DOAnchorPosY(-800, 1f).From().SetAutoKill(false).Pause();
    }

    public override void OnOpen()
    {
        base.OnOpen();
        ClearBag();
        m_BagTweener.Restart();
        m_BagText.text = string.Empty;
    }

    void Update()
    {
        // Releasing the button anywhere ends a drag. While dragging, the floating icon follows the
        // pointer every frame, offset by (-30, 30) in anchored units.
        if (Input.GetMouseButtonUp(0))
        {
            m_IsDraged = false;
            if (m_IsDragItemNow)
            {
                DragEnd();
            }
        }
        if (m_IsDragItemNow)
        {
            m_DragFloating.rectTransform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_DragFloating.rectTransform.anchoredPosition += new Vector2(-30, 30);
        }
    }

    /// <summary>
    /// A new drag first ends any drag still running and deselects the old item. The dragged slot is
    /// hidden while its floating copy is shown.
    /// </summary>
    public void DragStart(BagItem item)
    {
        m_IsDraged = true;
        if (m_IsDragItemNow)
        {
            DragEnd();
        }
        if (m_SelectedItem != null)
        {
            m_SelectedItem.UnSelect();
        }
        m_SelectedItem = item;
        item.gameObject.SetActive(false);
        m_DragFloating = AddFloating(item.m_Info);
        m_IsDragItemNow = true;
        m_BagText.text = LanguageManager.Instance.GetLanguage(m_SelectedItem.m_Info.m_ItemName);
    }

    /// <summary>
    /// Needs the m_SelectedItem and m_DragFloating that DragStart set. The slot reappears selected
    /// and the floating image goes back to the pool.
    /// </summary>
    public void DragEnd()
    {
        UIRoot.Instance.ShowClickEffect();
        m_SelectedItem.gameObject.SetActive(true);
        m_SelectedItem.Select();
        m_DragFloating.enabled = false;
        m_Floating.Push(m_DragFloating);
        m_DragFloating = null;
        m_IsDragItemNow = false;
    }

    /// <summary>
    /// Three cases. With nothing selected, Item becomes selected. Clicking the selected item again
    /// deselects it and, for a BagPop item, closes the pop-up now. Clicking another item moves the
    /// selection. In the first and last cases a BagPop item also opens its pop-up.
    /// </summary>
    public void SelectItem(BagItem Item)
    {
        ItemInfo info = Item.m_Info;
        if (m_SelectedItem == null)
        {
            if (info.m_ItemType == ItemType.BagPop)
            {
                OpenBagPop(Item.m_Info);
            }
        }
        else
        {
            m_SelectedItem.UnSelect();

            if (m_SelectedItem == Item)
            {
                if (m_SelectedItem.m_Info.m_ItemType == ItemType.BagPop)
                {
                    LevelManager.Instance.ClosePopNow();
                }
                m_SelectedItem = null;
                m_BagText.text = string.Empty;
                return;
            }
            else if (info.m_ItemType == ItemType.BagPop)
            {
                OpenBagPop(info);
            }
        }
        m_SelectedItem = Item;
        m_SelectedItem.Select();
        m_BagText.text = LanguageManager.Instance.GetLanguage(m_SelectedItem.m_Info.m_ItemName);
    }

    /// <summary>
    /// Takes a slot and fills it from the Items data row named itemName. It then either flies the
    /// icon in from the pointer or shows it at once.
    /// </summary>
    public BagItem GetItem(string itemName, bool isFloat = true)
    {
        BagItem item = AddBagItem();
        item.Refresh(new ItemInfo(GameDataManager.GetData(DataFile.Items, itemName)));
        if (isFloat)
        {
            Floating(item);
        }
        else
        {
            item.m_Icon.enabled = true;
        }
        return item;
    }

    /// <summary>
    /// Requires a selected item. With Destroy false, the item stays in the bag and is only
    /// deselected.
    /// </summary>
    public void UseItem(bool Destroy = true)
    {
        if (m_IsDragItemNow)
        {
            DragEnd();
        }
        m_SelectedItem.UnSelect();
        if (Destroy)
        {
            m_SelectedItem.Clear();
        }

        m_SelectedItem = null;
        m_BagText.text = string.Empty;
    }

    public void UnSelectItem(string itemName)
    {
        if (m_SelectedItem != null && m_SelectedItem.m_Info.m_ItemName.Equals(itemName))
        {
            m_SelectedItem.UnSelect();
            m_SelectedItem = null;
            m_BagText.text = string.Empty;
        }
    }

    public bool HasItem(string itemName)
    {
        BagItem bi = m_BusyItems.Find((bagItem) => { return bagItem.m_Info.m_ItemName.Equals(itemName); });
        if (bi == null)
        {
            return false;
        }
        return true;
    }

    public bool IsSelect(string ItemName)
    {
        if (m_SelectedItem != null && m_SelectedItem.m_Info.m_ItemName.Equals(ItemName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes only the first slot with that name. If that slot is the selected one, any drag is
    /// ended and the selection is cleared before the slot is cleared.
    /// </summary>
    public void DeleteItem(string ItemName)
    {
        BagItem item = m_BusyItems.Find(bagItem => bagItem.m_Info.m_ItemName.Equals(ItemName));
        if (item != null)
        {
            if (m_SelectedItem == item)
            {
                if (m_IsDragItemNow)
                {
                    DragEnd();
                }
                item.UnSelect();
                m_SelectedItem = null;
                m_BagText.text = string.Empty;
            }
            item.Clear();
        }
    }

    public void ClearBag()
    {
        if (m_SelectedItem != null)
        {
            m_SelectedItem.UnSelect();
        }

        // Each Clear must take the slot out of m_BusyItems, or this loop never ends.
        while (m_BusyItems.Count > 0)
        {
            m_BusyItems[0].Clear();
        }

        m_SelectedItem = null;
        m_BagText.text = string.Empty;
    }

    private BagItem AddBagItem()
    {
        BagItem item;
        // A reused slot moves to the end of the content so it shows last. A new slot is parented
        // under m_ContentTrans once, when it is created.
        if (m_FreeItems.Count > 0)
        {
            item = m_FreeItems.Pop();
            item.GetComponent<RectTransform>().SetAsLastSibling();
        }
        else
        {
            item = Instantiate(m_BagItemPrefab).GetComponent<BagItem>();
            item.Init(this);
            item.GetComponent<RectTransform>().SetParent(m_ContentTrans, false);
        }
        return item;
    }

    private Image AddFloating(ItemInfo info)
    {
        Image img;
        if (m_Floating.Count > 0)
        {
            img = m_Floating.Pop();
        }
        else
        {
            // New floating images are 100x100, keep the sprite's aspect and ignore raycasts, so
            // they never block clicks on the UI below.
            img = new GameObject("Floating", new System.Type[] { typeof(Image) }).GetComponent<Image>();
            img.preserveAspect = true;
            img.raycastTarget = false;
            img.rectTransform.sizeDelta = new Vector2(100, 100);
            img.transform.SetParent(transform, false);
        }
        img.sprite = info.m_Sprite;
        img.enabled = true;
        return img;
    }

    private void Floating(BagItem bagItem)
    {
        bagItem.m_Icon.enabled = false;
        Image floating = AddFloating(bagItem.m_Info);
        floating.rectTransform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The slot's position is read one frame later. The icon flies there in 0.5 seconds, then
        // the slot shows its own icon and the floating image returns to the pool.
        CoroutineManager.Instance.DelayFrame(() =>
        {
            floating.rectTransform.DOMove(bagItem.transform.position, 0.5f).OnComplete(() =>
            {
                bagItem.m_Icon.enabled = true;
                floating.enabled = false;
                m_Floating.Push(floating);
            });
        });
    }

    private void OpenBagPop(ItemInfo info)
    {
        LevelManager.Instance.OpenBagPop(info.m_ItemName);
    }

    /// <summary>
    /// Clears the selection only when the closed pop-up belongs to the selected item.
    /// </summary>
    public void CloseBagPop(string ItemName)
    {
        if (m_SelectedItem != null && ItemName.Equals(m_SelectedItem.m_Info.m_ItemName))
        {
            m_SelectedItem.UnSelect();
            m_SelectedItem = null;
            m_BagText.text = string.Empty;
        }
    }
}
