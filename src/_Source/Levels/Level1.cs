/*
 * Drives the first level's scripted scene. Init starts two endlessly looping hint animations, and
 * it hides the panda figure when the saved flag L0A2 converts to true. Item callbacks react to the
 * player, and ArrivePos reacts to the character reaching path points. Clicking the gate with the
 * L1Gate item tints m_Gate white, and ArrivePos(1) checks that colour to let the character pass.
 * Otherwise point 1 plays the fall and a failure, and point 2 plays the door-opening success.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level1 : LevelBase
{
    public Image[] m_Guide1;

	public Image[] m_Guide2;

	public Image[] m_Guide3;

	public Image m_Gate;

	public Image m_PanicFace;

	public Image m_HoleMask;

	public Image m_DoorOpen;

	public Image m_Gril;

    public Image m_PandaMan;

    public RectTransform m_SurpriseTrans;

	public RectTransform m_WaterTrans;

	/// <inheritdoc />
	public override void Init(LevelName levelName)
	{
		base.Init(levelName);
        // The panda figure stays visible unless the saved global flag L0A2 reads true.
        // GetL1PandaMan is what moves it away and grants achievement 2.
        if (Extension.ToBool(GameDataManager.GetSerializeData(AppConst.GameGlobalFile, "L0A2", string.Empty)))
        {
            m_PandaMan.enabled = false;
        }
        // Hint loop one: m_Guide1[0] travels to (-305, 20) and back over 2 s. From 1 s,
        // m_Guide1[1] pops to full scale and back in 0.5 s. The callback then zeroes its scale, so
        // each restart begins with it hidden.
        DOTween.Sequence()
			.Append(m_Guide1[0].rectTransform.DOAnchorPos(new Vector2(-305, 20), 1).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
			.Insert(1, m_Guide1[1].rectTransform.DOScale(Vector3.one, 0.25f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutBack)).AppendCallback(() => { m_Guide1[1].rectTransform.localScale = Vector3.zero; })
			.SetLoops(-1, LoopType.Restart);
		// Hint loop two lasts 4 s: move to x -495 (0-1 s), fade (1-1.5 s), pause, reset at 2 s,
		// move to x -665 (2-3 s), fade and pause, reset at 4 s. m_Guide2[2] is mirrored at 0.5 s
		// and 2.5 s, during the moves, and each reset mirrors [0] and [1]. Each image is therefore
		// flipped twice per loop and restarts facing its first way. These flips also force the Y
		// scale to 1.
		DOTween.Sequence()
			.Append(m_Guide2[0].rectTransform.DOAnchorPosX(-495, 1))
			.InsertCallback(0.5f, () => { m_Guide2[2].rectTransform.localScale = new Vector2(-m_Guide2[2].rectTransform.localScale.x, 1); })
			.Append(m_Guide2[0].DOFade(0,0.5f))
			.AppendInterval(.5f)
			.AppendCallback(() =>
			{
				// Undoes the fade so the next move is visible again.
				m_Guide2[0].color = Color.white;
				m_Guide2[1].rectTransform.localScale = new Vector2(-m_Guide2[1].rectTransform.localScale.x, 1);
				m_Guide2[0].rectTransform.localScale = new Vector2(-m_Guide2[0].rectTransform.localScale.x, 1);
			})
			.Append(m_Guide2[0].rectTransform.DOAnchorPosX(-665, 1))
			.InsertCallback(2.5f, () => { m_Guide2[2].rectTransform.localScale = new Vector2(-m_Guide2[2].rectTransform.localScale.x, 1); })
			.Append(m_Guide2[0].DOFade(0,0.5f))
			.AppendInterval(.5f)
			.AppendCallback(() => {
				m_Guide2[0].color = Color.white;
				m_Guide2[1].rectTransform.localScale = new Vector2(-m_Guide2[1].rectTransform.localScale.x, 1);
				m_Guide2[0].rectTransform.localScale = new Vector2(-m_Guide2[0].rectTransform.localScale.x, 1);
			})
			.SetLoops(-1, LoopType.Restart);
	}

	/// <summary> 点击大门</summary>
	public void ClickL1Gate()
	{
		// Only a selected L1Gate item takes effect. Any click, with or without the item, still
		// resumes wheel and movement below after ArrivePos(0) halted them.
		if (m_WindowBag.IsSelect("L1Gate"))
		{
            m_WindowBag.UseItem(true);
			// A white gate is the signal ArrivePos(1) reads to let the character pass instead of
			// falling.
			m_Gate.color = Color.white;
			for (int i = 0; i < m_Guide3.Length; ++i) m_Guide3[i].enabled = false;
			m_StepNow = 3;
		}

		m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = false;
        m_CHMain.StartMove();
	}

	/// <summary> 获取大门</summary>
	public void GetL1Gate()
	{
        m_StepNow = 0;
		m_StepNow = 1;
		// Hides all three images of the first hint once the gate item is picked up.
		m_Guide1[0].enabled = m_Guide1[1].enabled = m_Guide1[2].enabled = false;
	}

    /// <summary> 获取熊猫人</summary>
    public void GetL1PandaMan()
    {
        // Slides the panda figure to (663, 314) in 1 s; InBack easing pulls back slightly before
        // moving.
        m_PandaMan.rectTransform.DOAnchorPos(new Vector2(663,314), 1).SetEase(Ease.InBack);
        GetAchieve(2);
    }

    /// <inheritdoc />
    public override void ArrivePos(int index)
	{
		if (index == 0) //路径结束
		{
			// At path end, if the gate click is already recorded in m_OperationDic, the character
			// keeps moving. Otherwise wheel and movement stop until ClickL1Gate restarts them.
			if (m_OperationDic.ContainsKey("ClickL1Gate")) return;
			m_WindowStart.m_StopWheel = true; m_WindowStart.m_StopMove = true;//先关闭
			m_CHMain.StopMove();
		}
		else if (index == 1) //路径点-阳台口
		{
			// A white gate means the L1Gate item was used, so this point is passed without
			// incident.
			if (m_Gate.color == Color.white) return;
			m_WindowStart.GameFinish();
			m_WindowStart.m_PointerTweener.Pause();
			m_WindowStart.m_StopMove = true;//再关闭
            m_CHMain.m_Shadow.enabled = false;
			// Fall timeline: 1 s wait, 1 s head shake to -35 degrees and back, 1 s wait, panic and
			// achievement 1 at 3 s, fall sound at 4 s. Then a 0.2 s drop to y -500, a 0.4 s splash
			// and a 0.5 s wait. Last comes the car sequence, whose callback reports Failed(1).
			DOTween.Sequence()
                .AppendInterval(1)
				.Append(m_CHMain.m_Face.rectTransform.DORotate(new Vector3(0, 0, -35), 0.5f).SetLoops(2, LoopType.Yoyo))
				.AppendInterval(1)
				.AppendCallback(() =>
				{
					SoundManager.Instance.PlayEffect(SoundName.effect_L1xiadao);
					m_CHMain.m_Face.enabled = false;
					m_PanicFace.enabled = true;
					m_HoleMask.enabled = true;
					m_WindowStart.m_StopWheel = true; m_CHMain.StopMove();
					m_SurpriseTrans.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutBounce);
                    GetAchieve(1);
				})
				.AppendInterval(1)
				.AppendCallback(() =>
				{
					SoundManager.Instance.PlayEffect(SoundName.effect_L1fall);
				})
				.Append(m_CHMain.m_Root.DOAnchorPosY(-500, 0.2f))
				.Append(m_WaterTrans.DOScaleY(1, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutBack))
				.AppendInterval(0.5f)
				.AppendCallback(() =>
				{
					m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () => { Failed(1); });
				});
		}
		else if (index == 2)//大门口
		{
			SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor);
			m_WindowStart.GameFinish();
			m_WindowStart.m_PointerTweener.Pause();
			m_WindowStart.m_StopWheel = true; m_WindowStart.m_StopMove = true;
			m_CHMain.StopMove();
			// Success timeline: door and m_Gril shown at 0.3 s, then the character walks off
			// toward x 1000 at 1.3 s with achievement 0. Success fires at 2.3 s, while that 3 s
			// walk is still running.
			DOTween.Sequence()
				.AppendInterval(0.3f)
				.AppendCallback(()=> { m_DoorOpen.enabled = m_Gril.enabled = true; })
				.AppendInterval(1)
				.AppendCallback(()=> { SoundManager.Instance.PlayEffect(SoundName.effect_Allthank); m_CHMain.StartMove(); m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 3);  GetAchieve(0); })
				.AppendInterval(1)
				.AppendCallback(() => { Success(); });
		}
	}
}
