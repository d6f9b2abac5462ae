/*
 * Runs this level as a chain of DOTween sequences. The player takes a lock out of a wobbling box,
 * trades corn for L18Papapa, and can put either item in the car; the ending depends on what was
 * placed. Items go through m_WindowBag, walking through m_CHMain and m_WindowStart, and most
 * visuals are switched by setting Image colors to white or clear. The color of m_WheelLock and the
 * flag m_IsPutPapapa carry the player's choices forward to QieManStartMove and QieRun, which pick
 * Failed or Success. Arriving at position 0 sets m_IsArrivePosi, so Update pins the character
 * every frame until an ending clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level18 : LevelBase {

    public GameObject m_Door;
    public Image m_Papapa, m_Battery, m_GetPapapa, m_WheelLock, m_PanicFace;
    public Image m_QieManHand, m_QieManHide, m_StoreStaff, m_QieManRide;
    public Image m_ChMainStand, m_ChMainForward,m_ClickCarEvent, m_PapapaWithQieMan, m_QieManStealStand,m_ChMainForwardLeave;
    public RectTransform m_Lock, m_Seat, m_BoxGate, m_BoomEffect, m_QieManRunAway;
    /// <summary>
    /// Filled in Init. GetComponentsInChildren includes m_Door's own RectTransform, so index 0 is
    /// the root. Index 1 is made clickable on arrival, and 4 and 5 are the two sliding panels.
    /// </summary>
    RectTransform[] m_Doors;

    /// <summary>
    /// Kept so QieManStartMove can attach its OnComplete after QieManOut creates the tween.
    /// </summary>
    Tweener m_QieOutAnim;
    /// <summary>
    /// Endless wobble built by BoxGateAnim; it is killed when the lock is taken or by StopAllAnim.
    /// </summary>
    Sequence m_BoxGateAnim;
    /// <summary>
    /// The thief's run. It is killed early on the explosion path so its failing OnComplete never
    /// runs.
    /// </summary>
    Sequence m_QieManStealBaAnim;
    /// <summary>
    /// Set only once the put-in-car animation has finished, so a run that starts before then takes
    /// the failing path.
    /// </summary>
    bool m_IsPutPapapa;
    /// <summary>
    /// While true, Update stops the character each frame; both endings clear it before walking the
    /// character off.
    /// </summary>
    bool m_IsArrivePosi;

    private void Update()
    {
        if (m_IsArrivePosi)
        {
            //避免已經分身，還會走回來pos0
            AbsoluteCantMove();
        }
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        m_Doors = m_Door.GetComponentsInChildren<RectTransform>();

        // BoxGateAnim leaves the wobble rewound at its start pose; Restart then plays it from the
        // beginning.
        BoxGateAnim();
        m_BoxGateAnim.Restart(true, -1);
    }

    public void ClickCarEvent()
    {
        if (m_WindowBag.IsSelect("L18Papapa"))
        { 
            // Each branch uses up the selected item before acting; the step numbers differ by
            // item.
            m_StepNow = 4;
            m_WindowBag.UseItem();
            PutPapapaInCar();
        }
        else if (m_WindowBag.IsSelect("L18Lock"))
        {
            m_StepNow = 3;
            m_WindowBag.UseItem();
            // Showing the wheel lock also records the choice, because QieManStartMove tests this
            // exact color.
            m_WheelLock.color = Color.white;
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(()=> { SoundManager.Instance.PlayEffect(SoundName.effect_L18lock); });
        }
    }

    public void GetL18Papapa()
    {
        // Only a selected corn gives the item. Tapping with anything else selected, or nothing,
        // ends the level.
        if (m_WindowBag.IsSelect("L18Corn"))
        {
            m_WindowBag.UseItem();
            m_WindowBag.GetItem("L18Papapa");
            m_GetPapapa.color = Color.clear;
        }
        else
        {
            // Movement, the pointer and the loops are all stopped before the failure scene, so
            // nothing moves under it.
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();

            SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2);
            DOTween.Sequence().AppendCallback(()=> {
                m_StoreStaff.color = Color.white;
                m_CHMain.m_Face.color = Color.clear;
                m_PanicFace.color = Color.white;
            }).AppendInterval(1f).AppendCallback(()=> {
                // After the 1 s pause, car 1 is sent to the character's position, and Failed(2)
                // runs when it arrives.
                m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position,()=> { Failed(2); });
            });
        }
    }

    public void GetL18Lock()
    {
        // lockImgs[0] later has its clicks turned off and lockImgs[1] is hidden, once the lock has
        // risen.
        var lockImgs = m_Lock.GetComponentsInChildren<Image>();
        var boxGateImg = m_BoxGate.GetComponent<Image>();
        // The gate is hidden while the lock rises to Y 88 with an overshoot, then shown again,
        // still and upright.
        DOTween.Sequence().AppendCallback(()=> 
        {
            boxGateImg.color = Color.clear;
        }).Append(m_Lock.DOAnchorPosY(88f, 0.5f).SetEase(Ease.OutBack)).AppendCallback(()=>
        {
            lockImgs[0].raycastTarget = false;

            lockImgs[1].color = Color.clear;
            boxGateImg.color = Color.white;
            // Rewind puts the gate back in its start pose before Kill. Rotation is then forced to
            // 0, since that start pose is tilted 5 degrees.
            m_BoxGateAnim.Rewind(true);
            m_BoxGateAnim.Kill();
            m_BoxGate.localRotation = Quaternion.Euler(0, 0, 0);
        }).OnComplete(()=> 
        { 
            // The item is added only after the whole pop-up has played.
            m_WindowBag.GetItem("L18Lock"); 
        });
    }

    public override void ArrivePos(int index)
    {
        // Index 0 means the character has reached the car; index 1 only stops movement.
        if(index == 0)
        {
            m_IsArrivePosi = true;
            // The door image and the car hotspot are made clickable here.
            m_Doors[1].GetComponent<Image>().raycastTarget = true;
            m_ClickCarEvent.raycastTarget = true;
            DOTween.Sequence().AppendInterval(0.5f).AppendCallback(()=> {
                // After 0.5 s the walking body and face are hidden and the standing sprite takes
                // their place.
                m_CHMain.m_Face.color = m_CHMain.m_Body.color = Color.clear;
                m_ChMainStand.color = Color.white;
            });
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }

    void AbsoluteCantMove()
    {
        // Scale is reset to one along with the stop flags.
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }

    //存有箱子無鎖；無箱子無鎖
    void BoxGateAnim()
    {
        // Start pose is tilted 5 degrees. The sequence moves to Y 66 in 0.2 s and tilts to -5 in
        // 0.5 s, and the endless Yoyo loop swings it back and forth. Rewind leaves it at the start
        // pose without playing.
        m_BoxGate.localRotation = Quaternion.Euler(0, 0, 5);
        m_BoxGateAnim = DOTween.Sequence().Insert(0, m_BoxGate.DOAnchorPosY(66f, 0.2f)).Insert(0, m_BoxGate.DORotate(new Vector3(0, 0, -5), 0.5f)).SetLoops(-1, LoopType.Yoyo);
        m_BoxGateAnim.Rewind(true);
    }

    void PutPapapaInCar()
    {
        // After 0.5 s the seat tips to -90. The item then shows, drops to Y -10 in 0.4 s, and the
        // seat rights itself, so m_IsPutPapapa is set about 2.1 s after the click.
        DOTween.Sequence().AppendInterval(0.5f).Append(m_Seat.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBack)).AppendCallback(()=> 
        {
            DOTween.Sequence().AppendCallback(()=> {
                m_Papapa.color = Color.white;
            }).AppendInterval(0.2f).Append(m_Papapa.GetComponent<RectTransform>().DOAnchorPosY(-10f,0.4f).SetEase(Ease.Linear)).Append(m_Seat.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InBack)).OnComplete(()=> 
            { 
                m_IsPutPapapa = true;
            });
        });
    }

    void GetL18Inside()
    {
        // Movement stops before the doors open.
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();


        //刷刷 (拉開門)
            DOTween.Sequence().InsertCallback(0, ()=> { SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator); }).Insert(0,m_Doors[4].DOAnchorPosX(-70f,0.5f).SetEase(Ease.Linear)).Insert(0,m_Doors[5].DOAnchorPosX(148f,0.5f).SetEase(Ease.Linear)).
            OnComplete(()=>
            {
            // Once the doors are open, the character faces forward 0.2 s later, and 0.2 s after
            // that the doors start to close. The close is not waited for, so QieManStartMove
            // starts at about 0.4 s while the doors are still sliding.
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(()=> {
                m_ChMainForward.color = Color.white;
                m_ChMainStand.color = Color.clear;
            }).AppendInterval(0.2f).AppendCallback(()=> {
                DOTween.Sequence().Insert(0, m_Doors[4].DOAnchorPosX(4.5f, 0.5f).SetEase(Ease.Linear)).Insert(0, m_Doors[5].DOAnchorPosX(79f, 0.5f).SetEase(Ease.Linear));
            }).OnComplete(()=> {
                QieManStartMove();
            });
        });
    }

    //鞏固門縫剛好塞完刷手
    void QieManOut()
    {
        m_QieOutAnim = m_QieManHide.GetComponent<RectTransform>().DOAnchorPosX(400f, 2f).SetEase(Ease.Linear);//關於鞏固會長出來的速度
    }

    //一開始出來時，鞏固身體在門外；看到互動後，身體會整個變色，點擊才移動
    void QieManStartMove()
    {
        // The tween must exist before OnComplete is attached, so QieManOut runs first.
        QieManOut();
        m_QieOutAnim.OnComplete(() =>
        {
            // Exact equality with Color.white, so only the lock shown by ClickCarEvent counts.
            if (!m_WheelLock.color.Equals(Color.white))
            {      
                //小朋友：成功逃脫，觸發認為失敗；跑路動畫（直接挑屬性正常正-20-800）隨便跑出去看長手過程 （死亡動畫）
                GetAchieve(1);
                // With no lock, achievement 1 is given and the thief rides off. After 1 s
                // m_IsArrivePosi is cleared so the character can walk to X 1000, then Failed(0)
                // runs.
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                StopAllAnim();

                m_QieManHide.color = Color.clear;
                m_QieManRide.color = Color.white;
                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => { 
                    SoundManager.Instance.PlayEffect(SoundName.effect_L18huaiXiao); 
                    m_IsArrivePosi = false;
                    m_CHMain.StartMove();
                    m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2f).OnComplete(()=>{ Failed(0); });
                });
            }
            else
            {
                // With the lock, the seat tips and the thief appears and rises to Y 40.6, then the
                // hand shows. 0.4 s later the car contents vanish and the runaway sprite takes
                // over.
                DOTween.Sequence().Append(m_Seat.DORotate(new Vector3(0, 0, -90), 0.5f).SetEase(Ease.OutBack)).AppendCallback(()=> {
                    m_QieManStealStand.color = Color.white;
                    m_QieManHide.color = Color.clear;
                }).Append(m_QieManStealStand.GetComponent<RectTransform>().DOAnchorPosY(40.6f,0.3f).SetEase(Ease.OutBack)).AppendCallback(()=> 
                {
                    m_QieManHand.color = Color.white;
                    SoundManager.Instance.PlayEffect(SoundName.effect_L18huaiXiao);
                    //刷手拿棒棒
                    DOTween.Sequence().AppendInterval(0.4f).AppendCallback(()=> 
                    {
                        m_Battery.color = Color.clear;
                        m_Papapa.color = Color.clear;
                        m_QieManStealStand.color = Color.clear;
                        m_QieManHand.color = Color.clear;
                        m_QieManRunAway.GetComponent<Image>().color = Color.white;
                        // The carried item is drawn on the runaway only if the put-in-car
                        // animation had finished.
                        if (m_IsPutPapapa)
                        {
                            m_PapapaWithQieMan.color = Color.white;
                        }
                        QieRun();
                    });
               });
            }
         });
     }

    void QieRun()
    {
        m_WindowStart.m_PointerTweener.Pause();

        // Runs to X 500 over 2 s, and reaching the end means achievement 2 and failure. Callbacks
        // at 0 and 0.2 s start the bounce and may switch to the other ending.
        m_QieManStealBaAnim = DOTween.Sequence().Insert(0, m_QieManRunAway.DOAnchorPosX(500f, 2f).OnComplete(()=>
        {
            GetAchieve(2);
            m_QieManRunAway.GetComponent<Image>().color = Color.clear;
            m_QieManRunAway.DOKill();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            Failed(0);
        })).InsertCallback(0, () =>
           {
               // Bounces to Y 60 and back every 0.2 s until DOKill stops it.
               m_QieManRunAway.DOAnchorPosY(60f,0.2f).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo);
           })
           .InsertCallback(0.2f, () => 
           {
               // m_IsPutPapapa is checked once, 0.2 s into the run. If it is false, the run
               // completes and fails.
               if (m_IsPutPapapa)
               {
                   SoundManager.Instance.PlayEffect(SoundName.effect_L18boom);
                   // Killing the sequence and the bounce stops the run, and a killed tween does
                   // not fire OnComplete, so Failed(0) is skipped.
                   m_QieManStealBaAnim.Kill();
                   m_QieManRunAway.DOKill();
                   SoundManager.Instance.PlayEffect(SoundName.effect_L18buDaGong);
                   //棒棒爆炸動畫
                   DOTween.Sequence().Insert(0, m_BoomEffect.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack))
                       .Insert(0.3f, m_BoomEffect.GetComponent<Image>().DOFade(0, 0.2f))
                       .Insert(0.4f, m_QieManRunAway.DORotate(new Vector3(0, 0, 720), 1f, RotateMode.FastBeyond360))
                       .Insert(0.4f, m_QieManRunAway.DOAnchorPosY(1050f, 1f).SetEase(Ease.Linear))
                       .OnComplete(()=> {
                           // The battery is moved up to Y 950 and dropped to -33.5 over 2 s with
                           // two full spins.
                           RectTransform papapaOld = m_Battery.GetComponent<RectTransform>();
                           papapaOld.anchoredPosition = new Vector2(papapaOld.anchoredPosition.x, 950);
                           m_Battery.color = Color.white;
                           DOTween.Sequence().Insert(0, papapaOld.DORotate(new Vector3(0, 0, 720), 2f, RotateMode.FastBeyond360))
                               .Insert(0, papapaOld.DOAnchorPosY(-33.5f, 2f).SetEase(Ease.Linear))
                               .OnComplete(() => {
                                   // The character then turns to leave, the seat rights itself and
                                   // the doors open from 0.5 s.
                                   m_ChMainForward.color = Color.clear;
                                   m_ChMainForwardLeave.color = Color.white;
                                   DOTween.Sequence()
                                       .Insert(0, m_Seat.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InBack))
                                       .Insert(0.5f, m_Doors[4].DOAnchorPosX(-70f,0.5f).SetEase(Ease.Linear))
                                       .Insert(0.5f, m_Doors[5].DOAnchorPosX(148f, 0.5f).SetEase(Ease.Linear))
                                       .OnComplete(()=>
                                       {
                                           DOTween.Sequence().AppendCallback(()=> {
                                               SoundManager.Instance.PlayEffect(SoundName.effect_L18lock);
                                           }).AppendInterval(0.2f).AppendCallback(()=> {
                                               // After the lock sound and 0.2 s, achievement 0 is
                                               // given, the normal character sprites return and the
                                               // wheel lock is hidden.
                                               GetAchieve(0);
                                               m_ChMainForwardLeave.color = Color.clear;
                                               m_CHMain.m_Body.color = Color.white;
                                               m_CHMain.m_Face.color = Color.white;
                                               m_WheelLock.color = Color.clear;
                                           }).AppendCallback(()=> {
                                               DOTween.Sequence().InsertCallback(0, ()=> { SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator); }).Insert(0, m_Doors[4].DOAnchorPosX(4.5f, 0.5f).SetEase(Ease.Linear)).Insert(0, m_Doors[5].DOAnchorPosX(79f, 0.5f).SetEase(Ease.Linear));
                                           }).AppendInterval(1f).OnComplete(()=> 
                                           {
                                               m_WindowStart.GameFinish();
                                               StopAllAnim();
                                               // Clearing the flag stops Update from pinning the
                                               // character, so it can walk to X 1000 and reach
                                               // Success(0).
                                               m_IsArrivePosi = false;
                                               m_CHMain.StartMove();
                                               m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2f).OnComplete(() => { Success(0); });
                                           });
                                       });
                                   });
                               });
               }
           });
    }

    void StopAllAnim()
    {
        // Kills the gate wobble, every tween on the runaway and the run sequence.
        m_BoxGateAnim.Kill();
        m_QieManRunAway.DOKill();
        m_QieManStealBaAnim.Kill();
    }
}
