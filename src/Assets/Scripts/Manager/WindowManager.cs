/*
 * Opens, closes and looks up UI windows through a single component that is added to the
 * GameManager object on first access. On its first open, a window is created from the prefab named
 * after its WindowName in the prefabs bundle, parented under the UIRoot panel chosen by its depth,
 * cached and initialised. Every open, the first included, then calls OnOpen. Closing only calls
 * OnClose, and the instance stays cached for reuse, while GetWindow returns null for any window
 * that has never been opened.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : MonoBehaviour
{
    private static WindowManager m_Instance;
    private Dictionary<WindowName, WindowBase> m_WindowDic = new Dictionary<WindowName, WindowBase>();

    public static WindowManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameManager.Instance.gameObject.AddComponent<WindowManager>();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
    }

    #region 窗口模块
    /// <summary>
    /// 打开窗口
    /// </summary>
    /// <param name="widnowName"></param>
    public T OpenWindow<T>(WindowName widnowName) where T : WindowBase
    {
        WindowBase window;
        if (!m_WindowDic.TryGetValue(widnowName, out window))
        {
            var windowRsc = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, widnowName.ToString());
            GameObject go = Instantiate(windowRsc);
            window = go.GetComponent<WindowBase>();
            // The window's m_Depth indexes UIRoot's panels, so it must be a valid index; passing
            // false keeps the prefab's local layout instead of preserving its world position.
            window.transform.SetParent(UIRoot.Instance.m_WindowPanels[window.m_Depth], false);
            m_WindowDic.Add(widnowName, window);
            // Init runs once per window, after caching and parenting; OnOpen runs on every call.
            window.Init(widnowName);
        }
        window.OnOpen();
        // The cast throws InvalidCastException if T does not match the cached component's type.
        return (T)window;
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="windowName"></param>
    public void CloseWindow(WindowName windowName)
    {
        WindowBase window;
        if (!m_WindowDic.TryGetValue(windowName, out window))
        {
            return;
        }
        // The window is not destroyed and stays in the dictionary, so the next OpenWindow reuses
        // it without calling Init.
        window.OnClose();
    }
    /// <summary>
    /// 获取窗户
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="windowName"></param>
    /// <returns></returns>
    public T GetWindow<T>(WindowName windowName) where T : WindowBase
    {
        WindowBase window;
        if (!m_WindowDic.TryGetValue(windowName, out window))
        {
            // Callers that use the result directly, such as LevelManager with Window_Start, need
            // that window to have been opened first.
            return null;
        }
        return (T)window;
    }
    #endregion
}
