/*
 * Serves as the shared base for a level, holding step progress, popups, the start and bag windows,
 * and the level's tween and coroutine cleanup. Init must run first: it sizes the step flags,
 * initialises every pop, opens the bag window and records how many tweens are already playing.
 * Operation turns "name_arg" strings into SendMessage calls on this object. Step and achievement
 * flags are stored through GameDataManager under keys built from the level number. Success and
 * Failed capture a share image before opening the result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelBase : GameBase
{
    public LevelName m_LevelName { get; private set; }
    public PopBase[] m_Pops;

    public float[] m_StopPosX;
    public int m_StepMax;

    /// <summary>
    /// Index of the first step not yet done. For flags [true, true, false] this is 2. When every
    /// step is done it returns the last index, and with m_StepMax of 0 it returns -1. The setter
    /// marks a step done and saves it, so level 4 step 1 writes key "L4H1"; it needs Init to have
    /// created m_Steps.
    /// </summary>
    public int m_StepNow
    {
        get
        {
            int i = 0;
            for (; i < m_Steps.Length; i++)
            {
                if (m_Steps[i] == false)
                {
                    return i;
                }
            }
            return i - 1;
        }
        set
        {
            m_Steps[value] = true;
            GameDataManager.SetSerializeData(AppConst.GameGlobalFile, "L" + (int) m_LevelName + "H" + value,
                true.ToString());
        }
    }

    public RectTransform m_GroundRoot;
    public RectTransform[] m_FGTrans;

    public CHMain m_CHMain;

    private bool[] m_Steps;

    protected Dictionary<string, bool> m_OperationDic;
    protected Window_Start m_WindowStart;

    protected Window_Bag m_WindowBag;

    private int m_TweenerIndex;

    public float m_LevelTime = 30;

    public virtual void Init(LevelName levelName)
    {
        // Count of tweens playing before this level starts, so OnClose kills only the ones after
        // this position.
        m_TweenerIndex = DOTween.PlayingTweens()?.Count ?? 0;
        m_Steps = new bool[m_StepMax];
        m_LevelName = levelName;
        for (int i = 0; i < m_Pops.Length; i++)
        {
            m_Pops[i].Init();
        }

        m_OperationDic = new Dictionary<string, bool>();
        m_WindowStart = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start);
        m_WindowBag = WindowManager.Instance.OpenWindow<Window_Bag>(WindowName.Window_Bag);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // The interstitial ad shows only once saved progress is at least 3 and this level is not
        // below it.
        var levelProgress =
            GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, String.Empty).ToInt();
        if (levelProgress < 3)
        {
            return;
        }

        if ((int) m_LevelName < levelProgress)
        {
            return;
        }

        AdManager.Instance.ShowInter();
    }

    public void Operation(string parameter)
    {
        if (string.IsNullOrEmpty(parameter))
        {
            return;
        }

        // "Open_2" calls the method Open with "2"; a name without "_" passes null, and anything
        // after a second "_" is dropped.
        var parts = parameter.Split('_');
        // Records each operation name only once, the first time it is used.
        if (!m_OperationDic.ContainsKey(parts[0]))
        {
            m_OperationDic.Add(parts[0], true);
        }

        SendMessage(parts[0], parts.Length >= 2 ? parts[1] : null);
    }

    public void GetAchieve(int index)
    {
        // Level 5, index 2 gives "L5A2"; an achievement already saved returns early, so the window
        // and sound fire only the first time.
        string achieveKey = "L" + ((int) m_LevelName) + "A" + index;
        bool isAchieved = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, achieveKey,
            String.Empty).ToBool();
        if (isAchieved)
        {
            return;
        }

        GameDataManager.SetSerializeData(AppConst.GameGlobalFile,
            achieveKey, true.ToString());
        m_WindowStart.GetAchieve(achieveKey, index);
        SoundManager.Instance.PlayEffect(SoundName.effect_defen);
    }

    public virtual void LevelStart()
    {
    }

    public virtual void ArrivePos(int index)
    {
    }

    public override void OnClose()
    {
        base.OnClose();
        var tweenerList = DOTween.PlayingTweens();
        if (tweenerList != null)
        {
            // Kills list entries from the saved count onward and advances the index as it goes.
            while (m_TweenerIndex < tweenerList.Count)
            {
                tweenerList[m_TweenerIndex].Kill();
                m_TweenerIndex++;
            }
        }

        CoroutineManager.Instance.RemoveAll();
    }

    public virtual void Success(int type = 0, Action callback = null)
    {
        UIRoot.Instance.CaptureShare(() =>
        {
            WindowManager.Instance.OpenWindow<Window_Result>(WindowName.Window_Result)
                .Success(type);
            if (callback != null)
            {
                callback();
            }
        });
    }

    public virtual void Failed(int type = 0, Action callback = null)
    {
        UIRoot.Instance.CaptureShare(() =>
        {
            WindowManager.Instance.OpenWindow<Window_Result>(WindowName.Window_Result)
                .Failed(type);
            if (callback != null)
            {
                callback();
            }
        });
    }
}
