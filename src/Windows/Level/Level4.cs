/*
 * Runs one level in which a sun heats the main character while a dog guards a door. Init caches
 * the sun, dog and bitten images and builds a paused sun sequence. That sequence fades the sun
 * faces over 2.5 s, starts a looping sweat animation, and 3 s later calls FallDown as a failure.
 * Reaching marker 0 slides the sun in and starts the sequence, and SunLaugh rewinds it and
 * restarts it after 1 s. SetL4Door reads the selected bag item. A bowl and a bone set flags and
 * change dog images, and with no item the door opens. It ends in success if the dog is eating and
 * in BeBitten otherwise.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level4 : LevelBase
{
    public GameObject m_Sun;
    public GameObject m_ChMainBeBitten;
    public GameObject m_ChMainRoot;
    public GameObject m_ChMainDown;

    public RectTransform m_GroundLevel;
    public RectTransform m_Tongue;
    public RectTransform m_RightDoor;
    public RectTransform m_Sweat;
    public RectTransform m_Ground;
    
    public Image m_ChMainHead;
    public Image m_ChMainBody;
    public Image m_Dog;
    public Image m_Girl;
    private Image[] m_Suns;
    private Image[] m_Dogs;
    private Image[] m_BittenImg;

    private RectTransform[] m_BittenTrans;
    
    private RectTransform m_SunTrans;
    
    private Sequence m_tweenerSun;

    private Tweener m_SweatTweener;

    /// <summary>
    /// Set when the bowl is placed. A later bone then feeds the dog instead of showing m_Dogs[6].
    /// </summary>
    private bool m_IsSetL4DogBowl = false;
    private bool m_IsDogStartEat = false;
    /// <summary>
    /// Once a bone is placed without the bowl, the bowl is no longer accepted.
    /// </summary>
    private bool m_IsSetL4BoneWithoutDogBowl = false;

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        
        m_Suns = m_Sun.GetComponentsInChildren<Image>();
        m_Dogs = m_Dog.GetComponentsInChildren<Image>();
        m_SunTrans = m_Sun.GetComponent<RectTransform>();
        m_BittenImg = m_ChMainBeBitten.GetComponentsInChildren<Image>();
        // The RectTransform list also counts objects that carry no Image, so its indices need not
        // match m_BittenImg.
        m_BittenTrans = m_ChMainBeBitten.GetComponentsInChildren<RectTransform>();

        TonguePrPr();

        // Scales the sweat to 1 over 0.5 s, restarting forever. It stays paused until the sun
        // sequence reaches its first callback.
        m_SweatTweener = m_Sweat.DOScale(new Vector3(1, 1, 1), 0.5f).SetLoops(-1);

        m_SweatTweener.Pause();
        
        // The crossfades at 0 s and the fade at 1.5 s end at 2.5 s, when the sweat starts. The
        // fall callback then runs at 5.5 s.
        m_tweenerSun = DOTween.Sequence()
            .Insert(0, m_Suns[1].DOFade(0, 1))
            .Insert(0, m_Suns[2].DOFade(1, 1))
            .Insert(1.5f, m_Suns[0].DOFade(1,1)).AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L4liuHan, 1);
                m_SweatTweener.Restart();
            }).AppendInterval(3).AppendCallback(() =>
            {
                GetAchieve(1);
                FallDown();
            });
            
        m_tweenerSun.Pause();
        
    }

    public void SunLaugh()
    {
        // Rewinding both tweens resets the sweat and sun faces to their start. Restarting after a
        // 1 s delay begins the 5.5 s countdown again.
        m_SweatTweener.Rewind();
        m_tweenerSun.Rewind();
        DOTween.Sequence().AppendInterval(1).OnComplete(() =>
        {
            m_tweenerSun.Restart();
        });
    }

    private void SetL4Door()
    {
        Window_Bag window_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        if (window_Bag.IsSelect("L4DogBowl") && !m_IsSetL4BoneWithoutDogBowl)
        {
            m_Dogs[4].color = Color.white;
            m_IsSetL4DogBowl = true;
	    window_Bag.DeleteItem("L4DogBowl");
	    m_StepNow = 3;
        } else if (window_Bag.IsSelect("L4Bone"))
        {
	    window_Bag.DeleteItem("L4Bone");
            m_StepNow = 4;
            if (m_IsSetL4DogBowl)
            {
                m_Dogs[4].color = Color.clear;
                m_Dogs[5].color = Color.white;
                // Passing true completes the tongue loop before killing it, so the tongue is left
                // at its end value.
                m_Tongue.DOKill(true);
                for (var i = 0; i < 3; i++)
                {
                    m_Dogs[i].color = Color.clear;
                }
                m_Dogs[3].color = Color.white;
                m_IsDogStartEat = true;
            }
            else
            {
                m_IsSetL4BoneWithoutDogBowl = true;
                m_Dogs[6].color = Color.white;
            }
        }
        else
        {
            // With no usable item selected, the game stops. The sun sequence is killed so FallDown
            // cannot fire, and the sweat is rewound before it is killed so it returns to its start
            // scale.
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            m_tweenerSun.Kill(false);
            m_SweatTweener.Rewind();
            m_SweatTweener.Kill(false);
            m_RightDoor.DOAnchorPosX(-70, 0.8f).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (m_IsDogStartEat)
                {
                    m_StepNow = 5;
                    GetAchieve(0);
                    // After 1 s the girl fades in over 0.05 s and the character starts a 3 s walk
                    // to x 1000. Success(0) follows 2 s later, at 3.05 s, while the walk is still
                    // running.
                    DOTween.Sequence().AppendInterval(1).Append(m_Girl.DOFade(1, 0.05f)).AppendCallback(() =>
                    {
                        SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor, 1f);
                        SoundManager.Instance.PlayEffect(SoundName.effect_Allthank, 1f);
                        m_ChMainRoot.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
                        m_Sun.transform.SetParent(m_GroundLevel);
                        m_CHMain.StartMove();
                        m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 3f);
                    }).AppendInterval(2).OnComplete(
                        () =>
                        {
                            Success(0);
                        });
                }
                else
                {
                    BeBitten();
                }
            });
        }
        
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            InitSunPos();
        }
        else if (index == 1)
        {
            // Indices 1 and 2 both halt the character and set both stop flags.
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
        else if (index == 2)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }

    }

    private void SunStartLaugh()
    {
        m_tweenerSun.Restart();
    }

    private void InitSunPos()
    {
        // The sun slides to x 150 over 2 s while the heat sequence starts at the same moment.
        m_SunTrans.DOAnchorPosX(150, 2f).SetEase(Ease.Linear);
        SunStartLaugh();
    }

    private void TonguePrPr()
    {
        // Moves the tongue to y 26.5 and back every 0.15 s, forever, until SetL4Door kills it.
        m_Tongue.DOAnchorPosY(26.5f, 0.15f).SetLoops(-1, LoopType.Yoyo);
    }

    private void BeBitten()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L4dog, 1);
        GetAchieve(2);
        for (var i = 0; i < 3; i++)
        {
            m_Dogs[i].color = Color.clear;
        }
        m_ChMainHead.color = Color.clear;
        m_ChMainBody.color = Color.clear;
        m_SweatTweener.Pause();
        m_SweatTweener.Rewind();
        // Hides the dog and character images, then plays in order: bitten image 0 fades in over
        // 0.05 s, image 1 over 0.1 s, one piece moves over 0.2 s, and a 0.5 s shake follows,
        // taking 0.85 s in all. Car 0 is then placed with a failure callback and a second callback
        // that clears the bitten images and shows dogs 0 to 2 again.
        DOTween.Sequence().Append(m_BittenImg[0].DOFade(1, 0.05f)).
            Append(m_BittenImg[1].DOFade(1, 0.1f)).
            Append(m_BittenTrans[2].DOAnchorPos(new Vector2(-82.5f, 3.4f), 0.2f)).
            Append(m_BittenTrans[0].DOShakeAnchorPos(0.5f,10f,10,90)).OnComplete(() =>
            {
                m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(1);
                },
                () =>
                {
                    foreach (var image in m_BittenImg)
                    {
                        image.color = Color.clear;
                    }

                    for (var i = 0; i < 3; i++)
                    {
                        m_Dogs[i].color = Color.white;
                    }
                });
            });

    }

    private void FallDown()
    {
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_tweenerSun.Kill(false);
        m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true; 
        m_CHMain.StopMove();
        m_ChMainRoot.SetActive(false);
        m_ChMainDown.SetActive(true);
        m_Sun.transform.SetParent(m_Ground);
		SoundManager.Instance.PlayEffect(SoundName.effect_L3xuanYun, 1F);
        // After 2.5 s in the fallen pose, car 0 is placed at the character and its callback calls
        // Failed(1).
        DOTween.Sequence().AppendInterval(2.5f).AppendCallback(
            () =>
            {
                m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () =>
                {
                    Failed(1);
                });
            });

    }
}
