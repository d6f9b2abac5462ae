/*
 * Drives the idle animation of a vehicle: a looping vertical shake of the body and a pulsing line,
 * started whenever the object is enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CHMain : MonoBehaviour
{
    public Image m_Face;
    public Image m_Body;
    public Image m_CarBody;
    public Image m_Shadow;
    public RectTransform m_Root;
    public RectTransform[] m_WheelTrans;
    public RectTransform m_GateTrans;
    public RectTransform m_LineTrans;

    private void OnEnable()
    {
        StartMove();
    }

    public void StopMove()
    {
        m_CarBody.rectTransform.DOKill();
        m_LineTrans.DOKill();
        m_LineTrans.localScale=Vector3.zero;
    }
    
    public void StartMove()
    {
        // Killing existing tweens first keeps repeated calls from stacking loops, and the reset
        // position gives the shake a fixed base.
        m_CarBody.rectTransform.DOKill();
        m_LineTrans.DOKill();
        m_LineTrans.localScale=Vector3.one;
        m_CarBody.rectTransform.anchoredPosition = new Vector2(0, -17);
        m_CarBody.rectTransform.DOShakeAnchorPos(0.5f, new Vector2(0, 3), 10).SetLoops(-1).SetEase(Ease.Linear);
        m_LineTrans.DOScale(0.975f, 0.2f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
    }
}
