/*
 * Runs in-app purchases as a lazily created singleton that receives the Unity IAP store callbacks.
 * Init registers every ProductName member as a non-consumable product and starts initialization;
 * OnInitialized stores the controller and extensions and marks the manager ready. BuyProduct,
 * GetProdectPrice and RestoreTransaction each start Init and return early while the manager is not
 * ready, so the caller must try again. Purchases and restores share a loading overlay and a
 * 20-second timeout coroutine keyed by KeyCoPurchase; success, failure and timeout each hide the
 * overlay and remove the coroutine. A completed purchase saves its flag to the global save file
 * and sets the matching GameManager flag.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : IStoreListener
{
    private static IAPManager m_Instance;
    private IStoreController m_Controller;
    private IExtensionProvider m_Extensions;
    private bool m_Inited;


    public static IAPManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new IAPManager();
            }
            return m_Instance;
        }
    }

    #region 购买事件
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        //构建购买产品
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // The enum member names themselves are used as the store product IDs.
        string[] productNames = Enum.GetNames(typeof(ProductName));
        for (int i = 0; i < productNames.Length; i++)
        {
            builder.AddProduct(productNames[i], ProductType.NonConsumable);
        }
        //开始初始化
        UnityPurchasing.Initialize(this, builder);
    }
    /// <summary>
    /// 初始化成功
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        m_Extensions = extensions;
        m_Inited = true;

        // If the store window opened before initialization finished, it showed "Loading" prices;
        // refreshing it replaces them with real ones.
        var win_Store = WindowManager.Instance.GetWindow<Window_Store>(WindowName.Window_Store);
        if (win_Store != null)
        {
            win_Store.RefreshPrice();
        }
    }

    /// <summary>
    /// 初始化失败
    /// </summary>
    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The flag stays false, so the next store call runs Init again.
        m_Inited = false;
    }

    /// <summary>
    /// 购买成功
    /// </summary>
    /// <param name="e"></param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Returning Complete tells Unity IAP the transaction is finished, so it is not delivered
        // again.
        ProcessPurchase(e.purchasedProduct.definition.id);
        //隐藏加载框
        UIRoot.Instance.HideLoading();
        //关闭购买消息检测
        CoroutineManager.Instance.Remove(AppConst.KeyCoPurchase);
        UIRoot.Instance.ShowFloat(LanguageManager.Instance.GetLanguage(LanguageID.TxtPurchaseSuccess));
        return PurchaseProcessingResult.Complete;
    }

    private void ProcessPurchase(string productID)
    {
        // A product ID matching neither branch changes nothing, but the success message is still
        // shown.
        if (productID.Equals(ProductName.dontlate_getanswer.ToString()))
        {
            // bool.ToString writes "True", which the ToBool extension reads back as true.
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGetAnswer, true.ToString());
            //获取解锁说明
            GameManager.m_GetAnswer = true;
        }
        else if (productID.Equals(ProductName.dontlate_removead.ToString()))
        {
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyRemoveAD, true.ToString());
            GameManager.m_RemoveAd = true;
        }
    }

    /// <summary>
    /// 购买失败
    /// </summary>
    /// <param name="i"></param>
    /// <param name="p"></param>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // The failure reason is ignored, and the same path as the timeout is taken.
        PurchaseFailed();
    }

    #endregion
    #region 库存接口
    public void BuyProduct(string productID)
    {
        // While the manager is not ready, the request is dropped after Init is started.
        if (!m_Inited)
        {
            Init();
            return;
        }
        //显示加载框
        UIRoot.Instance.ShowLoading();
        //如果20秒消息没有反馈,就关闭Loading和购买逻辑
        CoroutineManager.Instance.DelayTime(20F, () => { PurchaseFailed(); }, AppConst.KeyCoPurchase);
        // If no callback arrives within 20 seconds, PurchaseFailed runs; ProcessPurchase and
        // OnPurchaseFailed remove that timer by its key.
        m_Controller.InitiatePurchase(productID);
    }

    public string GetProdectPrice(string productID)
    {
        if (!m_Inited)
        {
            Init();
            return "Loading";
        }
        // Searches linearly by ID; an unknown ID also yields "Loading".
        Product[] all = m_Controller.products.all;
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].definition.id.Equals(productID))
            {
                return all[i].metadata.localizedPriceString;
            }
        }
        return "Loading";
    }

    /// <summary>
    /// 回复购买,只对苹果平台有效
    /// </summary>
    public void RestoreTransaction()
    {
        if (!m_Inited)
        {
            Init();
            return;
        }
        //显示加载框
        UIRoot.Instance.ShowLoading();
        //如果20秒消息没有反馈,就关闭Loading和购买逻辑
        CoroutineManager.Instance.DelayTime(20F, () => { PurchaseFailed(); }, AppConst.KeyCoPurchase);
        //进行购买恢复
        m_Extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            //隐藏加载框
            UIRoot.Instance.HideLoading();
            //关闭购买消息检测
            CoroutineManager.Instance.Remove(AppConst.KeyCoPurchase);
            if (result)
            {
                UIRoot.Instance.ShowFloat(LanguageManager.Instance.GetLanguage(LanguageID.TxtRestoreSuccess));
            }
            else
            {
                UIRoot.Instance.ShowFloat(LanguageManager.Instance.GetLanguage(LanguageID.TxtRestoreFailed));
            }
        });
    }

    /// <summary>
    /// Shared by real failures and the timeout; removing the keyed coroutine stops the timeout from
    /// firing again after a failure has already been reported.
    /// </summary>
    private void PurchaseFailed()
    {
        //隐藏加载框
        UIRoot.Instance.HideLoading();
        //关闭购买消息检测
        CoroutineManager.Instance.Remove(AppConst.KeyCoPurchase);
        UIRoot.Instance.ShowFloat(LanguageManager.Instance.GetLanguage(LanguageID.TxtPurchaseFailed));
    }
    #endregion
}
