/*
 * Runs one puzzle level by reacting to click and arrival callbacks with DOTween sequences, and
 * swaps character poses by setting child images to clear or white. Flags record earlier events so
 * that later handlers take different branches. If the bell was rung before the door opens, the
 * vampire is caught instead of biting. Once caught, using both the bottle item and the cross leads
 * to a bat escape and success, while any other click or a five-second timeout leads to a bite and
 * failure. The stored tween fields let StopAllAnim cancel running animations when a branch ends
 * the game.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Level15 : LevelBase
{
    #region 公有变量
    public Image m_Door, m_Skull, m_Garlic, m_PanicFace, m_NightMask, m_ChMainBody;
    public Image m_VampireHand, m_VampireBite, m_VampireStand, m_ChMainBeBite, m_VampireBeHit, m_ChMainFallDownHead, m_ChMainFallDownBody;
    public RectTransform m_Staffs, m_DoorLeft, m_DoorRight, m_BellTrans, m_MoveTogether, m_VampireAngry, m_ChMainGirlHit, m_FlyBigZombiePosi, m_FlySmallZombiePosi;
    public RectTransform m_VampireBeCatched, m_ZUncleWithZombies;
    #endregion

    #region 私有变量
    RectTransform m_StaffRun;
    /// <summary>
    /// Filled in Init from GetComponentsInChildren, so every numeric index below follows the child
    /// order in the hierarchy, and reordering children changes which image each index hits.
    /// </summary>
    Image[] m_StaffsImgs, m_VampireAngryImgs, m_VampireBeCatchedImgs;
    /// <summary>
    /// GetComponentsInChildren includes m_ZUncleWithZombies itself, so index 0 is the group root
    /// and the walkers start at index 1.
    /// </summary>
    RectTransform[] m_ZUncleWithZombiesTrans;
    Sequence m_CatchVampireAnim, m_BigZombieJumpAnim, m_SmallZombieJumpAnim, m_ZuncleMoveAnim, m_SuccessAnim, m_BeCatchedByStaffAnim, m_ChMainBeBiteAnim, m_VampireBreakFreeAnim;
    Tweener m_CatchedShakingAnim;
    PlayFrameBySprites m_BatAnim;
    /// <summary>
    /// m_IsStop makes the stop in Update run once, and m_IsArrivePosi keeps the player locked every
    /// frame until the bat scene clears it.
    /// </summary>
    bool m_IsStaffRunAway, m_IsZUncleHere, m_IsUsedBottle, m_IsUsedCross, m_IsStop, m_IsArrivePosi;
    #endregion

    #region 初始化
    private void Update()
    {
        // Index 1 is the uncle driven by ZUncleWalk, and crossing x -645 ends all three walk loops
        // together.
        if (m_ZUncleWithZombiesTrans[1].anchoredPosition.x <= -645 && !m_IsStop)
        {
            m_IsStop = true;
            m_BigZombieJumpAnim.Kill(false);
            m_SmallZombieJumpAnim.Kill(false);
            m_ZuncleMoveAnim.Kill(false);
            for (int i = 1; i < 4; i++)
            {
                // The uncle and the big zombie are mirrored on x, while the small zombie at index
                // 3 gets normal scale.
                if (i == 3) m_ZUncleWithZombiesTrans[i].localScale = new Vector3(1, 1, 1);
                else m_ZUncleWithZombiesTrans[i].localScale = new Vector3(-1, 1, 1);
            }
        }
        // AbsoluteCantMove runs every frame because a single StopMove call would not prevent a
        // later move or wheel input from moving the player.
        if (m_IsArrivePosi) AbsoluteCantMove();
    }
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_WindowBag.GetItem("L15Note");
        // The arrays must be filled before any handler indexes them, because every click event
        // below reads them.
        m_StaffsImgs = m_Staffs.GetComponentsInChildren<Image>();
        m_VampireAngryImgs = m_VampireAngry.GetComponentsInChildren<Image>();
        m_VampireBeCatchedImgs = m_VampireBeCatched.GetComponentsInChildren<Image>();
        m_ZUncleWithZombiesTrans = m_ZUncleWithZombies.GetComponentsInChildren<RectTransform>();
        // The frame player on child image 9 of the caught group is stopped here and is started
        // only by VampireChangeToBat.
        m_BatAnim = m_VampireBeCatchedImgs[9].GetComponent<PlayFrameBySprites>();
        m_BatAnim.Stop();
        SkullShining(m_Skull, 1);
        DayToNight();
    }
    #endregion

    #region 骷髅事件
    public void GetL15Skull()
    {
        // This kills the endless shine loop that Init started on the skull.
        m_Skull.DOKill();
        SoundManager.Instance.PlayEffect(SoundName.effect_L15bone);
    }
    #endregion

    #region 拐杖事件
    /// <summary>
    /// Setting m_IsStaffRunAway makes GetL15Cross give the cross instead of triggering a failure.
    /// </summary>
    public void StaffClickEvent()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L15bone);
        m_StaffRun = m_StaffsImgs[2].GetComponent<RectTransform>();
        SkullShining(m_StaffsImgs[3], 0.5f);
        m_StaffsImgs[3].GetComponent<RectTransform>().DOShakeAnchorPos(1, 5, 30).OnComplete(() =>
        {
            m_StaffsImgs[3].DOKill();
            m_StaffsImgs[3].DOFade(0, 0.5f);
        });
        m_IsStaffRunAway = true;
        // The walk to x -1182 takes five seconds, and its completion hides the staff and kills the
        // bobbing loop started at the same moment.
        DOTween.Sequence().Insert(0, m_StaffRun.DOAnchorPosX(-1182, 5).SetEase(Ease.Linear).OnComplete(() =>
        {
            m_StaffsImgs[2].color = Color.clear;
            m_StaffRun.DOKill();
        })).InsertCallback(0, () =>
        {
            // This is an endless yoyo with auto-kill turned off, so it stops only through the
            // DOKill in the walk's completion or in StopAllAnim.
            m_StaffRun.DOAnchorPosY(50, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        });
    }
    /// <summary>
    /// Taking the cross while the staff holder is still present ends the level: the face swaps to
    /// panic, the car from m_Cars[1] is sent to the player's position, and its callback reports
    /// failure type 2.
    /// </summary>
    public void GetL15Cross()
    {
        if (!m_IsStaffRunAway)
        {
            StopAllAnim();
            m_WindowStart.m_PointerTweener.Pause();
            GetAchieve(1);
            m_WindowStart.GameFinish();
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_BeCatchedByStaffAnim = DOTween.Sequence().AppendCallback(() =>
            {
                m_StaffsImgs[0].color = Color.clear;
                m_StaffsImgs[1].color = Color.white;
                m_CHMain.m_Face.color = Color.clear;
                m_PanicFace.color = Color.white;
                SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1);
            }).AppendCallback(() =>
            {
                m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(2);
                });
            });
        }
        else m_WindowBag.GetItem("L15Cross", true);
    }
    #endregion

    #region 铃铛事件
    public void GetL15Bell()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L10bell);
        // A yoyo loop count of 4 swings the bell to 60 degrees and back twice.
        m_BellTrans.DORotate(new Vector3(0, 0, 60), 0.3f).SetEase(Ease.Linear).SetLoops(4, LoopType.Yoyo);
        m_ZUncleWithZombies.gameObject.SetActive(true);
        // The big zombie heads toward x 11 with 30-high hops and the small one toward x 134 with
        // 15-high hops, and both keep going until Update or VampireBeCatched kills them.
        ZombieJump(m_ZUncleWithZombiesTrans[2], 11, 30, out m_BigZombieJumpAnim);
        ZombieJump(m_ZUncleWithZombiesTrans[3], 134, 15, out m_SmallZombieJumpAnim);
        ZUncleWalk(-100);
        // DoorBg reads this flag after the vampire appears to choose between catching it and the
        // bite.
        m_IsZUncleHere = true;
    }
    #endregion

    #region 门背景事件
    public void DoorBg()
    {
        // From here Update locks the player every frame.
        m_IsArrivePosi = true;
        DOTween.Sequence().AppendCallback(() =>
        {
            m_DoorLeft.DOAnchorPosX(-72, 1).SetEase(Ease.Linear);
            m_DoorRight.DOAnchorPosX(92.5f, 1).SetEase(Ease.Linear);
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            // The vampire fades in, rises to y 0, and waits 0.5 s; only then does the click target
            // on caught image 10 turn on and the branch get chosen, so the bell must be rung
            // before this point to count.
            DOTween.Sequence().Append(m_VampireStand.DOFade(1, 0.5f)).Append(m_VampireStand.GetComponent<RectTransform>().DOAnchorPosY(0, 1)).AppendInterval(0.5f).OnComplete(() =>
            {
                m_VampireBeCatchedImgs[10].raycastTarget = true;
                if (!m_IsZUncleHere) VampireStartBite();
                else VampireBeCatched();
            });
        });
    }
    public void BuildingClickEvent()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L15light);
    }
    #endregion

    #region 碰撞事件
    public override void ArrivePos(int index)
    {
        // Arrival point 0 is where door clicks become possible, and point 1 only halts the player.
        if (index == 0)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            m_Door.raycastTarget = true;
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }
    public void VampireCatchedClickEvent()
    {
        // Each item sets its own flag and step, so the two can be used in either order, and
        // CatchIsSuccess goes on only after the second one.
        if (m_WindowBag.IsSelect("L15LightWithBottle"))
        {
            m_StepNow = 8;
            SoundManager.Instance.PlayEffect(SoundName.effect_L15paoXiao);
            m_WindowBag.UseItem();
            // Caught image 2 gives way to image 1, which is why VampireBeCatched leaves image 1
            // hidden at first.
            m_VampireBeCatchedImgs[2].color = Color.clear;
            m_VampireBeCatchedImgs[1].color = Color.white;
            m_IsUsedBottle = true;
            CatchIsSuccess();
        }
        else if (m_WindowBag.IsSelect("L15Cross"))
        {
            m_StepNow = 7;
            SoundManager.Instance.PlayEffect(SoundName.effect_L15paoXiao);
            m_WindowBag.UseItem();
            m_VampireBeCatchedImgs[6].color = Color.white;
            m_IsUsedCross = true;
            CatchIsSuccess();
        }
        else
        {
            GetAchieve(2);
            // Killing the catch sequence here cancels its pending five-second callback, so
            // VampireBreakFree is not called a second time.
            m_CatchVampireAnim.Kill(false);
            VampireBreakFree();
        }
    }
    void CatchIsSuccess()
    {
        // If either flag is still false, this returns and the catch timer keeps running.
        if (!m_IsUsedCross || !m_IsUsedBottle) return;
        // Both the catch timer and the shaking are killed before the one-second delay, so a
        // break-free cannot start during the success delay.
        m_CatchVampireAnim.Kill(false);
        m_WindowStart.m_PointerTweener.Pause();
        m_CatchedShakingAnim.Kill(false);
        GetAchieve(0);
        m_SuccessAnim = DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() =>
        {
            m_WindowStart.GameFinish();
            StopAllAnim();
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() =>
            {
                VampireChangeToBat();
            });
        });
    }
    /// <summary>
    /// The bite pose plays, the girl slides to x 86, the fallen pose follows, the group moves to x
    /// -1028, and after 2 s the level fails with type 1.
    /// </summary>
    void VampireStartBite()
    {
        m_WindowStart.GameFinish();
        // This StopAllAnim call is needed because the Failed override stops animations only for
        // type 0.
        StopAllAnim();
        m_ChMainBeBiteAnim = DOTween.Sequence().AppendCallback(() =>
        {
            m_VampireStand.color = Color.clear;
            m_VampireBite.color = Color.white;
            m_VampireHand.color = Color.white;
            m_ChMainBeBite.color = Color.white;
            m_Garlic.color = Color.clear;
            m_ChMainBody.color = Color.clear;
            m_CHMain.m_Face.color = Color.clear;
            SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
        }).Append(m_VampireBite.transform.parent.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 5, 20))
          .AppendInterval(0.3f)
          .Append(m_ChMainGirlHit.DOAnchorPosX(86, 0.5f).SetEase(Ease.Linear))
          .AppendCallback(() =>
          {
              SoundManager.Instance.PlayEffect(SoundName.effect_L8kick);
              SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
              m_VampireBite.color = Color.clear;
              m_VampireHand.color = Color.clear;
              m_ChMainBeBite.color = Color.clear;
              m_VampireBeHit.color = Color.white;
              m_ChMainFallDownHead.color = Color.white;
              m_ChMainFallDownBody.color = Color.white;
          })
          .AppendCallback(() =>
          {
              m_MoveTogether.DOAnchorPosX(-1028, 1).SetEase(Ease.Linear);
          })
          .AppendInterval(2).AppendCallback(() =>
          {
              Failed(1);
          });
    }
    void VampireBeCatched()
    {
        // The walkers are frozen before their images are hidden, so no loop keeps moving invisible
        // sprites.
        m_BigZombieJumpAnim.Kill(false);
        m_SmallZombieJumpAnim.Kill(false);
        m_ZuncleMoveAnim.Kill(false);
        m_CatchVampireAnim = DOTween.Sequence().AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L15zhengZha);
            m_VampireStand.color = Color.clear;
            m_ZUncleWithZombiesTrans[2].GetComponent<Image>().color = Color.clear;
            m_ZUncleWithZombiesTrans[3].GetComponent<Image>().color = Color.clear;
            for (int i = 0; i < 6; i++)
            {
                // Image 1 is skipped because it is the variant shown after the bottle is used.
                if (i != 1) m_VampireBeCatchedImgs[i].color = Color.white;
            }
            VampireBeCatchedShakingAnim();
            // The shaking tween was rewound and paused on creation, so Restart is what starts its
            // five-second run.
            m_CatchedShakingAnim.Restart(true);
        }).AppendInterval(5).AppendCallback(() =>
        {
            VampireBreakFree();

        });
    }

    private void VampireBreakFree()
    {
        m_CatchedShakingAnim.Kill(false);
        m_VampireBreakFreeAnim = DOTween.Sequence().AppendCallback(() =>
        {
            for (int i = 0; i < 7; i++)
                m_VampireBeCatchedImgs[i].color = Color.clear;
            foreach (Image vampireAngryImg in m_VampireAngryImgs)
                vampireAngryImg.color = Color.white;
            // Angry images 1 and 2 fly for 0.8 s to the two zombie target markers, and the 0.9 s
            // interval lets them land before the bite begins.
            m_VampireAngryImgs[1].GetComponent<RectTransform>().DOAnchorPos(m_FlyBigZombiePosi.anchoredPosition, 0.8f).SetEase(Ease.Linear);
            m_VampireAngryImgs[2].GetComponent<RectTransform>().DOAnchorPos(m_FlySmallZombiePosi.anchoredPosition, 0.8f).SetEase(Ease.Linear);
            SoundManager.Instance.PlayEffect(SoundName.effect_L15paoXiao);
        }).AppendInterval(0.9f).AppendCallback(() =>
        {
            m_VampireAngryImgs[0].color = Color.clear;
            VampireStartBite();
        });
    }
    private void VampireChangeToBat()
    {
        // Clearing the flag stops Update from re-locking the player, so the walk-off below can
        // run.
        m_IsArrivePosi = false;
        RectTransform vampireBatTrans = m_VampireBeCatchedImgs[9].GetComponent<RectTransform>();
        foreach (Image image in m_VampireBeCatchedImgs)
            image.color = Color.clear;
        m_VampireBeCatchedImgs[7].color = Color.white;
        m_VampireBeCatchedImgs[8].color = Color.white;
        m_VampireBeCatchedImgs[9].color = Color.white;
        m_BatAnim.Play();
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L2bird);
        }).Append(vampireBatTrans.DOAnchorPos(new Vector2(UnityEngine.Random.Range(-450, 451), 1000), 2).SetEase(Ease.Linear)).OnComplete(() =>
        {
            // The root is mirrored, the player walks to x -1000 over 2 s, and Success(0) fires
            // when the walk ends.
            m_CHMain.m_Root.localScale = new Vector3(-1, 1, 1);
            m_CHMain.StartMove();
            m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(-1000, 2).OnComplete(() =>
            {
                Success(0);
            });
        });
    }
    #endregion

    #region 暗夜过渡效果
    void DayToNight()
    {
        m_NightMask.DOFade(0.6f, 3).SetEase(Ease.Linear);
    }
    #endregion

    #region 暗夜骷髅头闪烁事件
    void SkullShining(Image skull, float shiningSpeed)
    {
        // shiningSpeed is the length of one half-cycle toward dark red, so the staff's 0.5 blinks
        // twice as fast as the skull's 1, and auto-kill off keeps the loop until DOKill.
        skull.DOColor(new Color(0.8f, 0, 0), shiningSpeed).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }
    #endregion

    #region 僵尸跳动事件
    void ZombieJump(RectTransform Zombie, float WalkPosi, float jumpHight, out Sequence SeqAnim)
    {
        // The horizontal move and the single hop both run over one second, and Incremental looping
        // starts each repeat from where the previous one ended, so the zombie keeps moving on.
        SeqAnim = DOTween.Sequence().Insert(0, Zombie.DOAnchorPosX(WalkPosi, 1).SetEase(Ease.Linear))
            .Insert(0, Zombie.DOJumpAnchorPos(Zombie.anchoredPosition, jumpHight, 1, 1).SetEase(Ease.Linear))
        .SetLoops(-1, LoopType.Incremental);
    }
    #endregion

    #region 僵尸大叔行走事件
    void ZUncleWalk(float WalkPosi)
    {
        // The uncle hops 10 high in 0.8 s with an OutCubic ease while moving left over one second,
        // and this repeats until Update stops it at x -645.
        m_ZuncleMoveAnim = DOTween.Sequence().Insert(0, m_ZUncleWithZombiesTrans[1].DOAnchorPosX(WalkPosi, 1).SetEase(Ease.Linear))
              .Insert(0, m_ZUncleWithZombiesTrans[1].DOJumpAnchorPos(Vector2.zero, 10, 1, 0.8f).SetEase(Ease.OutCubic))
        .SetLoops(-1, LoopType.Incremental);
    }
    #endregion

    #region 吸血姬被抓住时的晃动效果
    void VampireBeCatchedShakingAnim()
    {
        // The shake lasts 5 s to match the catch timer, with strength 3 and vibrato 30, and it is
        // kept alive so Restart and Kill can be called on it later.
        m_CatchedShakingAnim = m_VampireBeCatched.DOShakeAnchorPos(5, 3, 30).SetAutoKill(false);
        m_CatchedShakingAnim.Rewind(true);
    }
    #endregion

    #region 关闭所有动画
    /// <summary>
    /// Kill(false) ends tweens without completing them, so the pending Failed or Success callbacks
    /// inside the killed sequences never fire.
    /// </summary>
    void StopAllAnim()
    {
        m_Skull.DOKill();
        m_StaffRun.DOKill();
        m_BigZombieJumpAnim.Kill(false);
        m_SmallZombieJumpAnim.Kill(false);
        m_ZuncleMoveAnim.Kill(false);
        m_CatchedShakingAnim.Kill(false);
        m_SuccessAnim.Kill(false);
        m_BeCatchedByStaffAnim.Kill(false);
        m_ChMainBeBiteAnim.Kill(false);
        m_VampireBreakFreeAnim.Kill(false);
    }
    #endregion

    #region 重写关卡失败事件
    public override void Failed(int type, Action callback = null)
    {
        // Only type 0 stops the animations here, while other failure types depend on the caller
        // having stopped them already.
        if (type == 0) StopAllAnim();
        base.Failed(type, callback);
    }
    void AbsoluteCantMove()
    {
        // The root scale is reset so the player faces its default way while locked.
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }
    #endregion
}
