//背包道具弹框的基类,关闭时取消道具的选中
public class BagPopBase : PopBase
{
    //弹框所属的道具
    public string m_ItemName;

    /// <summary>
    /// Runs when the pop closes. The bag window is looked up again on every close, after
    /// base.OnClose has hidden the pop.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).CloseBagPop(m_ItemName);
    }
}
