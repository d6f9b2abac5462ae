/*
 * Checks every frame whether the current level is Level19 with its m_IsArriveThreeNoStore flag
 * set. The first time it is, the report call image is shown and made clickable, and m_Arrive keeps
 * this from running again.
 */
using UnityEngine;
using UnityEngine.UI;

public class L19Mobile : BagPopBase
{
    public Image m_ReportCall;

    private LevelBase m_level;

    private bool m_Arrive;

    private void Awake()
    {
        m_level = LevelManager.Instance.m_LevelNow;
    }

    private void Update()
    {
        IsGetStore();
    }

    public void IsGetStore()
    {
        if (!m_level.m_LevelName.Equals(LevelName.Level19))
        {
            return;
        }

        Level19 level = m_level as Level19;
        if (level.m_IsArriveThreeNoStore && !m_Arrive)
        {
            m_Arrive = true;
            m_ReportCall.color = Color.white;
            m_ReportCall.raycastTarget = true;
        }
    }
}
