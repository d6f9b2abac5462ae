/*
 * Manages the current level and its popups through a single component that is added to the
 * GameManager object on first access. OpenLevel closes the current level, then creates the
 * requested one from its named prefab under UIRoot level panel 0 or reuses it from the cache, and
 * opens it. Bag popups are loaded by name and cached separately from the level's own m_Pops.
 * m_OpenedPops acts as a stack: opening moves a popup to the top, and ClosePopNow closes the top
 * one. The popup close trigger on Window_Start stays enabled while popups are open, so
 * Window_Start must already be open before any popup call.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    private static LevelManager m_Instance;
    public LevelBase m_LevelNow { get; private set; }
    //关卡容器
    private Dictionary<LevelName, LevelBase> m_LevelDic = new Dictionary<LevelName, LevelBase>();
    //弹框容器
    private Dictionary<string, BagPopBase> m_BagPopDic = new Dictionary<string, BagPopBase>();
    //已打开的弹框队列 
    private List<PopBase> m_OpenedPops = new List<PopBase>();

    public static LevelManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameManager.Instance.gameObject.AddComponent<LevelManager>();
            }
            return m_Instance;
        }
    }

    public void Init()
    {
    }

    #region 关卡模块
    /// <summary>
    /// 打开关卡
    /// </summary>
    /// <param name="levelName"></param>
    /// <returns></returns>
    public LevelBase OpenLevel(LevelName levelName, bool destroyNow = true)
    {
        //检测是否关闭关卡
        if (m_LevelNow != null)
        {
            // With destroyNow set, reopening the same level destroys the old instance and removes
            // it from the cache, so a fresh copy is loaded; without it, the same instance receives
            // OnClose and then OnOpen.
            CloseLevel(m_LevelNow,destroyNow);
        }
        LevelBase level;
        if (!m_LevelDic.TryGetValue(levelName, out level))
        {
            var levelRsc = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, levelName.ToString());
            GameObject go = Instantiate(levelRsc);
            level = go.GetComponent<LevelBase>();
            level.transform.SetParent(UIRoot.Instance.m_LevelPanel[0], false);
            // Init runs once per instance, before the level is cached and opened.
            level.Init(levelName);
            m_LevelDic.Add(levelName, level);
        }
        //缓存当前关卡
        m_LevelNow = level;
        //打开关卡
        level.OnOpen();
        return level;
    }
    /// <summary>
    /// 关闭关卡
    /// </summary>
    /// <param name="level"></param>
    public void CloseLevel(LevelBase level, bool destroyNow)
    {
        level.OnClose();
        if (destroyNow)
        {
            //销毁回合弹框
            for (int i = 0; i < level.m_Pops.Length; i++)
            {
                Destroy(level.m_Pops[i].gameObject);
            }
            //销毁关卡弹框
            foreach (var kv in m_BagPopDic)
            {
                Destroy(kv.Value.gameObject);
            }
            m_BagPopDic.Clear();
            m_OpenedPops.Clear();
            //销毁关卡
            m_LevelDic.Remove(level.m_LevelName);
            Destroy(level.gameObject);
        }
    }
    #endregion
    #region 弹框部分
    /// <summary>
    /// 打开弹框
    /// </summary>
    /// <param name="pop"></param>
    public void OpenPop(PopBase pop)
    {
        //缓存弹框,并检测
        m_OpenedPops.Remove(pop);
        m_OpenedPops.Add(pop);
        pop.OnOpen();
        //启用关闭触发器
        WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_PopCloseTrigger.enabled = true;
    }
    /// <summary>
    /// 打开关卡弹框
    /// </summary>
    /// <param name="bagPopName"></param>
    public void OpenBagPop(string bagPopName)
    {
        BagPopBase pop;
        if (!m_BagPopDic.TryGetValue(bagPopName, out pop))
        {
            var bagPopRsc = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, bagPopName);
            GameObject go = Instantiate(bagPopRsc);
            pop = go.GetComponent<BagPopBase>();
            //缓存弹框
            m_BagPopDic.Add(bagPopName, pop);
            //弹框初始化
            pop.Init();
            // The item name is set after Init, so Init cannot read it.
            pop.m_ItemName = bagPopName;
        }
        //缓存弹框,并检测
        m_OpenedPops.Remove(pop);
        m_OpenedPops.Add(pop);
        pop.OnOpen();
        //启用关闭触发器
        WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_PopCloseTrigger.enabled = true;
    }
    /// <summary>
    /// 关闭弹框
    /// </summary>
    public void ClosePopNow()
    {
        // Does nothing when no popup is open.
        if (m_OpenedPops.Count <= 0)
        {
            return;
        }
        //最后一个弹框关闭
        PopBase pop = m_OpenedPops[m_OpenedPops.Count - 1];
        pop.OnClose();
        //移除弹框
        m_OpenedPops.Remove(pop);
        if (m_OpenedPops.Count <= 0)
        {
            WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_PopCloseTrigger.enabled = false;
        }
    }
    /// <summary>
    /// 关闭所有弹框
    /// </summary>
    public void CloseAllPop()
    {
        // Popups are closed in the order they were opened, oldest first.
        for (int i = 0; i < m_OpenedPops.Count; i++)
        {
            m_OpenedPops[i].OnClose();
        }
        m_OpenedPops.Clear();
        WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_PopCloseTrigger.enabled = false;
    }
    /// <summary>
    /// 销毁弹窗
    /// </summary>
    /// <param name="bagPopName"></param>
    public void DestroyBagPop(string bagPopName)
    {
        BagPopBase pop;
        if (m_BagPopDic.TryGetValue(bagPopName, out pop))
        {
            // The popup leaves both the cache and the open stack, and is destroyed without
            // OnClose.
            m_BagPopDic.Remove(bagPopName);
            m_OpenedPops.Remove(pop);
            Destroy(pop.gameObject);
        }
    }
    #endregion
}
