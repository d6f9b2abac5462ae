/*
 * Runs a level in which the car (m_CHMain) moves along a track, and ArrivePos reacts at each
 * numbered checkpoint. The outcome, success or one of several failures, depends on whether
 * "SetChMainFace" and "SetChain" are recorded in m_OperationDic. The player's face choice
 * (ChangeChMainFace) is checked against a face picked at random by another character, in a
 * three-round DOTween sequence that Init builds and checkpoint 3 starts. Update keeps m_IsRight
 * current for that check. Most stop paths set m_StopWheel and m_StopMove, call StopMove, stop the
 * chain animation and clear m_IsPlaying, so Update can restart the chain once movement resumes.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
public class Level9 : LevelBase
{
    public GameObject m_Single;
    public GameObject m_ChFallDown;
    public GameObject m_ChMainFace;
    public GameObject m_FaceChangeMan;
    public Image m_Door;
    public Image m_Girl;
    public Image m_Staff;
    public Image m_Shadow;
    public Image m_FallWheel;
    public Image m_StaffLaugh;
    public Image m_LockDoorOpen;
    public Image m_LockDoorClose;
    public RectTransform m_BoomEffect;
    public PlayFrameBySprites m_ChainAnim;

    private Image[] m_SingleFaces;
    private Image[] m_Staffs = null;
    private Image[] m_ManFaces = null;
    /// <summary>
    /// Entries 1 to 3 are the faces the player can choose, made visible by sibling order; entry 0
    /// is the face shown while the car shakes.
    /// </summary>
    private Image[] m_ChMainFaces = null;
    /// <summary>
    /// Collected apart from m_ChMainFaces, so the failure animation, which walks both arrays by the
    /// same index, needs every RectTransform child to carry an Image too.
    /// </summary>
    private RectTransform[] m_ChMainFacesTrans = null;
    private RectTransform[] m_StaffsTrans;
    private Window_Bag m_Bag;
    private Sequence m_SeqAnima;
    private Sequence m_ManFaceChangeAnim;
    /// <summary>
    /// Counts choices; only its value modulo 3 matters, both for the face on top and for CheckFace.
    /// </summary>
    private int m_FaceIndex = 0;
    /// <summary>
    /// The face picked by the other character each round, 0 to 2.
    /// </summary>
    private int m_ManFaceIndex = 0;
    private bool m_IsChCanGo;
    private bool m_IsRight;
    /// <summary>
    /// True while the chain animation runs, so Update starts it only once after movement resumes.
    /// </summary>
    private bool m_IsPlaying;
    /// <summary>
    /// Face picked in the previous round; starting at -1 lets the first pick through.
    /// </summary>
    private int OldFace = -1;
    /// <summary>
    /// Counts calls to SetChain and SetChMainFace; the car resumes when the count reaches exactly
    /// 2.
    /// </summary>
    private int m_ComepleteNum;
    void Update()
    {
        // Recomputed every frame, so the check inside ManFaceChange reads the player's current
        // choice.
        m_IsRight = CheckFace();
        if (!m_WindowStart.m_StopMove &&  !m_IsPlaying)
        {
            m_IsPlaying = true;
            m_ChainAnim.Play();
        }
    }
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        // StaffLaugh animates these parts through m_StaffsTrans indices 1 to 3.
        m_Staffs = m_StaffLaugh.GetComponentsInChildren<Image>();
        m_StaffsTrans = new RectTransform[m_Staffs.Length];

        for (int i = 0; i < m_Staffs.Length; i++)
        {
            m_StaffsTrans[i] = m_Staffs[i].GetComponent<RectTransform>();
        }
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        m_ChMainFacesTrans = m_ChMainFace.GetComponentsInChildren<RectTransform>();
        m_ChMainFaces = m_ChMainFace.GetComponentsInChildren<Image>();
        m_ManFaces = m_FaceChangeMan.GetComponentsInChildren<Image>();
        m_SingleFaces = m_Single.GetComponentsInChildren<Image>();
        // Builds the face-change sequence paused; ArrivePos(3) restarts it.
        ManFaceChange();
    }

    public void ChangeChMainFace()
    {
        // Increments first, then maps to 1..3: m_FaceIndex 0 becomes 1 and shows face 2, and 2
        // becomes 3 and shows face 1.
        int Index = (++m_FaceIndex) % 3 + 1;
        // The last sibling is drawn over the others, which is how the chosen face becomes visible.
        m_ChMainFaces[Index].transform.SetAsLastSibling();
    }
    public void SetChain()
    {

        // Shares the counter with SetChMainFace: whichever of the two runs second releases the
        // stopped wheel and car.
        m_ComepleteNum++;
        if (m_ComepleteNum == 2)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
        }
        // Runs on every call: a speed equal to SpeedNormal becomes 0.3 × SpeedUp.
        m_WindowStart.m_Speed = m_WindowStart.m_Speed/AppConst.SpeedNormal*AppConst.SpeedUp*0.3f;
    }
    public void SetChMainFace()
    {
        // Puts face 1 on top as the face this operation sets.
        m_ChMainFaces[1].transform.SetAsLastSibling();
        m_ComepleteNum++;
        if (m_ComepleteNum == 2)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
        }
    }
    public override void ArrivePos(int index)
    {
        
        // Checkpoint 0: with the face set, the lock door shows open; without it, the car waits
        // here with wheel and chain stopped.
        if (index == 0)
        {

            if (m_OperationDic.ContainsKey("SetChMainFace"))
            {
                m_LockDoorOpen.color = Color.white;
                m_LockDoorClose.color = Color.clear;
            }
            else
            {
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove  = true;
                m_CHMain.StopMove();
                m_ChainAnim.Stop();
                m_IsPlaying = false;
            }
        }
        else if (index == 1)
        {
            // Checkpoint 1 without the face: the staff turns into its laughing parts, the looping
            // laugh plays, and HitTheDoor ends the level with Failed(1).
            if (!m_OperationDic.ContainsKey("SetChMainFace"))
            {
                m_Staff.color = Color.clear;
                foreach (var item in m_Staffs)
                {
                    item.color = Color.white;
                }
                m_SeqAnima.Restart();
                SoundManager.Instance.PlayEffect(SoundName.effect_Allcrash);
                ShowBoomEffect();
                HitTheDoor();
            }
            else
            {

                // With the face set, the door opens; if the chain is missing, the car only shakes,
                // and the outcome is decided at checkpoint 2.
                m_LockDoorOpen.color = Color.white;
                m_LockDoorClose.color = Color.clear;
                if (!m_OperationDic.ContainsKey("SetChain"))
                CarShaking();
            }

        }
        else if (index == 2)
        {
            
            // Checkpoint 2 without the chain: grants achievement 2 and swaps the car for its
            // fallen image; after 2 s car 0 is placed at the car's position, then Failed(1).
            if (!m_OperationDic.ContainsKey("SetChain"))
            {
                GetAchieve(2);
                DOTween.Sequence().AppendCallback(()=> {                
                    m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                    m_CHMain.StopMove();
                    m_ChainAnim.Stop();
                    m_IsPlaying = false;
                    m_WindowStart.GameFinish();
                    m_CHMain.m_Root.gameObject.SetActive(false);
                    m_ChFallDown.SetActive(true);
                    SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
                }).AppendInterval(2).OnComplete(()=> {
                    m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () => {
                        Failed(1);
                      }, null);
                  
                });
                
            }

        }
        else if (index == 3)
        {
            // Checkpoint 3 starts the face game and slows the car to 0.13 × SpeedUp in its current
            // direction; checkpoint 4 raises it to 0.3.
            m_ManFaceChangeAnim.Restart();
            m_WindowStart.m_Speed = Mathf.Sign(m_WindowStart.m_Speed)*AppConst.SpeedUp* 0.13f;
        }
        else if (index == 4)
        {
            m_WindowStart.m_Speed = Mathf.Sign(m_WindowStart.m_Speed) * AppConst.SpeedUp * 0.3f;
        }
        else if (index == 5)
        {
            // Success ending: the door sound plays, after 1 s the girl replaces the door, and
            // after another 1 s the car is mirrored and slides to x = -800 over 2 s before
            // Success(0).
            GetAchieve(0);
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();

            m_WindowStart.GameFinish();
            StopAllAnim();
            m_ChainAnim.Stop();
            m_IsPlaying = false;
            DOTween.Sequence().AppendCallback(()=> {
                SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor);
            }).AppendInterval(1f).AppendCallback(()=> {
                SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                m_Door.color=Color.clear;
                m_Girl.color = Color.white;
            }).AppendInterval(1f).AppendCallback(()=> {
                m_CHMain.m_Root.localScale = new Vector3(-1f, 1f, 1f);
                m_CHMain.StartMove();
                m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(-800f, 2).OnComplete(()=> {
                    Success(0);
                });
            });
        }
        else if(index == 6)
        {
            // Checkpoint 6 only halts the car; the chain animation keeps its state.
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }

    bool CheckFace()
    {
        // Both indices map to children the same way (value % 3 + 1), so equal remainders mean the
        // same face is shown on both sides.
        if (m_ManFaceIndex % 3 == m_FaceIndex % 3)
        {
            return true;           

        }
        else
        {
            return false;
            
        }
    }
    void ManFaceChange()
    {


        // Auto-kill is off and the sequence is rewound at the end, so it stays paused and reusable
        // until Restart. One round lasts 3.2 s (1.7 + 0.5 + 1) and runs three times.
        m_ManFaceChangeAnim = DOTween.Sequence().SetAutoKill(false).AppendCallback(() =>
        {
            // Redraws until the pick differs from the last one, so two rounds in a row never ask
            // for the same face; the int Random.Range excludes 3.
            while(true)
            {
                m_ManFaceIndex = UnityEngine.Random.Range(0, 3);
                if (OldFace != m_ManFaceIndex)
                {
                    OldFace = m_ManFaceIndex;
                    break;
                };
            }
            
            m_SingleFaces[m_ManFaceIndex % 3 + 1].transform.SetAsLastSibling();
            // Pops in the speech bubble with the requested face over 0.2 s; it shrinks back 1.7 s
            // later.
            m_SingleFaces[0].GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.InOutBack);
        }).AppendInterval(1.7f).AppendCallback(() =>
        {
            m_SingleFaces[0].GetComponent<RectTransform>().DOScale(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Ease.InOutBack);
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            // Swaps the man's idle image for his reaction pose and puts the reaction face for the
            // pick (index pick + 3) on top.
            m_ManFaces[1].color = Color.clear;
            m_ManFaces[2].color = Color.white;
            for (int i = 3; i < 6; i++)
            {
                m_ManFaces[i].color = Color.white;
            }
            m_ManFaces[m_ManFaceIndex % 3 + 3].transform.SetAsLastSibling();
            // A mismatch at this moment ends the game: all tweens stop, the car's faces drop 150
            // and fade over 1 s, and after 1 s car 1 is placed, then Failed(2).
            if (!m_IsRight)
            {

                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
                m_CHMain.StopMove();
                m_ChainAnim.Stop();
                m_IsPlaying = false;
                m_WindowStart.GameFinish();
                StopAllAnim();
                for (int i = 1; i < m_ChMainFacesTrans.Length; i++)
                {
                    m_ChMainFacesTrans[i].DOAnchorPosY(-150, 1);
                    m_ChMainFaces[i].DOFade(0, 1);
                }
                SoundManager.Instance.PlayEffect(SoundName.effect_L9xuSheng);
                DOTween.Sequence().AppendInterval(1f).AppendCallback(()=> {
                    m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () => {
                        Failed(2);
                        }, null);
                });
               
            }
            else
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L9handclap);
            }
        }).AppendInterval(1f).AppendCallback(() => {
            // Restores the idle image before the next round.
            m_ManFaces[1].color = Color.white;
            m_ManFaces[2].color = Color.clear;
            for (int i = 3; i < 6; i++)
            {
                m_ManFaces[i].color = Color.clear;
            }

        }).SetLoops(3).OnComplete(() =>
        {
            // Runs only after all three rounds pass: grants achievement 1, hides the overlay
            // faces, restores the car's own face and resumes movement.
            GetAchieve(1);
            foreach (var item in m_ChMainFaces)
            {
                item.color = Color.clear;
            }
            m_CHMain.m_Face.color = Color.white;
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
            m_CHMain.StartMove();
        });
        m_ManFaceChangeAnim.Rewind();
    }

    void HitTheDoor()
    {
        // Ends the game and stops everything, then sends the loose wheel 800 to the left in five
        // hops over 3 s, starting at 0.2 s.
        m_WindowStart.GameFinish();
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
        m_CHMain.StopMove();
        m_ChainAnim.Stop();
        m_IsPlaying = false;
        m_FallWheel.enabled = true;

        RectTransform tran = m_FallWheel.GetComponent<RectTransform>();
        DOTween.Sequence()
            .Insert(0.2f, tran.DOJumpAnchorPos(new Vector2(tran.anchoredPosition.x - 800, tran.anchoredPosition.y), 200, 5, 3).SetEase(Ease.OutCubic))
            .InsertCallback(0.3f, () => {
                // At 0.3 s the car is replaced by its fallen image; Failed(1) fires 1.5 s after
                // the jump ends, about 4.7 s in.
                m_CHMain.m_Root.gameObject.SetActive(false);
                m_ChFallDown.SetActive(true);
                SoundManager.Instance.PlayEffect(SoundName.effect_L2laugh);
                SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun);
            })
            .AppendInterval(1.5f).OnComplete(() => {
                StopAllAnim();
                Failed(1);
            });

    }
    
    void StaffLaugh()
    {
        // The laugh sound plays when the sequence is built, not when it is restarted.
        SoundManager.Instance.PlayEffect(SoundName.effect_L2laugh);
        // Staff parts 1 to 3 rotate or scale for 0.2 s and yoyo back and forth endlessly; only
        // Kill in StopAllAnim ends it.
        m_SeqAnima = DOTween.Sequence()
                        .Insert(0, m_StaffsTrans[1].DORotate(new Vector3(0, 0, 20), 0.2f))
                        .Insert(0, m_StaffsTrans[2].DOScale(new Vector3(1.15f,1.15f,1.15f),0.2f))
                        .Insert(0.1f, m_StaffsTrans[3].DORotate(new Vector3(0, 0, -10), 0.2f))
                        .SetLoops(-1, LoopType.Yoyo);
        // Kept alive and rewound so ArrivePos(1) can Restart it.
        m_SeqAnima.SetAutoKill(false);
        m_SeqAnima.Rewind();

    }


    void CarShaking()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L9zhenDong);
        DOTween.Sequence().AppendCallback(()=> {
            // Hides the car's own face and shows overlay face 0, then shakes the car for 3 s with
            // strength 5 and vibrato 50.
            m_CHMain.m_Face.color = Color.clear;
            m_ChMainFaces[0].color = Color.white;
        }).Append(m_CHMain.m_Root.DOShakeAnchorPos(3, 5,50));
    }

    void ShowBoomEffect()
    {
       
        // Scales the blast in over 0.2 s while its alpha rises to 1 and falls back, giving one
        // flash.
        DOTween.Sequence().Insert(0, m_BoomEffect.DOScale(new Vector3(1f, 1f, 1f), 0.2f))
                          .Insert(0, m_BoomEffect.GetComponent<Image>().DOFade(1f, 0.2f).SetLoops(2, LoopType.Yoyo));
    }
    void StopAllAnim()
    {
        // Kills both stored sequences and every tween on the car root, such as the shake from
        // CarShaking.
        m_ManFaceChangeAnim.Kill();
        m_SeqAnima.Kill();
        m_CHMain.m_Root.DOKill();
    }

}
