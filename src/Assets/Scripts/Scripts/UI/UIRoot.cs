/*
 * Lays out the root canvas and owns a few shared UI effects. Init must run first. It publishes the
 * instance and has SetShrink measure the screen against the CanvasScaler reference resolution. It
 * then stretches or scales each registered full-screen rect and builds three paused, reusable
 * tweens. Later, ShowLoading, HideLoading, ShowClickEffect and ShowFloat only restart or pause
 * those tweens, and Update plays the click effect on every left-button press. Other windows read
 * m_UpPos from here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class UIRoot : MonoBehaviour
{
    public static UIRoot Instance { get; private set; }
    public RectTransform[] m_FullScreenTrans;
    public RectTransform[] m_FullScreenScaleTrans;
    [Header("所有窗口")]
    public RectTransform[] m_WindowPanels;
    [Header("所有关卡")]
    public RectTransform[] m_LevelPanel;
    public RectTransform m_ClickEffect;
    public Image m_LoadingBG;
    public Image m_LoadingSign;
    public Image m_Share;
    public Text m_Text;
    public Vector2 m_FullScreenScale { get; private set; }
    public Vector2 m_FullScreenSize { get; private set; }
    public Vector2 m_RealScreenSize { get; private set; }
    public float m_AdScale { get; private set; }
    public float m_UpPos { get; private set; }

    private Tweener m_LoadingSignTweener;
    private Sequence m_ClickTweener;
    private Sequence m_TextTweener;

    public void Init()
    {
        Instance = this;
        SetShrink();
        for (int i = 0; i < m_FullScreenTrans.Length; i++)
        {
            m_FullScreenTrans[i].sizeDelta = m_FullScreenSize;
        }

        for (int i = 0; i < m_FullScreenScaleTrans.Length; i++)
        {
            m_FullScreenScaleTrans[i].localScale = m_FullScreenScale;
        }

        // The spinner turns -360 degrees every 2 seconds forever, with auto-kill off so it can be
        // paused and restarted. It runs on scaled time, so it stops while Time.timeScale is 0.
        m_LoadingSignTweener = m_LoadingSign.rectTransform.DORotate(new Vector3(0, 0, -360), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetAutoKill(false).SetLoops(-1).Pause();

        // The click ripple grows to scale 1 over 1 second and fades during its last half.
        // SetUpdate(true) uses unscaled time, so it still plays while pause screens hold
        // Time.timeScale at 0.
        m_ClickTweener = DOTween.Sequence().Append(m_ClickEffect.DOScale(Vector3.one, 1f)).Insert(0.5f, m_ClickEffect.GetComponent<Image>().DOFade(0, 0.5f)).SetAutoKill(false).SetUpdate(true).Pause();

        // The floating text rises to y 200 over 2 seconds and fades during the second one, also on
        // unscaled time.
        m_TextTweener = DOTween.Sequence().Insert(0, m_Text.rectTransform.DOAnchorPosY(200f, 2f)).Insert(1f, m_Text.DOFade(0, 1)).SetAutoKill(false).SetUpdate(true).Pause();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ShowClickEffect();
        }
    }

    public void ShowClickEffect()
    {
        m_ClickEffect.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        m_ClickTweener.Restart();
    }

    private void SetShrink()
    {
        m_RealScreenSize = new Vector2(Screen.width, Screen.height);
        float aspectRatio = 0;
        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            aspectRatio = (float)Screen.width / Screen.height;
        }
        else
        {
            aspectRatio = (float)Screen.height / Screen.width;
        }
        // Landscape divides width by height and every other orientation divides height by width.
        // For example, portrait 1080x2340 gives about 2.17, which is above 1.8, so m_UpPos becomes
        // 75; otherwise it stays 0.
        if (aspectRatio > 1.8f)
        {
            m_UpPos = 75;
        }

        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        float heightScale = m_RealScreenSize.y / canvasScaler.referenceResolution.y;
        float widthScale = m_RealScreenSize.x / canvasScaler.referenceResolution.x;
        // The canvas matches the axis that scales less, and the other axis gets the extra room.
        // For example, reference 720x1280 on 1080x2340 gives widthScale 1.5 and heightScale about
        // 1.83, so it matches width. Then H = 2340 / 1920 = 1.21875, m_FullScreenScale is (1,
        // 1.22) and m_FullScreenSize is (720, 1560).
        if (heightScale >= widthScale)
        {
            canvasScaler.matchWidthOrHeight = 0;
            float H = m_RealScreenSize.y / (canvasScaler.referenceResolution.y * widthScale);
            m_AdScale = widthScale;
            m_FullScreenScale = new Vector2(1, H);
            m_FullScreenSize = new Vector2(canvasScaler.referenceResolution.x, H * canvasScaler.referenceResolution.y);
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 1;
            float W = m_RealScreenSize.x / (canvasScaler.referenceResolution.x * heightScale);
            m_AdScale = heightScale;
            m_FullScreenScale = new Vector2(W, 1);
            m_FullScreenSize = new Vector2(W * canvasScaler.referenceResolution.x, canvasScaler.referenceResolution.y);
        }
    }
    public void ShowLoading()
    {
        m_LoadingSign.enabled = true;
        m_LoadingBG.color = new Color(0, 0, 0, 0.4f);
        m_LoadingBG.raycastTarget = true;
        m_LoadingSignTweener.Restart();
    }

    public void HideLoading()
    {
        m_LoadingSign.enabled = false;
        m_LoadingBG.color = Color.clear;
        m_LoadingBG.raycastTarget = false;
        m_LoadingSignTweener.Pause();
    }

    public void ShowFloat(string txt)
    {
        m_Text.text = txt;
        m_TextTweener.Restart();
    }
    /// <summary>
    /// The share image is enabled before the capture, which Unity writes at the end of the frame,
    /// so the image appears in the screenshot. It is hidden a frame later, and then callback runs
    /// directly, so callback must not be null.
    /// </summary>
    public void CaptureShare(Action callback)
    {
        m_Share.enabled = !AppConst.HideQrCode;
        ScreenCapture.CaptureScreenshot("ScreenShot.jpg");
        CoroutineManager.Instance.DelayFrame(() =>
        {
            m_Share.enabled = false;
            callback();
        });
    }
}
