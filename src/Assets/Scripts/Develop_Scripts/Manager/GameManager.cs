/*
 * Bootstraps the game. Awake records the singleton and starts loading every asset bundle, and a
 * coroutine waits until loading ends before running Init. Init builds the UI root, loads the data
 * tables and saved settings into static flags, and initializes the other managers in a fixed
 * order. It then opens the start window with background music and writes a fixed set of keys as
 * true to the global settings file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. AdManager and CoroutineManager add themselves to this object's GameObject, so
    /// neither can be used before Awake runs.
    /// </summary>
    public static GameManager Instance { get; private set; }
    /// <summary>
    /// These flags are read from the global settings file in Init; m_RemoveAd makes ShowInter skip
    /// interstitials.
    /// </summary>
    public static bool m_IsShake;
    public static bool m_SoundBGM;
    public static bool m_SoundEffect;
    public static bool m_RemoveAd;
    public static bool m_GetAnswer;
    public static bool m_TipNet;

    private void Awake()
    {
        Instance = this;

        // Lets the player keep updating while the app is not in focus.
        Application.runInBackground = true;
        AssetBundleManager.Instance.Init();
        var types = (int[])Enum.GetValues(typeof(AssetBundleNames));
        for (int i = 0; i < types.Length; i++)
        {
            AssetBundleManager.Instance.LoadAssetBundleAsync((AssetBundleNames)types[i]);
        }
        StartCoroutine(WaitForLoadAllAssetBundles());
    }
    private IEnumerator WaitForLoadAllAssetBundles()
    {
        // Polls once per frame until AssetBundleManager reports that loading is over.
        while (AssetBundleManager.Instance.IsLoadAseetBundle)
        {
            yield return 0;
        }
        Init();
    }

    public void Init()
    {
        var uiRoot = Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "UIRoot")).GetComponent<UIRoot>();
        uiRoot.Init();

        // Must run before the reads below, which use the settings file it caches.
        GameDataManager.Init();
        // When keys are missing, shake and both sound channels default to on, and ad removal and
        // the answer flag default to off.
        m_IsShake = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyShake, true.ToString()).ToBool();
        m_SoundBGM = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeySoundBGM, true.ToString()).ToBool();
        m_SoundEffect = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeySoundEffect, true.ToString()).ToBool();
        m_RemoveAd = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyRemoveAD, false.ToString()).ToBool();
        m_GetAnswer = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGetAnswer, false.ToString()).ToBool();
        LanguageManager.Instance.Init();
        LevelManager.Instance.Init();
        WindowManager.Instance.Init();
        SoundManager.Instance.Init();
        IAPManager.Instance.Init();
        // Runs after WindowManager and SoundManager are initialized; its pause handling uses both.
        AdManager.Instance.Init();
        WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start);
        SoundManager.Instance.PlayBGM(SoundName.bgm_main, 1f);
        var str = true.ToString();
        // Each key is saved as "True". Every SetSerializeData call rewrites the whole file, so
        // this loop saves it 15 times.
        string[] caches = new string[] { "L0H0", "L0H1", "L0H2", "L0H3", "L1H0", "L1H1", "L1H2", "L2H0", "L2H1", "L2H2", "L2H3", "L2H4", "L2H5", "L2H6", "L25H0" };
        for (int k = 0; k < caches.Length; k++)
        {
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, caches[k], str);
        }
    }
}
