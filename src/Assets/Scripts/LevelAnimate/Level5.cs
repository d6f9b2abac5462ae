/*
 * Drives one scripted level's UI animations and outcomes with DOTween sequences, image color swaps
 * and tween scales. Init caches the door leaf transforms and may hide the panda figure based on a
 * saved global flag. Inflating the balloon sets m_IsChildLaugh, and GetL5BoltDriver reads it to
 * decide between a failure animation and letting the character move again. GetL5Inside opens and
 * closes the doors before reporting success. ArrivePos halts the character at checkpoints until
 * the matching operation key exists in m_OperationDic.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level5 : LevelBase
{
    public GameObject m_Door;
    public Image m_ChildCry;
    public Image m_ChMainHead;
    public Image m_ChMainBody;
    public Image m_ChMainForward; //背对着。
    public Image m_ChildLaugh;
    public Image m_UncleDoubte; //大叔皱眉
    public Image m_UnclePraise; //大叔跷大拇指
    public Image m_UncleCatchCh; //大叔抓人
    public RectTransform m_Bubble;
    public RectTransform m_PandaMan;
    public RectTransform m_BalloonAnima;

    /// <summary>
    /// Filled in Init from m_Door's hierarchy; GetComponentsInChildren also returns m_Door's own
    /// RectTransform first, so indexes 3 and 4 are counted with the parent included.
    /// </summary>
    private RectTransform[] m_Doors;
    /// <summary>
    /// Becomes true only when the balloon scale tween completes; killing that tween early leaves it
    /// false.
    /// </summary>
    private bool m_IsChildLaugh = false;
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_Doors = m_Door.GetComponentsInChildren<RectTransform>();

        // When the saved flag parses as true, the panda figure is hidden for this level.
        if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L4A2", string.Empty).ToBool())
        {
            m_PandaMan.gameObject.SetActive(false);

        }
    }

    private void SetL5ChildCry()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L5inflate);
        // Starting at zero scale makes the 3 second grow tween play from nothing each call.
        m_BalloonAnima.localScale = new Vector3(0, 0, 0);
        m_BalloonAnima.DOScale(new Vector3(1, 1, 1), 3).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            m_IsChildLaugh = true;
            m_ChildCry.color = Color.clear;
            m_ChildLaugh.color = Color.white;
            m_UncleDoubte.color = Color.clear;
            m_UnclePraise.color = Color.white;
            m_Bubble.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InOutBack);
            m_BalloonAnima.GetComponent<Image>().DOFade(0f, 0.5f);
        });
    }

    public void GetL5BoltDriver()
    {
        // Before the balloon finishes, this branch ends the level in failure; after it, the
        // character simply resumes.
        if (!m_IsChildLaugh)
        {
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2);
            GetAchieve(1);
            // Killing these tweens stops the balloon's completion callback from firing, so the
            // laughing state cannot appear during the failure.
            m_Bubble.DOKill();
            m_BalloonAnima.DOKill();
            DOTween.Sequence()
         .AppendCallback(() =>
         {
             m_ChMainHead.color = Color.clear;
             m_ChMainBody.color = Color.clear;
             m_UncleDoubte.color = Color.clear;
             m_UncleCatchCh.color = Color.white;
             m_UncleCatchCh.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 10f, 10, 90f, false, true);
         })
         .AppendInterval(2)
         .AppendCallback(() =>
         {
             // After the 2 second pause, car 1 starts from the character's position; its first
             // callback reports failure 2 and its second shows the praising uncle.
             m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () =>
             {
                 Failed(2);
             }, () =>
             {
                 m_UnclePraise.color = Color.white;
             });
         });
        }
        else
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
        }
    }

    private void GetL5Inside()
    {
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator);

        // Both door leaves slide apart together over 1.5 seconds, one to x = -70 and the other to
        // x = 148.
        DOTween.Sequence()
       .Insert(0f, m_Doors[3].DOAnchorPosX(-70f, 1.5f).SetEase(Ease.Linear))
       .Insert(0f, m_Doors[4].DOAnchorPosX(148f, 1.5f).SetEase(Ease.Linear))
       .OnComplete(() =>
       {
           GetAchieve(0);
           // Timeline after opening: 1 s wait, swap to the back-facing sprite, 1 s wait, then
           // close the doors.
           DOTween.Sequence()
         .AppendInterval(1)
         .AppendCallback(() =>
         {
             m_ChMainForward.color = Color.white;
             m_ChMainHead.color = Color.clear;
             m_ChMainBody.color = Color.clear;
         })
         .AppendInterval(1)
         .AppendCallback(() =>
         {

             // The closing leaves return to x = 4.5 and x = 79; the appended callback runs after
             // this 1.5 second slide, so Success(0) comes only once the doors have shut.
             DOTween.Sequence()
            .Insert(0f, (m_Doors[3].DOAnchorPosX(4.5f, 1.5f).SetEase(Ease.Linear)))
            .Insert(0f, (m_Doors[4].DOAnchorPosX(79f, 1.5f).SetEase(Ease.Linear)))
          .AppendCallback(() =>
          {
              Success(0);
          });

         });
       });
    }

    private void GetL5PandaMan()
    {
        GetAchieve(2);
        // Two yoyo loops move the panda to y = -55 and back over 2 seconds, then it settles at y =
        // -117.
        m_PandaMan.DOAnchorPosY(-55, 1f).SetEase(Ease.InOutBack).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            m_PandaMan.DOAnchorPosY(-117f, 0.5f);
        });
    }

    public override void ArrivePos(int index)
    {
        // Checkpoint 0 stops the character unless the balloon operation is already recorded;
        // checkpoint 1 does the same for the inside operation.
        if (index == 0)
        {
            if (!m_OperationDic.ContainsKey("SetL5balloon"))
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
            }

        }
        else if (index == 1)
        {
            if (!m_OperationDic.ContainsKey("GetL5Inside"))
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();

            }
        }
    }


}
