/*
 * Runs a forest level driven by click events and by numbered arrival positions reported through
 * ArrivePos. Clicking the camera stages a theft, hands over L20Sugar and makes m_ChildClickImg
 * clickable. ChildClickEvent removes the thumbtack, and StaffClickEvent removes the bomb. If
 * either is still in place, position 1 or position 2 ends in a fall or an explosion, and both call
 * Failed(1). Three clock clicks send the old woman away and enable the door, and only then does
 * GetL20Inside play the door sequence that ends in Success(0).
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level20 : LevelBase
{
    public GameObject m_Door;
    public GameObject m_ChMainFallDown;

    public Image m_PanicFace;
    public Image m_GetInsideDoor;
    public Image m_ChildClickImg;
    public Image m_ChMainForward;
    public Image m_OldMotherStand;
    public Image m_OldMotherWalkAway;

    public RectTransform m_Boom;
    public RectTransform m_BoomEffect;
    public RectTransform m_Pointer;
    public RectTransform m_Camera;
    public RectTransform m_Thumbtack;

    public Image[] m_Staff;
    public Image[] m_Thief;
    public Image[] m_KumaBoy;
    public Image[] m_StoreStaff;

    /// <summary>
    /// GetComponentsInChildren includes m_Door's own RectTransform. The door panels used by
    /// GetL20Inside therefore sit at indices 3 and 4, and the hierarchy order decides which objects
    /// those are.
    /// </summary>
    private RectTransform[] m_Doors;
    private Tweener m_PointerAnim;
    /// <summary>
    /// Counts accepted clock clicks. The third sends the old woman away, and the first click after
    /// the sixth grants achievement 2.
    /// </summary>
    private int ClickTimes;
    /// <summary>
    /// PointerMove clears this flag and its OnComplete sets it back. Clicks during the 0.3 s swing
    /// are therefore neither counted nor animated.
    /// </summary>
    bool m_PointerAnimFinished = true;
    private bool m_OdMotherWalkAway;
    private bool m_IsThumbtackRemoved;
    private bool m_IsBoomRemoved;
    /// <summary>
    /// Keeps the clock from requesting achievement 2 more than once.
    /// </summary>
    private bool m_IsGetActieve;


    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_Doors = m_Door.GetComponentsInChildren<RectTransform>();
    }

    public void ClickClockEvent()
    {
        if (m_PointerAnimFinished)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L20time);
            ClickTimes++;
            // Each accepted click adds -27 degrees to the pointer, so three clicks turn it by -81
            // degrees in total.
            PointerMove(-27);
            // The else keeps the two branches apart. A count of 3 starts the walk-away, and the
            // first count of 7 or more grants the achievement.
            if (ClickTimes > 6 && !m_IsGetActieve)
            {
                m_IsGetActieve = true;
                GetAchieve(2);
            }
            else if (ClickTimes == 3)
            {
                m_StepNow = 3;
                // After 0.5 s the standing sprite is swapped for the walking one, which moves to x
                // -660 over 3.5 s. Only when that finishes does the door take clicks and
                // GetL20Inside count as a success. The SetEase call applies linear easing to the
                // whole sequence.
                DOTween.Sequence()
                    .AppendInterval(0.5f)
                    .AppendCallback(() =>
                    {
                        m_OldMotherStand.color = Color.clear;
                        m_OldMotherWalkAway.color = Color.white;
                        SoundManager.Instance.PlayEffect(SoundName.effect_L20wuo);
                    })
                    .Append(m_OldMotherWalkAway.GetComponent<RectTransform>().DOAnchorPosX(-660, 3.5f))
                    .SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        m_GetInsideDoor.raycastTarget = true;
                        m_OdMotherWalkAway = true;
                    })
                    ;
            }
        }
    }

    public void ChildClickEvent()
    {
        // The flag is set before the animation starts, so reaching position 1 during it no longer
        // counts as a fall.
        m_IsThumbtackRemoved = true;
        // The thumbtack moves to the clicked image's parent position in 0.5 s while shrinking to
        // zero over 0.8 s. Movement resumes at 0.8 s, when both tweens are done.
        DOTween.Sequence()
            .Insert(0f, m_Thumbtack.DOAnchorPos(m_ChildClickImg.transform.parent.GetComponent<RectTransform>().anchoredPosition, 0.5f).SetEase(Ease.OutCubic))
            .Insert(0f, m_Thumbtack.DOScale(0f, 0.8f))
            .InsertCallback(0.8f, () =>
            {
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                m_CHMain.StartMove();
            });
    }

    public void StaffClickEvent()
    {
        // At 0.3 s the boy's sprite swaps and the bomb is marked removed. Until that callback
        // runs, arriving at position 2 still triggers the explosion. The bomb flies to the staff's
        // parent position over 0.8 s and fades out in the first 0.3 s of that flight.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                m_Staff[0].color = Color.clear;
                m_Staff[1].color = Color.white;
                SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2);
            })
            .AppendInterval(0.3f)
            .AppendCallback(() =>
            {
                m_KumaBoy[0].color = Color.clear;
                m_KumaBoy[1].color = Color.white;
                m_IsBoomRemoved = true;
            })
            .Insert(0.3f, m_Boom.DOAnchorPos(m_Staff[1].transform.parent.GetComponent<RectTransform>().anchoredPosition, 0.8f).SetEase(Ease.OutCubic))
            .Insert(0.3f, m_Boom.GetComponent<Image>().DOFade(0, 0.3f));
    }

    public void GetL20Inside()
    {
        // The game is finished before the branch, so the character stays stopped either way.
        // Without the walk-away, only the panic face is shown and no result is reported here.
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        if (m_OdMotherWalkAway)
        {
            GetAchieve(0);
            // The doors open to x -70 and 148 in 0.8 s. After 0.5 s the character is swapped for
            // its forward image, and after another 0.5 s the doors close to 4.5 and 79 over 0.8 s.
            // Success(0) follows, about 2.6 s after the start.
            DOTween.Sequence()
                .InsertCallback(0, () =>
                    {
                        SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator);
                    })
                .Insert(0f, m_Doors[3].DOAnchorPosX(-70f, 0.8f).SetEase(Ease.Linear))
                .Insert(0f, m_Doors[4].DOAnchorPosX(148f, 0.8f).SetEase(Ease.Linear))
                .OnComplete(() =>
                {
                    DOTween.Sequence()
                        .AppendInterval(.5f)
                    .AppendCallback(() =>
                    {
                        m_ChMainForward.color = Color.white;
                        m_CHMain.m_Body.color = Color.clear;
                        m_CHMain.m_Face.color = Color.clear;
                    })
                    .AppendInterval(.5f)
                    .AppendCallback(() =>
                    {
                        DOTween.Sequence()
                       .Insert(0f, m_Doors[3].DOAnchorPosX(4.5f, 0.8f).SetEase(Ease.Linear))
                       .Insert(0f, m_Doors[4].DOAnchorPosX(79f, 0.8f).SetEase(Ease.Linear))
                       .OnComplete(() =>
                       {
                           Success(0);
                       });
                    });
                });


        }
        else
        {
            m_PanicFace.color = Color.white;
            m_CHMain.m_Face.color = Color.clear;
        }
    }

    public void ClickCamera()
    {
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        m_Camera.localScale = Vector3.one;
        // The camera appears by scaling it to one. The staff react at 0.8 s, the thief reacts at
        // 1.3 s, and the thief turns and flees at 1.5 s.
        DOTween.Sequence()
            .AppendInterval(.8f)
            .AppendCallback(() =>
            {
                m_StoreStaff[0].color = Color.clear;
                m_StoreStaff[1].color = Color.white;
                SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1);
            })
            .AppendInterval(.5f)
            .AppendCallback(() =>
            {
                m_Thief[0].color = Color.clear;
                m_Thief[1].color = Color.white;
            })
            .AppendInterval(.2f)
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L20thief);
                m_Thief[1].color = Color.clear;
                m_Thief[0].color = Color.white;
                var trans = m_Thief[0].GetComponent<RectTransform>();
                // Scaling x by -1 mirrors the thief horizontally before it runs to x 350 over 1 s.
                trans.localScale = new Vector3(-1f, 1f, 1f);
                trans.DOAnchorPosX(350f, 1).SetEase(Ease.Linear);
            })
            .OnComplete(() =>
            {
                // The run tween is not part of the sequence, so this completes right after the
                // last callback while the thief is still moving. It hands over L20Sugar, resumes
                // movement and makes the child image take clicks.
                m_WindowBag.GetItem("L20Sugar");
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                m_CHMain.StartMove();
                m_ChildClickImg.raycastTarget = true;
            })
            ;
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 1)
        {
            // A thumbtack still in place makes the character fall: the fallen object replaces the
            // root, and Failed(1) follows after 1 s.
            if (!m_IsThumbtackRemoved)
            {
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                m_ChMainFallDown.SetActive(true);
                m_CHMain.m_Root.gameObject.SetActive(false);
                SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
                DOTween.Sequence()
                    .AppendInterval(1)
                    .AppendCallback(() =>
                    {
                        Failed(1);
                    });
            }
        }
        else if (index == 2)
        {
            // A bomb still in place explodes: achievement 1 is requested and the effect grows in
            // 0.3 s. The character then shakes for 0.3 s and the effect fades in 0.2 s. The fallen
            // character is shown, and Failed(1) follows 1 s later.
            if (!m_IsBoomRemoved)
            {
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                m_Boom.GetComponent<Image>().color = Color.clear;
                GetAchieve(1);
                DOTween.Sequence()
                .AppendCallback(() =>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L20boom);
                })
                .Append(m_BoomEffect.DOScale(Vector3.one, .3f).SetEase(Ease.Linear))
                .Append(m_CHMain.m_Root.DOShakeAnchorPos(.3f, 3f, 30, 90, false, true).SetEase(Ease.Linear))
                .Append(m_BoomEffect.GetComponent<Image>().DOFade(0, .2f).SetEase(Ease.Linear))
                .AppendCallback(() =>
                {
                    m_CHMain.m_Root.gameObject.SetActive(false);
                    m_ChMainFallDown.SetActive(true);
                })
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    Failed(1);
                });
            }
        }
        else if (index == 3)
        {
            // Positions 3 and 4 always stop the character.
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 4)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }

    private void PointerMove(float rotate)
    {
        m_PointerAnimFinished = false;
        // RotateMode.LocalAxisAdd adds the angle to the current rotation instead of setting it.
        // Ease.OutBack overshoots slightly before settling.
        m_PointerAnim = m_Pointer.DORotate(new Vector3(0, 0, rotate), 0.3f, RotateMode.LocalAxisAdd)
            .SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                m_PointerAnimFinished = true;
            });
    }

    /// <summary>
    /// 停止所有动画
    /// </summary>
    void StopAllAnim()
    {
        m_PointerAnim.Kill();
    }
}
