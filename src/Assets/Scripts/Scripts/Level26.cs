/*
 * Runs a multi-stage scripted runner level built from DOTween sequences on UI RectTransforms. An
 * outside caller reports progress through ArrivePos, and each index starts one stage: landing, a
 * storm phase the player survives with the jump button, a car and bat ride, three weather hazards,
 * a slow-down, and the final store scene. Hazard stages start a timer, and when it ends the
 * matching IsClicked check fails the level unless m_OperationDic holds the name of the click
 * handler (SnowClound, SunLaugh, FullScreenClickEvent). FixedUpdate polls the storm for a catch.
 * StopAllAnim kills the stored tweens on every failure path before Failed(1) runs.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Level26 : LevelBase
{
    public Image[] m_Grils;
    public Image[] m_Signs;
    public Image m_Black;
    public Text[] m_Texts;
    public RectTransform m_Dog;
    public GameObject m_ShareGo;
    public Image m_FullScreenClickEvent;
    public RectTransform m_Ground;
    public RectTransform m_ChMainStandPosi;

    /// <summary>
    /// Infinite yoyo hover on the character stand. It is built once in FlyingShakingAnim and then
    /// paused, played and killed by later stages, so it must exist before step 4, step 9 or a
    /// dragon click touches it.
    /// </summary>
    private Tweener m_FlyingShaking;

    // StepOne Inspector
    [Header("StepOne Inspector")]

    public int m_SpownNum;
    public float m_StormSpeed; //风暴移动速度
    public float m_StormSpownSpeed; //风暴生成频率
    public RectTransform m_Water;
    public RectTransform m_Storm;
    public RectTransform m_Shadow;
    public RectTransform m_JumpBtn; //Ch主的跳动按钮
    public RectTransform m_Suerprise; //惊叹号（警示）
    public RectTransform m_RotatePoint; //CH主旋转碰撞车时，旋转的点
    public RectTransform m_StormStopPosi; //风暴移动到的位置 为了包住CH主 实际设为与CH主立绘一样的位置：
    public RectTransform m_StormStartPosi; //Storm的初始位置 为了从CH主后方刷出，然后赶在CH主落地时同步到达CH主的位置
    private Sequence m_TipsAnim; //显示提示动画
    private Sequence m_StormAnim; //Storm刷新动画序列
    private Sequence m_ChMainJumpAnim; //Ch主跳跃动画序列
    private Sequence m_ChMainCarJumpAnim; //Ch主和车跳跃动画序列
    private IEnumerator m_StormCor;

    /// <summary>
    /// Once set, Update stops all coroutines every frame, FixedUpdate stops checking the storm, and
    /// JumpBtn is ignored.
    /// </summary>
    private bool m_IsGameOver; //StepThree结束，游戏结束
    /// <summary>
    /// Set by FixedUpdate when StormBase reports a catch and cleared in the same tick, so the
    /// failure sequence is built only once.
    /// </summary>
    private bool m_BeCatchedByStorm; //游戏结束

    // StepTwo Inspector
    [Header("StepTwo Inspector")]
    public RectTransform m_Bats;
    public RectTransform m_Tongue;
    public RectTransform m_MountTai;
    public RectTransform m_Question;
    public RectTransform m_CarTransPosi;
    public RectTransform[] m_Cars;
    private Tweener m_DogAnim; //舌头动画
    private Tweener m_QuestionAnim; //牛问题动画
    private Sequence m_CarDestoryAnim; //CH主跳到车上时入水
    private PlayFrameBySprites[] m_BatsAnim; //蝙蝠飞行动画
    private bool m_BatsAnimState; //蝙蝠飞行动画状态

    // StepThree Inspector
    [Header("StepThree Inspector")]
    public RectTransform m_FlySword; //剑
    public RectTransform m_Chicken;
    private RectTransform[] m_BatsTrans; //StepThree绿刺客位置

    // StepFour Inspector
    [Header("StepFour Inspector")]
    public GameObject m_ChMainFallDown; //Ch主倒地
    public Image m_HotFace; //太阳笑的Face
    public Image m_ColdFace; //冰冻Face
    public Image m_HeatFace; //炎热Face
    public Image m_BecomeSnowMan; //变成雪人
    public RectTransform m_Sun;
    public RectTransform m_Sweat; //太阳流汗
    public RectTransform m_Dragon;
    public RectTransform m_RainClound; //雨云
    public RectTransform m_SnowClound; //雪云
    public RectTransform m_ColorfulClound;
    private Image[] m_Suns;
    private Tweener m_BeWetAnim; //被淋湿的BeWetAnim
    private Sequence m_SunLaugh; //太阳大笑动画
    private Sequence m_StepFourTest; //Step4逻辑测试
    /// <summary>
    /// True only between the dragon finishing its entry at step 7 and the first full-screen click,
    /// so FullScreenClickEvent acts once.
    /// </summary>
    private bool m_IsKillDragon; //是否击杀龙后的第二次触屏

    //StepFive Inspector
    [Header("StepFive Inspector")]
    public Image m_IsSelectedMask; //选择时的黑遮罩
    public Image m_ChMainForward;
    public RectTransform m_Store;
    public RectTransform m_GroundEnd;
    public Image[] m_StaffB;
    private RectTransform[] m_Stores;
    private float m_GroundPosiStart;
    private float m_GroundPosi;
    /// <summary>
    /// While true, Update recomputes the run speed from ground travel every frame. It is set at
    /// step 8.
    /// </summary>
    private bool m_IsStartDownSpeed;

    // Level ChMain Inspector
    [Header("Level ChMain Inspector")]
    public Image m_ChMainStand;
    public Image m_ChMainJumpUp;
    public Image m_ChMainJumpDown;
    public RectTransform m_ChMainStandTrans;

    /// <summary>
    /// Cleared at the start of the car-jump sequence and restored on its completion, so JumpBtn
    /// cannot restart a jump in mid-air.
    /// </summary>
    private bool m_ChMainIsGrounded = true; //CH主是否落地
    private float m_SpeedCur = AppConst.SpeedUp;
    /// <summary>
    /// Ground travel, in anchored units, over which DownSpeed scales the speed from m_SpeedCur down
    /// to zero before its clamp applies.
    /// </summary>
    private float m_Dis = 900f;

    private void Update()
    {
        // Stopping coroutines here ends the StormCome loop, so no further storms spawn after a
        // catch.
        if (m_IsGameOver)//当CH主碰击Storm时
        {
            StopAllCoroutines();
        }
        if (m_IsStartDownSpeed)
        {
            // Sampled before DownSpeed so the slowdown uses this frame's ground offset.
            m_GroundPosi = m_WindowStart.m_GroundRoot.anchoredPosition.x;
            DownSpeed();
        }
    }

    private void FixedUpdate()
    {
        // The storm's own component reports the catch. The !m_IsGameOver guard stops repeated
        // triggering after the first catch.
        if (!m_IsGameOver && m_Storm.GetComponent<StormBase>().m_BeCatched)
        {
            m_BeCatchedByStorm = true;
        }
        if (m_BeCatchedByStorm)//当CH主碰击Storm
        {
            GetAchieve(1); //第二个小成就
            m_IsGameOver = true;
            m_BeCatchedByStorm = false;
            RectTransform chMainRoot = m_CHMain.m_Root.GetComponent<RectTransform>();
            // Failure animation: state is frozen at time 0. From 0.25s the character root spins
            // two full turns (720° with FastBeyond360) while rising to y 1080 over 1s, and
            // Failed(1) runs when the sequence ends, at about 1.25s.
            DOTween.Sequence().AppendCallback(() =>
            {
                StopAllAnim();
                m_WindowStart.GameFinish();
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
                m_HeatFace.color = Color.white;
                // Hides the normal face so the heat face enabled on the previous line shows in its
                // place.
                m_CHMain.m_Face.color = Color.clear;
                m_Shadow.GetComponent<Image>().color = Color.clear;
            })
                .InsertCallback(0.25f, () => { SoundManager.Instance.PlayEffect(SoundName.effect_L11out, 1f); })
                .Insert(0.25f, chMainRoot.DORotate(new Vector3(0, 0, 720), 1f, RotateMode.FastBeyond360))
                .Insert(0.25f, chMainRoot.DOAnchorPosY(1080, 1f).SetEase(Ease.OutQuart))
                .OnComplete(() =>
                {
                    Failed(1);
                });
        }
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        // Both reusable sequences are built here in a paused, rewound state so the storm coroutine
        // and JumpBtn can Restart them later.
        InitStormAnim();
        InitChMainCarJumpAnim();
        // With storms to spawn, the bag tween reverses after 1s and the jump button pops in 1s
        // later. With none, the storm and button are hidden at once.
        if (m_SpownNum != 0)
        {
            DOTween.Sequence()
                 .AppendInterval(1f)
                    .AppendCallback(() => m_WindowBag.m_BagTweener.PlayBackwards())
                 .AppendInterval(1f)
                 .Append(m_JumpBtn.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack));
        }
        else
        {
            StopStorm();
        }

        // GetComponentsInChildren includes the root's own component when it has one, so index 0 of
        // these arrays can be the container itself. Later code relies on fixed indexes into these
        // arrays.
        m_BatsAnim = m_Bats.GetComponentsInChildren<PlayFrameBySprites>();
        m_BatsTrans = m_Bats.GetComponentsInChildren<RectTransform>();
        m_Suns = m_Sun.GetComponentsInChildren<Image>();
        m_Stores = m_Store.GetComponentsInChildren<RectTransform>();
    }

    /// <summary>
    /// Click handler for the full-screen catcher that step 7 enables. The character jumps 100 up
    /// and lands at its start height over 1.4s while the sword flies at the dragon, and the
    /// colourful cloud slides in at 0.7s.
    /// </summary>
    public void FullScreenClickEvent() //冰冻雨云一起来 注册点击事件以提前完成第二次动画
    {
        if (m_IsKillDragon)
        {
            m_FullScreenClickEvent.raycastTarget = false;
            m_IsKillDragon = false;
            m_FlyingShaking.Pause();
            // Moving the stand marker and sword out from under the stand, while keeping their
            // world position, stops them riding along with the jump. The jump callback moves the
            // marker and the cloud back under the stand.
            m_ChMainStandPosi.SetParent(m_CHMain.transform, true);
            m_FlySword.SetParent(m_CHMain.transform, true);
            DOTween.Sequence()
                .InsertCallback(0f, () =>
                {
                    ChMainJumpAnim(0, 100, 0.7f, 0f, () =>
                    {
                        m_ColorfulClound.SetParent(m_ChMainStandTrans, true);
                        m_ChMainStandPosi.SetParent(m_ChMainStandTrans, true);
                        m_FlyingShaking.Play();
                    });
                })
                .InsertCallback(0f, () =>
                {
                    FlySwordKillDragon();
                })
                .InsertCallback(0.7f, () =>
                {
                    ColorfulCloundCome();
                });
        }
    }

    /// <summary>
    /// Click handler for the snow cloud: it hides the cold face and slides the cloud off to x -850
    /// over 0.8s, then makes it invisible.
    /// </summary>
    public void SnowClound()
    {
        m_ColdFace.color = Color.clear;
        m_SnowClound.DOAnchorPosX(-850, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
        {
            m_SnowClound.GetComponent<Image>().color = Color.clear;
        });
    }

    /// <summary>
    /// Click handler for the sun: it ends the sweat loop, hides the sweat, and slides the sun off
    /// to x -850 before deactivating it.
    /// </summary>
    public void SunLaugh()
    {
        m_HotFace.color = Color.clear;
        m_BeWetAnim.Kill(false);
        m_Sweat.localScale = Vector3.zero;
        m_Sun.DOAnchorPosX(-850, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
        {
            m_Sun.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// parameter must parse as an integer, or int.Parse throws. 0 shows the first girl and gives
    /// achievement 0. Any n ≥ 1 shows the second girl and sign n-1 (for example "2" shows
    /// m_Signs[1]) and gives achievement 2.
    /// </summary>
    public void ManModle(string parameter)
    {
        int index = int.Parse(parameter);
        // Both masks take raycasts so nothing below can be clicked during the ending. Only the
        // loading background is released when the sequence ends.
        m_IsSelectedMask.raycastTarget = true;
        UIRoot.Instance.m_LoadingBG.raycastTarget = true;
        // Timeline: the screen fades to black over 2s, then the fade swaps to m_Black and the pop
        // opens. Three texts are typed with 2s pauses, the fourth pops in, all four fade, the
        // black clears over 2s and the dog drops to y -715.
        DOTween.Sequence()
                .Append(UIRoot.Instance.m_LoadingBG.DOColor(Color.black, 2f))
                .AppendCallback(() =>
                {
                    m_WindowStart.m_UpTrans.anchoredPosition = new Vector2(0, 1000);
                    m_Black.color = Color.black;
                    UIRoot.Instance.m_LoadingBG.color = Color.clear;
                    LevelManager.Instance.OpenPop(m_Pops[1]);
                    if (index == 0)
                    {
                        m_Grils[0].enabled = true;
                        GetAchieve(0);
                    }
                    else
                    {
                        m_Grils[1].enabled = true;
                        m_Signs[index - 1].enabled = true;
                        GetAchieve(2);
                    }
                })
                .Append(m_Texts[0].DOText(LanguageManager.Instance.GetLanguage("214"), 0.5f).SetEase(Ease.Linear))
                .AppendInterval(2f)
                .Append(m_Texts[1].DOText("......", 0.5f))
                .AppendInterval(2f)
                .Append(m_Texts[2].DOText(LanguageManager.Instance.GetLanguage("215"), 0.5f))
                .AppendInterval(2f)
                .Append(m_Texts[3].rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBounce))
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    m_Texts[0].DOFade(0, 1f);
                    m_Texts[1].DOFade(0, 1f);
                    m_Texts[2].DOFade(0, 1f);
                    m_Texts[3].DOFade(0, 1f);
                })
                .Append(m_Black.DOColor(Color.clear, 2f))
                .Append(m_Dog.DOAnchorPosY(-715, 1f))
                .AppendCallback(() =>
                {
                    UIRoot.Instance.m_LoadingBG.raycastTarget = false;
                });
    }

    public void Btn_Success()
    {
        Success(0, () =>
        {
            WindowManager.Instance.GetWindow<Window_Result>(WindowName.Window_Result).ShowSpecialDonHomework();
        });
    }

    public void Btn_Share()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
        // The share object is hidden first so it does not appear in the capture.
        m_ShareGo.SetActive(false);
        // Unity writes this capture at the end of the current frame, so the share call is deferred
        // by a frame through CoroutineManager.
        ScreenCapture.CaptureScreenshot("ScreenShot.jpg");
        CoroutineManager.Instance.DelayFrame(() =>
        {
            MyUtility.Share();
        });
    }

    /// <summary>
    /// Entry point for stage progress. Each index starts one fixed stage of the level, and an index
    /// outside 0-9 does nothing.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {//CH主落地时
            m_WindowStart.m_ChangeDirectionAble = true;
            m_WindowStart.m_Speed = AppConst.SpeedUp;
        }
        else if (index == 1)
        {//StepOne跑完
            // The coroutine is kept in a field so StormCome can pass it to StopCoroutine when its
            // count runs out.
            m_StormCor = StormCome();
            StartCoroutine(m_StormCor);
        }
        else if (index == 2)
        {
            // Step 2 runs many timed pieces in parallel. The mountain turns at 7s, the cars leave
            // at 7.5s and 7s, and the character vanishes from the car at 0.7s. It hops 450 up and
            // lands 385 above where it started, then the bats are parented to the stand and the
            // hover loop begins.
            MountTaiTravel(7f);
            TonguePrPr();
            NewtonThinking();
            //车开走
            CarMove(m_Cars[0], -1600, 1.8f, 7.5f);
            CarMove(m_Cars[1], -1000, 2f, 7);
            DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
            {
                m_CHMain.m_Face.color = Color.clear;
                m_CHMain.m_Body.color = Color.clear;
            });
            ToggleBatsAnim();
            //CH主下蹲起跳
            ChMainMoveAnim(new Vector2(m_ChMainStandTrans.anchoredPosition.x, m_ChMainStandTrans.anchoredPosition.y + 75), 0f, 0.7f);
            ChMainJumpAnim(385f, 450f, 1f, 0.7f, () =>
            {
                //蝙蝠绿刺客靠近
                m_Bats.SetParent(m_ChMainStandTrans, true);
                FlyingShakingAnim();
                m_FlyingShaking.Restart(true, -1);
            });
            m_Bats.DOAnchorPosX(0, 1.7f).SetEase(Ease.Linear);
            DOTween.Sequence().AppendInterval(0.5f)
                .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_L2bird));
        }
        else if (index == 3)
        {
            // Parenting the character root to the car anchor, keeping its world position, makes it
            // follow the car before it sinks.
            m_CHMain.m_Root.SetParent(m_CarTransPosi, true);
            CarDestoryAnim();
        }
        else if (index == 4)
        {
            //蝙蝠靠近
            m_Bats.SetParent(m_CHMain.transform, true);
            m_FlyingShaking.Pause();
            m_ChMainStandPosi.SetParent(m_CHMain.transform, true);
            ChMainJumpAnim(0, 200, 0.8f, 0.7f, () =>
            {
                m_FlySword.SetParent(m_ChMainStandTrans, true);
                m_FlySword.SetSiblingIndex(0);
                m_ChMainStandPosi.SetParent(m_ChMainStandTrans, true);
                m_FlyingShaking.Play();
            });
            DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
            SoundManager.Instance.PlayEffect(SoundName.effect_L11chicken, true));
            // The chicken arrives at x 0 between 0.7s and 1.5s and scatters the bats. The sword
            // arrives at 1s, and at 1.8s the bats and chicken leave to x -800, after which both
            // are hidden and stopped.
            ObjectComeOut(m_Chicken, 0, 0.8f, 0.7f, () =>
            {
                BatsDispersal();
            });
            DOTween.Sequence().InsertCallback(1, () =>
            {
                FlySwordCome();
            }).InsertCallback(1.8f, () =>
            {
                m_Bats.DOAnchorPosX(-800, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    ToggleBatsAnim();
                    m_Bats.gameObject.SetActive(false);
                });
                m_Chicken.DOAnchorPosX(-800, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_Chicken.GetComponent<Image>().color = Color.clear;
                    m_Chicken.GetComponent<PlayFrameBySprites>().Stop();
                });
            });
        }
        else if (index == 5)
        {
            // Steps 5-7 each show the warning, slide a hazard in to x 0 over 0.8s and start a
            // timer. If the player does not click the hazard before the timer ends, the matching
            // IsClicked check fails the level.
            m_Suerprise.anchoredPosition = new Vector2(326, 450);
            ShowTips();
            ObjectComeOut(m_SnowClound, 0, 0.8f, 0, () =>
            {
                // The cloud only takes clicks once fully in place. The 3s check starts from then,
                // not from the step start.
                m_SnowClound.GetComponent<Image>().raycastTarget = true;
                m_ColdFace.color = Color.white;
                DOTween.Sequence().AppendInterval(3f)
                .AppendCallback(() =>
                {
                    IsClickedSnow();
                });
            });
        }
        else if (index == 6)
        {
            ShowTips();
            ObjectComeOut(m_Sun, 0, 0.8f, 0, () =>
            {
                m_Suns[1].raycastTarget = true;
                SunAnim();
            });
        }
        else if (index == 7)
        {
            ShowTips();
            ObjectComeOut(m_RainClound, 0, 0.8f, 0f, () =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L13transform);
                ObjectComeOut(m_Dragon, 220f, 0.8f, 0f, () =>
                {
                    // The dragon stops at x 220. From then a screen click counts, but the 2.5s
                    // check started when the rain cloud arrived, so the click window is shorter
                    // than 2.5s.
                    m_FullScreenClickEvent.raycastTarget = true;
                    m_IsKillDragon = true;
                });
                DOTween.Sequence().AppendInterval(2.5f)
                    .AppendCallback(() => IsClickedScreen());
            });
        }
        else if (index == 8)
        {
            // Stores the ground x at the start of the slowdown. DownSpeed measures travel from
            // this value.
            m_GroundPosiStart = m_WindowStart.m_GroundRoot.anchoredPosition.x;
            m_IsStartDownSpeed = true;
        }
        else if (index == 9)
        {
            // Final step: movement stops and the colourful cloud flies up and right by (500, 800).
            // The character jumps to 385 below its start and its sprite is replaced by the forward
            // one. Two stores slide in, the staff sprite swaps, and the first pop opens.
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_FlyingShaking.Pause();
            m_ColorfulClound.SetParent(m_CHMain.transform, true);
            DOTween.Sequence()
                .AppendInterval(0.4f)
                .Append(m_ColorfulClound.DOAnchorPos(new Vector2(m_ColorfulClound.anchoredPosition.x + 500, m_ColorfulClound.anchoredPosition.y + 800), 1f).SetEase(Ease.Linear));
            ChMainJumpAnim(-385, 200, 0.8f, 0, () =>
            {
                DOTween.Sequence()
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    m_ChMainStandTrans.gameObject.SetActive(false);
                    m_ChMainForward.color = Color.white;
                }).AppendInterval(0.8f)
                .AppendCallback(() =>
                {
                    // Fixed indexes into the GetComponentsInChildren result, so the child order
                    // under m_Store must not change.
                    m_Stores[2].DOAnchorPosX(104, 0.5f).SetEase(Ease.Linear);
                    m_Stores[3].DOAnchorPosX(-242, 0.5f).SetEase(Ease.Linear);
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    m_StaffB[0].color = Color.clear;
                    m_StaffB[1].color = Color.white;
                })
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    LevelManager.Instance.OpenPop(m_Pops[0]);
                });
            });
        }
    }

    /// <summary>
    /// MoveSpeed is a duration in seconds, not a speed. CallBack runs after the delay plus that
    /// duration.
    /// </summary>
    private void ChMainMoveAnim(Vector2 ToPosi, float MoveSpeed, float StartDelay = 0, System.Action CallBack = null)
    {
        DOTween.Sequence()
            .AppendInterval(StartDelay)
            .Append(m_ChMainStandTrans.DOAnchorPos(ToPosi, MoveSpeed).SetEase(Ease.Linear))
            .OnComplete(() =>
            {
                if (CallBack != null)
                {
                    CallBack();
                }
            });
    }

    /// <summary>
    /// The stand first rises by JumpHight over JumpSpeed seconds and then falls to its start y plus
    /// JumpToHight over another JumpSpeed seconds. Both targets use the y at call time, not at
    /// start time. Example: (385, 450, 1, 0.7) rises 0.7-1.7s, lands at +385 at 2.7s, and shows the
    /// falling sprite from 2.45s.
    /// </summary>
    private void ChMainJumpAnim(float JumpToHight, float JumpHight, float JumpSpeed, float StartDelay = 0, System.Action CallBack = null)
    {
        // A non-positive height or duration returns without animating, and the callback is then
        // never invoked.
        if (JumpHight <= 0 || JumpSpeed <= 0)
        {
            return;
        }
        m_ChMainJumpAnim = DOTween.Sequence()
                .InsertCallback(StartDelay, () => //0.7f 跳跃动画：CH主跳到至车外
                {
                    m_ChMainStand.color = Color.clear;
                    m_ChMainJumpUp.color = Color.white;
                })
                .Insert(StartDelay, m_ChMainStandTrans.DOAnchorPosY(m_ChMainStandTrans.anchoredPosition.y + JumpHight, JumpSpeed)
                    .SetEase(Ease.OutQuad))
                .InsertCallback(StartDelay + (JumpSpeed * 1.75f), () =>
                {
                    m_ChMainJumpUp.color = Color.clear;
                    m_ChMainJumpDown.color = Color.white;
                })
                .Insert(StartDelay + JumpSpeed, m_ChMainStandTrans.DOAnchorPosY(m_ChMainStandTrans.anchoredPosition.y + JumpToHight, JumpSpeed)
                    .SetEase(Ease.InQuad))
                .InsertCallback(StartDelay + (JumpSpeed * 2), () =>
                {
                    m_ChMainJumpDown.color = Color.clear;
                    m_ChMainStand.color = Color.white;
                })//跳跃动画
            .OnComplete(() =>
            {
                if (CallBack != null)
                {
                    CallBack();
                }
            });
    }

    private void FlyingShakingAnim()
    {
        // Bobs 30 units above the current y and back, one second each way, forever. AutoKill is
        // off so it can be paused and replayed. Rewind puts it back at the start, paused, until a
        // later Restart.
        m_FlyingShaking = m_ChMainStandTrans.DOAnchorPosY(m_ChMainStandTrans.anchoredPosition.y + 30f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo)
            .SetAutoKill(false);
        m_FlyingShaking.Rewind();
    }

    /// <summary>
    /// Slides only the x coordinate to PosiX over ComeOutSpeed seconds after StartDelay, then runs
    /// the optional callback.
    /// </summary>
    private void ObjectComeOut(RectTransform Trans, float PosiX, float ComeOutSpeed, float StartDelay = 0, System.Action CallBack = null)
    {
        DOTween.Sequence()
            .AppendInterval(StartDelay)
            .Append(Trans.DOAnchorPosX(PosiX, ComeOutSpeed).SetEase(Ease.Linear))
            .OnComplete(() =>
            {
                if (CallBack != null)
                {
                    CallBack();
                }
            });
    }

    private void ShowTips()
    {
        // The warning scales up over 0.2s and shrinks back at 0.6s. The field only holds the
        // latest call, so StopAllAnim kills only that one.
        m_TipsAnim = DOTween.Sequence()
          .Insert(0, m_Suerprise.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack))
          .Insert(0.6f, m_Suerprise.DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetEase(Ease.InBack));
    }

    private void InitStormAnim()
    {
        // Each storm pass shows the warning, then from 0.2s moves to the stop marker over
        // m_StormSpeed seconds. If the spawn count is used up, the storm and jump button are then
        // hidden. Otherwise the storm is reset to the origin for the next Restart.
        m_StormAnim = DOTween.Sequence().InsertCallback(0, () =>
        {
            ShowTips();
        }).Insert(0.2f, m_Storm.DOAnchorPos(m_StormStopPosi.anchoredPosition, m_StormSpeed).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (m_SpownNum == 0)
            {
                StopStorm();
            }
            else
            {
                m_Storm.anchoredPosition = Vector3.zero;
            }
        }))
        .SetAutoKill(false);
        m_StormAnim.Rewind();
    }

    private void InitChMainCarJumpAnim()
    {
        //CH主跳动+shadow变化动画
        m_ChMainCarJumpAnim = DOTween.Sequence()
                .InsertCallback(0, () =>
                {
                    m_ChMainIsGrounded = false;
                })
                .Insert(0.001f, m_RotatePoint.DOLocalRotate(new Vector3(0, 0, 30), 0.2f, RotateMode.Fast)
                    .SetEase(Ease.OutCubic))
                .Insert(0.1f, m_RotatePoint.DOAnchorPosY(250, 0.5f)
                    .SetEase(Ease.OutCubic))
                .Insert(0.1f, m_Shadow.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f)
                    .SetEase(Ease.OutCubic))
                .Insert(1, m_RotatePoint.DOLocalRotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast)
                    .SetEase(Ease.InCubic))
                .Insert(0.6f, m_RotatePoint.DOAnchorPosY(-79, 0.5f)
                    .SetEase(Ease.InCubic))
                .Insert(0.6f, m_Shadow.DOScale(new Vector3(1f, 1f, 1f), 0.5f)
                    .SetEase(Ease.InCubic))
            .OnComplete(() =>
            {
                m_ChMainIsGrounded = true;
            })
            .SetAutoKill(false);
        m_ChMainCarJumpAnim.Rewind();
    }

    private void CarDestoryAnim(float StartDelay = 0)
    {
        m_CHMain.StopMove();
        // The shadow is parented under the root so it sinks along with it.
        m_Shadow.SetParent(m_CHMain.m_Root, true);
        // The root drops to y -300 in 0.3s, then the splash scales to 1 and back (two yoyo loops),
        // and the root is deactivated when the splash call is done.
        m_CarDestoryAnim = DOTween.Sequence()
            .AppendInterval(StartDelay)
            .Append(m_CHMain.m_Root.DOAnchorPosY(-300f, 0.3f).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L1fall);
                m_Water.DOScaleY(1f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutBack);
            })
            .OnComplete(() =>
            {
                m_CHMain.m_Root.gameObject.SetActive(false);
            });
    }

    private void ToggleBatsAnim()
    {
        // Flips between playing and stopped. It is called once at step 2 to start the bats and
        // once when they leave in step 4 to stop them.
        m_BatsAnimState = !m_BatsAnimState;
        if (m_BatsAnimState)
        {
            foreach (PlayFrameBySprites playFrameBySprites in m_BatsAnim)
            {
                // Each bat starts after its own random 0-0.5s delay so the flapping is not in
                // step.
                float second = Random.Range(0f, 0.5f);
                DOTween.Sequence()
                    .AppendInterval(second)
                    .AppendCallback(() => playFrameBySprites.Play());
            }
        }
        else
        {
            foreach (PlayFrameBySprites playFrameBySprites in m_BatsAnim)
            {
                playFrameBySprites.Stop();
            }
        }
    }

    private void MountTaiTravel(float delay = 0)
    {
        DOTween.Sequence()
            .AppendInterval(delay)
            .Append(m_MountTai.DORotate(new Vector3(0, 0, 160f), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear));
    }

    private void CarMove(RectTransform car, float toPosi, float moveSpeed, float delay)
    {
        DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
        {
            // A car whose GameObject name is exactly "Police" plays the whistle, and any other
            // name plays the ambulance. The looping effect is stopped when the car finishes
            // moving.
            if (car.name.Equals("Police"))
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_whistle, true);
            }
            else
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_ambulance, true);
            }
        }).Append(car.DOAnchorPosX(car.anchoredPosition.x + toPosi, moveSpeed).SetEase(Ease.Linear))
        .OnComplete(() =>
        {
            SoundManager.Instance.StopEffect();
        });
    }

    private void TonguePrPr()
    {
        // Endless yoyo, kept in a field so StopAllAnim can kill it.
        m_DogAnim = m_Tongue.DOAnchorPosY(26.5f, 0.15f).SetLoops(-1, LoopType.Yoyo);
    }

    private void NewtonThinking()
    {
        m_QuestionAnim = m_Question.DORotate(new Vector3(0, 0, 30), 0.5f, RotateMode.Fast).SetLoops(-1, LoopType.Yoyo);
    }

    private void BatsDispersal()
    {
        // Every child moves outward from the container origin by a random 60-80 units, scaled by a
        // further random 0.9-1.1. Example: a bat 100 away with extra 70 gets ratio 1.7 × 0.9-1.1,
        // ending 153-187 away.
        foreach (RectTransform batsTran in m_BatsTrans)
        {
            // Skips the container itself, and any child sharing its name, because
            // GetComponentsInChildren lists the container first.
            if (batsTran.name.Equals(m_BatsTrans[0].name))
            {
                continue;
            }
            float extraDist = Random.Range(60f, 80f);
            float originalDist = Vector2.Distance(batsTran.anchoredPosition, Vector3.zero);
            float ratio = ((originalDist + extraDist) / originalDist) * Random.Range(0.9f, 1.1f);
            DOTween.Sequence().AppendInterval(Random.Range(0f, 0.2f)).Append(batsTran.DOAnchorPos(batsTran.anchoredPosition * ratio, 0.7f));
        }
        SoundManager.Instance.StopEffect();
        SoundManager.Instance.PlayEffect(SoundName.effect_L2bird);
    }

    private void FlySwordCome()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L26sword);
        // The sword flies to x -795, snaps to the marker's height at full scale, then slides to
        // the marker's x over 0.4s.
        DOTween.Sequence().Append(m_FlySword.DOAnchorPosX(-795, 0.8f).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                m_FlySword.anchoredPosition = new Vector2(m_FlySword.anchoredPosition.x, m_ChMainStandPosi.anchoredPosition.y);
                m_FlySword.localScale = Vector3.one;
            })
            .Append(m_FlySword.DOAnchorPosX(m_ChMainStandPosi.anchoredPosition.x, 0.4f).SetEase(Ease.Linear));
    }

    private void IsClickedSnow()
    {
        // The snow cloud counts as handled only if m_OperationDic has the key matching the click
        // handler's name. Otherwise the level freezes, the character becomes a snowman, drops to y
        // 0, and the first car's InitPos callback fails the level.
        if (!m_OperationDic.ContainsKey("SnowClound"))
        {
            GetAchieve(1);

            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            DOTween.Sequence()
                .AppendInterval(0.3f)
                .AppendCallback(() =>
                {
                    m_BecomeSnowMan.color = Color.white;
                    m_FlySword.GetComponent<Image>().color = Color.clear;
                    m_SnowClound.SetParent(m_Ground, true);
                    SoundManager.Instance.PlayEffect(SoundName.effect_L10bingDong);
                })
                .Append(m_ChMainStandTrans.DOAnchorPosY(0f, 1f).SetEase(Ease.Linear))
                .OnComplete(() =>
                {
                    m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                            {
                                Failed(1);
                            },
                           null);
                });
        }
    }

    private void SunAnim()
    {
        // Shows the hot face and starts the sweat loop. The click check runs 3s later.
        m_SunLaugh = DOTween.Sequence()
        .AppendCallback(() =>
        {
            m_HotFace.color = Color.white;
            BeWet();
        })
        .AppendInterval(3f)
        .AppendCallback(() => IsClickedSun());
    }

    private void IsClickedSun()
    {
        // Same failure path as the snow check, but the character falls over instead of freezing,
        // and the sun's grandparent is moved under the ground.
        if (!m_OperationDic.ContainsKey("SunLaugh"))
        {
            GetAchieve(1);

            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            DOTween.Sequence()
             .AppendInterval(0.3f)
             .Append(m_ChMainStandTrans.DOAnchorPosY(0f, 1f).SetEase(Ease.Linear))
             .AppendCallback(() =>
             {
                 m_Suns[0].transform.parent.SetParent(m_Ground, true);
                 m_ChMainFallDown.SetActive(true);
                 m_ChMainStandTrans.gameObject.SetActive(false);
                 m_FlySword.GetComponent<Image>().color = Color.clear;
             })
             .OnComplete(() =>
             {
                 m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                 {
                     Failed(1);
                 }, null);
             });
        }
    }

    private void BeWet()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L4liuHan);
        // Each loop grows the sweat from its current scale to full over 0.5s and restarts from the
        // start value. SunLaugh kills this loop and zeroes the scale.
        m_BeWetAnim = m_Sweat.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }

    private void ColorfulCloundCome()
    {
        // The cloud is first placed at the marker's height, so it only needs to slide
        // horizontally, in 0.4s, to reach the marker.
        m_ColorfulClound.anchoredPosition = new Vector2(m_ColorfulClound.anchoredPosition.x, m_ChMainStandPosi.anchoredPosition.y);
        m_ColorfulClound.DOAnchorPosX(m_ChMainStandPosi.anchoredPosition.x, 0.4f).SetEase(Ease.Linear);
    }

    private void FlySwordKillDragon()
    {
        // The unit direction from sword to dragon is taken before either moves. Vector2.Angle
        // returns 0-180 without sign. Example: (0.6, 0.8) gives about 53.1°, and (0.6, -0.8) gives
        // the same angle.
        Vector2 direction = (m_Dragon.anchoredPosition - m_FlySword.anchoredPosition).normalized;
        DOTween.Sequence()
            .Append(m_FlySword.DORotate(new Vector3(0, 0, Vector2.Angle(Vector2.right, direction)), 0.5f).SetEase(Ease.Linear))
            .Append(m_FlySword.DOAnchorPos(m_Dragon.anchoredPosition, 0.5f).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                // Both are sent to 1100 units along the saved direction, measured from the anchor
                // origin, not from their current positions.
                m_FlySword.DOAnchorPos(direction * 1100, 0.8f).SetEase(Ease.Linear);
                m_Dragon.DOAnchorPos(direction * 1100, 0.8f).SetEase(Ease.Linear);
            })
            .OnComplete(() =>
            {
                m_RainClound.DOAnchorPosX(-850, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_RainClound.gameObject.SetActive(false);
                });
            });
    }

    private void IsClickedScreen()
    {
        // Failure if the full-screen click handler is not in m_OperationDic. The dragon and then
        // the character shake, the character drops to y 0 and falls over, and Failed(1) runs 1.5s
        // after the dizzy sound.
        if (!m_OperationDic.ContainsKey("FullScreenClickEvent"))
        {
            GetAchieve(1);

            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            DOTween.Sequence()
                .Append(m_Dragon.DOShakeAnchorPos(0.5f, 5f, 50, 90, false, true).SetEase(Ease.Linear))
                .Append(m_ChMainStandTrans.DOShakeAnchorPos(0.5f, 5f, 50, 90, false, true).SetEase(Ease.Linear))
                .AppendInterval(0.2f)
                .Append(m_ChMainStandTrans.DOAnchorPosY(0f, 1f).SetEase(Ease.Linear))
                .AppendCallback(() =>
                {
                    m_RainClound.transform.parent.SetParent(m_Ground, true);
                    m_Dragon.transform.parent.SetParent(m_Ground, true);
                    m_ChMainFallDown.SetActive(true);
                    m_ChMainStandTrans.gameObject.SetActive(false);
                    m_FlySword.GetComponent<Image>().color = Color.clear;
                    SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
                })
                .AppendInterval(1.5f)
                .OnComplete(() =>
                {
                    Failed(1);
                });
        }
    }

    private void StopAllAnim()
    {
        // Kill(false) stops each tween without completing it, so completion callbacks such as
        // resetting the storm or setting grounded do not run.
        m_TipsAnim.Kill(false);
        m_StormAnim.Kill(false);
        m_ChMainJumpAnim.Kill(false);
        m_ChMainCarJumpAnim.Kill(false);
        m_CarDestoryAnim.Kill(false);
        m_FlyingShaking.Kill(false);
        m_StepFourTest.Kill(false);
        m_BeWetAnim.Kill(false);
        m_SunLaugh.Kill(false);
        m_DogAnim.Kill(false);
        m_QuestionAnim.Kill(false);
    }

    /// <summary>
    /// Resets the character scale and stops every kind of movement, both the window's flags and the
    /// character's own.
    /// </summary>
    private void AbsoluteCantMove()
    {
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }

    public void JumpBtn()
    {
        // A jump only starts when the game is not over and the previous jump has completed.
        if (!m_IsGameOver && m_ChMainIsGrounded)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L11jump);
            m_ChMainCarJumpAnim.Restart(true, -1);
        }
    }

    private void StopStorm()
    {
        // Shrinks the jump button away and hides the storm. It runs at Init when there are no
        // storms and after the last storm pass.
        m_JumpBtn.DOScale(Vector2.zero, 0.3f).SetEase(Ease.InBack);
        m_Storm.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example with m_SpownNum 3: storms start at 0s, S and 2S, where S is m_StormSpownSpeed. After
    /// the third decrement the count is 0, so the coroutine stops itself before waiting again.
    /// </summary>
    private IEnumerator StormCome()
    {
        while (true)
        {
            if (m_SpownNum > 0)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L11feng);
                m_StormAnim.Restart(true, -1);
                m_SpownNum--;
            }

            if (m_SpownNum == 0)
            {
                // m_StormCor is the enumerator this loop runs in, so the coroutine stops itself.
                StopCoroutine(m_StormCor);
            }

            yield return new WaitForSeconds(m_StormSpownSpeed);
        }
    }

    private void DownSpeed()
    {
        // Speed falls linearly with travel: it is m_SpeedCur at the start and zero after m_Dis
        // (900) units. With m_SpeedCur 600 and 450 travelled, 600 × (1 - 0.5) = 300.
        float speed = m_SpeedCur * (1 - (m_GroundPosiStart - m_GroundPosi) / m_Dis);
        // Any result of 200 or less is set to 300, so values between 200 and 300 pass through
        // unchanged.
        if (speed <= 200)
        {
            speed = 300;
        }
        m_WindowStart.m_Speed = speed;
    }
}
