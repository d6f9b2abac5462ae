/*
 * Runs one stage in which a walking character reaches numbered checkpoints and survives only by
 * holding the right items or wearing a cloak at the right time. Click handlers and bag pickups set
 * two flags, cloaked and finished, and change the bag contents; ArrivePos reads these at each
 * checkpoint to pick a success, a failure where a car drives in, or a timed hazard sequence.
 * Movement is paused by setting both stop flags on m_WindowStart and calling m_CHMain.StopMove.
 * Each delayed resume is skipped once m_IsGameFinished is true. Init must run before the cloak
 * handlers or PageDadRun, because it fills the arrays they walk.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class Level24 : LevelBase
{
    public Image m_Girl;
    public Image m_DoorOpen;
    public Image m_MaskRain;
    public Image m_MaskTrap;
    public Image m_LoveLove;
    public Image m_PanicFace;
    public Image m_CloundWhite;
    public Image m_LoveOnChMain;
    public Image m_LuckyCharmInWater;
    public Image m_LuckyCharmInWaterImg;
    public RectTransform m_Page;
    public RectTransform m_Traps;
    public RectTransform m_Ground;
    public RectTransform m_PageDad;
    public RectTransform m_Question;
    public RectTransform m_Surprise;
    public RectTransform m_RainCloud;
    public RectTransform m_LuckyCharm;
    public RectTransform m_PageOutPosi;
    public ParticleSystem m_Rain;
    /// <summary>
    /// At the checkpoint 1 failure, element 0 is hidden and element 1 is shown, so at least two
    /// entries are needed.
    /// </summary>
    public Image[] Staffs;
    /// <summary>  
    /// 主角区分衣服，透明度分型处理  
    /// </summary>  
    Image[] m_ChMainAllAlpha;
    /// <summary>  
    /// 爸爸与救星  
    /// </summary>  
    RectTransform[] m_PageDadsAndGeorges;
    /// <summary>  
    /// 持续弹跳的爱心  
    /// </summary>  
    Tweener m_LoveProtectAnim;
    /// <summary>  
    /// 爸爸与护书小哥一直小跑的动画  
    /// </summary>  
    Sequence m_PageDadRunAnim;
    /// <summary>  
    /// 陷阱区开始  
    /// </summary>  
    bool m_IsInTraps;
    /// <summary>  
    /// 是否披着黑斗篷  
    /// </summary>  
    bool m_IsWareCloak;
    /// <summary> 
    /// 主角是否无法前进 
    /// </summary> 
    bool m_IsGameFinished;
    /// <summary>
    /// While m_IsInTraps is set, movement is stopped again every frame, so any StartMove from
    /// elsewhere is overridden until a hazard sequence clears the flag.
    /// </summary>
    void Update()
    {
        if (m_IsInTraps)
        {
            AbsoluteCantMove();
        }
    }
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        // Snapshot taken once; character parts added later are neither dimmed by the cloak nor
        // restored.
        m_ChMainAllAlpha = m_CHMain.m_Root.GetComponentsInChildren<Image>();
        // The array starts with m_PageDad itself, so PageDadRun's indices 1 and 3 are the first
        // and third descendants in hierarchy order.
        m_PageDadsAndGeorges = m_PageDad.GetComponentsInChildren<RectTransform>();
    }
    /// <summary>  
    /// 穿上黑披风  
    /// </summary>  
    public void WareCloakClickEvent()
    {
        // Read by ArrivePos and GetL24LuckyCharm to decide whether the character passes unseen.
        m_IsWareCloak = true;
        SetChMainAllAlphe();
        // Checkpoint 0 halts an uncloaked character, so putting on the cloak is what lets it walk
        // on.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
        m_CHMain.StartMove();
    }
    public void UnDressCloakClickEvent()
    {
        m_IsWareCloak = false;
        SetChMainAllwhite();
    }
    /// <summary>
    /// Whichever of stick and web is picked up second finds the other in the bag and, one second
    /// later, swaps both for the fishing rod. If the other item is absent, nothing happens.
    /// </summary>
    public void GetL24SpiderWeb()
    {
        if (m_WindowBag.HasItem("L24Stick"))
        {
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                m_WindowBag.DeleteItem("L24SpiderWeb");
                m_WindowBag.DeleteItem("L24Stick");
                m_WindowBag.GetItem("L24FishRod", true);
            });
        }
    }
    /// <summary>
    /// Mirror of GetL24SpiderWeb with the roles swapped; only the delete order differs.
    /// </summary>
    public void GetL24Stick()
    {
        if (m_WindowBag.HasItem("L24SpiderWeb"))
        {
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() =>
            {
                m_WindowBag.DeleteItem("L24Stick");
                m_WindowBag.DeleteItem("L24SpiderWeb");
                m_WindowBag.GetItem("L24FishRod", true);
            });
        }
    }
    public void GetL24LuckyCharm()
    {
        // The charm can be taken only while cloaked; otherwise the level is lost with the same car
        // ending as checkpoint 1.
        if (m_IsWareCloak)
        {
            m_WindowBag.GetItem("L24LuckyCharm", true);
            // Hiding the image and turning off raycasts keeps the charm from being picked up
            // twice.
            m_LuckyCharmInWaterImg.color = Color.clear;
            m_LuckyCharmInWater.raycastTarget = false;
        }
        else
        {
            m_Surprise.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            m_LuckyCharmInWater.raycastTarget = false;
            m_CHMain.m_Face.color = Color.clear;
            m_PanicFace.color = Color.white;
            // The 0.3s delay matches the surprise pop, so the car starts after that scale-up ends.
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
            {
                m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(2);
                });
            });
        }
    }
    /// <summary>  
    /// 打开对面的书，则爸爸开始跑  
    /// </summary>  
    public void PageClickEvent()
    {
        // Movement stays stopped through the whole page sequence and is resumed only by
        // LoveLoveGrow.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        // Timeline: the page slides to y -48 by 0.5s, the dad runs to x 3350 by 2.5s, then the
        // heart grows for about 1.8s more.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                // Passing true keeps the page's world position, so it does not jump when it
                // changes parent before sliding.
                m_Page.SetParent(m_PageOutPosi, true);
            })
            .Append(m_Page.DOAnchorPosY(-48, 0.5f).SetEase(Ease.Linear))
            .Append(m_PageDad.DOAnchorPosX(3350, 2f).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                LoveLoveGrow();
            });
    }
    /// <summary>
    /// Handles checkpoint indices 0 to 4; any other index does nothing.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            // Without the cloak the character halts here and waits for WareCloakClickEvent to
            // restart it.
            if (!m_IsWareCloak)
            {
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
            }
        }
        else if (index == 1)
        {
            // An uncloaked arrival ends the level: after 0.5s the two Staffs images swap, the face
            // turns to panic, and car 1 drives to the character before Failed(2).
            if (!m_IsWareCloak)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1);
                m_IsGameFinished = true;
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                StopAllAnim();
                DOTween.Sequence()
                    .AppendInterval(0.5f)
                    .AppendCallback(() =>
                    {
                        Staffs[0].color = Color.clear;
                        Staffs[1].color = Color.white;
                        m_CHMain.m_Face.color = Color.clear;
                        m_PanicFace.color = Color.white;
                        m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
                        {
                            Failed(2);
                        });
                    });
            }
            else
            {
                // Passing cloaked pops the question mark and grants achievement 1 without stopping
                // the walk.
                m_Question.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                GetAchieve(1);
            }
        }
        else if (index == 2)
        {
            // Setting the flag first makes Update pin the character while the rain cloud arrives;
            // it is cleared only if the lucky charm protects the character.
            m_IsInTraps = true;
            RainningCloudCome();
        }
        else if (index == 3)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            // Movement stays stopped here, and only the heart branch of TrapsGropDown resumes it.
            TrapsGropDown();
        }
        else if (index == 4)
        {
            //这种行动有点酷，突然从门里跑出去  
            SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor);
            // Success path: achievement 0, door and girl shown at once, and after 1s the character
            // moves to x 1000 over 2s before Success(0), about 3s after arrival.
            m_IsGameFinished = true;
            GetAchieve(0);
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            StopAllAnim();
            DOTween.Sequence()
                .AppendCallback(() =>
                {
                    //卖主卖萌用的声音
                    SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                    m_DoorOpen.color = Color.white;
                    m_Girl.color = Color.white;
                })
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    m_CHMain.StartMove();
                    m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2f).OnComplete(() =>
                    {
                        Success(0);
                    });
                });
        }
    }
    /// <summary>  
    /// 爸爸与小羽绒服出现之后要做的动作  
    /// </summary>  
    void PageDadRun()
    {
        // Sets the two swinging parts to +40 and -40 degrees, then both tween toward -20 and +20
        // in 0.15s and swing back and forth with an endless yoyo loop.
        m_PageDadsAndGeorges[1].localRotation = Quaternion.Euler(0, 0, 40f);
        m_PageDadsAndGeorges[3].localRotation = Quaternion.Euler(0, 0, -40f);
        // SetAutoKill(false) keeps the endless sequence alive until StopAllAnim kills it.
        m_PageDadRunAnim = DOTween.Sequence().Insert(0, m_PageDadsAndGeorges[1].DORotate(new Vector3(0, 0, -20), 0.15f).SetEase(Ease.Linear)).
            Insert(0, m_PageDadsAndGeorges[3].DORotate(new Vector3(0, 0, 20), 0.15f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        // Rewind leaves the sequence at its start and paused.
        m_PageDadRunAnim.Rewind();
    }
    void LuckyCharmDisappear()
    {
        Image luckyCharmImg = m_LuckyCharm.GetComponent<Image>();
        luckyCharmImg.color = Color.white;
        // Timeline: the charm starts swimming at 0s, the dispel sound plays at 4s, the rain mask
        // fades from 4s to 5s, and the charm fades from 5s to 6s.
        DOTween.Sequence()
            .AppendCallback(() =>
            {
                LuckyCharmSwim();
            })
            .AppendInterval(4f)
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L24dispel);
            })
            .Append(m_MaskRain.DOFade(0f, 1f).SetEase(Ease.Linear))
            .Append(luckyCharmImg.DOFade(0f, 1f).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                m_CloundWhite.color = Color.white;
                // The cloud's slide to x -520 runs as its own tween, so the outer OnComplete fires
                // at 6s without waiting for it.
                m_RainCloud.DOAnchorPosX(-520f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_RainCloud.GetChild(0).GetComponent<Image>().color = Color.clear;
                    m_CloundWhite.color = Color.clear;
                });
            })
            .OnComplete(() =>
            {
                // Resumes the walk and releases the per-frame lock only if no other path has
                // already ended the level.
                if (!m_IsGameFinished)
                {
                    m_IsInTraps = false;
                    m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                    m_CHMain.StartMove();
                }
            });
    }
    void LuckyCharmSwim()
    {
        // Remembers the charm's draw order so it can be restored after each leg.
        int index = m_LuckyCharm.GetSiblingIndex();
        // Each pass takes 2s, so three loops take 6s, the same span as the outer sequence in
        // LuckyCharmDisappear.
        DOTween.Sequence()
            .Append(m_LuckyCharm.DOAnchorPosX(-200f, 1f))
            .AppendCallback(() =>
            {
                m_LuckyCharm.localScale = Vector3.one;
                // Sibling index 0 draws the charm behind its siblings on the leg back to x 200.
                // The flip and restored index take effect for the next leg.
                m_LuckyCharm.SetSiblingIndex(0);
            })
            .Append(m_LuckyCharm.DOAnchorPosX(200f, 1f))
            .AppendCallback(() =>
            {
                m_LuckyCharm.localScale = new Vector3(-1, 1, 1);
                m_LuckyCharm.SetSiblingIndex(index);
            }).SetLoops(3);
    }
    void RainningCloudCome()
    {
        DOTween.Sequence().Append(m_RainCloud.DOAnchorPosX(0f, 1f).SetEase(Ease.OutElastic)).OnComplete(() =>
        {
            // The charm is consumed here, so each charm protects against only one rain.
            if (m_WindowBag.HasItem("L24LuckyCharm"))
            {
                m_WindowBag.DeleteItem("L24LuckyCharm");
                LuckyCharmDisappear();
            }
            else
            {
                // Undoes the cloak dimming so the whole character is visible in the failure scene.
                SetChMainAllwhite();
                m_IsGameFinished = true;
                GetAchieve(2);
                m_Rain.Play();
                m_CHMain.m_Face.color = Color.clear;
                m_PanicFace.color = Color.white;
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                StopAllAnim();
                DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
                {
                    m_Rain.Stop();
                    // Passing true keeps the cloud's world position while moving it under m_Ground
                    // before car 0 arrives.
                    m_RainCloud.transform.SetParent(m_Ground, true);
                    m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                    {
                        Failed(1);
                    });
                });
            }
        });
    }
    void LoveLoveGrow()
    {
        RectTransform loveLoveRect = m_LoveLove.GetComponent<RectTransform>();
        // The first child's fillAmount is tweened from its current value to 1 over 1s, between the
        // two elastic scale steps.
        Image SubLove = m_LoveLove.transform.GetChild(0).GetComponent<Image>();
        DOTween.Sequence()
            .Append(loveLoveRect.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.3f).SetEase(Ease.OutElastic))
            .Append(DOTween.To(() => SubLove.fillAmount, x => SubLove.fillAmount = x, 1f, 1f).SetEase(Ease.Linear))
            .Append(loveLoveRect.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic))
            .OnComplete(() =>
            {

                // The heart becomes clickable only after its grow animation ends.
                m_LoveLove.raycastTarget = true;
                if (!m_IsGameFinished)
                {
                    //控制行动  
                    m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                    m_CHMain.StartMove();
                }
            });
    }
    void TrapsGropDown()
    {
        // Keeps Update's per-frame lock on for the whole drop, whichever branch follows.
        m_IsInTraps = true;
        // Shakes the traps for 0.5s (strength 5, vibrato 50, randomness 90, no snapping, fading
        // out) before the heart check decides the outcome.
        DOTween.Sequence()
          .Append(m_Traps.DOShakeAnchorPos(0.5f, 5f, 50, 90f, false, true).SetEase(Ease.Linear))
          .AppendCallback(() =>
          {
              if (m_WindowBag.HasItem("L24LoveLove"))
              {
                  // The heart is consumed, so it guards against one trap drop only.
                  m_WindowBag.DeleteItem("L24LoveLove");
                  LoveProTect();
                  // anchoredPosition.y is read while the sequence is built, before the drop. So
                  // with the heart, the traps fall 475 units and the final 1s rise returns them to
                  // that starting height. Without the heart they fall 755 units and stay down.
                  DOTween.Sequence()
                      .Append(m_Traps.DOAnchorPosY(m_Traps.anchoredPosition.y - 475, 0.3f).SetEase(Ease.Linear).OnComplete(()=> {
                          SoundManager.Instance.PlayEffect(SoundName.effect_L24peristele);
                      }))
                      .Append(m_Traps.DOShakeAnchorPos(0.5f, 5f, 50, 90f, false, true).SetEase(Ease.Linear))
                      .AppendInterval(1f)
                      .Append(m_Traps.DOAnchorPosY(m_Traps.anchoredPosition.y, 1f).SetEase(Ease.Linear))
                      .OnComplete(() =>
                      {
                          SoundManager.Instance.PlayEffect(SoundName.effect_L24invincible);
                          m_MaskTrap.DOFade(0, 0.5f).SetEase(Ease.Linear);
                          //关掉碰的主角发亮的动画，恢复移动  
                          m_LoveProtectAnim.Kill(false);
                          m_LoveOnChMain.color = Color.clear;
                          m_IsInTraps = false;
                          if (!m_IsGameFinished)
                          {
                              m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                              m_CHMain.StartMove();
                          }
                      });
              }
              else
              {
                  // No heart: the level ends, and Failed(1) follows the 0.3s drop and the 0.5s
                  // shake.
                  m_IsGameFinished = true;
                  m_WindowStart.GameFinish();
                  m_WindowStart.m_PointerTweener.Pause();
                  StopAllAnim();
                  DOTween.Sequence()
                  .Append(m_Traps.DOAnchorPosY(m_Traps.anchoredPosition.y - 755, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
                      SoundManager.Instance.PlayEffect(SoundName.effect_L24peristele);
                  }))
                   .Append(m_Traps.DOShakeAnchorPos(0.5f, 5f, 50, 90f, false, true).SetEase(Ease.Linear)).
                  OnComplete(() =>
                  {
                      Failed(1);
                  });
              }
          });
    }
    void LoveProTect()
    {
        // Pulses the glow's alpha to 0.5 and back every 0.5s without end. Auto-kill is off, so it
        // lives until the trap sequence or StopAllAnim kills it.
        m_LoveProtectAnim = m_LoveOnChMain.DOFade(0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }
    void StopAllAnim()
    {
        // Kill(false) stops the tweens without jumping to their end values, so the limbs and glow
        // freeze where they are.
        m_PageDadRunAnim.Kill(false);
        m_LoveProtectAnim.Kill(false);
    }
    /// <summary>  
    /// 绝对不能移动  
    /// </summary>  
    void AbsoluteCantMove()
    {
        // Resets the character root's scale to one on every call while the lock holds.
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }
    void SetChMainAllAlphe()
    {
        foreach (Image img in m_ChMainAllAlpha)
        {
            // Only parts that are exactly white get dimmed, so clear or tinted parts keep their
            // colour. For example, (1,1,1,1) becomes (1,1,1,0.15), while a part at alpha 0 is
            // skipped. The part named "Clound" always stays opaque.
            if (img.color == Color.white)
            {
                if (img.name.Equals("Clound"))
                {
                    continue;
                }
                img.color = new Color(1, 1, 1, 0.15f);
            }
        }
    }
    void SetChMainAllwhite()
    {
        foreach (Image img in m_ChMainAllAlpha)
        {
            // Restores only parts at exactly 0.15 alpha, which reverses SetChMainAllAlphe and
            // leaves every other colour untouched.
            if (img.color.a == 0.15f)
            {
                img.color = Color.white;
            }
        }
    }
}
