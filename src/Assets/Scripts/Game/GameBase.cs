using UnityEngine;

//窗口、关卡、弹框的基类
public class GameBase : MonoBehaviour
{
    /// <summary>
    /// 打开,显示物体
    /// </summary>
    public virtual void OnOpen()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 关闭,隐藏物体
    /// </summary>
    public virtual void OnClose()
    {
        gameObject.SetActive(false);
    }
}
