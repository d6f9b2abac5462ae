/*
 * Pause screen: opening shows the medium banner, freezes Time.timeScale and plays a looping icon
 * animation on unscaled time. Closing stops both, and it restores time only when no setting, hint
 * or achievement window is still active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Window_Pause : WindowBase
{
    public Image[] m_CH;
    private Sequence m_Tweener;

    public override void Init(WindowName windowName)
    {
        base.Init(windowName);
        // Animates m_CH[1] to m_CH[5], so the array needs at least six entries. The longest parts
        // last 2 seconds (1s x 2, 0.2s x 10, 0.25s x 8), and then the whole sequence repeats.
        m_Tweener = DOTween.Sequence().Insert(0, m_CH[1].rectTransform.DORotate(new Vector3(0, 0, 10), 1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
            .Insert(0f, m_CH[2].rectTransform.DOScale(new Vector2(0.5f, 0.5f), 0.2f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.Linear))
            .Insert(0, m_CH[3].rectTransform.DORotate(new Vector3(0, 0, -20), 1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
            .Insert(0, m_CH[4].DOFillAmount(1, 1.5f))
            .Insert(0, m_CH[5].DOFillAmount(1, 0.25f).SetLoops(8, LoopType.Restart))
            .SetAutoKill(false).SetLoops(-1).SetUpdate(true).Pause();
    }

    public override void OnOpen()
    {
        base.OnOpen();
        AdManager.Instance.ShowBannerMed();
        Time.timeScale = 0;
        m_Tweener.Restart();
    }
    public override void OnClose()
    {
        base.OnClose();
        m_Tweener.Pause();
        AdManager.Instance.HideBannerMed();
        Window_Setting window_setting = WindowManager.Instance.GetWindow<Window_Setting>(WindowName.Window_Setting);
        // If any of these windows is still active, Time.timeScale is left as it is.
        if (window_setting != null && window_setting.gameObject.activeInHierarchy)
        {
            return;
        }
        Window_Hint window_hint = WindowManager.Instance.GetWindow<Window_Hint>(WindowName.Window_Hint);
        if (window_hint != null && window_hint.gameObject.activeInHierarchy)
        {
            return;
        }
        Window_Achieve window_achieve = WindowManager.Instance.GetWindow<Window_Achieve>(WindowName.Window_Achieve);
        if (window_achieve != null && window_achieve.gameObject.activeInHierarchy)
        {
            return;
        }
        Time.timeScale = 1;
    }
}
