/*
 * Runs one chicken that crosses the screen after a delay and can be clicked to knock it down.
 * OnEnable caches the chicken's images and frame animation and starts the flight. Two static
 * counters, shared by every instance and never reset here, count chickens hit and chickens that
 * got across. Disabling the component destroys the chicken object, and destroying it kills the
 * chicken's tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChickenBase : MonoBehaviour
{
    [HideInInspector] public float DelayTime;
    public float m_ChickenSpeed;

    public Image m_ChickenFall;
    public Image m_ClickChicken;
    public Image m_ChickenBeHit;
    public Image m_ChickenBeHit2;
    public RectTransform m_Chicken;
    private Image m_ChickenFly;

    private RectTransform m_Parent;
    private PlayFrameBySprites m_ChickenFlyAnim;

    private void OnEnable()
    {
        m_ChickenFly = m_Chicken.GetComponent<Image>();
        m_ChickenFlyAnim = m_Chicken.GetComponent<PlayFrameBySprites>();
        m_Parent = m_Chicken.parent.GetComponent<RectTransform>();
        ChickenFly();
    }

    private void OnDisable()
    {
        Destroy(m_Chicken.gameObject);
    }

    private void OnDestroy()
    {
        m_Chicken.DOKill();
    }

    public void ClickChicken()
    {
        m_BeHitChickenNum++;
        ChickenFall();
    }

    private void ChickenFly()
    {
        DOTween.Sequence().AppendInterval(DelayTime).AppendCallback(() =>
        {
            var Direct = 0;
            // A parent named "ChickenSpownPointL" sends the chicken right to x = 1100; any other
            // parent sends it left to -1100. m_ChickenSpeed is the flight duration in seconds, not
            // a speed.
            if (m_Parent.name.Equals("ChickenSpownPointL"))
            {
                Direct = 1;
            }
            else
            {
                Direct = -1;
            }

            m_Chicken.DOAnchorPosX(Direct * 1100, m_ChickenSpeed)
                .SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_ChickenArriveNum++;
                    m_Chicken.gameObject.SetActive(false);
                });
        });
    }

    public void ChickenFall()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L11chicken);
        // Turning off raycasts stops a second click from counting the same chicken twice, and
        // DOKill stops the flight so it cannot reach the arrive count.
        m_ClickChicken.raycastTarget = false;
        m_Chicken.DOKill();
        m_ChickenFly.color = Color.clear;
        m_ChickenFlyAnim.Stop();
        m_ChickenBeHit.color = Color.white;
        m_ChickenBeHit2.color = Color.white;
        // The second hit image blinks three times (0.1 s on, 0.1 s off, 0.6 s in all). Then the
        // fall image shows and the chicken drops 900 units over 3 s before it is hidden.
        DOTween.Sequence().AppendCallback(() => { m_ChickenBeHit2.color = Color.white; })
            .AppendInterval(0.1f).AppendCallback(() => { m_ChickenBeHit2.color = Color.clear; })
            .AppendInterval(0.1f)
            .SetLoops(3).OnComplete(() =>
            {
                m_ChickenBeHit.color = Color.clear;
                m_ChickenBeHit2.color = Color.clear;
                m_ChickenFall.color = Color.white;
                m_Chicken.DOAnchorPosY(-900 + m_Chicken.anchoredPosition.y, 3)
                    .SetEase(Ease.Linear).OnComplete(() =>
                    {
                        m_Chicken.gameObject.SetActive(false);
                    });
            });
    }

    public static int m_BeHitChickenNum;
    public static int m_ChickenArriveNum = 0;
}
