/*
 * Runs delayed and repeated callbacks as coroutines on one component attached to GameManager's
 * GameObject. A caller may tag a coroutine with a key. Starting another coroutine with the same
 * key stops the earlier one, and a keyed coroutine drops its own key when it completes. DelayTime
 * and Repeat wait in scaled time and stall while Time.timeScale is 0, while DelayRealTime keeps
 * counting; AdManager relies on this for retries while the game is frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager m_Instance;
    public static CoroutineManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = GameManager.Instance.gameObject.AddComponent<CoroutineManager>();
            return m_Instance;
        }
    }
    /// <summary>
    /// Maps each key to its running coroutine. Unkeyed coroutines are never stored here, so Remove
    /// cannot stop them.
    /// </summary>
    private Dictionary<string, Coroutine> m_CoroutineDic = new Dictionary<string, Coroutine>();

    #region 删除协程
    /// <summary>
    /// 删除协程
    /// </summary>
    /// <param name="key">协程的Key</param>
    public void Remove(string key)
    {
        Coroutine coroutine;
        // An unknown key is ignored.
        if (m_CoroutineDic.TryGetValue(key, out coroutine))
        {
            StopCoroutine(coroutine);
            m_CoroutineDic.Remove(key);
        }
    }

    public void RemoveAll()
    {
        // Stops every coroutine on this component, keyed or not, and forgets all keys.
        StopAllCoroutines();
        m_CoroutineDic.Clear();
    }
    #endregion
    #region 开启协程
    /// <summary>
    /// Calls callBack the given number of times, each after waiting interval scaled seconds, so the
    /// first call comes one interval after the start. Example: interval 0.5 and times 3 give calls
    /// at 0.5, 1.0 and 1.5 seconds.
    /// </summary>
    public void Repeat(float interval, int times, Action callBack, string key = null)
    {
        Coroutine coroutine = StartCoroutine(RepeatCoroutine(interval, times, callBack, key));
        if (!string.IsNullOrEmpty(key))
        {
            // Removing first stops any coroutine already stored under this key and keeps
            // Dictionary.Add from throwing on a duplicate key.
            Remove(key);
            m_CoroutineDic.Add(key, coroutine);
        }
    }

    /// <summary>
    /// Runs callBack on the next frame.
    /// </summary>
    public void DelayFrame(Action callBack, string key = null)
    {
        Coroutine coroutine = StartCoroutine(DelayFrameCoroutine(callBack, key));
        if (!string.IsNullOrEmpty(key))
        {
            Remove(key);
            m_CoroutineDic.Add(key, coroutine);
        }
    }

    public void DelayTime(float delayTime, Action callBack, string key = null)
    {
        Coroutine coroutine = StartCoroutine(DelayTimeCoroutine(delayTime, callBack, key));
        if (!string.IsNullOrEmpty(key))
        {
            Remove(key);
            m_CoroutineDic.Add(key, coroutine);
        }
    }
    public void DelayRealTime(float delayRealTime, Action callBack, string key = null)
    {
        Coroutine coroutine = StartCoroutine(DelayRealTimeCoroutine(delayRealTime, callBack, key));
        if (!string.IsNullOrEmpty(key))
        {
            Remove(key);
            m_CoroutineDic.Add(key, coroutine);
        }
    }
    #endregion
    #region 协程实现
    private IEnumerator DelayFrameCoroutine(Action callBack, string key)
    {
        yield return null;
        callBack();
        if (!string.IsNullOrEmpty(key))
        {
            m_CoroutineDic.Remove(key);
        }
    }

    private IEnumerator DelayTimeCoroutine(float delayTime, Action callBack, string key)
    {
        yield return new WaitForSeconds(delayTime);
        callBack();
        if (!string.IsNullOrEmpty(key))
        {
            m_CoroutineDic.Remove(key);
        }
    }
    private IEnumerator DelayRealTimeCoroutine(float delayTime, Action callBack, string key)
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so this delay still elapses while the
        // game is paused.
        yield return new WaitForSecondsRealtime(delayTime);
        callBack();
        if (!string.IsNullOrEmpty(key))
        {
            m_CoroutineDic.Remove(key);
        }
    }
    private IEnumerator RepeatCoroutine(float interval, int times, Action callBack, string key)
    {
        for (int i = 0; i < times; i++)
        {
            yield return new WaitForSeconds(interval);
            callBack();
        }
        if (!string.IsNullOrEmpty(key))
        {
            m_CoroutineDic.Remove(key);
        }
    }
    #endregion
}
