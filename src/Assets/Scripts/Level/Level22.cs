/*
 * Runs one level's scripted scene with DOTween: a spinning pointer, a crash that clears a road, a
 * vine that grows, and the level's success and failure endings. Player clicks and ArrivePos
 * callbacks set m_StepNow, set m_WindowStart's m_StopMove and m_StopWheel flags, and stop or start
 * m_CHMain. Looping tweens are built with SetAutoKill(false) and rewound so they can be restarted
 * later, and StopAllAnim kills them when the level ends. Init must run first, because it fills the
 * child arrays that the other handlers index into.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level22 : LevelBase
{
    public GameObject m_ChMainFallDown;
    public RectTransform m_Bubble, m_Ground, m_Pointer, m_PageDad, m_CaneVine,m_MagnetSingle, m_HitBoomEffect;
    public RectTransform[] m_BoomEffects, m_RoadBlocks;
    public Image m_CowToy, m_Magnet, m_DoorOpen, m_Merchant, m_BeCatched, m_FallWheel, m_GirlLaugh, m_TakeoutFood,
        m_BigTurnEvent;
    /// <summary>
    /// The pointer counts as landing in the target when its z angle is between 96 and 108 degrees
    /// inclusive. Any other stop is snapped to the midpoint, 102.
    /// </summary>
    float m_WinLeft = 108, m_WinRight = 96;

    /// <summary>
    /// GetComponentsInChildren puts the root itself at index 0, then the children in depth-first
    /// order. Indices such as [1], [3] and [9] therefore depend on the hierarchy order inside each
    /// object.
    /// </summary>
    private RectTransform[] m_CaneVineTrans, m_PageDadsAndGeorges;
    Tweener m_BubbleAnim, m_PointerTurnAnim;
    Sequence m_TeersAnim, m_MagnetAnim, m_PageDadRunAnim;
    /// <summary>
    /// m_IsCheat switches the spin's OnComplete to the rigged branch. m_IsCanGoOn stops waypoint 2
    /// from causing a crash. m_IsStopTurning blocks new spins while one is running.
    /// </summary>
    bool m_IsCheat, m_IsCanGoOn,m_IsUsedMagicBean,m_IsStopTurning;

    int m_ClickTimes;

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        BubbleAnim();
        // These arrays must exist before SetL22BabyCar, TeerAnim or CaneVimeClickEvent index into
        // them.
        m_PageDadsAndGeorges = m_PageDad.GetComponentsInChildren<RectTransform>();
        m_CaneVineTrans = m_CaneVine.GetComponentsInChildren<RectTransform>();
    }

    public void BigTurnClickEvent()
    {
        // Stops a second click from starting another rotation while the pointer is still spinning
        // or settling.
        if (m_IsStopTurning)
            return;
        m_ClickTimes++;
        // Because the counter only goes up, achievement 1 is granted once, on the second accepted
        // click.
        if (m_ClickTimes == 2)
        {
            GetAchieve(1);
        }
        PointerTurn();
        // PointerTurn has already started, but m_IsCheat is set at once, well before the 3 s spin
        // ends, so its OnComplete takes the rigged branch. The magnet fades in at 2.8 s, moves in
        // by 3.2 s and then starts flipping. The rigged snap ends at 3.3 s, and 0.5 s later the
        // flip loop is killed.
        if (m_WindowBag.IsSelect("L22Magnet"))
        {
            m_StepNow = 1;
            m_IsCheat = true;
            m_WindowBag.UseItem();
            DOTween.Sequence()
               .AppendInterval(2.8f)
               .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_L22magnet))
               .Append(m_Magnet.DOFade(1, 0.2f).SetEase(Ease.Linear))
               .Append(m_Magnet.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-3,-62), 0.2f)
               .SetEase(Ease.Linear))
               .AppendCallback(() =>
               {

                   m_MagnetSingle.GetComponent<Image>().color = Color.white;
                   InitMagnetAnim();
                   // Restart works here because InitMagnetAnim turned off auto-kill and left the
                   // sequence rewound and paused.
                   m_MagnetAnim.Restart(true, -1);
               });
        }
    }

    public void Merchant()
    {
        // Slides the merchant to x = 1940 over 1 s and ends the looping bubble bob.
        m_Merchant.GetComponent<RectTransform>().DOAnchorPosX(1940, 1).SetEase(Ease.Linear);
        m_BubbleAnim.Kill();
    }

    public void SetL22BabyCar()
    {
        PageDadRun();
        m_PageDadRunAnim.Restart(true, -1);
        // All positions in this sequence are read once, when it is built. The 3 s move therefore
        // targets 1150 left of the starting x, which is 433 beyond where the 1 s move ends (start
        // - 717). Timeline: at 1 s the ground shakes and the figure slides, at 2 s a harder shake
        // plays with the crash sound and bursts, at 2.5 s both roadblocks fly off spinning, and at
        // 3 s the road counts as clear.
        DOTween.Sequence()
              .Insert(1, m_Ground.DOShakeAnchorPos(2, 5, 30))
              .Insert(1, m_PageDad.DOAnchorPosX(m_PageDad.anchoredPosition.x -717, 1).SetEase(Ease.Linear))
              .InsertCallback(2, ()=>
              {
                  m_Ground.DOShakeAnchorPos(1, 20, 80);
                  SoundManager.Instance.PlayEffect(SoundName.effect_L13strick);
                BoomAnim();
              
             })
              .InsertCallback(2.5f, ()=>
              {
                  m_RoadBlocks[0].DOAnchorPos(new Vector2(-456, 71), 0.5f).SetEase(Ease.Linear);
                  m_RoadBlocks[0].DORotate(new Vector3(0,0,360),0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
                  m_RoadBlocks[1].DOAnchorPos(new Vector2(-590,-198), 0.5f).SetEase(Ease.Linear);
                  m_RoadBlocks[1].DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
             })
             .InsertCallback(3, ()=>
             {
                 m_IsCanGoOn = true;
             })
              .Insert(3, m_PageDad.DOAnchorPos(new Vector2(m_PageDad.anchoredPosition.x - 1150, m_PageDad.anchoredPosition.y-72), 1).SetEase(Ease.Linear))
              .InsertCallback(3.9f,()=>
             {
                 // Stops the running loop, resets both limbs and the scale, hides child 7, starts
                 // the looping tear, and lets child 10 receive clicks.
                 m_PageDadRunAnim.Kill();
                 m_PageDadsAndGeorges[1].localRotation = Quaternion.Euler(0, 0, 0);
                 m_PageDadsAndGeorges[3].localRotation = Quaternion.Euler(0, 0, 0);
                 m_PageDad.localScale = new Vector3(1,1,1);
                 m_PageDadsAndGeorges[7].GetComponent<Image>().color = Color.clear;
                 TeerAnim();
                 SoundManager.Instance.PlayEffect(SoundName.effect_L22cry);
                 m_TeersAnim.Restart(true, -1);
                 m_PageDadsAndGeorges[10].GetComponent<Image>().raycastTarget = true;
             });
    }

    public void GetL22Teers()
    {
        // Clears the stop flags and restarts the character, which resumes the movement halted in
        // ArrivePos.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
        m_CHMain.StartMove();
    }

    public void CaneVimeClickEvent()
    {
        // The bean only grows child 2. The second branch needs m_IsUsedMagicBean, so the tears
        // item is accepted only after the bean was used.
        if (m_WindowBag.IsSelect("L22MagicBean"))
        {
            m_StepNow = 6;
            m_IsUsedMagicBean = true;
            m_WindowBag.UseItem();
            m_CaneVineTrans[2].DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic);
        }
        if (m_IsUsedMagicBean && m_WindowBag.IsSelect("L22GeorgesTeer"))
        {
            m_StepNow = 7;
            m_WindowBag.UseItem();
            // Grows child 3, waits 0.1 s, grows child 4, then lets children 8 and 9 receive
            // clicks, each step with a click sound.
            DOTween.Sequence()
                .AppendCallback(()=>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_gameclick);

                })
                .Append(m_CaneVineTrans[3].DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic))
                .AppendInterval(0.1f)
                .AppendCallback(()=>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_gameclick);
                })
                .Append(m_CaneVineTrans[4].DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic))
                .AppendCallback(()=>
                {
                    m_CaneVineTrans[8].GetComponent<Image>().raycastTarget = true;
                    m_CaneVineTrans[9].GetComponent<Image>().raycastTarget = true;
                });
        }
    }

    public void SendFoodClickEvent()
    {
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        // Captured once, so both callbacks swap visibility on the same standing image.
        Image ChMainStandimg = m_CaneVineTrans[5].GetComponent<Image>();
        // Finishes the run and kills every looping tween before the ending plays, so no loop keeps
        // running behind it.
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        StopAllAnim();
        // The moving character is hidden while a standing copy walks to x = 102.5 over 1 s. The
        // two images then swap back, and the laugh and food are shown. After 0.3 s the character
        // walks to x = 1000 over 2 s, and only then is Success(0) called.
        DOTween.Sequence()
             .AppendInterval(0.1f)
            .AppendCallback(()=>
             {
                 m_CHMain.m_Face.color = Color.clear;
                 m_CHMain.m_Body.color = Color.clear;
                 ChMainStandimg.color = Color.white;
          
             })
            .Append(m_CaneVineTrans[5].DOAnchorPosX(102.5f, 1).SetEase(Ease.Linear))
            .AppendInterval(0.1f)
            .AppendCallback(()=>
             {
                 m_CHMain.m_Face.color = Color.white;
                 m_CHMain.m_Body.color = Color.white;
                 ChMainStandimg.color = Color.clear;
                 m_GirlLaugh.color = Color.white;
                 m_TakeoutFood.color = Color.white;
                 SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                 GetAchieve(0);
             })
            .AppendInterval(0.3f)
            .AppendCallback(()=> 
            {
                m_CHMain.StartMove();
                m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 2).OnComplete(() =>
                 {
                     Success(0);
                 });
            });
    }

    public void ClickDoorEvent()
    {
        GetAchieve(2);
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        StopAllAnim();
        // Door sound, then after 0.3 s the guard sound plays and the captured picture replaces the
        // character. Failed(0) follows 1 s later.
        DOTween.Sequence()
            .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor))
            .AppendInterval(0.3f)
           .AppendCallback(()=>
             {
                 SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2);
                 m_CHMain.m_Body.color = Color.clear;
                 m_CHMain.m_Face.color = Color.clear;
                 m_BeCatched.color = Color.white;
                 m_DoorOpen.color = Color.white;
             })
            .AppendInterval(1)
            .AppendCallback(()=>
             {
                Failed(0);
             });
    }

    public override void ArrivePos(int index)
    {
        // Waypoints 0, 1, 3 and 4 halt the character until a later event restarts it. Waypoint 2
        // crashes only while m_IsCanGoOn is still false, which is before the 3 s mark of
        // SetL22BabyCar.
        if (index == 0)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 2)
        {
            if (!m_IsCanGoOn)
            {
                ShowBoomEffect();
                HitRoadBlock();
            }
        }
        else if (index == 3)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 4)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }
    void PointerTurn()
    {
        m_IsStopTurning = true;
        // The target is a random angle plus 1800 degrees, which is five extra full turns.
        // FastBeyond360 makes the pointer actually spin them, over 3 s.
        m_PointerTurnAnim = m_Pointer.DORotate(new Vector3(0, 0, Random.Range(0f, 360f) + 360 * 5), 3, RotateMode.FastBeyond360)
               .OnComplete(() =>
               {
                   if (m_IsCheat)
                   {
                       // The rigged branch never clears m_IsStopTurning and turns off clicks on
                       // m_BigTurnEvent, so the wheel cannot be spun again. Instead it grants
                       // L22CowToy, makes the merchant clickable and resumes movement.
                       DOTween.Sequence()
                       .Append(m_Pointer.DORotate(new Vector3(0, 0, 180), 0.3f).SetEase(Ease.OutElastic))
                       .AppendInterval(0.5f)
                       .AppendCallback(() =>
                       {
                           m_Magnet.color = Color.clear;
                           m_MagnetSingle.GetComponent<Image>().color = Color.clear;
                           m_MagnetAnim.Kill();
                           m_CowToy.color = Color.clear;
                           m_WindowBag.GetItem("L22CowToy");
                           m_Merchant.raycastTarget = true;
                           m_BigTurnEvent.raycastTarget = false;
                           m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                           m_CHMain.StartMove();
                       });
                   }
                   else
                   {
                       // eulerAngles.z is reported in [0, 360), so a single range check against
                       // the 96 to 108 window is enough.
                       if (m_Pointer.eulerAngles.z >= m_WinRight && m_Pointer.eulerAngles.z <= m_WinLeft)
                       {
                           m_IsStopTurning = false;
                       }
                       else
                       {
                           // A miss shakes the pointer for 0.3 s and rotates it to (108 + 96) / 2
                           // = 102 over 0.2 s. Both paths then allow another spin.
                           DOTween.Sequence()
                        .Append(m_Pointer.DOShakeAnchorPos(0.3f, 5, 50).SetEase(Ease.Linear))
                        .Append(m_Pointer.DORotate(new Vector3(0, 0, (m_WinLeft + m_WinRight) / 2), 0.2f).SetEase(Ease.Linear))
                        .OnComplete(() =>
                        {
                            m_IsStopTurning = false;
                        });
                       }

                   }
               });
    }

    /// <summary>
    /// 初始化磁铁动画
    /// </summary>
    void InitMagnetAnim()
    {
        // Alternates two poses every 0.2 s, a 0.4 s cycle that loops forever.
        m_MagnetAnim = DOTween.Sequence().AppendCallback(() =>
        {
            m_MagnetSingle.localRotation = Quaternion.Euler(180, 0, 280);
        })
        .AppendInterval(0.2f)
        .AppendCallback(() =>
        {
            m_MagnetSingle.localScale = new Vector3(1, 1, 1);
            m_MagnetSingle.localRotation = Quaternion.Euler(0, 0, 170);
        })
        .AppendInterval(0.2f)
        .SetLoops(-1).SetAutoKill(false);
        // Rewind resets the sequence and pauses it, so it waits until BigTurnClickEvent restarts
        // it.
        m_MagnetAnim.Rewind();
    }

    /// <summary>
    /// 撞到路障
    /// </summary>
    void HitRoadBlock()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_Allcrash);
        // Ends the run at once, so the pointer and wheel stop while the crash plays.
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_FallWheel.enabled = true;
        var l_FallWheel = m_FallWheel.GetComponent<RectTransform>();
        // The wheel starts at 0.2 s and makes 5 hops of height 200 over 3 s, ending 800 to the
        // left. At 0.3 s the character root is swapped for the fallen figure. The appended 1.5 s
        // interval starts after everything else, so OnComplete fires at 3.2 + 1.5 = 4.7 s.
        DOTween.Sequence().Insert(0.2f, l_FallWheel.DOJumpAnchorPos(new Vector2(l_FallWheel.anchoredPosition.x - 800, l_FallWheel.anchoredPosition.y), 200, 5, 3).SetEase(Ease.OutCubic))
            .InsertCallback(0.3f, () =>
            {
                m_CHMain.m_Root.gameObject.SetActive(false);
                m_ChMainFallDown.SetActive(true);
            })
            .AppendInterval(1.5f)
            .OnComplete(() =>
            {
                StopAllAnim();
                // Failed(1) is called only after the car's InitPos finishes and calls back.
                m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(1);
                });
            });
    }

    void ShowBoomEffect()
    {
        // The flash grows to full size in 0.2 s while the Yoyo fade goes in over 0.2 s and back
        // out over 0.2 s.
        DOTween.Sequence()
            .Insert(0, m_HitBoomEffect.DOScale(new Vector3(1, 1, 1), 0.2f))
            .Insert(0, m_HitBoomEffect.GetComponent<Image>().DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo));
    }

    /// <summary>
    /// 爸爸跑步动画
    /// </summary>
    void PageDadRun()
    {
        // The limbs start at +40 and -40 degrees and swing to -20 and +20 in 0.15 s. The Yoyo loop
        // swings them back and forth until the sequence is killed.
        m_PageDadsAndGeorges[1].localRotation = Quaternion.Euler(0, 0, 40);
        m_PageDadsAndGeorges[3].localRotation = Quaternion.Euler(0, 0, -40);
        m_PageDadRunAnim = DOTween.Sequence().Insert(0, m_PageDadsAndGeorges[1].DORotate(new Vector3(0, 0, -20), 0.15f).SetEase(Ease.Linear))
            .Insert(0, m_PageDadsAndGeorges[3].DORotate(new Vector3(0, 0, 20), 0.15f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        m_PageDadRunAnim.Rewind();
    }

    void BoomAnim()
    {
        // Start times add up, 0.03 to 0.05 s per burst, so the third burst starts between 0.09 and
        // 0.15 s. Each burst tilts 30 degrees in a random direction and starts fading 0.75 s after
        // it appears.
        float time = 0;
        foreach (var item in m_BoomEffects)
        {
            time += Random.Range(0.03f, 0.05f);
          DOTween.Sequence()
            .Insert(time, item.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutCubic))
            .Insert(time, item.DORotate(new Vector3(0, 0, 30 * Mathf.Sign(Random.Range(-1f, 1f))), 0.3f).SetEase(Ease.Linear))
            .Insert(time + 0.75f, item.GetComponent<Image>().DOFade(0, 0.4f).SetEase(Ease.Linear));
        }
    }

    void TeerAnim()
    {
        // The tear grows in 0.3 s and slides for 0.5 s, ending at 0.8 s. Its fade is inserted at
        // 0.5 s, so it runs during the last 0.3 s of the slide before the loop repeats.
        m_TeersAnim =  DOTween.Sequence()
             .Append(m_PageDadsAndGeorges[9].DOScale(Vector3.one, 0.3f).SetEase(Ease.Linear))
             .Append(m_PageDadsAndGeorges[9].DOAnchorPos(new Vector2(-6.8f, -94.9f), 0.5f).SetEase(Ease.Linear))
             .Insert(0.5f, m_PageDadsAndGeorges[9].GetComponent<Image>().DOFade(0,0.3f).SetEase(Ease.Linear))
            .SetLoops(-1).SetAutoKill(false);
        m_TeersAnim.Rewind();
    }

    void BubbleAnim()
    {
        // Bobs the bubble to y = 235 and back, 0.5 s each way, until Merchant or StopAllAnim kills
        // it.
        m_BubbleAnim = m_Bubble.DOAnchorPosY(235, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }

    void StopAllAnim()
    {
        // Kills all four looping tweens. They outlive their runs because auto-kill is off, so they
        // must be killed by hand.
        m_BubbleAnim.Kill();
        m_MagnetAnim.Kill();
        m_PageDadRunAnim.Kill();
        m_TeersAnim.Kill();
    }
}
