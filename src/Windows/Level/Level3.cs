/*
 * Runs one level in which the main character walks along a path, with ArrivePos called at each
 * marker index. Index 0 shows a doubting face and a question mark. Index 1 hides the mark and,
 * unless the tree has been lifted, halts all movement and makes the fallen tree clickable. Index 2
 * crashes into the tree if it is still down, and index 3 stops the walk. SetL3Crane lifts the tree
 * and resumes walking. The flags m_IsTreeHandUp and m_IsChMainFallDown decide which of these
 * outcomes can still happen, and ClickL3Btn runs the success ending.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level3 : LevelBase
{
    public GameObject m_ChRoots;
    public GameObject m_ChFallDown;
    public GameObject m_Booms;
    public Image m_Door;
    public Image m_Girl;
    public Image m_HandledTree;
    public Image FallDownTree;
    public Image m_FallWheel;
    public Image m_CHMainNormalFace;
    public Image m_CHMainPaincFace;
    public Image m_CHMainDoubteFace;
    public Image m_CHMainQuestionMask;

    public RectTransform m_PandaMan;
    public RectTransform m_FellDownTreeWood;
    public RectTransform m_FellDownTreeLeave;
    public RectTransform m_CraneAndRope;
    public RectTransform m_CarStopPoint;
    public RectTransform m_WheelTrans;

    /// <summary>
    /// Filled in Init from every Image under m_Booms, including one on m_Booms itself.
    /// ShowBoomEffect reads indices 0 to 5, so at least six are needed.
    /// </summary>
    private Image[] m_BoomEffect;
    private RectTransform[] m_BoomTrans;

    /// <summary>
    /// Becomes true only when the crane shake completes. It makes index 1 skip the halt and index 2
    /// skip the crash.
    /// </summary>
    private bool m_IsTreeHandUp = false;
    /// <summary>
    /// Set by HitWithTree so that SetL3Crane and SetL3FellDownTree do not restart the walk after
    /// the crash.
    /// </summary>
    private bool m_IsChMainFallDown = false;

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        m_BoomEffect = m_Booms.GetComponentsInChildren<Image>();
        m_BoomTrans = new RectTransform[m_BoomEffect.Length];
        for (var i = 0; i < m_BoomEffect.Length; i++)
        {
            m_BoomTrans[i] = m_BoomEffect[i].GetComponent<RectTransform>();
        }

        // When the saved global flag under key L2A2 converts to true, the panda figure stays
        // hidden in this level.
        if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L2A2", string.Empty).ToBool())
        {
            m_PandaMan.gameObject.SetActive(false);
        }
    }

    public void EnterHouse()
    {
        m_StepNow = 3;
    }

    public void SetL3Crane()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L3machine, 1);
        ScalingAnima(m_FellDownTreeWood);
        ScalingAnima(m_FellDownTreeLeave);
        // The crane shakes for 1.25 s with strength 10, vibrato 100 and randomness 0. Its
        // completion fires while the 3 s scale shakes on the tree pieces are still running, and
        // those pieces are made transparent at that point.
        m_CraneAndRope.DOShakeAnchorPos(1.25f, 10, 100, 0).OnComplete
            (() =>
            {
                m_FellDownTreeWood.GetComponent<Image>().color = Color.clear;
                m_FellDownTreeLeave.GetComponent<Image>().color = Color.clear;
                m_FellDownTreeWood.GetComponentInParent<Image>().raycastTarget = false;
                m_HandledTree.color = Color.white;
                m_IsTreeHandUp = true;
                m_CHMainDoubteFace.enabled = false;
                m_CHMain.m_Face.enabled = true;
                // Walking resumes only if the character has not already crashed into the tree.
                if (!m_IsChMainFallDown)
                {
                    m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
                    m_CHMain.StartMove();
                }
                
            });
    }

    public void GetL3PandaMan()
    {
        GetAchieve(2);
        // The panda rises to y 390 in 0.8 s and, with two yoyo loops, returns to its start, taking
        // 1.6 s in all. It then settles at y 286 in 0.4 s.
        m_PandaMan.DOAnchorPos(new Vector2(362, 390), 0.8f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutBack)
            .OnComplete(() =>
            {
                m_PandaMan.DOAnchorPos(new Vector2(362, 286), 0.4f);
            });
    }

    public void SetL3FellDownTree()
    {
        if (!m_IsChMainFallDown)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
        }
        
    }

    public void ClickL3Btn()
    {
        GetAchieve(0);
        SoundManager.Instance.PlayEffect(SoundName.effect_L3bell, 1);
        
        // Timeline: the door sound plays at 0 s. At 0.3 s the thanks sound plays and the door and
        // girl appear. At 1.3 s the game finishes, the pointer pauses and Success(0) is called.
        DOTween.Sequence().AppendCallback(
            () =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor, 1f);
            }).AppendInterval(0.3f).AppendCallback(
            () =>
            { 
                SoundManager.Instance.PlayEffect(SoundName.effect_Allthank, 1f);
                m_Door.color = Color.white;
                m_Girl.color = Color.white;
            }).AppendInterval(1).AppendCallback(
            () =>
            {
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                Success(0);
            });
    }

    public override void ArrivePos(int index)
    {
        
        if (index == 0)
        {
            ShowDoubte();
        }
        else if (index == 1)
        {
            m_CHMainQuestionMask.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(
                () =>
                {
                    m_CHMainQuestionMask.color = Color.clear;
                });
            if (!m_IsTreeHandUp)
            {
                 // Clearing both stop flags and the character's movement leaves the player waiting
                 // here until the tree is dealt with. Enabling raycasts lets the fallen tree
                 // receive clicks.
                 m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
                FallDownTree.raycastTarget = true;
            }
        }
        else if (index == 2)
        {
            //碰撞树
            if (!m_IsTreeHandUp)
            {
                HitWithTree();
            }
        } else if (index == 3)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }

    }

    private void ScalingAnima(RectTransform trans)
    {
        // Shakes the scale for 3 s with strength 0.05, vibrato 2, randomness 0 and fade-out on.
        trans.DOShakeScale(3f, 0.05f, 2, 0, true).SetEase(Ease.Linear);
    }

    private void ShowDoubte()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L3yiWen, 1);
        m_CHMainQuestionMask.color = Color.white;
        m_CHMain.m_Face.enabled = false;
        m_CHMainDoubteFace.enabled = true;
        m_CHMainQuestionMask.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.3f);
    }

    private void ShowBoomEffect()
    {
        // Each of the six effects fades in and back out over 0.4 s, from two 0.2 s yoyo loops,
        // while scaling to 1 over 0.2 s. The start times are 0, 0.3, 0.25, 0.5, 0.45 and 0.36 s,
        // so the burst ends at 0.9 s.
        DOTween.Sequence().Insert(0, m_BoomEffect[0].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0, m_BoomTrans[0].DOScale(new Vector3(1,1,1),0.2f))
            .Insert(0.3f, m_BoomEffect[1].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0.3f, m_BoomTrans[1].DOScale(new Vector3(1, 1, 1), 0.2f))
            .Insert(0.25f, m_BoomEffect[2].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0.25f, m_BoomTrans[2].DOScale(new Vector3(1, 1, 1), 0.2f))
            .Insert(0.5f, m_BoomEffect[3].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0.5f, m_BoomTrans[3].DOScale(new Vector3(1, 1, 1), 0.2f))
            .Insert(0.45f, m_BoomEffect[4].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0.45f, m_BoomTrans[4].DOScale(new Vector3(1, 1, 1), 0.2f))
            .Insert(0.36f, m_BoomEffect[5].DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo)).Insert(0.36f, m_BoomTrans[5].DOScale(new Vector3(1, 1, 1), 0.2f));
    }

    private void HitWithTree()
    {
        m_IsChMainFallDown = true;
	m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        SoundManager.Instance.PlayEffect(SoundName.effect_Allcrash, 1);
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        GetAchieve(1);
        m_FallWheel.enabled = true;
        RectTransform rectTransform = m_FallWheel.GetComponent<RectTransform>();

        // Timeline: booms start at 0 s and the pose swaps at 1 s. At 0.8 s the wheel starts
        // jumping to x 800 at its current y, with power 200 and five bounces over 3 s. The
        // sequence completes at 3.8 s, when car 0 is placed at the character and its callback
        // calls Failed(1).
        DOTween.Sequence().Insert(0.8f, rectTransform.DOJumpAnchorPos(new Vector2(800, rectTransform.anchoredPosition.y),200, 5, 3f).SetEase(Ease.OutCubic)).InsertCallback(0, () =>
           {
               ShowBoomEffect();
           }).InsertCallback(1, () =>
           {
               m_ChRoots.SetActive(false);
               m_ChFallDown.SetActive(true);
               SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun, 1f);
           }).OnComplete(() =>
           {
                m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(1);
                });
           });
    }
}
