/*
 * Runs a level where the character travels a route, jumps on a button press to dodge a repeating
 * storm, and then holds off a wave of spawned chickens. Update reads two static counters on
 * ChickenBase every frame to drive the health slider and the remaining-chicken text, and it
 * decides the chicken loss (health reaches zero) or win (every chicken hit or arrived while health
 * remains). FixedUpdate watches the storm's caught flag and plays a fling-off animation before
 * failing. ArrivePos callbacks speed the character up, start the storm loop and stop the
 * character, and OnDestroy clears the shared counters.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level11 : LevelBase
{
    [Header("Storm Inspector")]
    public float m_StormSpeed;
    public float m_StormSpownSpeed;
    public RectTransform m_Storm;
    public RectTransform m_StormStopPosi;
    public RectTransform m_StormStartPosi;
    private Sequence m_StormAnim;
    [Header("Chicken Inspector")]
    public int m_ChickenNum;
    public float m_ChickenDisplayDelay;
    public RectTransform m_ChickenSpownPointL;
    public RectTransform m_ChickenSpownPointR;
    public Text m_MaxChickenNumText;
    public Text m_CurChickenNumText;
    private int m_CurChickenNum;
    [Header("Level Inspector")]
    public Image m_ChMainPainFace;
    public Slider m_BloodBox;
    public RectTransform m_SuccessText;
    public RectTransform m_Suerprise;
    public RectTransform m_Shadow;
    public RectTransform m_JumpBtn;
    public RectTransform m_RotatePoint;

    private Window_Bag m_Bag;
    private Sequence m_TipsAnim;
    private Sequence m_ChMainJumpAnim;
    private int m_Dirc = 1;
    private bool m_ChMainIsGrounded = true;

    private bool m_BeCatchedByStorm;
    private bool m_IsArrivePosi;
    private bool m_IsGameOver;
    private bool m_IsChickenGameOver;

    private void Update()
    {
        //blood bar
        int bloodLeft = (int)m_BloodBox.maxValue - ChickenBase.m_ChickenArriveNum;
        if ((int)m_BloodBox.value != bloodLeft)
        {
            m_BloodBox.value = bloodLeft;
        }
        //chicken num
        int leftChickenNum = m_ChickenNum - ChickenBase.m_BeHitChickenNum;
        // The shown count is parsed back from the text, so the text must already hold an integer;
        // it is rewritten only when the hit count changes.
        if (int.Parse(m_CurChickenNumText.text) != leftChickenNum)
        {
            m_CurChickenNumText.text = leftChickenNum.ToString();
        }
        //chicken game over 
        if (m_BloodBox.value == 0f && !m_IsChickenGameOver)
        {
            m_IsChickenGameOver = true;
            m_WindowStart.GameFinish();
            StopAllAnim();
            GetAchieve(2);
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() => { Failed(0, null); });
        }
        //chicken success
        if (ChickenBase.m_BeHitChickenNum + ChickenBase.m_ChickenArriveNum == m_ChickenNum
        && m_BloodBox.value != 0f && !m_IsChickenGameOver)
        {
            m_StepNow = 3;
            m_IsChickenGameOver = true;
            // Pops the success text, waits 4 s, hides the storm and jump button, waits 1 s, then
            // walks the character to x 1000 over 3 s before reporting success.
            DOTween.Sequence()
            .Append(m_SuccessText.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
            .AppendInterval(4f)
            .AppendCallback(() =>
            {
                m_Storm.GetComponent<Image>().color = Color.clear;
                m_JumpBtn.gameObject.SetActive(false);
                LevelManager.Instance.CloseAllPop();
            })
            .AppendInterval(1f)
            .AppendCallback(() =>
            {
                GetAchieve(0);
                m_WindowStart.GameFinish();
                StopAllAnim();
                m_CHMain.StartMove();
                m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 3f).OnComplete(() => { Success(0, null); });
            });
        }
    }

    void FixedUpdate()
    {
        // The storm's flag is copied only before game over, and the local flag is cleared at once,
        // so the fling-off sequence starts a single time.
        if (!m_IsGameOver && m_Storm.GetComponent<StormBase>().m_BeCatched)
        {
            m_BeCatchedByStorm = true;
        }

        if (m_BeCatchedByStorm)
        {
            m_IsGameOver = true;
            m_BeCatchedByStorm = false;
            GetAchieve(1);

            // Starting 0.25 s in, the root spins two full turns (720 degrees) while rising to y
            // 1080 over 1 s, then the level fails.
            RectTransform root = m_CHMain.m_Root.GetComponent<RectTransform>();
            DOTween.Sequence()
            .AppendCallback(() =>
            {
                StopAllAnim();
                m_WindowStart.GameFinish();
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();

                // Swaps the normal face for the pain face and hides the shadow.
                m_ChMainPainFace.color = Color.white;
                m_CHMain.m_Face.color = Color.clear;
                m_Shadow.GetComponent<Image>().color = Color.clear;
            })
            .InsertCallback(0.25f, () =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L11out, 1f);
            })
            .Insert(0.25f, root.DORotate(new Vector3(0f, 0f, 720f), 1f, RotateMode.FastBeyond360))
            .Insert(0.25f, root.DOAnchorPosY(1080f, 1f).SetEase(Ease.OutQuart))
            .OnComplete(() => { Failed(1, null); });

        }
    }

    void OnDestroy()
    {
        // These counters are static and shared, so they are zeroed here for the next load of the
        // level.
        ChickenBase.m_ChickenArriveNum = 0;
        ChickenBase.m_BeHitChickenNum = 0;
        StopAllAnim();
        // The storm sequence is killed separately because StopAllAnim leaves it alone and it has
        // auto-kill turned off.
        m_StormAnim.Kill();
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        // Both sequences are built once with auto-kill off and rewound, so later Restart calls can
        // replay them.
        InitChMainJumpAnim();
        InitStormAnim();
        m_ChMainIsGrounded = true;

        // After 1 s the bag tween plays backwards, and after one more second the jump button
        // scales in.
        DOTween.Sequence()
        .AppendInterval(1f)
        .AppendCallback(() =>
        {
            m_WindowBag.m_BagTweener.PlayBackwards();
        })
        .AppendInterval(1f)
        .Append(m_JumpBtn.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack));
    }

    public void JumpBtn()
    {
        // Jumping needs m_ChMainIsGrounded, which the jump sequence clears at its start and sets
        // again when it completes, so a jump cannot restart in mid-air.
        if (!m_IsGameOver && m_ChMainIsGrounded)
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_L11jump, 1f);
            m_ChMainJumpAnim.Restart();
        }
    }

    public void NetStore()
    {
        m_WindowStart.m_ChangeDirectionAble = true;
        m_Pops[0].Btn_OpenPop();
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => { SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1, 1f); });
    }

    public void ClickComputer()
    {
        m_WindowStart.m_ChangeDirectionAble = true;
        m_Pops[1].Btn_OpenPop();
        m_WindowStart.m_PointerTweener.Pause();
        InitChickens();
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            // Index 0 sets the speed to 1.5 times AppConst.SpeedUp.
            m_WindowStart.m_Speed = AppConst.SpeedUp * 1.5f;
            return;
        }
        else if (index == 1)
        {
            StartCoroutine(StormCome());
            return;
        }
        else if (index == 2)
        {
            // Index 2 sets m_IsArrivePosi, which stops the storm loop from replaying the storm.
            m_IsArrivePosi = true;
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            return;
        }
    }

    private void InitChickens()
    {
        float delay = 0f;
        m_CurChickenNum = m_ChickenNum;
        m_MaxChickenNumText.text = "/" + m_ChickenNum.ToString();
        m_CurChickenNumText.text = m_CurChickenNum.ToString();
        for (int i = 0; i < m_ChickenNum; i++)
        {
            GameObject item = Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "Chicken"));
            RectTransform chickenRect = item.GetComponent<RectTransform>();
            ChickenBase chicken = item.GetComponent<ChickenBase>();

            // Spawns are staggered; with a display delay of 0.5 the chickens get 0, 0.5, 1.0 and
            // so on.
            chicken.DelayTime = delay;
            delay += m_ChickenDisplayDelay;

            //Random posi
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                chickenRect.SetParent(m_ChickenSpownPointL, false);
            }
            else
            {
                chickenRect.localScale = new Vector3(-1f, 1f, 1f);
                chickenRect.SetParent(m_ChickenSpownPointR, false);
            }

            // The prefab's x is kept and y is picked between -600 and 0.
            chickenRect.anchoredPosition = new Vector2(chickenRect.anchoredPosition.x, UnityEngine.Random.Range(-600f, 0f));

            item.SetActive(true);
        }
    }

    private void InitChMainJumpAnim()
    {
        // Timeline: at 0 the character leaves the ground, tilts 30 degrees by 0.2 s, rises to y
        // 250 from 0.1 to 0.6 s as the shadow halves, falls to y -79 from 0.6 to 1.1 s as the
        // shadow regrows, and untilts from 1.0 to 1.2 s, when it lands.
        m_ChMainJumpAnim = DOTween.Sequence()
        .InsertCallback(0f, () => { m_ChMainIsGrounded = false; })
        .Insert(0.001f, m_RotatePoint.DOLocalRotate(new Vector3(0f, 0f, 30f), 0.2f, RotateMode.Fast).SetEase(Ease.OutCubic))
        .Insert(0.1f, m_RotatePoint.DOAnchorPosY(250f, 0.5f).SetEase(Ease.OutCubic))
        .Insert(0.1f, m_Shadow.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetEase(Ease.OutCubic))
        .Insert(1f, m_RotatePoint.DOLocalRotate(Vector3.zero, 0.2f, RotateMode.Fast).SetEase(Ease.InCubic))
        .Insert(0.6f, m_RotatePoint.DOAnchorPosY(-79f, 0.5f).SetEase(Ease.InCubic))
        .Insert(0.6f, m_Shadow.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.InCubic))
        .OnComplete(() => { m_ChMainIsGrounded = true; })
        .SetAutoKill(false);
        m_ChMainJumpAnim.Rewind();
    }

    private void InitStormAnim()
    {
        m_StormAnim = DOTween.Sequence()
        .InsertCallback(0f, () => { ShowTips(); })
        .Insert(0.2f, m_Storm.DOAnchorPos(m_StormStopPosi.anchoredPosition, m_StormSpeed).OnComplete(() => { m_Storm.anchoredPosition = Vector2.zero; }).SetEase(Ease.Linear))
        .SetAutoKill(false);
        m_StormAnim.Rewind();
    }

    private void ShowTips()
    {
        // The surprise mark grows in 0.2 s and shrinks at 0.5 s; each storm builds a new sequence,
        // and the field keeps only the latest one.
        m_TipsAnim = DOTween.Sequence()
        .Insert(0f, m_Suerprise.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack))
        .Insert(0.5f, m_Suerprise.DOScale(new Vector3(0f, 0f, 1f), 0.2f).SetEase(Ease.InBack));
    }

    private void StopAllAnim()
    {
        // Kill(false) stops the tweens where they are instead of jumping to their end states.
        m_TipsAnim.Kill(false);
        m_ChMainJumpAnim.Kill(false);
    }

    private IEnumerator StormCome()
    {
        while (true)
        {
            // After the final point is reached, the loop keeps waiting without replaying the
            // storm; it ends only on game over.
            if (!m_IsArrivePosi)
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L11feng, 1f);
                m_StormAnim.Restart();
            }

            if (m_IsGameOver) break;

            // m_StepNow is reset to 0 on every pass, before the wait of m_StormSpownSpeed seconds.
            m_StepNow = 0;
            yield return new WaitForSeconds(m_StormSpownSpeed);
        }
    }
}
