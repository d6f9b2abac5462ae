/*
 * Turns clicks on UI graphics into game actions. OperationBase sends an "Operation" message to the
 * current level with the operation name and parameters joined by an underscore. OperationGetSet
 * handles a click: when a required bag item is named it must be selected, and an active drag is
 * ended; it then shows or hides graphics, switches raycasting, adds and removes bag items,
 * optionally sets the level step, and finally executes the operation with a shake and a click
 * sound. A pointer exit during a bag drag, when the first touch has just ended, counts as a drop
 * and is treated as a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//OperationBase组件需要Image组件或者Text组件
[RequireComponent(typeof(MaskableGraphic))]
public class OperationBase : MonoBehaviour
{
    //进行的操作和参数
    public string m_OperationName;
    public string m_Parameters;

    public virtual void Init()
    {
    }

    protected virtual void Execute()
    {
        // For example, name "Open" with parameters "Door" sends "Open_Door"; DontRequireReceiver
        // avoids an error when the level has no Operation method.
        LevelManager.Instance.m_LevelNow.SendMessage("Operation", m_OperationName + "_" + m_Parameters, SendMessageOptions.DontRequireReceiver);
    }
}
public class OperationGetSet : OperationBase, IPointerClickHandler, IPointerExitHandler
{
    //需要设置的值
    public int m_SetpNow = -1;
    //选中的道具,为空代表无需选择道具
    public string m_SelectItemName;
    //需要获得的道具集合
    public string[] m_GetItemNames;
    //需要删除的道具集合
    public string[] m_DeleteItemNames;
    //需要隐藏的组件
    public MaskableGraphic[] m_InVisiable;
    //需要显示的组件
    public MaskableGraphic[] m_Visiable;
    //需要启用射线的组件
    public MaskableGraphic[] m_Raycast;
    //需要失效射线的组件
    public MaskableGraphic[] m_InRaycast;

    public void OnPointerClick(PointerEventData eventData)
    {
        //Operation大多是在bag里面的,先取出bag
        var bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
        //()是否需要检测选择道具,如果存在选中道具,那么只有选中道具才可以激发,没选中是无法激发的
        if (!string.IsNullOrEmpty(m_SelectItemName))
        {
            //这个选中道具没被选中,则无法使用
            if (!bag.IsSelect(m_SelectItemName))
            {
                return;
            }
            // Ending the drag here consumes the dragged item before any effects below are applied.
            if (bag.m_IsDragItemNow)
            {
                bag.DragEnd();
            }
        }
        //()改变元素显示情况
        for (int i = 0; i < m_InVisiable.Length; i++)
        {
            // Hidden graphics stay active and are only made transparent; raycasting is controlled
            // separately by the two arrays below.
            m_InVisiable[i].color = Color.clear;
        }
        for (int i = 0; i < m_Visiable.Length; i++)
        {
            m_Visiable[i].color = Color.white;
        }
        for (int i = 0; i < m_Raycast.Length; i++)
        {
            m_Raycast[i].raycastTarget = true;
        }
        for (int i = 0; i < m_InRaycast.Length; i++)
        {
            m_InRaycast[i].raycastTarget = false;
        }
        //()获得/删除道具
        for (int i = 0; i < m_GetItemNames.Length; i++)
        {
            bag.GetItem(m_GetItemNames[i], true);
        }
        for (int i = 0; i < m_DeleteItemNames.Length; i++)
        {
            bag.DeleteItem(m_DeleteItemNames[i]);
        }
        //()是否需要设置当前第几回合
        if (m_SetpNow != -1)
        {
            LevelManager.Instance.m_LevelNow.m_StepNow = m_SetpNow;
        }
        //()进行该组件的操作([挂载组件的]Level-OP_Yours,如果对应组件不存在则不生效)
        Execute();
        //Shake
        MyUtility.Shake(0);
        //点击音效
        SoundManager.Instance.PlayEffect(SoundName.effect_gameclick);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).m_IsDragItemNow)
        {
            return;
        }
        // Touch only: with a mouse touchCount is 0, so nothing happens here.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                OnPointerClick(eventData);
            }
        }
    }
}
