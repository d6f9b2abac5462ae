/*
 * Popups reparent under the start window's pop root at scale zero and build one reusable scale-up
 * tween. OnOpen brings the popup to the front and either replays that tween or snaps to full size.
 * The buttons route opening and closing through LevelManager.
 */
using DG.Tweening;
using UnityEngine;

public class PopBase : GameBase
{
    private Window_Start m_WindowStart;
    private Tweener m_OpenTweener;
    public bool m_AnimOpen = true;

    public virtual void Init()
    {
        m_WindowStart = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start);
        transform.SetParent(m_WindowStart.m_PopRoot, false);
        transform.localScale = Vector3.zero;
        // Ignores time scale and is never auto-killed, so Restart can replay it on every open.
        m_OpenTweener = transform.DOScale(Vector3.one, 0.15f).SetUpdate(true).SetAutoKill(false).Pause();
    }

    public override void OnOpen()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        if (m_AnimOpen)
        {
            m_OpenTweener.Restart();
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    public void Btn_OpenPop()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_gameclick);
        LevelManager.Instance.OpenPop(this);
    }

    public void Btn_ClosePop()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        LevelManager.Instance.ClosePopNow();
    }
}
