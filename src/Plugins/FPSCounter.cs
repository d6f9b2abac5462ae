/*
 * Shows frames per second on screen: frames are counted each Update, and once at least 0.1 real
 * seconds have passed, the count divided by the elapsed time becomes the shown value. For example,
 * 6 frames over 0.1 s show 60.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    private float m_LastUpdateShowTime = 0f;    //上一次更新帧率的时间;  
    private float m_UpdateShowDeltaTime = 0.1f; //更新帧率的时间间隔;  
    private int m_FrameUpdate = 0;//帧数;  
    private int m_FPS = 0;

    void Update()
    {
        m_FrameUpdate++;
        if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
        {
            // realtimeSinceStartup ignores timeScale, and the int cast truncates, so 59.9 shows as
            // 59.
            m_FPS = (int)(m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime));
            m_FrameUpdate = 0;
            m_LastUpdateShowTime = Time.realtimeSinceStartup;
        }
    }
    void OnGUI()
    {
        GUILayout.BeginVertical();
        GUIStyle style = new GUIStyle();
        // A large green label is drawn at the top left using IMGUI every GUI pass.
        style.fontSize = 40;
        style.normal.textColor = Color.green;
        GUILayout.Label(m_FPS.ToString(), style);
        GUILayout.EndVertical();
    }
}
