/*
 * Runs this level's scripted reactions, with image swaps and sounds after short DOTween delays.
 * Several handlers halt the character and set the start window's stop flags. The meat handler and
 * arrival at position 0 both fade the loading backdrop to black and back while it blocks clicks,
 * then act at the black midpoint.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level25 : LevelBase
{
    public Image m_UncleGood, m_PanicFace, m_UnclePanic, m_PandaHeadBack, m_PandaHeadTurn;
    public Image[] m_Mans;
    public Image m_Finish;
    public RectTransform m_FireTrans;

    public void ClickPandaEvent()
    {
        GetAchieve(1);
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
        {
            m_PandaHeadBack.color = Color.clear;
            m_PandaHeadTurn.color = Color.white;
            SoundManager.Instance.PlayEffect(SoundName.effect_L25good, 1);
        });
    }

    public void UncleClickEvent()
    {
        // Stops walking and wheel input during the reaction. Only the final callback, 3.3 s later,
        // releases them.
        m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
        m_CHMain.StopMove();
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
        {
            m_UncleGood.color = Color.white;
            m_UnclePanic.color = Color.clear;
            SoundManager.Instance.PlayEffect(SoundName.effect_L25good, 1);
        }).AppendInterval(3).AppendCallback(() => 
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = false;
            m_CHMain.StartMove();
        });
    }

    public void SetL25Meat()
    {
        m_FireTrans.DOShakeScale(1, 0.05f, 10, 90, true).SetLoops(-1, LoopType.Restart);
        UIRoot.Instance.m_LoadingBG.raycastTarget = true;
        GetAchieve(2);
        // A two-loop yoyo runs 2 s to black and 2 s back. The callback at 2 s reveals the four
        // figures while the screen is fully black. Clicks stay blocked until the full 4 s finish.
        DOTween.Sequence().Append(UIRoot.Instance.m_LoadingBG.DOColor(Color.black, 2).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            UIRoot.Instance.m_LoadingBG.raycastTarget = false;
        })).InsertCallback(2, () =>
        {
            m_Mans[3].enabled = m_Mans[2].enabled = m_Mans[1].enabled = m_Mans[0].enabled = true;
        });
    }

    public void Finish()
    {
        GetAchieve(0);
        Success(0, () =>
        {
            WindowManager.Instance.GetWindow<Window_Result>(WindowName.Window_Result).m_SpecialAD[0].enabled = true;
        });
    }

    public override void ArrivePos(int index)
    {
        if (index == 0)
        {
            m_WindowStart.m_StopMove = m_WindowStart.m_StopWheel = true;
            m_CHMain.StopMove();
            // Without the meat item the character simply stays stopped here. Nothing in this
            // method restarts it.
            if (m_WindowBag.HasItem("L25Meat"))
            {
                m_WindowStart.GameFinish();
                UIRoot.Instance.m_LoadingBG.raycastTarget = true;
                DOTween.Sequence().Append(UIRoot.Instance.m_LoadingBG.DOColor(Color.black, 2).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    UIRoot.Instance.m_LoadingBG.raycastTarget = false;
                })).InsertCallback(2, () =>
                {
                    // Opens at the 2 s black point, so the popup appears as the fade clears.
                    LevelManager.Instance.OpenPop(m_Pops[0]);
                });
            }
        }
    }
}
