//窗口基类
public class WindowBase : GameBase
{
    //窗口层级,对应UIRoot.m_WindowPanels的下标
    public int m_Depth;

    /// <summary>
    /// 初始化,窗口创建后调用一次
    /// </summary>
    /// <param name="windowName"></param>
    public virtual void Init(WindowName windowName)
    {
    }
}
