/*
 * Runs a stair-climbing level in which the stair pieces keep sinking and shifting while the
 * character jumps up them. While the game runs, Update starts tweens on m_Stairs each frame, and
 * the left and right buttons make the character jump one step. The step size comes from the child
 * count of the piece underfoot. After each jump the character is checked against that piece's last
 * child, and when there it is moved onto the next piece of the other list, top or bottom. A
 * wrong-way step ends in ChMainFall and Failed(1), an end named StopPosi opens the second pop, and
 * ClickL17Btn plays the success sequence.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class Level17 : LevelBase
{

    /// <summary>
    /// StairsGoHorizontal compares the character's local x with this value and tweens m_Stairs to
    /// its negative or its positive.
    /// </summary>
    public float m_DistanceHorizontal;  //左右移动的目标位置

    /// <summary>
    /// Passed to DOTween as the tween duration in seconds, so a larger value gives a slower move.
    /// </summary>
    public float m_GoHorizontalSpeed;   //左右移动速度
    public float m_GoDownDistance;      //每次下移的距离
    /// <summary>
    /// Also used as a tween duration, not as a rate.
    /// </summary>
    public float m_GoDownSpeed;         //下移的速度
    /// <summary>
    /// Jump height for DOJumpAnchorPos, used both for climbing and for the start of a fall.
    /// </summary>
    public float m_JumpPower;           //跳跃的力（幅度）

    public Image m_Girl, m_DoorOpen, m_OutStair, m_ChMainPanicHead, m_ChMainHead, m_BtnLeft, m_BtnRight;

    public RectTransform m_Stairs, m_ButtonTrans, m_StairTop, m_StairBotton, m_ChMainStand, m_PandaMan;

    /// <summary>
    /// The pieces of each list in climbing order; m_ChMainIndexOfTop and m_ChMainIndexOfBotton pick
    /// the piece underfoot.
    /// </summary>
    public RectTransform[] m_StairTops, m_StairBottons;

	private bool m_ChMainFaceDirc = true;      //主角的面部朝向   右侧为true   左侧为false

    /// <summary>
    /// Set false by ChMainClimb and back to true only in the jump's OnComplete, so button presses
    /// during a jump are dropped.
    /// </summary>
    private bool m_IsCompleteJump = true;       //是否完成了上次的跳跃    初始为是
    /// <summary>
    /// True means the character is on a piece from m_StairTops, false means m_StairBottons; it
    /// starts false, on the bottom list.
    /// </summary>
    private bool m_CurChMainStand = false;      //主角站在哪个楼梯的上面

    /// <summary>
    /// Latched true once a reached end is named StopPosi and never reset here.
    /// </summary>
    private bool m_IsArrivePosi = false;

    /// <summary>
    /// Each index moves forward when the character leaves that list, so the next visit uses the
    /// next piece.
    /// </summary>
    private int m_ChMainIndexOfTop = 0;         //主角站在楼梯上层的第几个梯子
    private int m_ChMainIndexOfBotton = 0;      //主角站在楼梯下层的第几个梯子

    /// <summary>
    /// m_CurMoveDistance holds the unsigned step from CalcAndDecideDistance, and m_MoveVec holds
    /// that step with the signs chosen by the button.
    /// </summary>
    private Vector2 m_MoveVec, m_CurMoveDistance;        //                     当前移动的距离(每次移动跳动的距离)
    /// <summary>
    /// A zero vector means the step for that type has not been computed yet.
    /// </summary>
    private Vector2 m_ShortDistance = Vector2.zero;      //当前移动的距离（因为检查了类型后才确定跳动的距离   防止每次检查类型）
    private Vector2 m_MiddleDistance = Vector2.zero;     //当前移动的距离（因为检查了类型后才确定跳动的距离   防止每次检查类型）
    private Vector2 m_LongDistance = Vector2.zero;       //当前移动的距离（因为检查了类型后才确定跳动的距离   防止每次检查类型）

    /// <summary>
    /// Added to a piece's y when placing the character, and part of the arrival tolerance in
    /// IsArriveStairEnd.
    /// </summary>
    private float m_DistanceUp = 27.5f;         //角色与台阶顶部的距离

    /// <summary>
    /// Each of these holds only the latest tween started, which StopAllAnim kills.
    /// </summary>
    private Tweener m_StairsGoDownAnim;	        //楼梯下落动画
    
    private Tweener m_StairGoHorizontal;        //楼梯左右移动动画

    private Sequence m_ChMainJumpAnim;          //角色跳跃动画

    #region 枚举

    /// <summary>
    /// Chosen in CheckType from a piece's child count: 3 gives Short, 4 gives Middle, 5 gives Long,
    /// and any other count gives Null.
    /// </summary>
    private enum StairsType
    {
        Null,
        Short,
        Middle,
        Long
    }

    #endregion

    #region 生命周期

    /// <summary>
    /// 楼梯上下左右移动
    /// </summary>
    public void Update()
    {
        // Stair tweens are only started while m_GameNow is true.
        if (!m_WindowStart.m_GameNow)
            return;
        // Both are called every frame, so a new tween starts on each frame that its condition
        // holds.
        StairsGoDown();
        StairsGoHorizontal();
    }

    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        // Puts the character on bottom piece 0 before any input.
        InitChMainStand();
        if (GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L16A2", string.Empty).ToBool())
        {
            m_PandaMan.gameObject.SetActive(false);
        }
    }

    #endregion

    #region 事件相关

	/// <summary>
	/// 左按钮
	/// </summary>
    public void Btn_ToLeft()
    {
        // Set before the early return, so it applies even to presses that are ignored.
        m_StepNow = 1;
        if (!m_IsCompleteJump)
        {
            return;
        }
        
        m_ChMainFaceDirc = false;

        // The unflipped scale is used for facing left and x = -1 for facing right.
        if (m_ChMainStand.localScale.x == -1)
        {
            m_ChMainStand.localScale = Vector3.one;
        }

        UpdateMoveDistance();

        m_MoveVec = m_CurMoveDistance;
        // Bottom pieces rise to the right and top pieces rise to the left, so moving left on a
        // bottom piece goes down. For example, a step of (40,30) becomes (-40,-30) on a bottom
        // piece and (-40,30) on a top piece.
        if (!m_CurChMainStand)
        {
            m_MoveVec = -m_CurMoveDistance;
        }
        else 
        {
            m_MoveVec = new Vector2(-m_CurMoveDistance.x, m_CurMoveDistance.y);
        }
        // A wrong step triggers the fall inside CheckWrongStep, and no jump is started.
        if (CheckWrongStep())
        {
            return;
        }
        ChMainClimb(m_ChMainStand.anchoredPosition + m_MoveVec);

        // m_ChMainJumpAnim was just replaced by ChMainClimb, so this callback belongs to this
        // jump.
        m_ChMainJumpAnim.OnComplete(() =>
        {
            RectTransform EndTrans = new RectTransform();
            // The StopPosi check uses the end of the piece just finished, before
            // ChangeToNextStairs moves the character off it.
            if (IsArriveStairEnd(out EndTrans))
            {
                if (EndTrans.name.Equals("StopPosi"))
                {
                    m_IsArrivePosi = true;
                }
                ChangeToNextStairs();
            }
            if (m_IsArrivePosi)
            {
                ChMainArrive();
            }
            m_IsCompleteJump = true;
        });
    }
	
	/// <summary>
	/// 右按钮
	/// </summary>
    public void Btn_ToRight()
    {
		m_StepNow = 1;
        if (!m_IsCompleteJump)
        {
            return;
        }
        m_ChMainFaceDirc = true;

        if (m_ChMainStand.localScale.x == 1)
        {
            m_ChMainStand.localScale = new Vector3(-1, 1, 1);
        }
        
        UpdateMoveDistance();

        m_MoveVec = m_CurMoveDistance;
        // Moving right on a top piece goes down-right, for example (40,-30) for a step of (40,30).
        if (m_CurChMainStand)
        {
            m_MoveVec = new Vector2(m_CurMoveDistance.x, -m_CurMoveDistance.y);
        }
        if (CheckWrongStep())
        {
            return;
        }
        ChMainClimb(m_ChMainStand.anchoredPosition + m_MoveVec);

        m_ChMainJumpAnim.OnComplete(() =>
        {
            RectTransform EndTrans = new RectTransform();
            if (IsArriveStairEnd(out EndTrans))
            {
                if (EndTrans.name.Equals("StopPosi"))
                {
                    m_IsArrivePosi = true;
                }
                ChangeToNextStairs();
            }
            if (m_IsArrivePosi)
            {
                ChMainArrive();
            }
            m_IsCompleteJump = true;
        });
    }

    /// <summary>
    /// 公交车点击
    /// </summary>
    public void ClickL17Btn()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L3bell);
        // Ends the game and stops the pointer, stair and jump tweens before the finishing sequence
        // plays.
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        StopAllAnim();

        GetAchieve(0);
		
		//结束页面
        DOTween.Sequence().AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor);
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
            m_Girl.color = Color.white;
            m_DoorOpen.color = Color.white;

        }).AppendInterval(2f).AppendCallback(() =>
        {
            LevelManager.Instance.CloseAllPop();
        })
        .AppendInterval(1f).AppendCallback(() =>
        {
            m_CHMain.m_Root.localScale = new Vector3(1, 1, 1);
            m_CHMain.StartMove();
            m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 3f).OnComplete(() =>
            {
                Success();
            });
        });
    }

    public void GetL17PandaMan()
    {
        GetAchieve(2);
        // Moves the panda to a fixed position over 0.8 s with an InBack ease.
        m_PandaMan.DOAnchorPos(new Vector2(120.8f, 1212), 0.8f).SetEase(Ease.InBack);
    }

    public void ClickStairs()
    {
        // Enables direction changes, opens the first pop and slides the button panel to y = -380.
        m_WindowStart.m_ChangeDirectionAble = true;
        m_Pops[0].Btn_OpenPop();
        m_ButtonTrans.DOAnchorPosY(-380, 1f).SetEase(Ease.InOutBack);
    }

    public override void ArrivePos(int index)
    {
        // Both stop points halt movement and wheel input; only index 0 also makes m_OutStair
        // clickable, and other indices do nothing.
        if (index == 0)
        {
			m_OutStair.raycastTarget = true;
			m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
			m_CHMain.StopMove();
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
        }
    }

    #endregion

    #region 动画相关

	/// <summary>
	/// 角色爬楼梯动画
	/// </summary>
    private void ChMainClimb(Vector2 ToPosi)
    {
        m_IsCompleteJump = false;
        
		// A single 0.2 s linear jump to the target.
		m_ChMainJumpAnim = m_ChMainStand.DOJumpAnchorPos(ToPosi, m_JumpPower, 1, 0.2f).SetEase(Ease.Linear);

    }

    /// <summary>
    /// 楼梯下降动画  一直移动，只能在最上面通过建筑    玩家需要不断提升高度
    /// </summary>
    private void StairsGoDown()
    {
        // While the character's local y plus the stairs' y is positive, each frame starts a tween
        // toward the current y minus m_GoDownDistance. For example, with the character at 100 and
        // the stairs at -60 the sum is 40, so the stairs keep sinking until the sum falls to zero
        // or below.
        if (m_ChMainStand.anchoredPosition.y + m_Stairs.anchoredPosition.y > 0)
        {
            m_StairsGoDownAnim = m_Stairs.DOAnchorPosY(m_Stairs.anchoredPosition.y - m_GoDownDistance, m_GoDownSpeed).SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// 楼梯水平移动动画
    /// </summary>
    private void StairsGoHorizontal()
    {
        // With m_DistanceHorizontal = 100, a character x of 150 sends the stairs toward -100, an x
        // of 50 sends them toward 100, and exactly 100 starts no tween.
        if (m_ChMainStand.anchoredPosition.x > m_DistanceHorizontal)
        {
            m_StairGoHorizontal = m_Stairs.DOAnchorPosX(-m_DistanceHorizontal, m_GoHorizontalSpeed).SetEase(Ease.OutCubic);
        }
        else if (m_ChMainStand.anchoredPosition.x < m_DistanceHorizontal)
        {
            m_StairGoHorizontal = m_Stairs.DOAnchorPosX(m_DistanceHorizontal, m_GoHorizontalSpeed).SetEase(Ease.OutCubic);
        }
    }

    #endregion


    #region 功能模块

    /// <summary>
    /// 初始化角色站立的位置
    /// </summary>
    private void InitChMainStand()
    {
        // With worldPositionStays false, anchoredPosition below is read in the piece list's space.
        m_ChMainStand.SetParent(m_StairBotton, false);
        m_ChMainStand.SetSiblingIndex(m_ChMainIndexOfBotton);
        m_ChMainStand.anchoredPosition = new Vector2(m_StairBottons[m_ChMainIndexOfBotton].anchoredPosition.x,
            m_StairBottons[m_ChMainIndexOfBotton].anchoredPosition.y + m_DistanceUp);
    }

    /// <summary>
    /// 更新跳的距离并检查类型
    /// </summary>
    private void UpdateMoveDistance()
    {
        // The climb sound plays on every accepted press, including one that turns out to be a
        // wrong step.
        SoundManager.Instance.PlayEffect(SoundName.effect_L17clamb);
        if (m_CurChMainStand)
        {
            // CheckType's return value is not used here; its call to CalcAndDecideDistance sets
            // m_CurMoveDistance.
            CheckType(m_StairTops[m_ChMainIndexOfTop]);
        }
        else
        {
            CheckType(m_StairBottons[m_ChMainIndexOfBotton]);
        }
    }

    /// <summary>
    /// 切换到下一组楼梯
    /// </summary>
    private void ChangeToNextStairs()
    {
        // The flag flips first, so the branch below places the character on the list it is moving
        // to. For example, from bottom 0 and top 0, finishing bottom 0 puts it on top 0 with the
        // bottom index at 1, and finishing top 0 then puts it on bottom 1.
        m_CurChMainStand = !m_CurChMainStand;
        if (m_CurChMainStand) //如果站在上面的楼梯
        {
            m_ChMainStand.SetParent(m_StairTop, false);
            m_ChMainStand.SetSiblingIndex(m_ChMainIndexOfTop);
            m_ChMainStand.anchoredPosition = new Vector2(m_StairTops[m_ChMainIndexOfTop].anchoredPosition.x,
                m_StairTops[m_ChMainIndexOfTop].anchoredPosition.y + m_DistanceUp);
            m_ChMainIndexOfBotton++;
        }
        else
        {
            m_ChMainStand.SetParent(m_StairBotton, false);
            m_ChMainStand.SetSiblingIndex(m_ChMainIndexOfBotton);
            m_ChMainStand.anchoredPosition = new Vector2(m_StairBottons[m_ChMainIndexOfBotton].anchoredPosition.x,
                m_StairBottons[m_ChMainIndexOfBotton].anchoredPosition.y + m_DistanceUp);
            m_ChMainIndexOfTop++;
        }
    }

    /// <summary>
    /// 是否到达当前楼梯的末端
    /// </summary>
    private bool IsArriveStairEnd(out RectTransform EndTrans)
    {
        RectTransform nowStairsTrans;
        if (m_CurChMainStand)
        {
            nowStairsTrans = m_StairTops[m_ChMainIndexOfTop];
        }
        else
        {
            nowStairsTrans = m_StairBottons[m_ChMainIndexOfBotton];
        }
        // Index 0 of the result is the piece itself, so trans[childCount] is its last child when
        // the children have no children of their own.
        RectTransform[] trans = nowStairsTrans.GetComponentsInChildren<RectTransform>();
        float distance;

        if (m_CurChMainStand)
        {
            distance = Vector2.Distance(m_ChMainStand.anchoredPosition, trans[nowStairsTrans.childCount].anchoredPosition + nowStairsTrans.anchoredPosition);
        }
        else
        {
            // For bottom pieces the child's x is subtracted from the piece's x instead of added.
            distance = Vector2.Distance(m_ChMainStand.anchoredPosition, new Vector2(nowStairsTrans.anchoredPosition.x - trans[nowStairsTrans.childCount].anchoredPosition.x, nowStairsTrans.anchoredPosition.y + trans[nowStairsTrans.childCount].anchoredPosition.y));
        }
        EndTrans = trans[nowStairsTrans.childCount];
        // The character stands m_DistanceUp above a point, so with 27.5 any distance under 28.5
        // counts as arrived; EndTrans is set either way.
        if (distance < 1 + m_DistanceUp)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检查方向是否正确   面部朝向和脚下的台阶朝向必须相同
    /// </summary>
    private bool CheckWrongStep()
    {
        Vector2 curStepVector;
        if (m_CurChMainStand)
        {
            curStepVector = m_StairTops[m_ChMainIndexOfTop].anchoredPosition;
        }
        else
        {
            curStepVector = m_StairBottons[m_ChMainIndexOfBotton].anchoredPosition;
        }

        // Top-facing-right and bottom-facing-left are the downward directions. If the character
        // still has exactly the x it was given when placed on this piece, that step counts as a
        // fall.
        if (m_CurChMainStand && m_ChMainFaceDirc || !m_CurChMainStand && !m_ChMainFaceDirc)
        {
            if (m_ChMainStand.anchoredPosition.x == curStepVector.x)
            {
                ChMainFall();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 检查Stairs子物体数量   决定是下台阶还是上台阶
    /// </summary>
    private StairsType CheckType(RectTransform Stairs)
    {
        StairsType type;
        switch (Stairs.childCount)
        {
            case 3:
                type = StairsType.Short;
                break;
            case 4:
                type = StairsType.Middle;
                break;
            case 5:
                type = StairsType.Long;
                break;
            default:
                type = StairsType.Null;
                break;
        }

        CalcAndDecideDistance(Stairs, type);
        return type;
    }

    /// <summary>
    /// 计算需要跳的距离类型 更新主角跳动的距离
    /// </summary>
    private void CalcAndDecideDistance(RectTransform Stairs, StairsType type)
    {
        // A Null type gives a zero step, so the character jumps in place.
        if (type == StairsType.Null)
        {
            m_CurMoveDistance = Vector2.zero;
            return;
        }
        // The first piece of each type fixes the step size, and every later piece of that type
        // reuses it whatever its own layout.
        if (m_ShortDistance != Vector2.zero && type == StairsType.Short)
        {
            m_CurMoveDistance = m_ShortDistance;
            return;
        }
        if (m_MiddleDistance != Vector2.zero && type == StairsType.Middle)
        {
            m_CurMoveDistance = m_MiddleDistance;
            return;
        }
        if (m_LongDistance != Vector2.zero && type == StairsType.Long)
        {
            m_CurMoveDistance = m_LongDistance;
            return;
        }

        RectTransform[] trans = Stairs.GetComponentsInChildren<RectTransform>();
        // The span runs from the first child to the last, with both axes made positive.
        Vector2 stairSpan = trans[Stairs.childCount].anchoredPosition - trans[1].anchoredPosition;
        stairSpan = new Vector2(Mathf.Abs(stairSpan.x), Mathf.Abs(stairSpan.y));

        if (m_ShortDistance == Vector2.zero && type == StairsType.Short)
        {
            m_ShortDistance = stairSpan;
            m_CurMoveDistance = m_ShortDistance;
        }
        else if (m_MiddleDistance == Vector2.zero && type == StairsType.Middle)
        {
            // A Middle piece's span is split in 2 and a Long piece's span in 3; for example, a
            // Long span of (90,60) gives a step of (30,20).
            m_MiddleDistance = stairSpan / 2f;
            m_CurMoveDistance = m_MiddleDistance;
        }
        else if (m_LongDistance == Vector2.zero && type == StairsType.Long)
        {
            m_LongDistance = stairSpan / 3f;
            m_CurMoveDistance = m_LongDistance;
        }
    }

    /// <summary>
    /// 主角跳到暂停点
    /// </summary>
    private void ChMainArrive()
    {
		// Disables both buttons, slides the character 200 left over 1 s, waits 0.5 s and opens the
		// second pop.
		m_BtnLeft.raycastTarget = false;
		m_BtnRight.raycastTarget = false;
		
		DOTween.Sequence().Append(m_ChMainStand.DOAnchorPosX(m_ChMainStand.anchoredPosition.x - 200f, 1f)).AppendInterval(0.5f).AppendCallback(()=>
        {
            m_Pops[1].Btn_OpenPop();
        });
    }

    /// <summary>
    /// 主角摔下楼梯
    /// </summary>
    private void ChMainFall()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        StopAllAnim();

        GetAchieve(1);

        DOTween.Sequence().AppendCallback(() =>
        {
            float xDistance = 0;
            // A character on a top piece is pushed +80 in x and one on a bottom piece -80,
            // continuing the downward step it took.
            if (m_ChMainStand.parent.GetComponent<RectTransform>().GetHashCode().Equals(m_StairTop.GetHashCode()))
            {
                xDistance = 80f;
            }
            else
            {
                xDistance = -80f;
            }
            DOTween.Sequence().Append(m_ChMainStand.DOJumpAnchorPos(new Vector2(m_ChMainStand.anchoredPosition.x + xDistance, m_ChMainStand.anchoredPosition.y), m_JumpPower, 1, 0.2f))
            .AppendCallback(() =>
            {
                m_ChMainPanicHead.color = Color.white;
                m_ChMainHead.color = Color.clear;
                // After reparenting to m_Stairs, the drop to y = -1000 is measured in that
                // container's space; Failed(1) runs once the 1 s drop ends.
                m_ChMainStand.SetParent(m_Stairs, false);
            }).AppendInterval(0.8f).Append(m_ChMainStand.DOAnchorPosY(-1000f, 1f).SetEase(Ease.Linear)).AppendCallback(() =>
                {
                    Failed(1);
                });
        });
    }

    /// <summary>
    /// 停止所有动画
    /// </summary>
    private void StopAllAnim()
    {

        // Only the most recently stored tween of each kind is killed.
        m_StairsGoDownAnim.Kill();
        m_StairGoHorizontal.Kill();
        m_ChMainJumpAnim.Kill();
    }
    #endregion
}
