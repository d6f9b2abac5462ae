/*
 * Runs one level's scripted scenes with DOTween: a staff scene that ends by revealing a waving
 * hand at a toilet, item use at that hand, and a vampire encounter once the character reaches a
 * second position. Images are shown and hidden by switching their color between white and clear,
 * and clickable spots are turned on or off through raycastTarget. The selected bag item picks the
 * branch: paper or sandpaper at the hand, cola with blood at the vampire. Any other item at the
 * vampire, or no item before the wait after arrival ends, leads to the bite scene and Failed(1).
 * The stored staff sequences and the hand and bubble tweens are killed before either ending plays,
 * and m_IsArrivePosi makes Update pin the character in place every frame until the cola ending
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level12 : LevelBase {
    [Header("Staff Inspector")]
    public Image m_StaffStand;
    public Image m_StaffFire;
    public Image m_StaffEating;
    public RectTransform m_Fire;

    [Header("Toilet Inspector")]
    public Image m_Hand;
    public Image m_Bubber;
    public Image m_HandGood;
    public Image m_GetPaper;
    public Image m_ShakeLineL;
    public Image m_ShakeLineR;
    public Image m_ToiletDoor;
    public Image m_GetSandPaper;
    public Image m_SetL12ToiletDoor;
    public RectTransform m_Shout;
    public RectTransform m_Blood;
    public RectTransform m_Toilet;
    public RectTransform m_Pupupu;
    public RectTransform m_HandTrans;

    [Header("Building")]
    public RectTransform m_DoorLeft;
    public RectTransform m_DoorRight;

    [Header("Characters")]
    public Image m_DoubtFace;
    public Image m_PanicFace;
    public Image m_ChMainBody;
    public Image m_VampireBite;
    public Image m_ChMainBeBite;
    public Image m_VampireHand;
    public Image m_VampireBeHit;
    public Image m_VampireStand;
    public Image m_VampireHandCola;
    public Image m_ChMainFallDownHead;
    public Image m_ChMainFallDownBody;
    public RectTransform m_ChMainGirlHit;
    public RectTransform m_MoveTogether;

    [Header("Level Inspector")]
    bool m_IsGiveItem;
    /// <summary>
    /// While true, Update calls AbsoluteCantMove every frame, so nothing else can turn or move the
    /// character; only the cola branch of SetVampire clears it.
    /// </summary>
    bool m_IsArrivePosi;
    /// <summary>
    /// These three sequences are kept in fields so that StopAllAnim can kill the staff scene at any
    /// stage of its nesting.
    /// </summary>
    Sequence m_SetStaffAnim;
    Sequence m_SetStaffAnim2;
    Sequence m_SetStaffAnim3;

    Window_Bag m_Bag;
    public override void Init(LevelName levelName) {
        base.Init(levelName);
        // The bag window is cached here, because every item check and UseItem call below goes
        // through it.
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        m_Bag.GetItem("L12Note", false);
    }

    private void Update() {
        // The lock is reapplied every frame rather than once, because it overrides any move or
        // flip requested elsewhere while the character waits at the vampire.
        if (m_IsArrivePosi) AbsoluteCantMove();
    }

    /// <summary>
    /// Set Staff 23
    /// </summary>
    public void SetL12Staff() {
        // The staff switches from standing to eating, and after one second to firing; the toilet
        // scene only starts when the nested fire sequence completes.
        m_SetStaffAnim = DOTween.Sequence()
            .AppendCallback(() => {
                m_StaffStand.color = Color.clear;
                m_StaffEating.color = Color.white;
                SoundManager.Instance.PlayEffect(SoundName.effect_L12sohappy);
            })
            .AppendInterval(1f)
            .AppendCallback(() => {
                SoundManager.Instance.PlayEffect(SoundName.effect_L12fire);
                m_StaffEating.color = Color.clear;
                m_StaffFire.color = Color.white;
                m_Fire.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.OutElastic);
                // Each loop takes 0.4 s (wait, grow, wait, shrink), so three loops pulse the fire
                // for about 1.2 s before OnComplete starts the toilet sequence.
                m_SetStaffAnim2 = DOTween.Sequence().AppendInterval(0.1f).Append(m_Fire.DOScale(Vector3.one, 0.1f)).AppendInterval(0.1f)
                               .Append(m_Fire.DOScale(new Vector3(0.85f, 0.85f, 0.85f), 0.1f)).SetLoops(3).OnComplete(() => {
                                   m_SetStaffAnim3 = DOTween.Sequence()
                                       .AppendCallback(() => {
                                           m_ToiletDoor.color = Color.clear;
                                       })
                                       .AppendInterval(0.5f)
                                       .AppendCallback(() => {
                                           // SetStaff done
                                           m_Fire.localScale = Vector3.zero;
                                           m_StaffFire.color = Color.clear;
                                           m_ToiletDoor.color = Color.white;
                                           // Set Toitlet
                                           m_Hand.color = Color.white;
                                       })
                                       .AppendInterval(1f)
                                       .Append(m_HandTrans.DOAnchorPosX(0, 0.5f))
                                       .AppendCallback(() => {
                                           // Clicks on the toilet door target are enabled only
                                           // once the hand has slid in, so SetL12Hand cannot run
                                           // before the hand is on screen.
                                           m_SetL12ToiletDoor.raycastTarget = true;
                                           m_Bubber.color = Color.white;
                                           m_Bubber.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                                           // Both yoyo tweens loop forever, so they keep running
                                           // until StopWavingHand or StopAllAnim kills them by
                                           // target.
                                           m_Bubber.GetComponent<RectTransform>().DOAnchorPosY(70, 0.8f).SetLoops(-1, LoopType.Yoyo);
                                           m_HandTrans.DORotate(new Vector3(0, 0, 10), 0.5f).SetLoops(-1, LoopType.Yoyo);
                                       });
                               });
            });
    }

    void SetL12Hand() {
        // Stop Wandering
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        // Set 21
        if (m_Bag.IsSelect("L12Paper")) {
            // The target is disabled first, so a second click cannot use another item while this
            // sequence runs.
            m_SetL12ToiletDoor.raycastTarget = false;
            m_GetPaper.color = Color.white;
            m_Bag.UseItem();
            StopWavingHand();
            m_HandGood.color = Color.white;
            DOTween.Sequence()
                .AppendInterval(1.5f)
                .AppendCallback(() => {
                    m_Hand.color = Color.clear;
                    m_GetPaper.color = Color.clear;
                    m_HandTrans.DOAnchorPosX(0, 0.5f).SetEase(Ease.Linear);
                });
            // Set 23
        } else if (m_Bag.IsSelect("L12SandPaper")) {
            // The step counter is raised to 4 only on the sandpaper path; the paper path leaves it
            // unchanged.
            m_StepNow = 4;
            m_SetL12ToiletDoor.raycastTarget = false;
            m_GetSandPaper.color = Color.white;
            m_Bag.UseItem();
            StopWavingHand();
            // The inserts are placed at absolute times: the shake at 1 s, the shout at 3 s, the
            // bounce of m_Pupupu from 5 s to 6.5 s and the sound at 6 s. The sequence is therefore
            // 6.5 s long, so the blood appears at 6.5 s and the doubt face at 7.5 s.
            DOTween.Sequence()
                .AppendInterval(0.8f)
                .InsertCallback(1f, new TweenCallback(() => {
                    m_ShakeLineL.color = Color.white;
                    m_ShakeLineR.color = Color.white;
                    m_Toilet.DOShakeAnchorPos(2, 3f, 20, 90, false, true);
                }))
                .InsertCallback(3f, new TweenCallback(() => {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L6staffcry);
                    m_ShakeLineL.color = Color.clear;
                    m_ShakeLineR.color = Color.clear;
                    // The shout pulses four times and is then forced back to zero scale, hiding it
                    // again.
                    m_Shout.DOScale(Vector3.one, 0.5f).SetLoops(4).OnComplete(() => m_Shout.localScale = Vector3.zero);
                }))
                .InsertCallback(6f, new TweenCallback(() => {
                    SoundManager.Instance.PlayEffect(SoundName.effect_L11out);
                }))
                .Insert(5f, m_Pupupu.DOAnchorPosY(1000, 1.5f).SetEase(Ease.InBounce))
                .AppendCallback(() => {
                    m_CHMain.m_Face.color = Color.clear;
                    m_PanicFace.color = Color.white;
                    // Enabling the toilet door as a click target at this point is what lets the
                    // blood pickup be reached.
                    m_ToiletDoor.raycastTarget = true;
                    m_Blood.GetComponent<Image>().color = Color.white;
                    m_Blood.DOAnchorPosY(-26.8f, 0.8f).SetEase(Ease.Linear);
                })
                .AppendInterval(1f)
                .AppendCallback(() => {
                    m_DoubtFace.color = Color.white;
                    m_PanicFace.color = Color.clear;
                });
        }

    }


    /// <summary>
    /// FC Get Blood
    /// </summary>
    public void GetL12Blood() {
        // Resume Wandering
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
        m_CHMain.StartMove();
    }

    /// <summary>
    /// Set Vampire 234
    /// </summary>
    public void SetVampire() {
        // The flag is set before any branch, so even a wrong item cancels the timed bite in
        // ArrivePos; the bite then happens at once through VampireStartBite.
        m_IsGiveItem = true;
        // Stop Anim
        m_WindowStart.GameFinish();
        StopAllAnim();
        // Check Cola
        if (m_Bag.IsSelect("L12ColaWithBlood")) {
            // Set 24
            m_StepNow = 7;
            // Clearing the lock is required here: otherwise Update would reset the mirrored scale
            // and stop the movement started below on every frame.
            m_IsArrivePosi = false;
            // Set Achieve 0
            GetAchieve(0);
            m_Bag.UseItem();
            m_VampireHandCola.color = Color.white;
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                m_DoubtFace.color = Color.clear;
                m_CHMain.m_Face.color = Color.white;
                // A root x scale of -1 mirrors the character so that it faces left while it walks
                // to x -1000; Success(0) fires when that 2 s move ends.
                m_CHMain.m_Root.localScale = new Vector3(-1, 1, 1);
                m_CHMain.StartMove();
                (m_CHMain.GetComponent<RectTransform>()).DOAnchorPosX(-1000f, 2f).OnComplete(() => {
                    Success(0);
                });
            });
        } else {
            VampireStartBite();
        }

    }

    public override void ArrivePos(int index) {
        if (index == 0) {
            SoundManager.Instance.PlayEffect(SoundName.effect_L12song);
        } else if (index == 1) {
            // Index 1 stops the character at the vampire's door, and setting m_IsArrivePosi keeps
            // it stopped through Update.
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            m_IsArrivePosi = true;
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                m_DoorLeft.DOAnchorPosX(-72f, 1f).SetEase(Ease.Linear);
                m_DoorRight.DOAnchorPosX(92.5f, 1f).SetEase(Ease.Linear);
            }).AppendInterval(1f).AppendCallback(() => {
                // The appear sequence is started inside a callback and not appended, so its 1.5 s
                // run overlaps the outer intervals instead of delaying them.
                DOTween.Sequence().Append(m_VampireStand.DOFade(1, 0.5f))
                .Append(m_VampireStand.GetComponent<RectTransform>().DOAnchorPosY(0, 1f)).OnComplete(() => {
                    m_VampireStand.raycastTarget = true;
                });
            }).AppendInterval(4.5f).AppendCallback(() => {
                // The check happens 6.5 s after arrival (1 s + 1 s + 4.5 s); if SetVampire has not
                // run by then, the bite starts.
                if (!m_IsGiveItem) VampireStartBite();
            });
        }
    }

    #region Helpers
    void StopWavingHand() {
        // Killing by target stops both the endless rotation and the slide tween before the hand is
        // reset to -10 degrees and moved back to x -61.5.
        m_HandTrans.DOKill(false);
        m_HandTrans.localRotation = Quaternion.Euler(0f, 0f, -10);
        m_HandTrans.DOAnchorPosX(-61.5f, 0.5f).SetEase(Ease.Linear);
        m_Bubber.GetComponent<RectTransform>().DOKill(false);
        m_Bubber.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        m_Bubber.color = Color.clear;
    }
    void VampireStartBite() {
        // The bite path always grants achievement 1, whether it came from the timeout or from a
        // wrong item.
        GetAchieve(1);
        // Stop Anim
        m_WindowStart.GameFinish();
        StopAllAnim();
        // The bite plays in this order: the bite pose and a 0.5 s shake, a 0.3 s pause, the hit
        // sliding in to x 86, then the fallen pose. Failed(1) runs about 2 s later.
        DOTween.Sequence().AppendCallback(() => {
            m_VampireStand.color = Color.clear;
            m_VampireBite.color = Color.white;
            m_VampireHand.color = Color.white;
            m_ChMainBeBite.color = Color.white;
            // Set Oo
            m_ChMainBody.color = Color.clear; m_CHMain.m_Face.color = Color.clear;
            m_DoubtFace.color = Color.clear;
            SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
        })
        .Append(m_VampireBite.transform.parent.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 5f, 20, 90, false, true))
        .AppendInterval(0.3f)
        .Append(m_ChMainGirlHit.DOAnchorPosX(86, 0.5f).SetEase(Ease.Linear))
        .AppendCallback(() => {
            SoundManager.Instance.PlayEffect(SoundName.effect_L8kick);
            SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
            m_VampireBite.color = Color.clear;
            m_VampireHand.color = Color.clear;
            m_ChMainBeBite.color = Color.clear;
            m_VampireBeHit.color = Color.white;
            // Set FallDown
            m_ChMainFallDownHead.color = Color.white;
            m_ChMainFallDownBody.color = Color.white;
        })
        .AppendCallback(() => {
            // The grouped object slides left while the 2 s interval that follows runs, so it has
            // finished moving before Failed is called.
            m_MoveTogether.DOAnchorPosX(-1028, 1f).SetEase(Ease.Linear);
        })
        .AppendInterval(2f)
        .AppendCallback(() => {
            Failed(1);
        });
    }

    public override void Failed(int type, System.Action callback = null) {
        // Only failure type 0 grants achievement 2; the bite path here calls type 1. In both cases
        // the base handling runs with a null callback.
        if (type == 0) GetAchieve(2);
        base.Failed(type, null);
    }



    void AbsoluteCantMove() {
        // The scale is forced back to one each frame, which undoes any mirroring for as long as
        // the lock holds.
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }


    void StopAllAnim() {
        // Killing without completing leaves each object where its tween stopped, instead of
        // jumping it to the end values.
        m_Bubber.GetComponent<RectTransform>().DOKill(false);
        m_HandTrans.DOKill(false);
        m_SetStaffAnim.Kill(false);
        m_SetStaffAnim2.Kill(false);
        m_SetStaffAnim3.Kill(false);
    }

    #endregion
}
