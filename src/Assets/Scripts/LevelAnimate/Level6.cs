/*
 * Runs a level where items chosen from the bag window decide the character's fate, using DOTween
 * timelines for each outcome. Init fetches the bag window and starts looping hand-wave and
 * bubble-bob tweens, which StopWavingHand later kills. The gate image's color acts as state:
 * SetL6Hole turns it white when the gate item is used, and ArrivePos drops the character into the
 * hole at checkpoint 1 if it is not white. SetL6Hand branches on paper (success) or sandpaper
 * (failure), and GetL6Poster hands out the poster when scissors are selected.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class Level6 : LevelBase
{
    public Image m_Gate;
    public Image m_HoleMask;
    public Image m_PanicFace;
    public Image m_Poster;
    public Image m_PosterImg;
    public Image m_Hand;
    public Image m_Bubber;
    public Image m_ShakeLineL;
    public Image m_ShakeLineR;
    public Image m_GetSandPaper;
    public Image m_GetPaper;
    public RectTransform m_Shout;
    public RectTransform m_Toilet;
    public RectTransform m_Pupupu;
    public RectTransform m_WaterTrans;
    public RectTransform m_SurpriseTrans;
    /// <summary>
    /// Taken from WindowManager in Init, so Init must run before any bag check in this class.
    /// </summary>
    private Window_Bag m_Bag;
    private RectTransform m_HandTrans;
    private static TweenCallback tx, ty;


    private void SetL6Hole()
    {
        // Checks the bag through the base class's m_WindowBag, not m_Bag; without the gate item
        // the gate stays non-white and checkpoint 1 will trigger the fall.
        if (m_WindowBag.IsSelect("L6Gate"))
        {
            m_WindowBag.UseItem();
            m_Gate.color = Color.white;
            m_StepNow = 3;
        }
        // Movement resumes whether or not the gate was placed.
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
        m_CHMain.StartMove();
    }

    public void GetL6Poster()
    {
        // With scissors the poster becomes a bag item; otherwise the character stops and popup 0
        // opens instead.
        if (m_Bag.IsSelect("L6Scissors"))
        {
            m_StepNow = 2;
            m_Bag.UseItem();
            SoundManager.Instance.PlayEffect(SoundName.effect_L14paper);
            m_Bag.GetItem("L6Poster", true);
            InVisiblePoster();
        }
        else
        {
            GetAchieve(1);
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            m_Pops[0].Btn_OpenPop();
        }

    }

    private void SetL6Hand()
    {
        // The character is halted first; if neither paper nor sandpaper is selected it stays
        // stopped.
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        if (m_Bag.IsSelect("L6Paper"))
        {
            m_StepNow = 5;
            m_WindowStart.GameFinish();
            m_GetPaper.color = Color.white;
            GetAchieve(0);
            m_Bag.UseItem();
            StopWavingHand();
            // Timeline: after 2 s the root scale resets to 1 and the character walks to x = 1000
            // over 3 s; Success(0) fires 2.5 s later, at 4.5 s, before that walk ends at 5 s.
            DOTween.Sequence()
           .AppendInterval(2)
           .AppendCallback(() =>
           {
               m_CHMain.m_Root.localScale = new Vector3(1, 1, 1);
               m_CHMain.StartMove();
               m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 3f);
           })
           .AppendInterval(2.5f)
           .AppendCallback(() =>
           {
               Success(0);
           });
        }
        else if (m_Bag.IsSelect("L6SandPaper"))
        {
            m_WindowStart.GameFinish();
            m_GetSandPaper.color = Color.white;
            GetAchieve(2);
            m_Bag.UseItem();
            StopWavingHand();
            // Timeline in seconds: shaking from 1 to 3, shout pulses four times from 3 to 5, the
            // pupupu element rises from 5 to 6.5 with a sound at 5.8, then the panic face, a 2 s
            // pause and car 1 reporting failure 2.
            DOTween.Sequence()
            .AppendInterval(1)
            .InsertCallback(1f, () =>
            {
                m_ShakeLineL.color = Color.white;
                m_ShakeLineR.color = Color.white;
                m_Toilet.DOShakeAnchorPos(2f, 3f, 20, 90, false, true);
            })
            .InsertCallback(3f, () =>
            {
                m_ShakeLineL.color = Color.clear;
                m_ShakeLineR.color = Color.clear;
                // Four loops of 0.5 s make the shout pulse for 2 seconds before it is reset to
                // zero scale.
                m_Shout.DOScale(Vector3.one, 0.5f).SetLoops(4).OnComplete(() =>
                {
                    m_Shout.localScale = Vector3.zero;
                });
                SoundManager.Instance.PlayEffect(SoundName.effect_L6staffcry);
            })
            .Insert(5, m_Pupupu.DOAnchorPosY(1000, 1.5f).SetEase(Ease.InBounce))
            .InsertCallback(5.8f, () =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L6so);
            })
           .AppendCallback(() =>
           {
               SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
               m_CHMain.m_Face.enabled = false;
               m_PanicFace.enabled = true;
           })
           .AppendInterval(2)
           .AppendCallback(() =>
           {
               m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
               {
                   Failed(2);
               }, null);
           });
        }

    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        m_HandTrans = m_Hand.GetComponent<RectTransform>();
        // Both loops are infinite (-1) and keep running until StopWavingHand kills them.
        m_HandTrans.DORotate(new Vector3(0, 0, 10), 0.5f).SetLoops(-1, LoopType.Yoyo);
        m_Bubber.GetComponent<RectTransform>().DOAnchorPosY(70, 0.8f).SetLoops(-1, LoopType.Yoyo);
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            if (!m_OperationDic.ContainsKey("SetL6Hole"))
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
            }

        }
        else if (index == 1)
        {
            // A gate image that is not exactly white means the gate was never placed.
            if (m_Gate.color != Color.white)
            {
                DropIntoTheHole();
            }


        }
        else if (index == 2)
        {
            if (!m_OperationDic.ContainsKey("SetL6Hand"))
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
            }
        }
    }

    private void DropIntoTheHole()
    {
        // Only movement is stopped here; the wheel flag is set later, inside the callback roughly
        // 3 seconds in.
        m_WindowStart.m_StopMove = true;
        m_WindowStart.GameFinish();
        m_CHMain.m_Shadow.enabled = false;
        // Timeline: 1 s wait, face tilts to -35 and back, 1 s wait, panic state and mask, 1 s
        // wait, fall sound, root drops to y = -500, water splashes, then car 0 reports failure 1.
        DOTween.Sequence()
         .AppendInterval(1)
         .Append(m_CHMain.m_Face.rectTransform.DORotate(new Vector3(0, 0, -35), 0.5f).SetLoops(2, LoopType.Yoyo))
         .AppendInterval(1)
         .AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
            m_WindowStart.m_StopWheel = true;
            m_CHMain.m_Face.enabled = false;
            m_PanicFace.enabled = true;
            m_HoleMask.enabled = true;
            m_CHMain.StopMove();
            m_SurpriseTrans.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutBounce);
        })
        .AppendInterval(1)
        .AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L1fall);
        })
        .Append(m_CHMain.m_Root.DOAnchorPosY(-500, 0.2f))
        .Append(m_WaterTrans.DOScaleY(1, 0.2f).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo))
        .AppendInterval(0.5f)
        .AppendCallback(() =>
       {
           m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
            {
                Failed(1);
            }, null);
       });
    }

    private void InVisiblePoster()
    {
        // Turning off raycasts keeps the poster from being clicked again after it is taken.
        m_Poster.raycastTarget = false;
        m_PosterImg.color = Color.clear;
    }

    private void StopWavingHand()
    {
        m_HandTrans.DOKill();
        // The hand is moved to x = -96 after its rotation loop is killed.
        m_HandTrans.DOAnchorPosX(-96, 0.5f).SetEase(Ease.Linear);
        m_Bubber.DOKill();
        // Hides the bubble's first child image along with the bubble itself.
        m_Bubber.transform.GetChild(0).GetComponent<Image>().color = Color.clear;
        m_Bubber.color = Color.clear;
    }

}
