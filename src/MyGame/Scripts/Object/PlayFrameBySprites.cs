/*
 * Cycles an Image through m_Sprites, showing each one for m_FrameTime of scaled time and wrapping
 * back to the first after the last.
 */
using UnityEngine;
using UnityEngine.UI;

//逐帧播放序列帧图片
[RequireComponent(typeof(Image))]
public class PlayFrameBySprites : MonoBehaviour
{
    public Sprite[] m_Sprites;
    //每帧的时间
    public float m_FrameTime = 0.1f;
    private Image m_Image;
    private int m_Index;
    private float m_Timer;
    private bool m_IsPlaying = true;

    private void Awake()
    {
        m_Image = GetComponent<Image>();
    }

    void Update()
    {
        if (!m_IsPlaying || m_Sprites.Length <= 0)
        {
            return;
        }
        m_Timer += Time.deltaTime;
        // This is a loop, not an if, so a long frame advances several sprites: 0.25 s at 0.1 s per
        // sprite advances two and keeps 0.05 s.
        while (m_Timer >= m_FrameTime)
        {
            m_Timer -= m_FrameTime;
            m_Index = (m_Index + 1) % m_Sprites.Length;
            m_Image.sprite = m_Sprites[m_Index];
        }
    }

    public void Play()
    {
        m_IsPlaying = true;
    }

    public void Stop()
    {
        m_IsPlaying = false;
        m_Index = 0;
        m_Timer = 0;
    }
}
