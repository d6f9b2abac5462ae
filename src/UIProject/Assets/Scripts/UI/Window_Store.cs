/*
 * Fills in the store's prices each time the window opens, and hands the buy and restore buttons to
 * IAPManager after playing the click sound.
 */
using System;
using UnityEngine.UI;

//商店窗口
public class Window_Store : WindowBase
{
    //价格文本,顺序同ProductName
    public Text[] m_PriceTexts;

    public override void OnOpen()
    {
        base.OnOpen();
        RefreshPrice();
    }

    /// <summary>
    /// 刷新价格
    /// </summary>
    public void RefreshPrice()
    {
        string[] productNames = Enum.GetNames(typeof(ProductName));
        // Texts are matched to ProductName members by position, and the loop stops at the shorter
        // list: three texts with two products set only the first two.
        for (int i = 0; i < m_PriceTexts.Length && i < productNames.Length; i++)
        {
            m_PriceTexts[i].text = IAPManager.Instance.GetProdectPrice(productNames[i]);
        }
    }

    //购买按钮,参数为ProductName
    public void Btn_BuyProduct(string productID)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        IAPManager.Instance.BuyProduct(productID);
    }

    //恢复购买按钮
    public void Btn_Restore()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        IAPManager.Instance.RestoreTransaction();
    }
}
