/*
 * Runs one puzzle level on UI images with DOTween animations. Clicks must use the bag items
 * "L14Rice", "L14Symbol" and "L14Bell" in that order, tracked by EventTurns. A wrong click during
 * the first two steps, or reaching position 1 before the bell step, ends the level through
 * ChMainBeCatched. Reaching position 2 plays the door sequence and calls Success. Every child
 * image lives in m_Characters, and whole poses are switched by setting each image's color to white
 * (shown) or clear (hidden).
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Level14 : LevelBase
{
    public Image m_Door;

    public Image m_Girl;

    public Image m_NightMask;

    public Image m_CHMainBody;

    public RectTransform m_Character;

    public RectTransform m_SmallZombie;

    /// <summary>
    /// Filled in Init from m_Character's child images in hierarchy order. The code indexes it up to
    /// 8, so it needs at least nine images.
    /// </summary>
    private Image[] m_Characters;

    private Tweener m_ZUncleMoveAnim;

    private Tweener m_SmallZombieAnim;

    private Tweener m_ZUncleWithZombieShakingAnim1;

    private Tweener m_ZUncleWithZombieShakingAnim2;

    private Tweener m_ZUncleWithZombieShakingAnim3;

    private Sequence m_ZombieAnim;

    private Sequence m_ZombieJump;

    private bool m_IsZuncleControllTheZombie;

    /// <summary>
    /// Counts completed item steps: 0 before rice, 1 after rice, 2 after symbol. The bell branch
    /// does not raise it, so later clicks match no branch.
    /// </summary>
    private int EventTurns = 0;

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);

        m_Characters = m_Character.GetComponentsInChildren<Image>();

        // Builds the three shake tweens paused. Only the first one is started here; the other two
        // are restarted later by ClickEvent and ChMainBeCatched.
        ZUncleWithZombieShake();
        m_ZUncleWithZombieShakingAnim1.Restart(true, -1);

        DayToNight();

        // When the saved "L13A2" value converts to true, the small zombie is hidden for this run.
        if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L13A2", string.Empty).ToBool())
        {
            m_SmallZombie.gameObject.SetActive(false);
        }
    }

    public void GetL14YellowPaper()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L14paper);
    }

    public void SmallZombie()
    {
        GetAchieve(2);
        // Raises the small zombie to y 410 over 0.3 s and moves it last among its siblings so it
        // draws on top. It then drops to y 97 over 0.4 s and starts its endless shake.
        DOTween.Sequence().Append(m_SmallZombie.DOAnchorPosY(410, 0.3f).SetEase(Ease.OutCubic)).AppendCallback(() =>
        {
            m_SmallZombie.transform.SetAsLastSibling();
        })
        .Append(m_SmallZombie.DOAnchorPosY(100 - 3, 0.4f).SetEase(Ease.InCubic)).AppendCallback(() =>
        {
            SmallZombieShaking();
            m_SmallZombieAnim.Restart(true, -1);
        });
    }

    public void ClickEvent()
    {
        // Each branch needs both the selected item and the matching step count, so using an item
        // out of order falls through to the catch branch.
        if (m_WindowBag.IsSelect("L14Rice") && EventTurns == 0)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L14mofa);
            m_WindowBag.UseItem();
            // Rewinding the first shake stops it, and the second shake on image 2 takes over as
            // image 0 is hidden and image 2 is shown.
            m_ZUncleWithZombieShakingAnim1.Rewind(true);
            m_ZUncleWithZombieShakingAnim2.Restart(true, -1);

            // Freezes player movement while the zombie turns its head. The bell branch turns
            // movement back on.
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();

            m_Characters[0].color = Color.clear;
            m_Characters[2].color = Color.white;

            ZombieTurnHead();
            m_ZombieAnim.Restart(true, -1);

            EventTurns++;
            m_StepNow = 4;
        }

        else if (m_WindowBag.IsSelect("L14Symbol") && EventTurns == 1)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L14mofa);
            m_WindowBag.UseItem();

            m_ZombieAnim.Rewind(true);
            m_ZUncleWithZombieShakingAnim2.Rewind(true);

            m_Characters[3].color = Color.white;
            m_Characters[4].color = Color.clear;
            m_Characters[5].color = Color.white;

            EventTurns++;
            m_StepNow = 5;
        }

        else if (m_WindowBag.IsSelect("L14Bell") && EventTurns == 2)
        {
            m_WindowBag.UseItem();
            // Hides every image, then shows only images 6 and 7 and stops image 8 from taking
            // clicks.
            foreach (var character in m_Characters)
            {
                character.color = Color.clear;
            }
            m_Characters[6].color = Color.white;
            m_Characters[7].color = Color.white;
            m_Characters[8].raycastTarget = false;

            // Both tweens shift left 80 units per 0.5 s loop, so the two images move together at
            // 160 units per second.
            ZombieJump(80);
            ZUncleMove(80);
            m_ZUncleMoveAnim.Restart(true, -1);
            // Plays the bell sound three times, 2 s apart.
            DOTween.Sequence().AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L10bell);
            }).AppendInterval(2).SetLoops(3);
            m_ZombieJump.Restart(true, -1);
            m_IsZuncleControllTheZombie = true;

            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();

            m_StepNow = 6;
        }
        else if(EventTurns <= 1)
        {
            ChMainBeCatched();
        }
    }


    /// <summary>
    /// Index 0 and index 3 only stop movement. Index 1 ends the level unless the bell step has
    /// already run. Index 2 is the goal.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
        if (index == 1)
        {
            if (!m_IsZuncleControllTheZombie)
            {
                ChMainBeCatched();
            }
        }
        else if (index == 2)
        {
            GetAchieve(0);
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            // The sequence below then plays the door sound, waits 0.5 s, plays the thank sound and
            // shows the door and girl, waits 1 s, and finally slides the main character to x 1000
            // over 3 s before calling Success(0).
            m_WindowStart.GameFinish();

            StopAllAnim();
            DOTween.Sequence().AppendCallback(() => {
              SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor);
            }).AppendInterval(0.5f).AppendCallback(() => {
              SoundManager.Instance.PlayEffect(SoundName.effect_Allthank); 
              m_Door.color = Color.white;
              m_Girl.color = Color.white;
            }).AppendInterval(1).AppendCallback(() => {
              m_CHMain.StartMove();
              m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 3).OnComplete(() =>
              {
                Success(0);
              });
            });
        }
        else if (index == 3)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }

    /// <summary>
    /// Shows the caught pose (image 1) in place of the player and images 0 and 2 to 4. It then
    /// shakes image 1 for 0.5 s, waits 2 s, stops all stored tweens and calls Failed(1).
    /// </summary>
    private void ChMainBeCatched()
    {
        m_ZombieAnim.Kill();
        m_ZUncleWithZombieShakingAnim3.Restart(true, -1);

        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        m_CHMainBody.color = Color.clear;
        m_CHMain.m_Face.color = Color.clear;

        m_Characters[0].color = Color.clear;
        m_Characters[2].color = Color.clear;
        m_Characters[3].color = Color.clear;
        m_Characters[4].color = Color.clear;
        m_Characters[1].color = Color.white;

        SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);

        m_WindowStart.GameFinish();
        GetAchieve(1);
        DOTween.Sequence().Append(m_Characters[1].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 5, 20)).AppendInterval(2).OnComplete(() =>
        {
            StopAllAnim();
            Failed(1);
        });
    }

    /// <summary>
    /// 日景变夜景
    /// </summary>
    private void DayToNight()
    {
        // Fades the mask to 60% alpha over 3 s.
        m_NightMask.DOFade(0.6f, 3).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 僵尸转头
    /// </summary>
    private void ZombieTurnHead()
    {
        m_Characters[3].color = Color.white;
        m_Characters[4].color = Color.clear;

        // Switches between frame images 3 and 4 every 0.3 s, so one full head turn takes 0.6 s.
        // Auto-kill is off so the tween can be rewound and restarted.
        m_ZombieAnim = DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
        {
            m_Characters[3].color = Color.white;
            m_Characters[4].color = Color.clear;
        }).AppendInterval(0.3f).AppendCallback(() =>
        {
            m_Characters[3].color = Color.clear;
            m_Characters[4].color = Color.white;
        }).SetLoops(-1).SetAutoKill(false);
        m_ZombieAnim.Rewind(true);
    }

    private void ZombieJump(float jumpDistance)
    {
        RectTransform zombieTrans = m_Characters[7].GetComponent<RectTransform>();
        // The X tween and the 30-unit jump arc share the same 0.5 s span. Incremental loops carry
        // the offset on, so starting at x 500 with distance 80 the zombie lands at 420, then 340,
        // and so on.
        m_ZombieJump = DOTween.Sequence().Insert(0, zombieTrans.DOAnchorPosX(zombieTrans.anchoredPosition.x - jumpDistance, 0.5f).SetEase(Ease.Linear)).Insert(0, zombieTrans.DOJumpAnchorPos(zombieTrans.anchoredPosition, 30, 1, 0.5f).SetEase(Ease.Linear)).SetLoops(-1, LoopType.Incremental);
        m_ZombieJump.Rewind(true);
    }

    /// <summary>
    /// Speed is a distance per 0.5 s loop. With incremental loops the image keeps moving left.
    /// </summary>
    private void ZUncleMove(float Speed)
    {
        RectTransform uncleTrans = m_Characters[6].GetComponent<RectTransform>();
        m_ZUncleMoveAnim = uncleTrans.DOAnchorPosX(uncleTrans.anchoredPosition.x - Speed, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        m_ZUncleMoveAnim.Rewind(true);
    }

    private void ZUncleWithZombieShake()
    {
        // All three shakes use endless loops with auto-kill off, so Rewind and Restart can pause
        // and reuse them.
        m_ZUncleWithZombieShakingAnim1 = m_Characters[0].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 6, 30, 20).SetLoops(-1).SetAutoKill(false);
        m_ZUncleWithZombieShakingAnim1.Rewind(true);

        m_ZUncleWithZombieShakingAnim3 = m_Characters[1].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 6, 30, 20).SetLoops(-1).SetAutoKill(false);
        m_ZUncleWithZombieShakingAnim3.Rewind(true);

        m_ZUncleWithZombieShakingAnim2 = m_Characters[2].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 5, 20, 20).SetLoops(-1).SetAutoKill(false);
        m_ZUncleWithZombieShakingAnim2.Rewind(true);
    }

    private void SmallZombieShaking()
    {
        m_SmallZombieAnim = m_SmallZombie.DOShakeAnchorPos(2, 3, 50).SetLoops(-1).SetAutoKill(false);
        m_SmallZombieAnim.Rewind(true);
    }

    /// <summary>
    /// 停止所有动画
    /// </summary>
    private void StopAllAnim()
    {
        // Killed tweens cannot be restarted, so this runs only when the level is ending, on
        // success or failure.
        m_ZombieJump.Kill();
        m_ZombieAnim.Kill();
        m_ZUncleMoveAnim.Kill();
        m_SmallZombieAnim.Kill();
        m_ZUncleWithZombieShakingAnim1.Kill();
        m_ZUncleWithZombieShakingAnim2.Kill();
        m_ZUncleWithZombieShakingAnim3.Kill();
    }
}
