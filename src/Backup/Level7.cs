/*
 * Runs one puzzle level in which the main character must be fitted with three bag items, in a
 * fixed order, before it can cross water. Init gets the bag window, builds a paused bobbing tween
 * for the character, and starts looping fish and bubble animations. Each SetChMain call applies at
 * most one selected item and unlocks movement once all three are applied. ArrivePos reacts to
 * waypoint indices 0 to 4 during movement, playing DOTween sequences that end in Failed or
 * Success. Boat plays a separate capture sequence that ends in Failed(2).
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Level7 : LevelBase
{
    //关卡特殊物品
    public Image m_CarShadow;
    public Image m_Uncle;
    public Image m_ChMask;
    public Image m_BeCatched;
    public Image m_PanicFace;
    public Image m_ChMainHead;
    public Image m_ChMainBody;
    public Image m_TakeoutFood;
    public Image m_GirlLaughFace;
    public Image[] m_ChMainBoatState;
    public RectTransform[] m_Fish;
    public RectTransform[] m_Bubble;
    public RectTransform m_WaterTrans;
    public RectTransform m_SurpriseTrans;
    //特殊玩法    
    private bool m_IsGrounded = true;

    //特殊玩法
    private Window_Bag m_Bag;
    private Tweener m_BoatAnim;
    private bool m_IsUsedBanboo;
    private bool m_IsUsedFoam;
    private bool m_IsUsedCloth;
    private bool m_CanFloat;
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        m_Bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        // Bobs the character's anchored Y to -270 and back every 0.5s, forever. It stays paused
        // until waypoint 3 is reached with a finished boat.
        m_BoatAnim = m_CHMain.GetComponent<RectTransform>().DOAnchorPosY(-270, 0.5f).SetLoops(-1, LoopType.Yoyo);
        m_BoatAnim.Pause();
        FishSwimming();
        BubbleAnim();
    }
    public void SetChMain()
    {

        // Items must go in the order bamboo, foam, cloth: foam and cloth are ignored unless the
        // previous item was used. Each accepted item reveals its boat part images and sets
        // m_StepNow to 4, 5 or 6.
        if (m_Bag.IsSelect("L7Bamboo"))
        {
            m_Bag.UseItem();
            m_ChMainBoatState[0].color = Color.white;
            m_ChMainBoatState[1].color = Color.white;
            m_IsUsedBanboo = true;
            m_StepNow = 4;
        }
        else if (m_Bag.IsSelect("L7Foam") && m_IsUsedBanboo)
        {
            m_Bag.UseItem();
            m_ChMainBoatState[2].color = Color.white;
            m_IsUsedFoam = true;
            m_StepNow = 5;
        }
        else if (m_Bag.IsSelect("L7Cloth") && m_IsUsedFoam)
        {
            m_Bag.UseItem();
            m_ChMainBoatState[3].color = Color.white;
            m_IsUsedCloth = true;
            m_StepNow = 6;
        }
        // This is recomputed on every call, so it turns true only on the call that applies the
        // cloth. That call then unlocks movement and the wheel and stops the mask from catching
        // clicks.
        m_CanFloat = m_IsUsedCloth && m_IsUsedFoam && m_IsUsedBanboo;
        if (m_CanFloat)
        {
            m_ChMask.raycastTarget = false;
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
            m_CHMain.StartMove();
        }
    }
    public void Boat()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2);
        GetAchieve(1);
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        // First hides the character's head and body and the uncle, and shakes the caught image in
        // their place. Two seconds later it sends car 1 to the character.
        DOTween.Sequence().AppendCallback(() =>
        {
            m_ChMainHead.color = Color.clear;
            m_ChMainBody.color = Color.clear;
            m_Uncle.color = Color.clear;
            m_BeCatched.color = Color.white;
            m_BeCatched.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 10, 10, 90, false, true);

        }).AppendInterval(2).AppendCallback(() =>
        {
            // Car 1 starts at the character's position. One callback fails the level with reason 2
            // and the other shows the uncle again.
            m_WindowStart.m_Cars[1].InitPos(m_CHMain.transform.position, () => Failed(2), () => m_Uncle.color = Color.white);
        });
    }
    public override void ArrivePos(int index)
    {
        // Without a finished boat, waypoint 0 stops all movement, so the character cannot go on.
        if (index == 0)
        {
            if (!m_CanFloat)
            {
                m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
                m_CHMain.StopMove();
            }
        }
        else if (index == 1)
        {
            // Waypoint 1 shows the car shadow and waypoint 2 hides it again.
            if (m_CarShadow.color == Color.clear)
            {
                m_CarShadow.color = Color.white;
            }
        }
        else if (index == 2)
        {
            if (m_CarShadow.color.a != 0)
            {
                m_CarShadow.color = Color.clear;
            }
        }
        else if (index == 3)
        {
            m_IsGrounded = false;
            // Without a finished boat, the face tilts to -35 degrees and back, then switches to
            // the panic face. The root then drops to Y -500, the water splashes, and the level
            // fails with reason 1 about four seconds later.
            if (!m_CanFloat)
            {
                GetAchieve(2);
                m_WindowStart.m_StopMove = true;
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                m_CHMain.m_Shadow.enabled = false;
                DOTween.Sequence().AppendInterval(1)
                        .Append(m_CHMain.m_Face.rectTransform.DORotate(new Vector3(0, 0, -35), 0.5f).SetLoops(2, LoopType.Yoyo)).AppendInterval(1)
                        .AppendCallback(() =>
                        {

                            SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
                            m_WindowStart.m_StopWheel = true;
                            m_CHMain.m_Face.enabled = false;
                            m_PanicFace.enabled = true;
                            m_CHMain.StopMove();
                            m_SurpriseTrans.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutBounce);
                        })
                        .AppendInterval(1)
                        .Append(m_CHMain.m_Root.DOAnchorPosY(-500, 0.2f))
                        .AppendCallback(() =>
                        {
                            SoundManager.Instance.PlayEffect(SoundName.effect_L1fall);
                            m_WaterTrans.DOScaleY(1, 0.2f).SetEase(Ease.OutBack).SetLoops(2, LoopType.Yoyo);
                            // Only the first three boat part images are shaken here.
                            m_ChMainBoatState[0].GetComponent<RectTransform>().DOShakeAnchorPos(1f, 11, 1, 90);
                            m_ChMainBoatState[1].GetComponent<RectTransform>().DOShakeAnchorPos(1f, 12, 1, 75);
                            m_ChMainBoatState[2].GetComponent<RectTransform>().DOShakeAnchorPos(1f, 16, 1, 65);

                        }).AppendInterval(1).OnComplete(() => Failed(1));
            }
            else
            {
                // With a finished boat, the bob tween starts and the loading background becomes a
                // raycast target, so it catches pointer events over the screen.
                SoundManager.Instance.PlayEffect(SoundName.effect_L7water);
                m_BoatAnim.Restart();
                UIRoot.Instance.m_LoadingBG.raycastTarget = true;
            }
        }
        else if (index == 4)
        {
            // Acts only while the food image is fully transparent. The sequence later sets that
            // image to white, so arrivals after that reveal do nothing.
            if (m_TakeoutFood.color.a == 0)
            {
                GetAchieve(0);
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                m_WindowStart.m_StopMove = true;
                DOTween.Sequence().AppendInterval(1).AppendCallback(() => m_TakeoutFood.color = m_GirlLaughFace.color = Color.white).AppendInterval(1)
                     .AppendCallback(() => SoundManager.Instance.PlayEffect(SoundName.effect_Allthank))
                     .AppendInterval(1).AppendCallback(() =>
                     {
                         // Mirrors the root and every boat part horizontally, so the whole boat
                         // faces the way it leaves: anchored X -800 over 3s.
                         var flippedScale = new Vector3(-1, 1, 1);
                         m_CHMain.m_Root.localScale = flippedScale;
                         foreach (var item in m_ChMainBoatState)
                         {
                             item.GetComponent<RectTransform>().localScale = flippedScale;

                         }
                         m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(-800, 3).OnComplete(() =>
                         {
                             // Rewind returns the bob to its starting Y before Kill destroys it.
                             // Only after that is Success(0) reported.
                             m_BoatAnim.Rewind();
                             m_BoatAnim.Kill();
                             Success(0);
                         });
                     });

            }
        }
    }
    /// <summary>
    /// Holds a fish's start point and its random target. m_Dirc is 1 when the target is at or to
    /// the right of the start, and -1 otherwise.
    /// </summary>
    private class Fish
    {
        public float m_Dirc;
        public Vector2 m_InitPosi;
        public Vector2 m_MoveToPosi;
        public Fish(Vector2 InitPosi, Vector2 MoveToPosi)
        {
            m_InitPosi = InitPosi;
            m_MoveToPosi = MoveToPosi;
            if (m_MoveToPosi.x - m_InitPosi.x >= 0)
            {
                m_Dirc = 1;
            }
            else
            {
                m_Dirc = 0 - 1;
            }
        }
    }
    private void FishSwimming()
    {

        var Fish_Member = new Fish[m_Fish.Length];
        for (int i = 0; i < Fish_Member.Length; i++)
        {
            // The integer Random.Range excludes its maximum, so offsets are -140..139 in X and
            // -20..19 in Y. For example, a fish at (100, 50) might get the target (-30, 65).
            Fish_Member[i] = new Fish(m_Fish[i].anchoredPosition, new Vector2(UnityEngine.Random.Range(-140, 140) + m_Fish[i].anchoredPosition.x, UnityEngine.Random.Range(-20, 20) + m_Fish[i].anchoredPosition.y));
        }
        for (int i = 0; i < m_Fish.Length; i++)
        {
            // Each fish swims to its target in 3s and back in 3s. The Yoyo loop then plays that
            // round trip in reverse, so the fish keeps tracing the same path, which is chosen once
            // in Init.
            DOTween.Sequence().Append(m_Fish[i].DOAnchorPos(Fish_Member[i].m_MoveToPosi, 3)).Append(m_Fish[i].DOAnchorPos(Fish_Member[i].m_InitPosi, 3)).SetLoops(-1, LoopType.Yoyo);

        }

    }
    private void BubbleAnim()
    {
        foreach (var item in m_Bubble)
        {
            // Each bubble grows to full scale in 1s, rises 150 over 3s, and drifts by a random X
            // offset of -50..50 chosen once. It fades out during the last 0.5s. Every loop
            // restarts from the values captured here.
            DOTween.Sequence().Insert(0, item.DOScale(new Vector3(1, 1, 1), 1))
                .Insert(2.5f, item.GetComponent<Image>().DOFade(0, 0.5f))
                .Insert(0, item.DOAnchorPosY(item.anchoredPosition.y + 150, 3))
                .Insert(0, item.DOAnchorPosX(item.anchoredPosition.x + UnityEngine.Random.Range(-50, 51), 3))
                .SetLoops(-1);
        }

    }

}
