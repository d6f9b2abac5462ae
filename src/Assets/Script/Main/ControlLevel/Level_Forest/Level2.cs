/*
 * Runs a forest level where the character moves along a path and stops or reacts at numbered
 * positions reported through ArrivePos. Clicking the bell sends the birds flying and resumes
 * movement. Once m_OperationDic holds a "ClickL2Bell" entry, positions 0 and 1 no longer stop the
 * character or run the birds over. Running them over, either at position 1 or through SetL2Gugugu,
 * sets m_IsDriveOverGugugu, and that turns position 2 into a failure. At the locked door a
 * selected L2Card leads to Success(0). Any other door or staff click replays the laugh sequence
 * built once in Init.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level2 : LevelBase
{
    public Image m_Girl;
    public Image m_Staff;
    public Image m_ClickBell;
    public Image m_PanicFace;
    public Image m_StaffLaugh;

    public Image m_GuguguDead;
    public Image m_GuguguGround;

    public Image m_InRaycastLockDoor;
    public RectTransform m_LockDoor;

    public RectTransform m_BellEffect;

    public RectTransform[] m_GuguguFly;

    private Sequence m_SeqAnima;
    private Image[] m_Staffs;
    private RectTransform[] m_StaffsTrans;
    /// <summary>
    /// Set only from DriveOverGugugu, which always returns true. ArrivePos(2) reads it to decide
    /// whether the level fails.
    /// </summary>
    private bool m_IsDriveOverGugugu;

    /// <summary>
    /// Starts true so the first StaffLaugh can run. It stays false while a laugh plays and is set
    /// back by m_SeqAnima's OnComplete.
    /// </summary>
    private bool m_IsFinishedLaugh = true;


    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        // GetComponentsInChildren also returns an Image on m_StaffLaugh's own object. The array
        // must hold at least four Images, because indices 1 to 3 are animated below.
        m_Staffs = m_StaffLaugh.GetComponentsInChildren<Image>();
        m_StaffsTrans = new RectTransform[m_Staffs.Length];
        for (int i = 0; i < m_Staffs.Length; i++)
        {
            m_StaffsTrans[i] = m_Staffs[i].GetComponent<RectTransform>();
        }

        // Each tween lasts 0.2 s with 4 yoyo loops, so 0.8 s. The third starts at 0.1 s, so the
        // whole laugh lasts 0.9 s. Pausing it and disabling auto-kill keep it alive, so StaffLaugh
        // can Restart it any number of times.
        m_SeqAnima = DOTween.Sequence()
            .Insert(0f, m_StaffsTrans[1].DORotate(new Vector3(0, 0, 20), 0.2f).SetLoops(4, LoopType.Yoyo))
            .Insert(0f, m_StaffsTrans[2].DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).SetLoops(4, LoopType.Yoyo))
            .Insert(0.1f, m_StaffsTrans[3].DORotate(new Vector3(0, 0, -10), 0.2f).SetLoops(4, LoopType.Yoyo))
            .OnComplete(() =>
            {
                m_Staff.color = Color.white;
                foreach (var staff in m_Staffs)
                {
                    staff.color = Color.clear;
                }

                m_IsFinishedLaugh = true;
            })
            .Pause().SetAutoKill(false);
    }

    public void ClickL2Bell()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L2clock);
        m_BellEffect.DOScale(new Vector3(1, 1, 1), 0.5f);
        // Loops of -1 make the rocking endless. Only the DOKill in a bird's OnComplete stops it.
        m_BellEffect.DORotate(new Vector3(0, 0, -20), 0.2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        for (int i = 0; i < m_GuguguFly.Length; i++)
        {
            m_GuguguFly[i].gameObject.SetActive(true);
            // Each bird rises 1500 units over 3 s and ends at a random x up to 1200 either side of
            // its start. For example, a bird starting at x 100 lands anywhere from -1100 to 1300.
            m_GuguguFly[i].DOAnchorPos(
                    new Vector2(
                        UnityEngine.Random.Range(m_GuguguFly[i].anchoredPosition.x - 1200f,
                            m_GuguguFly[i].anchoredPosition.x + 1200f), m_GuguguFly[i].anchoredPosition.y + 1500f), 3f)
                .OnComplete(() =>
                {
                    // This runs once per bird. The first bird to finish kills the bell tweens and
                    // shrinks it, and later birds repeat the same shrink.
                    m_BellEffect.DOKill();
                    m_BellEffect.DOScale(new Vector3(0, 0, 1f), 0.5f);
                });
        }

        SoundManager.Instance.PlayEffect(SoundName.effect_L2bird);
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;

        m_CHMain.StartMove();
    }

    public void GetL2Card()
    {
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
        m_CHMain.StartMove();
    }

    public void ClickL2LockDoor()
    {
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        // Only a selected L2Card opens the door. Otherwise the staff laugh plays and the character
        // stays stopped.
        if (m_WindowBag.IsSelect("L2Card"))
        {
            m_StepNow = 2;
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            // The card is consumed and the door stops taking raycasts. The door slides to x 1978
            // over 2 s, then achievement 0 fires and the girl appears. After 1 s the character
            // walks to x 1000 over 3 s before Success(0).
            m_WindowBag.DeleteItem("L2Card");
            m_InRaycastLockDoor.raycastTarget = false;
            DOTween.Sequence()
                .Append(m_LockDoor.DOAnchorPosX(1978f, 2f).SetEase(Ease.Linear))
                .AppendCallback(() =>
                {
                    GetAchieve(0);
                    m_Girl.color = Color.white;
                })
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                    m_CHMain.m_Root.localScale = Vector3.one;
                    m_CHMain.StartMove();
                    m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000F, 3F).OnComplete(() =>
                    {
                        Success(0);
                    });
                })
                ;
        }
        else
        {
            StaffLaugh();
        }
    }

    public void SetL2Gugugu()
    {
        // This only acts while the character is stopped. The bell then stops taking clicks and the
        // birds count as run over.
        if (m_WindowStart.m_StopMove)
        {
            m_ClickBell.raycastTarget = false;
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
            m_GuguguGround.color = Color.clear;
            m_GuguguDead.color = Color.white;
            m_IsDriveOverGugugu = DriveOverGugugu();
        }
    }

    public void ClickDoorStaff()
    {
        StaffLaugh();
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            if (!m_OperationDic.ContainsKey("ClickL2Bell"))
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
            }
        }
        else if (index == 1)
        {
            if (!m_OperationDic.ContainsKey("ClickL2Bell"))
            {
                // Without the bell, reaching position 1 runs the birds over and also enables
                // raycasts on the loading background image.
                m_IsDriveOverGugugu = DriveOverGugugu();

                if (m_IsDriveOverGugugu)
                    UIRoot.Instance.m_LoadingBG.raycastTarget = true;
            }
        }
        else if (index == 2)
        {
            // A run-over flag turns this position into failure: the panic face replaces the normal
            // one. After 0.5 s, car 1 is placed at the character's position with a callback that
            // calls Failed(2).
            if (m_IsDriveOverGugugu)
            {
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                GetAchieve(1);
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
                m_CHMain.m_Face.enabled = false;
                m_PanicFace.enabled = true;
                SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
                DOTween.Sequence().AppendInterval(.5f).OnComplete(() =>
                {
                    m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
                    {
                        Failed(2);
                    });
                });
            }
        }
        else if (index == 3)
        {
            // Position 3 always stops the character, whatever happened before.
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }

    private bool DriveOverGugugu()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L2pa);
        m_GuguguGround.color = Color.clear;
        m_GuguguDead.color = Color.white;
        m_WindowStart.m_PointerTweener.Pause();
        // The loop stops one short of the array end, so the last bird is neither shown nor moved
        // here. The others fly off over 5 s with the same random spread as in ClickL2Bell.
        for (int i = 0; i < m_GuguguFly.Length - 1; i++)
        {
            m_GuguguFly[i].gameObject.SetActive(true);
            DOTween.Sequence()
                .Insert(0f, m_GuguguFly[i].DOAnchorPos(
                    new Vector2(
                        UnityEngine.Random.Range(m_GuguguFly[i].anchoredPosition.x - 1200f,
                            m_GuguguFly[i].anchoredPosition.x + 1200f), m_GuguguFly[i].anchoredPosition.y + 1500f),
                    5f));
        }

        // It always returns true, and callers store that result in m_IsDriveOverGugugu.
        return true;
    }

    private void StaffLaugh()
    {
        // Clicks are ignored while a laugh is still playing, so the sequence is never restarted
        // midway.
        if (!m_IsFinishedLaugh) return;
        m_IsFinishedLaugh = false;
        SoundManager.Instance.PlayEffect(SoundName.effect_L2laugh);
        m_Staff.color = Color.clear;
        foreach (var staff in m_Staffs)
        {
            staff.color = Color.white;
        }

        m_SeqAnima.Restart();
        // GetAchieve(2) is requested on every laugh that starts.
        GetAchieve(2);
    }
}
