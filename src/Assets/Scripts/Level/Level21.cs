/*
 * Runs a puzzle level whose looping chat of bubbles ends when the player clicks a character; an
 * explosion then swaps character images and gives movement back. Clicks on a light raise a battery
 * fill and an overlay alpha. At m_MaxClickTimes clicks an electric flicker starts and the electric
 * box becomes clickable. Shaking a tree drops an apple onto a head, and entering the door slides
 * two panels open and shut before Success. Init has to run before the handlers, because it fills
 * the child arrays and builds the looping sequences the handlers restart.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level21 : LevelBase
{
    public Image[] m_GoldenApples;

    [Header("Bubbles Inspector")]
    public int m_BubblesNum;  // 气泡实例化数量
    public float m_ChatDelayTime;  // 气泡间隔发射时间
    [Range(0, 5)]
    public float m_StartDisappear; // 气泡出现经过的时间点，开始融入消失

    /// <summary>
    /// Passed as the fade duration in seconds in BubbleDisappear, so a larger value fades more
    /// slowly.
    /// </summary>
    [Range(0, 1)]
    public float m_DisappearSpeed;

    [Header("Level Inspector")]
    public GameObject m_Door;
    /// <summary>
    /// Number of clicks that fills the battery; progress is clicks divided by this value, so 3 of
    /// 10 gives a fill of 0.3.
    /// </summary>
    public int m_MaxClickTimes;
    public Image m_ElectricBox;
    public Image m_BatteryPower;
    public Image m_ChMainForward;
    public RectTransform m_Apple; // 苹果下落，特效呈现
    public RectTransform m_AppleTreeLeave; // 苹果树叶区域
    public RectTransform m_NewTonHead; // 牛顿脑袋
    public RectTransform m_BubbleSpown; // 实例化气泡的区域

    public Image[] m_Characters; // 0:牛顿非转身状态 1：牛顿转身 2、3：牛顿+苹果手持不指 4：爆炸 5：牛顿非转身提灯 6：牛顿转身提灯
    public Image[] m_ElectricImg;
    public RectTransform[] m_BoomEffect;

    /// <summary>
    /// Filled in hierarchy order by GetComponentsInChildren, so indices 1 to 4 depend on the child
    /// layout under m_NewTonHead.
    /// </summary>
    Image[] m_NewtonSingles;
    /// <summary>
    /// GetComponentsInChildren includes m_Door's own RectTransform at index 0; indices 3 and 4 are
    /// the two panels slid in opposite directions.
    /// </summary>
    RectTransform[] m_Doors;
    GameObject[] m_GirlBubbles;
    GameObject[] m_BoyBubbles;
    Sequence m_ChatAnim;
    Sequence m_ElectricAnim;
    Sequence m_LightShiningAnim;
    Tweener m_HandAnim;
    bool m_IsFull;
    int m_ClickLightTimes = 0;

    /// <summary>
    /// Starts true so Update does not freeze anything until ArrivePos(0); ClickManEvent sets it
    /// back to true.
    /// </summary>
    bool m_IsFinishedChat = true;

    void Update()
    {
        // While false, this forces the freeze every frame, undoing any movement that input starts.
        if (!m_IsFinishedChat)
            AbsoluteCantMove();
    }

    void OnEnable()
    {
        StopAllAnim();
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_NewtonSingles = m_NewTonHead.GetComponentsInChildren<Image>();
        m_Doors = m_Door.GetComponentsInChildren<RectTransform>();

        // The pools must exist before QuarrelPlay's loop draws bubbles from them; the light loop
        // is built paused and waits for a full battery.
        InitBubbles();
        QuarrelPlay();
        LightShining();
        m_ChatAnim.Restart(true, -1);
    }

    // 进入房间角色出现，灯没电
    public void ClickManEvent()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L15light, 1f);
        GetAchieve(1);
        // Timeline: at 0s chat stops and effects burst; at 0.5s images swap; from 1.0s to 1.3s
        // image 5 scales up; at 2.3s the holding images and the hand loop appear and movement
        // returns.
        DOTween.Sequence().AppendCallback(() =>
        {
            // Kill stops new bubbles from spawning; bubbles already shown are then hidden by
            // HideAllBubbles.
            m_ChatAnim.Kill(false);
            HideAllBubbles();
            BoomAnim();
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            m_Characters[6].color = Color.white;
            m_Characters[0].color = Color.clear;
            m_Characters[1].color = Color.clear;
            m_Characters[4].color = Color.white;
            m_IsFinishedChat = true;
        }).AppendInterval(0.5f).Append(m_Characters[5].GetComponent<RectTransform>().DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack))
                            .AppendInterval(1).AppendCallback(() =>
        {
            m_Characters[4].color = Color.clear;
            m_Characters[5].color = Color.clear;
            m_Characters[2].color = Color.white;
            m_Characters[3].color = Color.white;
            HandAnim();
            m_HandAnim.Restart(true, -1);
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
            m_CHMain.StartMove();
        });
    }

    public void GetL21GoldenApple()
    {
        GetAchieve(2);
    }

    public void AppleTreeLeave()
    {
        LeavesShaking();
    }

    public void LightClickEvent()
    {
        m_ClickLightTimes++;
        SoundManager.Instance.PlayEffect(SoundName.effect_L21click, 1f);
        // Equality fires only on the exact click, so the electric loop and movement release happen
        // once.
        if (m_ClickLightTimes == m_MaxClickTimes)
        {
            m_StepNow = 3;
            ElectricShining();
            m_ElectricAnim.Restart(true, -1);
            SoundManager.Instance.PlayEffect(SoundName.effect_L21recharge, 1f);
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
            m_CHMain.StartMove();
            m_ElectricBox.raycastTarget = true;
        }

        // The golden apple becomes clickable only on the seventh click.
        if (m_ClickLightTimes == 7)
        {
            m_GoldenApples[0].raycastTarget = true;
            m_GoldenApples[1].DOFade(1, 1f);
        }

        // With m_MaxClickTimes 10, the fourth click gives a fill and an overlay alpha of 0.4;
        // every click from the tenth on takes the else branch and restarts the light loop.
        if (m_ClickLightTimes < m_MaxClickTimes)
        {
            m_BatteryPower.fillAmount = (float)m_ClickLightTimes / m_MaxClickTimes;
            m_NewtonSingles[1].color = new Color(1, 1, 1, (float)m_ClickLightTimes / m_MaxClickTimes);
        }
        else
        {
            m_BatteryPower.fillAmount = 1;
            m_NewtonSingles[1].color = Color.white;
            m_NewtonSingles[3].color = Color.white;
            m_LightShiningAnim.Restart(true, -1);
        }
    }

    // 进入房间大门
    public void GetL21Inside()
    {
        // Movement stays frozen for the whole door animation and is not restored here, because the
        // level ends in Success.
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        GetAchieve(0);
        // Panels 3 and 4 open over 0.8s, the character swaps to its forward image 0.5s later, and
        // after another 0.5s the panels close over 0.8s before Success(0, null).
        DOTween.Sequence().InsertCallback(0, () =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L5elevator, 1f);
        }).Insert(0, m_Doors[3].DOAnchorPosX(-70, 0.8f).SetEase(Ease.Linear))
          .Insert(0, m_Doors[4].DOAnchorPosX(148, 0.8f).SetEase(Ease.Linear)).OnComplete(() =>
          {
              DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
              {
                  m_ChMainForward.color = Color.white;
                  m_CHMain.m_Body.color = Color.clear;
                  m_CHMain.m_Face.color = Color.clear;
              }).AppendInterval(0.5f).AppendCallback(() =>
              {
                  DOTween.Sequence().Insert(0, m_Doors[3].DOAnchorPosX(4.5f, 0.8f).SetEase(Ease.Linear))
                    .Insert(0, m_Doors[4].DOAnchorPosX(79, 0.8f).SetEase(Ease.Linear)).OnComplete(() =>
                    {
                        Success(0, null);
                    });
              });
          });
    }

    public override void ArrivePos(int index)
    {
        // Index 0 starts the per-frame freeze in Update; indices 1 to 3 stop movement once.
        if (index == 0)
            m_IsFinishedChat = false;
        else if (index == 1)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 2)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
        else if (index == 3)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }

    // 初始化气泡
    private void InitBubbles()
    {
        m_BoyBubbles = new GameObject[m_BubblesNum];
        m_GirlBubbles = new GameObject[m_BubblesNum];
        for (int i = 0; i < m_BubblesNum; i++)
        {
            GameObject girlBubble = Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "GirlBubble"));
            GameObject boyBubble = Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "BoyBubble"));
            girlBubble.SetActive(false);
            boyBubble.SetActive(false);
            // Passing false keeps the prefab's local layout inside m_BubbleSpown.
            girlBubble.transform.SetParent(m_BubbleSpown, false);
            boyBubble.transform.SetParent(m_BubbleSpown, false);
            m_GirlBubbles[i] = girlBubble;
            m_BoyBubbles[i] = boyBubble;
        }

    }

    private void QuarrelPlay()
    {
        // 吵架动画基础版：
        m_ChatAnim = DOTween.Sequence().AppendInterval(m_ChatDelayTime).AppendCallback(() =>
        {
            GameObject bubble = RandomInitBubble();
            // Both arrays are filled in the loop before the callback can run.
            if (bubble == null)
            {
                return;
            }

            // Moves the newest bubble to last, so it draws over older ones.
            bubble.transform.SetAsLastSibling();
            DOTween.Sequence().AppendInterval(m_StartDisappear).AppendCallback(() =>
            {
                BubbleDisappear(bubble);
            });
        }).SetLoops(-1).SetAutoKill(false);
        m_ChatAnim.Rewind(true);
    }

    // 一半几率随机初始化两种气泡一个，返回实例化在Hierachy的对象
    private GameObject RandomInitBubble()
    {
        // The integer overload excludes 2, so the result is 0 or 1 at even odds.
        if (UnityEngine.Random.Range(0, 2) == 1)
            return GetUnusedBubble(m_BoyBubbles);
        else
            return GetUnusedBubble(m_GirlBubbles);
    }

    private GameObject GetUnusedBubble(GameObject[] pools)
    {
        // Returns the first inactive bubble by index and activates it, or null when every bubble
        // is already shown.
        foreach (var item in pools)
        {
            if (!item.activeSelf)
            {
                item.SetActive(true);
                return item;
            }
        }
        return null;
    }

    private void BubbleDisappear(GameObject bubble)
    {
        Image[] img = bubble.GetComponentsInChildren<Image>();
        // Fades the second Image found in the bubble; on completion the bubble is hidden and the
        // alpha restored so a reused bubble starts opaque.
        img[1].DOFade(0, m_DisappearSpeed).SetEase(Ease.Linear).OnComplete(() =>
        {
            bubble.gameObject.SetActive(false);
            img[1].color = Color.white;
        });
    }

    // 牛顿爆炸动画：
    private void BoomAnim()
    {
        // Start times build up, so three effects begin near 0.04s, 0.08s and 0.12s, and each fades
        // out 0.75s after its own start.
        float tempTime = 0;
        foreach (var item in m_BoomEffect)
        {
            tempTime += UnityEngine.Random.Range(0.03f, 0.05f);
            // Mathf.Sign gives -1 or 1 here, so each effect turns 30 degrees one way or the other.
            DOTween.Sequence().Insert(tempTime, item.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutCubic))
            .Insert(tempTime, item.DORotate(new Vector3(0, 0, 30 * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f))), 0.3f).SetEase(Ease.Linear))
            .Insert(tempTime + 0.75f, item.GetComponent<Image>().DOFade(0, 0.4f).SetEase(Ease.Linear));
        }
    }

    // 准备进入房间时手举气球的摇晃动画
    private void HandAnim()
    {
        // Yoyo loops move the hand between its current position and (31.6, 91.1) every 0.5s;
        // Rewind leaves it paused until ClickManEvent restarts it.
        m_HandAnim = m_Characters[2].GetComponent<RectTransform>().DOAnchorPos(new Vector2(31.6f, 91.1f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        m_HandAnim.Rewind(true);
    }

    // 苹果树叶摇晃，苹果下落,牛顿脑袋跳动
    private void LeavesShaking()
    {
        // Shakes for 0.3s with strength 5 and vibrato 30, then drops the apple.
        m_AppleTreeLeave.DOShakeAnchorPos(0.3f, 5, 30).SetEase(Ease.Linear).OnComplete(() =>
        {
            AppleFallAndHit();
        });
    }

    // 苹果下落，与头撞击，头颅跳动（2次）
    private void AppleFallAndHit()
    {
        // Reparenting with true keeps the apple in place on screen, so the tween to zero moves it
        // onto the head's anchor point.
        m_Apple.transform.SetParent(m_NewTonHead, true);
        DOTween.Sequence().AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L21trip, 1f);
        }).Append(m_Apple.DOAnchorPos(Vector2.zero, 0.8f).SetEase(Ease.InQuad))
        .AppendCallback(() =>
        {
            // Two yoyo loops move the head 5 units down and back within 0.2s while the apple
            // bounces away.
            m_NewTonHead.DOAnchorPosY(-5, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
            m_Apple.DOJumpAnchorPos(new Vector2(78, -105), 100, 1, 0.5f);
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            m_NewtonSingles[2].color = Color.white;
            // After the bounce, image 2 appears and image 4 accepts clicks.
            m_NewtonSingles[4].raycastTarget = true;
        });
    }

    // 灯播放抖动动画
    private void LightShining()
    {
        RectTransform trans = m_NewtonSingles[3].GetComponent<RectTransform>();

        m_LightShiningAnim = DOTween.Sequence().AppendCallback(() =>
        {
            // Snapping between 95 and 0 degrees every 0.2s gives a 0.4s flicker period.
            trans.localRotation = Quaternion.Euler(0, 0, 95);
        }).AppendInterval(0.2f).AppendCallback(() =>
        {
            trans.localRotation = Quaternion.Euler(0, 0, 0);
        }).AppendInterval(0.2f).SetLoops(-1).SetAutoKill(false);
        m_LightShiningAnim.Rewind(true);
    }

    // 电充满亮起效果
    private void ElectricShining()
    {
        m_ElectricImg[0].color = Color.white;
        // Image 0 is shown first so one of the two images is visible before the loop starts, then
        // they alternate every 0.08s.
        m_ElectricAnim = DOTween.Sequence().AppendCallback(() =>
        {
            m_ElectricImg[0].color = Color.clear;
            m_ElectricImg[1].color = Color.white;
        }).AppendInterval(0.08f).AppendCallback(() =>
        {
            m_ElectricImg[0].color = Color.white;
            m_ElectricImg[1].color = Color.clear;
        }).AppendInterval(0.08f).SetLoops(-1).SetAutoKill(false);
        m_ElectricAnim.Rewind(true);
    }

    // 关闭所有气泡
    private void HideAllBubbles()
    {
        // Both pools hold m_BubblesNum entries from InitBubbles, so one index covers both.
        for (int i = 0; i < m_BubblesNum; i++)
        {
            m_GirlBubbles[i].SetActive(false);
            m_BoyBubbles[i].SetActive(false);
        }
    }

    private void AbsoluteCantMove()
    {
        // Resetting the root scale each frame holds the character at its default size while the
        // chat plays.
        m_CHMain.m_Root.localScale = Vector3.one;
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
    }

    private void StopAllAnim()
    {
        m_HandAnim.Kill(false);
        m_ChatAnim.Kill(false);
        m_LightShiningAnim.Kill(false);
    }
}
