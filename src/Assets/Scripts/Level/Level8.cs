/*
 * Runs one puzzle level: looping DOTween animations start in Init, and handlers for clicks and bag
 * items decide between success and two kinds of failure. Init caches the bag window and child
 * Image arrays, builds the box-gate and mixed-signal sequences, and starts the tongue, flag and
 * signal loops. ClickPot sets m_IsStaffLeave after a delay, and GetL8ClothPole reads it to trigger
 * a failure if the staff is still present. SetL8Helmet sets the helmet flag that SetFlag reads.
 * ArrivePos stops the character and enables the flag, and SetFlag picks the ending from the helmet
 * flag and the selected bag item, calling StopAllAnim first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class Level8 : LevelBase
{
    public GameObject m_Staff, m_ChGirl, m_ChSendFood;
    public Image m_Dog, m_SetFlag, m_GirlLaugh,
            m_ChMainHead, m_ChMainBody, m_TakeoutFood, m_ChMainHelmet, m_ChMainPanicFace;
    public RectTransform m_Pot, m_Flag, m_Helmet, m_Tongue, m_Single1, m_Single2, m_BoxGate, m_Question, m_MapGround, m_MixedSingle;

    Sequence m_BoxGateAnim, m_SeqMixedSingleAnim;
    Image m_FlagImg;
    /// <summary>
    /// Filled in Init from each object's child Images in hierarchy order; the code switches images
    /// on and off by setting their color to white or clear, so every index used below depends on
    /// that child order.
    /// </summary>
    Image[] m_StaffImg, m_ChGirlImg, m_ChSendFoodImg;
    Window_Bag m_Bag;
    /// <summary>
    /// m_IsStaffLeave is written by ClickPot, m_IsChWearHelmet by SetL8Helmet, and m_IsClickedFlag
    /// by SetFlag.
    /// </summary>
    bool m_IsStaffLeave, m_IsClickedFlag, m_IsChWearHelmet;
    private void OnDisable()
    {
        // SingleSendAnim starts its sound with the loop argument set, and this call runs when the
        // level is disabled.
        SoundManager.Instance.StopEffectLoop();
    }
    // Update is called once per frame
    void Update()
    {
        // Each frame the character may move, the flag is made unclickable, so it only takes clicks
        // while movement is stopped, as after ArrivePos.
        if (!m_WindowStart.m_StopMove)
        {
            m_SetFlag.raycastTarget = false;
        }
    }
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        m_FlagImg = m_Flag.GetComponent<Image>();
        m_StaffImg = m_Staff.GetComponentsInChildren<Image>();
        m_ChGirlImg = m_ChGirl.GetComponentsInChildren<Image>();
        m_ChSendFoodImg = m_ChSendFood.GetComponentsInChildren<Image>();
        InitMixedSingleAnim();
        BoxGateAnim();
        TonguePrPr();
        FlagAnim();
        SingleSendAnim(m_Single1);
        SingleSendAnim(m_Single2);
        // InitMixedSingleAnim and BoxGateAnim leave their sequences rewound and paused; only the
        // box gate starts here, and the mixed signal waits for ClickPot.
        m_BoxGateAnim.Restart(true, -1);
    }
    void ClickPot()
    {
        SoundManager.Instance.StopEffect();
        // A negative x scale mirrors the pot horizontally.
        m_Pot.localScale = new Vector3(-1f, 1f, 1);
        DOTween.Sequence()
        .AppendInterval(1f)
        .AppendCallback(() =>
        {
            // The staff leaves only after the 1 s interval, so a cloth pole taken during that
            // second still triggers the capture in GetL8ClothPole.
            m_StaffImg[0].color = Color.clear;
            m_StaffImg[1].color = Color.white;
            m_IsStaffLeave = true;
        })
        .Append(m_Question.DOScale(new Vector3(-1f, 1f, 1), 0.5f)
        .SetEase(Ease.OutElastic));
        // The second signal is hidden and replaced by the alternating mixed-signal loop.
        m_Single2.GetComponent<Image>().color = Color.clear;
        m_SeqMixedSingleAnim.Restart(true, -1);
    }
    void GetL8ClothPole()
    {
        // Runs only while the staff is still present.
        if (!m_IsStaffLeave)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1);
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            DOTween.Sequence()
            .AppendCallback(() =>
            {
                m_StaffImg[0].color = Color.clear;
                m_StaffImg[2].color = Color.white;
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
             {
                 StopAllAnim();
                 // Car 1 starts from the character's position with two callbacks: one calls
                 // Failed(2), the other restores staff image 0 and hides image 2.
                 m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
                 {
                     Failed(2);
                 }, () =>
                 {
                     m_StaffImg[0].color = Color.white;
                     m_StaffImg[2].color = Color.clear;
                 });
             });
        }
    }
    void GetL8Helmet()
    {
        Image[] helmetImgs = m_Helmet.GetComponentsInChildren<Image>();
        var boxGateImg = m_BoxGate.GetComponent<Image>();
        DOTween.Sequence()
        .AppendCallback(() =>
        {
            // The gate is hidden while the helmet rises to y=88 over 0.5 s, with OutBack
            // overshoot.
            boxGateImg.color = Color.clear;
        })
            .Append(m_Helmet.DOAnchorPosY(88, 0.5f)
            .SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                m_Bag.GetItem("L8Helmet");
                helmetImgs[0].raycastTarget = false;
                helmetImgs[1].color = Color.clear;
                boxGateImg.color = Color.white;
                // Rewinding returns the gate to its starting pose before the kill, and the
                // rotation is then set to 0 because BoxGateAnim starts the gate tilted at 5
                // degrees.
                m_BoxGateAnim.Rewind(true);
                m_BoxGateAnim.Kill(false);
                m_BoxGate.localRotation = Quaternion.Euler(0, 0, 0);
            });
    }
    void SetL8Helmet()
    {
        m_IsChWearHelmet = true;
    }
    public void SetFlag()
    {
        m_IsClickedFlag = true;
        // Every branch below ends the level, so movement is frozen and the loops are stopped
        // first, and the main character's sprites are hidden while the m_ChSendFood images act out
        // the scene.
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        m_WindowStart.GameFinish();
        StopAllAnim();
        m_ChMainHead.color = Color.clear;
        m_ChMainBody.color = Color.clear;
        m_ChMainHelmet.color = Color.clear;
        // The three conditions cover every case, so exactly one branch runs: cloth pole without
        // helmet leads to Failed(1), cloth pole with helmet leads to Success(0), and any other
        // selection leads to Failed(1).
        if (!m_IsChWearHelmet && m_Bag.IsSelect("L8ClothPole"))
        {
            m_Bag.UseItem();
            var dogTrans = m_ChSendFoodImg[8].GetComponent<RectTransform>();
            GetAchieve(2);
            DOTween.Sequence()
            .AppendCallback(() =>
            {
                // Shows images 0, 2 and 3 but leaves 1 hidden; the helmet branch shows all four.
                for (int i = 0; i < 4; i++)
                {
                     if(i == 1)
                     {
                         continue;
                     }
                     m_ChSendFoodImg[i].color = Color.white;
                }
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                // The character is moved under m_MapGround and moves at normal speed for 1.2 s
                // before it is stopped again.
                m_CHMain.transform.SetParent(m_MapGround);
                m_WindowStart.m_StopMove = false;
                m_WindowStart.m_Speed = AppConst.SpeedNormal;
                SoundManager.Instance.PlayEffect(SoundName.effect_L8heng);
            })
            .AppendInterval(1.2f)
            .AppendCallback(()=>{
                m_WindowStart.m_StopMove = true;
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                m_ChGirlImg[0].color = Color.clear;
                m_ChGirlImg[1].color = Color.white;
            })
            .Append(m_ChGirlImg[1].GetComponent<RectTransform>().DOAnchorPosX(-448, 0.5f)
            .SetEase(Ease.OutQuart))
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L8kick);
                for (int i = 0; i < 4; i++)
                {
                    m_ChSendFoodImg[i].color = Color.clear;
                }
                // Image 8 appears, shakes for 0.5 s (strength 10, vibrato 10), then slides to
                // x=-400.
                m_ChSendFoodImg[8].color = Color.white;
            })
            .AppendInterval(0.1f)
            .Append(dogTrans.DOShakeAnchorPos(0.5f, 10, 10))
            .Append(dogTrans.DOAnchorPosX(-400, 0.8f)
            .SetEase(Ease.OutQuart))
            .AppendInterval(0.8f)
            .OnComplete(()=>{
                Failed(1);
            });
        }
        else if (m_IsChWearHelmet && m_Bag.IsSelect("L8ClothPole"))
        {
            m_StepNow = 4;
            m_Bag.UseItem();
            GetAchieve(0);
            DOTween.Sequence()
            .AppendCallback(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    m_ChSendFoodImg[i].color = Color.white;
                }
            })
            .AppendInterval(1f)
            .Append(m_ChSendFoodImg[2].GetComponent<RectTransform>()
            .DOAnchorPos(new Vector2(58.1f, 209.7f), 2f))
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                m_GirlLaugh.color = Color.white;
                m_FlagImg.color = Color.clear;
                m_TakeoutFood.color = Color.white;
                m_ChSendFoodImg[3].color = Color.clear;
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
             {
                 for (int i = 0; i < 4; i++)
                 {
                     m_ChSendFoodImg[i].color = Color.clear;
                 }
                 m_ChMainHead.color = Color.white;
                 m_ChMainBody.color = Color.white;
                 m_ChMainHelmet.color = Color.white;
                 m_CHMain.StartMove();
             })
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                // The root scale is reset to one before the character walks to x=1000 over 2 s,
                // and Success(0) runs when it arrives.
                m_CHMain.m_Root.localScale = Vector3.one;
                m_CHMain.GetComponent<RectTransform>()
                .DOAnchorPosX(1000, 2f)
                .OnComplete(() =>
                {
                    Success(0);
                });
            });
        }
        else if (!m_Bag.IsSelect("L8ClothPole"))
        {
            GetAchieve(1);

            DOTween.Sequence()
            .AppendCallback(() =>
            {
                m_ChSendFoodImg[4].color = Color.white;
                if (m_IsChWearHelmet)
                {
                    m_ChSendFoodImg[5].color = Color.white;
                }
            })
            .Append(m_ChSendFoodImg[4].GetComponent<RectTransform>().DOAnchorPosY(140f, 1.5f))
            .AppendCallback(() =>
            {
                // Each loop of this nested sequence lasts 1 + 0.1 + 0.1 = 1.2 s, hiding image 6
                // (and 7 with the helmet) for 0.1 s; six loops take 7.2 s before Failed(1).
                DOTween.Sequence()
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L8dianLiu);
                    m_ChSendFoodImg[6].color = Color.clear;
                    if (m_IsChWearHelmet)
                    {
                        m_ChSendFoodImg[7].color = Color.clear;
                    }
                })
                .AppendInterval(0.1f)
                .AppendCallback(() =>
                {
                    m_ChSendFoodImg[6].color = Color.white;
                    if (m_IsChWearHelmet)
                    {
                        m_ChSendFoodImg[7].color = Color.white;
                    }
                })
                .AppendInterval(0.1f)
                .SetLoops(6)
                .OnComplete(() =>
                {
                    Failed(1);
                });
            });
        }
    }
    public override void ArrivePos(int index)
    {
        // Only index 0 counts, and only while "SetFlag" is absent from m_OperationDic; the
        // character stops and the flag becomes clickable.
        if (index == 0 && !m_OperationDic.ContainsKey("SetFlag"))
        {
            m_SetFlag.raycastTarget = true;
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }
    void TonguePrPr()
    {
        // Moves the tongue toward y=26.5 and back every 0.15 s, without end.
        m_Tongue.DOAnchorPosY(26.5f, 0.15f)
        .SetLoops(-1, LoopType.Yoyo);
    }
    void SingleSendAnim(RectTransform Trans)
    {
        // Init calls this twice, so the looped wave sound is played once for each signal.
        SoundManager.Instance.PlayEffect(SoundName.effect_L8wave, true);
        // Scales the target to 1 over 0.8 s, then jumps back to its starting scale and repeats.
        Trans.DOScale(new Vector3(1, 1f, 1), 0.8f)
        .SetLoops(-1, LoopType.Restart);
    }
    void FlagAnim()
    {
        m_Flag.DOAnchorPosY(55f, 2f)
        .SetLoops(-1, LoopType.Yoyo);
    }
    void InitMixedSingleAnim()
    {
        // Every 0.3 s the signal alternates between a mirrored, 90-degree-rotated pose and its
        // normal pose.
        this.m_SeqMixedSingleAnim = DOTween.Sequence()
        .AppendInterval(0.3f)
        .AppendCallback(() =>
        {
            m_MixedSingle.localScale = new Vector3(-1f, 1f, 1);
            m_MixedSingle.localRotation = Quaternion.Euler(0, 0, 90f);
        }).AppendInterval(0.3f)
        .AppendCallback(() =>
        {
            m_MixedSingle.localScale = new Vector3(1f, 1f, 1f);
            m_MixedSingle.localRotation = Quaternion.Euler(0, 0, 0f);
        })
        .SetLoops(-1, LoopType.Restart);
        m_SeqMixedSingleAnim.Rewind(true);
    }
    void BoxGateAnim()
    {
        // The gate starts tilted 5 degrees, then rises to y=62 in 0.2 s while it turns to -5
        // degrees in 0.5 s, ping-ponging.
        m_BoxGate.localRotation = Quaternion.Euler(0, 0, 5);
        this.m_BoxGateAnim = DOTween.Sequence()
        .Insert(0, m_BoxGate.DOAnchorPosY(62, 0.2f))
        .Insert(0, m_BoxGate.DORotate(new Vector3(0, 0, -5), 0.5f))
        .SetLoops(-1, LoopType.Yoyo);
        m_BoxGateAnim.Rewind(true);
    }
    void StopAllAnim()
    {
        // Kill(false) stops the tweens without completing them, so each object keeps its current
        // pose; tweens that SetFlag starts after this call are unaffected.
        this.m_SeqMixedSingleAnim.Kill(false);
        this.m_BoxGateAnim.Kill(false);
        m_Single1.DOKill(false);
        m_Single2.DOKill(false);
        m_Tongue.DOKill(false);
        m_Flag.DOKill(false);
    }
}
