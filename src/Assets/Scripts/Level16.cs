/*
 * Runs a cooking level in which the character stops at numbered positions to wait for food, cook
 * at a stove, and deliver a dish to a girl behind a door. The Get* methods animate one ingredient
 * into the pot and add to that ingredient's counter. PotCook plays the cooking animation, grades
 * the counters and puts a perfect, good or bad dish item into the bag. ClickGril hands over the
 * selected dish: the perfect one ends in Success, the other two in Failed. While an interaction
 * runs, movement is frozen through the m_WindowStart flags and m_CHMain.StopMove, and later code
 * turns it back on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level16 : LevelBase
{

    [Header("Food Inspector")]
    public RectTransform m_Peanut;
    public RectTransform m_Scallion;
    public RectTransform m_Salt;
    public RectTransform m_Mincedchicken;
    public RectTransform m_Oil;
    public RectTransform m_Cucumber;
    public RectTransform m_FoodToPotUpPosi;

    [Header("Level Inspector")]
    public Image m_Gril;
    public Image m_FoodIcon;
    public Image m_DoorOpen;
    public Image m_FoodInPot;
    public Image m_StaffHold;
    public Image m_StaffStand;
    public Image m_WaitCircle;
    public Image m_ForwardPot;
    public Image m_StaffClickEvent;
    public Image m_StoreClickEvent;
    public RectTransform m_Pot;
    public RectTransform m_Bubble;
    public RectTransform m_FireTrans;
    public RectTransform m_LightEffect;

    /// <summary>
    /// Starts true so the first ingredient click is accepted. PutFoodIntoPot sets it false, and the
    /// OnComplete of that ingredient's tween sets it true again, so only one ingredient animates at
    /// a time.
    /// </summary>
    private bool m_IsActionComplete = true;
    /// <summary>
    /// Kept so the endless fire loop can be killed when cooking ends and in StopAllAnim.
    /// </summary>
    private Tweener m_FireTransAnim;
    private Sequence m_FoodWaitAnim;
    /// <summary>
    /// GetComponentsInChildren includes m_Gril's own Image, so the child images start at index 1.
    /// ClickGril and ArrivePos index this array up to 5.
    /// </summary>
    private Image[] m_GirlImgs;

    /// <summary>
    /// The per-ingredient counters are only ever incremented and are never reset in this class, so
    /// a second cook is graded on the running totals.
    /// </summary>
    private int m_UsedPeanutNum;
    private int m_UsedScallionNum;
    private int m_UsedSaltNum;
    private int m_UsedMincedchickenNum;
    private int m_UsedOilNum;
    private int m_UsedCucumberNum;

    public Level16()
    {
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_GirlImgs = m_Gril.GetComponentsInChildren<Image>();
        // Puts the note item into the bag when the level initialises.
        m_WindowBag.GetItem("L16Note", false);
    }

    /// <summary>
    /// The bubble pops in over 0.3s while the wait circle fills linearly to 1 over usingtime. The
    /// food icon fades in over usingtime starting at 0.8s. Append places the shrink after the
    /// longest track, so with usingtime 31 the bubble shrinks from 31.8s to 32.1s. After that the
    /// staff shows the held food and becomes clickable.
    /// </summary>
    void FoodWait(float usingtime)
    {
        m_FoodWaitAnim = DOTween.Sequence()
            .Insert(0f, m_Bubble.DOScale(Vector3.one,0.3f).SetEase(Ease.OutBack))
            .Insert(0.8f, m_FoodIcon.DOFade(1f, usingtime).SetEase(Ease.Linear))
            .Insert(0f, DOTween.To(() => m_WaitCircle.fillAmount,x=>m_WaitCircle.fillAmount=x,1f,usingtime).SetEase(Ease.Linear))
            .Append(m_Bubble.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack))
            .OnComplete(() => {
                m_StaffHold.gameObject.SetActive(true);
                m_StaffStand.color = Color.clear;
                m_StaffClickEvent.raycastTarget = true;
            });
    }

    public void StaffClickEvent()
    {
        // Takes the ordinary dish and lets the character walk on.
        m_WindowBag.GetItem("L16NormalFood");
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
        m_CHMain.StartMove();
    }

    public void StoreClickEvent()
    {
        // Freezes movement and opens the first pop-up with the fire loop running.
        // m_ChangeDirectionAble stays true until PotCook's final callback clears it.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        m_WindowStart.m_ChangeDirectionAble = true;
        m_Pops[0].Btn_OpenPop();
        FireAnim();
    }

    /// <summary>
    /// Index 0 is the food stop, index 1 the door, and index 2 only halts the character. Any other
    /// index does nothing.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            m_StoreClickEvent.raycastTarget = true;
            // Starts the 31s wait, which finishes visually at about 32.1s.
            FoodWait(31f);
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            // The door sound plays first. After 0.5s the girl and the open door are made visible
            // and the girl becomes clickable.
            DOTween.Sequence().AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor)).AppendInterval(0.5f)
                .AppendCallback(() => { m_GirlImgs[1].color = m_DoorOpen.color = Color.white; m_Gril.raycastTarget = true; });
        }
        else if (index == 2)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }

    

    void FireAnim()
    {
        // Yoyo between the current scale and 1.02 every 0.08s. A loop count of -1 repeats forever,
        // so the tween lasts until Kill is called.
        m_FireTransAnim = m_FireTrans.DOScale(new Vector3(1.02f,1.02f,1.02f), 0.08f).SetLoops(-1, LoopType.Yoyo);
    }

    public void CookingClickEvent()
    {
        PotCook();
    }

    enum FoodName {
        Peanut,
        Scallion,
        Salt,
        Mincedchicken,
        Oil,
        Cucumber
    }

    void GetSalt()
    {
        PutFoodIntoPot(m_Salt, FoodName.Salt);
    }
    void GetScallion()
    {
        PutFoodIntoPot(m_Scallion, FoodName.Scallion);
    }
    void GetPeanut()
    {
        PutFoodIntoPot(m_Peanut, FoodName.Peanut);
    }
    void GetCucumber()
    {
        PutFoodIntoPot(m_Cucumber, FoodName.Cucumber);
    }
    void GetOil()
    {
        PutFoodIntoPot(m_Oil, FoodName.Oil);
    }
    void GetMincedchicken()
    {
        PutFoodIntoPot(m_Mincedchicken, FoodName.Mincedchicken);
    }

    void PutFoodIntoPot(RectTransform FoodTrans,FoodName name)
    {
        // This is set before the busy check, so a click ignored during an animation still resets
        // the step to 1. A second peanut raises it to 2, but any later ingredient click sets it
        // back to 1.
        m_StepNow = 1;
        if (m_IsActionComplete == false)
            return;
        m_IsActionComplete = false;
        // Captured before any tween so the ingredient can return to where it started.
        Vector3 foodStartPos = FoodTrans.anchoredPosition;
        bool isOil = false;
        switch (name)
        {
            case FoodName.Cucumber:
                // Counters change immediately, not when the animation ends, so grading only
                // depends on accepted clicks.
                m_UsedCucumberNum++;
                break;
            case FoodName.Mincedchicken:
                m_UsedMincedchickenNum++;
                break;
            case FoodName.Oil:
                isOil = true;
                m_UsedOilNum++;
                break;
            case FoodName.Peanut:
                m_UsedPeanutNum++;
                if (m_UsedPeanutNum >= 2)
                    m_StepNow = 2;
                break;
            case FoodName.Salt:
                m_UsedSaltNum++;
                break;
            case FoodName.Scallion:
                m_UsedScallionNum++;
                break;
        }
        // Solid food grows to 1.3x while flying to the point above the pot, drops 200 units in
        // 0.4s, then snaps back hidden at its start and scales in again. Oil instead flies over,
        // tilts 50° and back (two 0.3s yoyo loops), and flies home.
        if (isOil == false)
            DOTween.Sequence().Insert(0f,FoodTrans.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.2f))
                .Insert(0f, FoodTrans.DOAnchorPos(m_FoodToPotUpPosi.anchoredPosition, 0.5f))
                .Append(FoodTrans.DOAnchorPosY(m_FoodToPotUpPosi.anchoredPosition.y - 200f, 0.4f))
                .AppendCallback(() =>
                {
                    FoodTrans.localScale = Vector3.zero;
                    FoodTrans.anchoredPosition = foodStartPos;
                })
                .Append(FoodTrans.DOScale(Vector3.one, 0.2f))
                .OnComplete(() => {
                    m_IsActionComplete = true;
                });
        else
            DOTween.Sequence().Append(FoodTrans.DOAnchorPos(m_FoodToPotUpPosi.anchoredPosition,0.5f))
                .Append(FoodTrans.DORotate(new Vector3(0, 0, 50f), 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
                .Append(FoodTrans.DOAnchorPos(foodStartPos, 0.5f))
                .OnComplete(() => {
                    m_IsActionComplete = true;
                });
        // Runs right away instead of waiting for the tween. Salt and oil alone never make the pot
        // look filled.
        IsSomethingInPot();
    }

    void IsSomethingInPot()
    {
        if (m_UsedPeanutNum > 0 || m_UsedCucumberNum > 0 || m_UsedMincedchickenNum > 0 || m_UsedScallionNum > 0)
            m_FoodInPot.color = Color.white;
    }

    /// <summary>
    /// Returns 2 for exactly two peanuts and one of each other ingredient, and 1 for exactly one of
    /// each. Anything else returns 0, for example three peanuts or no oil.
    /// </summary>
    int IsPerfectFood()
    {
        if (m_UsedPeanutNum == 2 && m_UsedSaltNum == 1 && m_UsedCucumberNum == 1 && m_UsedMincedchickenNum == 1 && m_UsedOilNum == 1 && m_UsedScallionNum == 1)
            return 2;
        if (m_UsedPeanutNum == 1 && m_UsedSaltNum == 1 && m_UsedCucumberNum == 1 && m_UsedMincedchickenNum == 1 && m_UsedOilNum == 1 && m_UsedScallionNum == 1)
            return 1;
        return 0;
    }

    void PotCook()
    {
        m_ForwardPot.color = Color.clear;
        // The pot rises to y 200 over 0.8s and tilts 10°. Then a 0.8s toss plays (a 0.4s position
        // yoyo run twice, with a 0.4s rotation wobble starting at 0.2s), restarted 3 times for
        // 2.4s in total.
        DOTween.Sequence().Append(m_Pot.DOAnchorPosY(200f, 0.8f).SetEase(Ease.Linear))
            .Append(m_Pot.DORotate(new Vector3(0, 0, 10f), 0.5f).SetEase(Ease.OutSine)).AppendCallback(delegate ()
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L16cook);
                DOTween.Sequence().Insert(0.2f,m_Pot.DORotate(new Vector3(0, 0, -10f), 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear)
                ).Insert(0f, m_Pot.DOAnchorPos(new Vector3(100f, 200f), 0.4f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
                .SetLoops(3, LoopType.Restart).OnComplete(delegate ()
                {
                    // Blocks all clicks through the loading background until the final OnComplete
                    // releases it.
                    UIRoot.Instance.m_LoadingBG.raycastTarget = true;
                    // The pot levels out, settles back to y 138.18, and then the fire loop stops
                    // before the result is graded.
                    DOTween.Sequence()
                        .Append(m_Pot.DORotate(new Vector3(0, 0, 0f), 0.2f).SetEase(Ease.OutSine)).Append(m_Pot.DOAnchorPosY(138.18f, 0.4f)
                        .SetEase(Ease.Linear)).AppendCallback(delegate ()
                        {
                            m_FireTransAnim.Kill();
                            m_FireTrans.localScale = Vector3.zero;
                            // The counters don't change between the two calls, so both calls see
                            // the same grade.
                            if (IsPerfectFood() == 2)
                            {
                                // The pot image stays visible here. The light scales in over 0.5s
                                // and then fades four 0.4s times, so the item arrives after 2.1s,
                                // while the outer sequence runs on in parallel.
                                m_StepNow = 3;
                                SoundManager.Instance.PlayEffect(SoundName.effect_L14mofa);
                                DOTween.Sequence().Append(m_LightEffect.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear))
                                    .Append(m_LightEffect.GetComponent<Image>().DOFade(0.2f,0.4f).SetEase(Ease.Linear).SetLoops(4,LoopType.Yoyo))
                                    .OnComplete(delegate() {
                                        m_WindowBag.GetItem("L16PerfectFood");
                                    });
                            }
                            else if (IsPerfectFood() == 1)
                            {
                                m_FoodInPot.color = Color.clear;
                                m_WindowBag.GetItem("L16GoodFood");
                            }
                            else
                            {
                                m_FoodInPot.color = Color.clear;
                                m_WindowBag.GetItem("L16BadFood");
                            }
                        }).AppendInterval(2.0f).AppendCallback(delegate() {
                            m_FoodInPot.color = Color.clear;
                        }).AppendInterval(0.5f).OnComplete(delegate ()
                        {
                            m_WindowStart.Btn_ClosePop();
                            m_WindowStart.m_ChangeDirectionAble = false;
                            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
                            m_CHMain.StartMove();
                            UIRoot.Instance.m_LoadingBG.raycastTarget = false;
                        });
                    
                });
            });
    }

    public void ClickGril()
    {
        // Movement is frozen before the check, and when no dish is selected the method returns
        // without unfreezing it.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        // Only the perfect dish leads to Success. It sets step 4, consumes the item and grants
        // achievement 0.
        if (m_WindowBag.IsSelect("L16PerfectFood"))
        {
            m_StepNow = 4;
            StopAllAnim();
            m_WindowStart.GameFinish();
            m_WindowBag.UseItem();
            GetAchieve(0);
            // The girl's images are swapped. The perfect result shows indices 2, 4 and 5, and the
            // other results show 3 and 5.
            m_GirlImgs[1].color = Color.clear;
            m_GirlImgs[2].color = Color.white;
            m_GirlImgs[4].color = Color.white;
            m_GirlImgs[5].color = Color.white;
            SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
            DOTween.Sequence().AppendInterval(2.0f).AppendCallback(delegate() {
                // The root scale is reset before the character walks 2s to x 1000, and Success is
                // reported when that walk ends.
                m_CHMain.m_Root.localScale = new Vector3(1f, 1f, 1f);
                m_CHMain.StartMove();
                m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2.0f).OnComplete(delegate () {
                    Success();
                });
            });
            return;
        }
        else if (m_WindowBag.IsSelect("L16GoodFood"))
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L16heng);
            m_WindowBag.UseItem();
            // The good dish grants achievement 2 and the bad dish grants achievement 1. Both fall
            // through to the shared failure ending below.
            GetAchieve(2);
        }
        else if (m_WindowBag.IsSelect("L16BadFood"))
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L16heng);
            m_WindowBag.UseItem();
            GetAchieve(1);
        }
        else
            return;
        StopAllAnim();
        m_WindowStart.GameFinish();
        m_GirlImgs[3].color = Color.white;
        m_GirlImgs[5].color = Color.white;
        m_GirlImgs[1].color = Color.clear;
        // Only the failure path turns off clicks on the girl.
        m_Gril.raycastTarget = false;
        DOTween.Sequence().AppendInterval(2.0f).AppendCallback(delegate () {
            m_CHMain.m_Root.localScale = new Vector3(1f, 1f, 1f);
            m_CHMain.StartMove();
            m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2.0f).OnComplete(delegate () {
                Failed();
            });
        });
    }

    /// <summary>
    /// Kills both tweens that run long or forever. The ingredient and pot sequences are not
    /// tracked, so they are not stopped here.
    /// </summary>
    void StopAllAnim()
    {
        m_FoodWaitAnim.Kill();
        m_FireTransAnim.Kill();
    }
}
