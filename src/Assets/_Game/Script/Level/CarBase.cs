/*
 * Animates a vehicle driving through the scene with spinning wheels and alternating flashing
 * lights. Awake builds both looping sequences paused and never auto-killed, so OnEnable and
 * OnDisable can restart and pause them with the object's active state. InitPos plays a looping
 * siren, drives the car in, pauses it, hides the main character and fires leaveCallback. It then
 * drives the car on, stops the sound, deactivates the car and calls finishCallback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CarBase : MonoBehaviour
{
    public Image[] m_Lights;
    public RectTransform[] m_WheelTrans;
    public RectTransform[] m_WheelEffect;
    private Sequence m_MoveTweener;
    private Sequence m_LightTweener;

    private Window_Start m_Window_Start;

    public void InitPos(Vector2 pos, Action finishCallback, Action leaveCallback = null)
    {
        // The first car in the start window's list gets the ambulance sound and any other car the
        // whistle, both looping until StopEffect.
        if (gameObject.name.Equals(m_Window_Start.m_Cars[0].name))
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_ambulance, true);
        }
        else
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_whistle, true);
        }

        gameObject.SetActive(true);
        // Trace for pos.x = 0: start at x = 3, move to 0 over 2 s, then pause the wheels, wait 0.5
        // s and hide the character. After another 0.5 s, restart the wheels and move to -2 over 2
        // s. finishCallback is called without a null check.
        transform.position = new Vector2(pos.x + 3, transform.position.y);
        DOTween.Sequence().Append(transform.DOMoveX(pos.x, 2))
            .AppendCallback(() => { m_MoveTweener.Pause(); })
            .AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_CHMain.gameObject
                    .SetActive(false);
                if (leaveCallback != null)
                {
                    leaveCallback();
                }
            })
            .AppendInterval(0.5f)
            .AppendCallback(() => { m_MoveTweener.Restart(); })
            .Append(transform.DOMoveX(pos.x - 2, 2))
            .AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                SoundManager.Instance.StopEffect();
                gameObject.SetActive(false);
                finishCallback();
            });
    }

    private void Awake()
    {
        // The two lights fade in opposite directions every 0.15 s, so one brightens while the
        // other dims.
        m_LightTweener = DOTween.Sequence()
            .Insert(0,
                m_Lights[0].DOFade(0, 0.15f).SetLoops(-1, LoopType.Yoyo)).Insert(0,
                m_Lights[1].DOFade(1, 0.15f).SetLoops(-1, LoopType.Yoyo))
            .SetLoops(-1).SetAutoKill(false).Pause();

        // Each loop turns both wheels one full turn in 0.25 s while their effects scale up from
        // 0.95.
        m_MoveTweener = DOTween.Sequence().Insert(0,
                m_WheelTrans[0].DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear)).Insert(0,
                m_WheelTrans[1].DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear))
            .Insert(0, m_WheelEffect[0].DOScale(new Vector2(0.95f, 0.95f), 0.25f).From())
            .Insert(0, m_WheelEffect[1].DOScale(new Vector2(0.95f, 0.95f), 0.25f).From()).SetLoops(-1).SetAutoKill(false)
            .Pause();
        m_Window_Start = WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start);
    }

    private void OnEnable()
    {
        m_LightTweener.Restart();
        m_MoveTweener.Restart();
    }

    private void OnDisable()
    {
        m_LightTweener.Pause();
        m_MoveTweener.Pause();
    }
}
