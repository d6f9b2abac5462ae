/*
 * Drives a level's scripted events: a stop where food is moved from a store onto a car, a car
 * brought in by App2, and a left/right route choice on a branching map. Init builds a GlobalMap,
 * which is a complete binary tree of junctions. It also prepares paused, reusable DOTween loops
 * for the map marker blink, the car lights and the wheels. ArrivePos reacts to stops reached along
 * the walk, and GetInWay checks whether App2 was used before opening the route chooser. Each
 * SelectedLeft or SelectedRight call then moves one level down the tree until the destination or a
 * dead end is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class Level19 : LevelBase
{
    #region node definitions
    /// <summary>
    /// One junction of the route tree. m_Index is its breadth-first number, which also indexes
    /// m_PointsOnMap, and two null children mark a dead end.
    /// </summary>
    public class ForkRoad
    {
        public int m_Index;
        public ForkRoad m_ChildRight;
        public ForkRoad m_ChildLeft;
        public ForkRoad(int index, ForkRoad childRight, ForkRoad childLeft)
        {
            m_Index = index;
            m_ChildRight = childRight;
            m_ChildLeft = childLeft;
        }
    }
    /// <summary>
    /// Owns the route tree and the single ChMainPosi cursor that walks it from the root;
    /// m_RightNode is the index counted as the destination.
    /// </summary>
    public class GlobalMap
    {
        public ChMainPosi m_ChMainPosi;
        private ForkRoad m_HeadRoad;
        private int m_RightNode;
        /// <summary>
        /// Builds a complete binary tree breadth-first, numbering nodes in creation order, so node
        /// i's left child is 2i+1 and its right child is 2i+2. With nodeNum 15 the loop dequeues
        /// nodes 0 to 6 and stops once index 14 is assigned, which leaves nodes 7 to 14 as leaves.
        /// </summary>
        public GlobalMap(int nodeNum, int RightNode)
        {
            int _index = 0;
            m_RightNode = RightNode;
            Queue<ForkRoad> _queue = new Queue<ForkRoad>();
            ForkRoad _head = new ForkRoad(_index, null, null);
            m_HeadRoad = _head;
            m_ChMainPosi = new ChMainPosi(_head);
            _queue.Enqueue(_head);
            while (_index != nodeNum - 1)
            {
                ForkRoad node = _queue.Dequeue();
                if (node.m_ChildLeft == null)
                {
                    _index++;
                    node.m_ChildLeft = new ForkRoad(_index, null, null);
                    _queue.Enqueue(node.m_ChildLeft);
                }
                if (node.m_ChildRight == null)
                {
                    _index++;
                    node.m_ChildRight = new ForkRoad(_index, null, null);
                    _queue.Enqueue(node.m_ChildRight);
                }
            }

        }
        /// <summary>
        /// True only when the cursor's current index equals m_RightNode; the route taken to reach
        /// it is not checked.
        /// </summary>
        public bool IsChMainArriveRightPosi()
        {
            if (m_ChMainPosi.m_Posi.m_Index.Equals(m_RightNode))
            {
                return true;
            }
            return false;
        }
    }
    public class ChMainPosi
    {
        public ForkRoad m_Posi;
        public ChMainPosi(ForkRoad StartNode)
        {
            m_Posi = StartNode;           
        }
        /// <summary>
        /// Moves to the right child when Selection is true and to the left child when it is false;
        /// at a leaf the cursor stays put. The current node is returned either way, so the result
        /// does not show whether a move happened.
        /// </summary>
        public ForkRoad GoSelectedWay(bool Selection)
        {
            if (Selection && m_Posi.m_ChildRight != null)
            {
                m_Posi = m_Posi.m_ChildRight;
                return m_Posi;
            }
            else if (!Selection && m_Posi.m_ChildLeft != null)
            {
                m_Posi = m_Posi.m_ChildLeft;
                return m_Posi;
            }
            return m_Posi;
        }
    }
    #endregion
    public Image m_Girl, m_WayLost, m_CarGate, m_GetInWay, m_ClickDoor, m_FaceDoubte;
    public Image m_TargetArrow, m_OldMotherTrans, m_SelectionArrowL, m_SelectionArrowR;
    public Image m_ChMainPointOnMap, m_ChMainStandOuRua, m_TakeoutFoodOnCar, m_TakeoutFoodInHand,m_TakeoutFoodInStore;
    public RectTransform m_Car, m_RightDoor;
    public RectTransform[] m_WheelTrans, m_WheelEffect, m_PointsOnMap;
    public Image[] m_Lights;
    /// <summary>
    /// Set true only after the first stop's food sequence finishes, not when the stop is reached.
    /// </summary>
    public bool m_IsArriveThreeNoStore;
    GlobalMap m_Map;
    private Tweener m_TargetArrowAnim;
    /// <summary>
    /// Reusable sequences. Lights and wheels are built paused in Init and restarted by CarCome, and
    /// the marker blink is restarted by App1.
    /// </summary>
    private Sequence m_MoveTweener, m_LightTweener,m_ChMainPointAnim;
    /// <summary>
    /// Kills the infinite loops, which never end on their own, and closes any open pops.
    /// </summary>
    private void OnDisable()
    {
        StopAllAnim();
        LevelManager.Instance.CloseAllPop();
    }
    public override void Init(LevelName levelName)
    {
        base.Init(levelName);
        ChMainOnMapShining();
        m_WindowBag.GetItem("L19Mobile", false);
        // 15 nodes with destination 13, which is reached from the root by right, right, left
        // (0→2→6→13).
        m_Map = new GlobalMap(15,13);
        CarLightAnim();
        CarMoveAnim();
    }
    /// <summary>
    /// Stops and rewinds the marker blink that App1 started, then closes the pop.
    /// </summary>
    public void Pop19Mask()
    {
        m_ChMainPointAnim.Rewind(true);
        LevelManager.Instance.ClosePopNow();
    }
    public void App1()
    {
        m_Pops[0].Btn_OpenPop();
        // Restart works repeatedly because the blink sequence is built with SetAutoKill(false).
        m_ChMainPointAnim.Restart(true);
    }   
    public void App2()
    {
        // The callback runs while the car is parked and hides the old mother image before the car
        // drives off.
        CarCome(m_OldMotherTrans.rectTransform.position, () => {
            m_OldMotherTrans.color = Color.clear;
        });
    }
    public void GetInWay()
    {
        SoundManager.Instance.StopEffect();
        // A recorded "App2" operation is the condition for going on: direction changes are allowed
        // and the route chooser (pop 1) opens.
        if (m_OperationDic.ContainsKey("App2"))
        {
            m_WindowStart.m_ChangeDirectionAble = true;
            m_Pops[1].Btn_OpenPop();
        }
        else
        {
            // Without App2 the level ends. Achievement 1 is granted and movement stops; after 0.5
            // s the standing pose replaces the body, and Failed(0) runs 1 s later.
            GetAchieve(1);
            m_WindowStart.GameFinish();
            m_WindowStart.m_PointerTweener.Pause();
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
            {
                m_CHMain.m_Body.color = Color.clear;
                m_FaceDoubte.color = Color.clear;
                m_ChMainStandOuRua.color = Color.white;
                SoundManager.Instance.PlayEffect(SoundName.effect_L19tu);
            }).AppendInterval(1f).AppendCallback(() =>{Failed(0);});
         
        }
    }
    /// <summary>
    /// Route chooser buttons: true picks the right child and false the left.
    /// </summary>
    public void SelectedRight()
    {
        MoveAction(true);
    }
    public void SelectedLeft()
    {
        MoveAction(false);
    }
    void SetL19Door()
    {
        m_WindowStart.GameFinish();
        m_WindowStart.m_PointerTweener.Pause();
        GetAchieve(0);
        DOTween.Sequence()
            .AppendInterval(0.3f)
            .Append(m_RightDoor.DOAnchorPosX(186, 1).SetEase(Ease.Linear))
            .AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                m_TakeoutFoodInHand.color = Color.clear;               
                m_Girl.color = Color.white;
            }).AppendInterval(1.5f)
            .AppendCallback(() => { Success(0); });
    }
    /// <summary>
    /// Handles the walk's stop points by index. Each handled branch halts movement and the wheel,
    /// and any other index is ignored.
    /// </summary>
    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            // After the sound and a 1.5 s wait, the food moves from the store to the car and the
            // doubtful face replaces the normal one. The food then rises to y 20 before movement
            // resumes with the target arrow bouncing.
            DOTween.Sequence().AppendCallback(() =>
            {
                SoundManager.Instance.PlayEffect(SoundName.effect_L19fly);
            }).AppendInterval(1.5f).AppendCallback(() =>
            {
                m_TakeoutFoodInStore.color = Color.clear;
                m_TakeoutFoodOnCar.color = Color.white;             
                m_CarGate.color = Color.clear;
                m_CHMain.m_Face.color = Color.clear;
                m_FaceDoubte.color = Color.white;
            })
            .Append(m_TakeoutFoodOnCar.GetComponent<RectTransform>().DOAnchorPosY(20, 0.8f).SetEase(Ease.Linear))
            .OnComplete(()
            => {
                m_CarGate.color = Color.white;
                m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
                m_TargetArrow.color = Color.white;
                TargetArrowMove(m_TargetArrow.GetComponent<RectTransform>());
                m_CHMain.StartMove();
                m_IsArriveThreeNoStore = true;
            });
        }
        else if (index == 1)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            // Lets clicks reach m_GetInWay at this stop.
            m_GetInWay.raycastTarget = true;
        }
        else if (index == 2)
        {
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
        }
    }
    private void UpdatePosiOnMap()
    {
        // The marker takes the position of the point whose slot matches the node index, so
        // m_PointsOnMap needs at least 15 entries.
        m_ChMainPointOnMap.GetComponent<RectTransform>().anchoredPosition = m_PointsOnMap[m_Map.m_ChMainPosi.m_Posi.m_Index].anchoredPosition;
    }
    /// <summary>
    /// Example: from the root, Right then Right lands on node 6, which has children, so pop 1
    /// reopens. A following Left reaches 13 and opens pop 2, while Right reaches leaf 14 and fails.
    /// </summary>
    private void MoveAction(bool selection)
    {
        m_Map.m_ChMainPosi.GoSelectedWay(selection);
        UpdatePosiOnMap();
        if (m_Map.IsChMainArriveRightPosi())
        {
            // At the destination the door becomes clickable and m_StepNow moves to 2.
            m_ClickDoor.raycastTarget = true;
            m_WindowStart.m_ChangeDirectionAble = true;
            m_Pops[2].Btn_OpenPop();
            m_StepNow = 2;
        }
        else
        {
            m_WindowStart.m_ChangeDirectionAble = true;
            m_Pops[1].Btn_OpenPop();
            // No children means a dead end; in a complete tree this is any leaf other than
            // m_RightNode.
            if (m_Map.m_ChMainPosi.m_Posi.m_ChildLeft == null && m_Map.m_ChMainPosi.m_Posi.m_ChildRight == null)
            {
                m_SelectionArrowL.color = Color.clear;
                m_SelectionArrowR.color = Color.clear;
                m_WayLost.color = Color.white;
                m_WayLost.raycastTarget = true;
                m_WindowStart.GameFinish();
                m_WindowStart.m_PointerTweener.Pause();
                // Dead ends grant achievement 2 and fail after 1 s.
                GetAchieve(2);
                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                    Failed(0);
                });
            }
        }
    }
    private void TargetArrowMove(RectTransform Trans)
    {
        // Bounces the arrow to y 200 and back in 0.8 s legs forever; the tween is stored so
        // StopAllAnim can kill it.
        m_TargetArrowAnim = Trans.DOAnchorPosY(200, 0.8f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }
    private void ChMainOnMapShining()
    {
        // Blink loop: hidden for 0.5 s, then shown for 0.5 s, repeating.
        m_ChMainPointAnim = DOTween.Sequence()
            .AppendCallback(() => { 
            m_ChMainPointOnMap.color = Color.clear;
        }).AppendInterval(0.5f).AppendCallback(()=> {
            m_ChMainPointOnMap.color = Color.white;
        }).AppendInterval(0.5f).SetLoops(-1,LoopType.Restart).SetAutoKill(false);
        // Rewound at once so the marker stays idle until App1 restarts it.
        m_ChMainPointAnim.Rewind(true);
    }
    private void StopAllAnim() 
    {
        m_TargetArrowAnim.Kill();
        m_LightTweener.Kill();
        m_MoveTweener.Kill();
        m_ChMainPointAnim.Kill();
    }
    private void CarLightAnim()
    {
       // Swaps the two lights every 0.15 s, a 0.3 s cycle. It is built paused and never
       // auto-killed so CarCome can restart it.
       m_LightTweener = DOTween.Sequence()
            .AppendCallback(() =>m_Lights[0].color = Color.clear)           
            .AppendCallback(() =>m_Lights[1].color = Color.white)
            .AppendInterval(0.15f)
            .AppendCallback(() => m_Lights[0].color = Color.white)         
            .AppendCallback(() => m_Lights[1].color = Color.clear).AppendInterval(0.15f)
            .SetLoops(-1).SetAutoKill(false).Pause();
    }
    private void CarMoveAnim()
    {
        // Each 0.25 s loop spins both wheels one full turn and grows both wheel effects from 0.95
        // scale back to their set scale. FastBeyond360 makes the 360° target an actual turn rather
        // than no change.
        m_MoveTweener =
       DOTween.Sequence()
            .Insert(0, m_WheelTrans[0].DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
            .Insert(0, m_WheelTrans[1].DORotate(new Vector3(0, 0, 360), 0.25f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
            .Insert(0, m_WheelEffect[0].DOScale(new Vector2(0.95f, 0.95f), 0.25f).From())
            .Insert(0, m_WheelEffect[1].DOScale(new Vector2(0.95f,0.95f), 0.25f).From())
            .SetLoops(-1).SetAutoKill(false)
            .Pause();
    }
    /// <summary>
    /// Drives the car in, parks it, runs leaveCallback, then drives it away and hides it. It stops
    /// 300 units left of pos.x and leaves to 1800 left of it, taking 2 s per leg. The wheels pause
    /// while parked, and the looping whistle stops only once the car is hidden.
    /// </summary>
    public void CarCome(Vector2 pos,Action leaveCallback = null)
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_whistle,true);
        m_LightTweener.Restart(true);
        m_MoveTweener.Restart(true);
        DOTween.Sequence()
            .Append(m_Car.DOAnchorPosX(pos.x - 300, 2))
            .AppendCallback(() => { m_MoveTweener.Pause(); })
            .AppendInterval(0.5f)
            .AppendCallback(() => { if (leaveCallback != null) leaveCallback(); })
            .AppendInterval(0.5f)
            .AppendCallback(() => { m_MoveTweener.Restart(true); })
            .Append(m_Car.DOAnchorPosX(pos.x - 1800, 2))
            .AppendInterval(0.5f)
            .AppendCallback(() => {
                m_Car.gameObject.SetActive(false);
                SoundManager.Instance.StopEffect();
            });
    }
}
