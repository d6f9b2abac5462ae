/*
 * Keeps asset bundles loaded from StreamingAssets, one per AssetBundleNames value, and hands out
 * assets from them. LoadAssetBundleAsync starts one coroutine per bundle and counts it as loading
 * until that coroutine ends, so IsLoadAseetBundle stays true until every started load has
 * finished. LoadAsset and LoadAllAsset only see bundles whose load has completed; for any other
 * bundle they return null or an empty array. The single instance is added lazily as a component on
 * GameManager's object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
    private static AssetBundleManager m_Instance;
    //已加载的AssetBundle
    private Dictionary<AssetBundleNames, AssetBundle> m_AssetBundleDic = new Dictionary<AssetBundleNames, AssetBundle>();
    //正在加载的数量
    private int m_LoadingCount;

    public static AssetBundleManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameManager.Instance.gameObject.AddComponent<AssetBundleManager>();
            }
            return m_Instance;
        }
    }

    //是否有AssetBundle正在加载
    public bool IsLoadAseetBundle
    {
        get { return m_LoadingCount > 0; }
    }

    public void Init()
    {
        m_AssetBundleDic.Clear();
        m_LoadingCount = 0;
    }

    #region 加载模块
    /// <summary>
    /// 异步加载AssetBundle,路径为StreamingAssets/包名
    /// </summary>
    /// <param name="bundleName"></param>
    public void LoadAssetBundleAsync(AssetBundleNames bundleName)
    {
        // Only finished bundles are in the dictionary, so a second call made while the first load
        // is still running starts another load of the same bundle.
        if (m_AssetBundleDic.ContainsKey(bundleName))
        {
            return;
        }
        m_LoadingCount++;
        StartCoroutine(LoadAssetBundleCoroutine(bundleName));
    }

    private IEnumerator LoadAssetBundleCoroutine(AssetBundleNames bundleName)
    {
        var request = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/" + bundleName);
        yield return request;
        if (request.assetBundle != null)
        {
            m_AssetBundleDic[bundleName] = request.assetBundle;
        }
        else
        {
            Debug.LogError(string.Format("AssetBundle = {0} Load Failed", bundleName));
        }
        // This runs after both success and failure, so a bundle that fails to load does not keep
        // IsLoadAseetBundle true forever.
        m_LoadingCount--;
    }

    /// <summary>
    /// 加载资源,不存在时返回null
    /// </summary>
    public T LoadAsset<T>(AssetBundleNames bundleName, string assetName) where T : Object
    {
        AssetBundle bundle;
        if (!m_AssetBundleDic.TryGetValue(bundleName, out bundle))
        {
            return null;
        }
        return bundle.LoadAsset<T>(assetName);
    }

    /// <summary>
    /// 加载包内所有资源
    /// </summary>
    public T[] LoadAllAsset<T>(AssetBundleNames bundleName) where T : Object
    {
        AssetBundle bundle;
        if (!m_AssetBundleDic.TryGetValue(bundleName, out bundle))
        {
            return new T[0];
        }
        return bundle.LoadAllAssets<T>();
    }
    #endregion
}
