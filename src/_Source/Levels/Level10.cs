/*
 * Runs the tenth level's snow scene, where arriving at path points 0, 1 and 2 triggers a cold
 * countdown, a snow avalanche and the success ending. Player actions defuse these: SetL10Cloth
 * kills the countdown stored in m_ColdToFail, and SetDogs sets m_IsUsedTapes, which makes point 1
 * skip the avalanche. Rope and board combine into a ski that raises speed. Ringing the bell brings
 * the dog team in once. StopAllAnim is the shared teardown of dog tweens and sound used by the
 * endings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level10 : LevelBase
{
	public GameObject m_Dog;

	public Image m_Gril;

    public Image m_SetSki;

	public Image m_ChMainCloth;

	public Image m_FallingSnow;

    public Image m_ChMainColdFace;

    public Image m_HuskyDogForward;

    public Image m_ChMainBecomeToSnowMan;

    public RectTransform m_ShakingSnow;

    public RectTransform m_BellTrans;

    /// <summary>
    /// Filled in Init from m_Dog's hierarchy, and both arrays include m_Dog itself first when it
    /// carries the component. The fixed indexes used below (1, 3, 6, 8 for transforms, 0-9 for
    /// images) depend on that hierarchy order.
    /// </summary>
    Image[] m_Dogs;
	RectTransform[] m_DogsTrans;
	/// <summary>
	/// Pending freeze failure started by ArrivePos(0); it is null until then.
	/// </summary>
	Sequence m_ColdToFail;
	/// <summary>
	/// Created by the first bell click; a non-null value stops later clicks from rebuilding it.
	/// </summary>
	Sequence m_DogComeOutAnim;
	Window_Bag m_bag = null;
    /// <summary>
    /// True while the bell swing plays, so clicks during the swing do not stack rotations.
    /// </summary>
    bool m_BellDown = false;
	/// <summary>
	/// Set by SetDogs; ArrivePos(1) returns early when it is true.
	/// </summary>
	bool m_IsUsedTapes;
	/// <inheritdoc />
	public override void Init(LevelName levelName)
	{
		base.Init(levelName);
		m_bag = WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag);
		m_Dogs = m_Dog.GetComponentsInChildren<Image>();
		m_DogsTrans = m_Dog.GetComponentsInChildren<RectTransform>();
        // Offset start delays keep the two dogs' bobbing and tail wagging out of step. StopAllAnim
        // kills tweens on these same four transforms.
        DogRunAnim(m_DogsTrans[1], 0.4f);
        DogRunAnim(m_DogsTrans[6]);
        DogTailAnim(m_DogsTrans[3], 0.3f);
        DogTailAnim(m_DogsTrans[8]);
    }

	/// <summary> 穿上衣服 </summary>
	public void SetL10Cloth()
	{
		// Killed without completing, so the snowman and failure callbacks never run if the clothes
		// arrive within the 5 s window.
		m_ColdToFail.Kill(false);
	}

    public void ClickBell()
    {
        SoundManager.Instance.PlayEffect(SoundName.effect_L10bell);
        if (!m_BellDown)
        {
            m_BellDown = true;
            // Four yoyo loops of 0.2 s swing the bell out and back twice, 0.8 s in total, then
            // clear the flag.
            m_BellTrans.DORotate(new Vector3(0, 0, 20), 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() => { m_BellDown = false; });
        }

        if (m_DogComeOutAnim != null)
            return;
        // Arrival: the forward-facing husky appears and moves to y -10 over 1.5 s. The character
        // then backs 150 units left of where it stood at click time. Finally the forward husky is
        // swapped for the team images 0, 2, 3, 5, 7 and 8, and the dog sound starts.
        m_DogComeOutAnim = DOTween.Sequence()
            .AppendCallback(delegate
            {
                m_HuskyDogForward.color = Color.white;
            })
            .Append(m_HuskyDogForward.GetComponent<RectTransform>().DOAnchorPosY(-10, 1.5f)).SetEase(Ease.Linear)
            .Append(m_CHMain.m_Root.DOAnchorPosX(m_CHMain.m_Root.anchoredPosition.x - 150, 1).SetEase(Ease.Linear))
            .AppendCallback(delegate
            {
                m_HuskyDogForward.color = Color.clear;
                m_Dogs[0].color = Color.white;
                m_Dogs[5].color = Color.white;
                m_Dogs[2].color = Color.white;
                m_Dogs[7].color = Color.white;
                m_Dogs[3].color = Color.white;
                m_Dogs[8].color = Color.white;
            }).OnComplete(() => { DunShout(); });
    }

    /// <summary> 获取绳子 </summary>
    public void GetL10Rope()
	{
		DOTween.Sequence()
			.AppendInterval(1)
			.AppendCallback(() =>
			{
				// The merge runs 1 s after pickup and only if the board is already held. Whichever
				// of rope or board arrives second therefore produces L10Ski; GetL10Borad mirrors
				// this.
				if (m_bag.HasItem("L10Borad"))
				{
					m_bag.DeleteItem("L10Rope");
					m_bag.DeleteItem("L10Borad");
					m_bag.GetItem("L10Ski", true);
					// Makes the ski target clickable only once the ski exists.
					m_SetSki.raycastTarget = true;
				}
			});
	}

	/// <summary> 获取木板 </summary>
	public void GetL10Borad()
	{
		DOTween.Sequence()
			.AppendInterval(1)
			.AppendCallback(() =>
			{
				if (m_bag.HasItem("L10Rope"))
				{
					m_bag.DeleteItem("L10Rope");
					m_bag.DeleteItem("L10Borad");
					m_bag.GetItem("L10Ski", true);
					m_SetSki.raycastTarget = true;
				}
			});
	}

	/// <summary> 有雪橇 </summary>
	public void SetL10Ski()
	{
		// Keeps the current direction and sets the magnitude to 1.5 times normal; a speed of -3
		// becomes -1.5 * SpeedNormal. Mathf.Sign returns 1 for 0, so a zero speed becomes
		// positive.
		m_WindowStart.m_Speed = Mathf.Sign(m_WindowStart.m_Speed) * AppConst.SpeedNormal * 1.5f;
	}

	/// <summary> 有胶带 </summary>
	public void SetDogs()
	{
		if (m_bag.IsSelect("L10Tape"))
		{
			m_StepNow = 8;
			m_IsUsedTapes = true;
			m_bag.UseItem(true);
			// Stops the dog sound started by DunShout, then swaps the dogs to their taped images 4
			// and 9.
			SoundManager.Instance.StopEffect();
			m_Dogs[3].color = Color.clear;
			m_Dogs[4].color = Color.white;
			m_Dogs[8].color = Color.clear;
			m_Dogs[9].color = Color.white;
		}
	}

	/// <inheritdoc />
	public override void ArrivePos(int index)
	{
		if (index == 0)
		{
			m_CHMain.m_Face.color = Color.clear;
			m_ChMainColdFace.color = Color.white;
			// The cold slows the character to a quarter of SpeedUp, keeping its direction.
			m_WindowStart.m_Speed = Mathf.Sign(m_WindowStart.m_Speed) * AppConst.SpeedUp * 0.25f;
			// Failure fires 5 s later unless SetL10Cloth kills this sequence first. The car
			// sequence then reports Failed(1) 1.5 s after the snowman appears.
			m_ColdToFail = DOTween.Sequence()
				.AppendInterval(5)
				.AppendCallback(() =>
				{
					GetAchieve(1);
					m_WindowStart.GameFinish();
					m_WindowStart.m_PointerTweener.Pause();
					StopAllAnim();
					m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
					m_CHMain.StopMove();
					m_ChMainBecomeToSnowMan.color = Color.white;
					SoundManager.Instance.PlayEffect(SoundName.effect_L10bingDong);
				})
				.AppendInterval(1.5f)
				.AppendCallback(() =>
				{
					m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () => { Failed(1); });
				});
		}
		else if (index == 1)
		{
			// Taped dogs, set in SetDogs, let the character pass this point.
			if (m_IsUsedTapes) return;
			m_WindowStart.GameFinish();
			m_WindowStart.m_PointerTweener.Pause();
			m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
			m_CHMain.StopMove();
			StopAllAnim();
			// Avalanche: 1.5 s shake (strength 5, vibrato 50), then the swap to falling snow,
			// which drops to y -125 over 0.5 s with accelerating InQuart easing. Next the cloth is
			// hidden and the snowman shown with achievement 2, and failure follows 1.5 s later.
			DOTween.Sequence()
                .Append(m_ShakingSnow.DOShakeAnchorPos(1.5f, 5, 50))
                .AppendCallback(() =>
                {
                    m_ShakingSnow.GetComponent<Image>().color = Color.clear;
                    m_FallingSnow.color = Color.white;
                })
                .Append(m_FallingSnow.GetComponent<RectTransform>().DOAnchorPosY(-125, 0.5f).SetEase(Ease.InQuart))
				.AppendCallback(() =>
				{
					GetAchieve(2);
					SoundManager.Instance.PlayEffect(SoundName.effect_L10fall);
					m_FallingSnow.color = Color.clear;
					m_ChMainCloth.color = Color.clear;
					m_ChMainBecomeToSnowMan.color = Color.white;
					SoundManager.Instance.PlayEffect(SoundName.effect_L10bingDong);
				})
				.AppendInterval(1.5f)
				.AppendCallback(() =>
				{
					m_WindowStart.m_Cars[0].InitPos(m_CHMain.transform.position, () => { Failed(1); });
				});
		}
		else if (index == 2)
		{
			m_WindowStart.GameFinish();
			m_WindowStart.m_PointerTweener.Pause();
			StopAllAnim();
            m_WindowStart.m_StopWheel = m_WindowStart.m_StopMove = true;
            m_CHMain.StopMove();
            // Success timeline: door sound at 0 s, m_Gril and achievement 0 at 1 s, walk-off
            // toward x 1000 at 2 s. Success fires at 3 s, while that 3 s walk still runs.
            DOTween.Sequence()
				.AppendCallback(()=> { SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor); })
                .AppendInterval(1)
				.AppendCallback(()=> {
                    SoundManager.Instance.PlayEffect(SoundName.effect_Allthank);
                    m_Gril.color = Color.white;
					GetAchieve(0);

                })
                .AppendInterval(1)
				.AppendCallback(() => {
                    m_CHMain.StartMove();
                    m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000, 3);
                })
                .AppendInterval(1)
                .AppendCallback(()=> {
                    StopAllAnim();
                    Success();
                });
        }
	}

    void DogTailAnim(RectTransform Tail ,float StartDelay = 0)
    {
        // The delay only postpones when the endless 15-degree wag starts. The wag tween targets
        // Tail, which is what lets StopAllAnim's DOKill on that transform stop it.
        DOTween.Sequence()
            .AppendInterval(StartDelay)
            .AppendCallback(delegate
            {
                Tail.DOLocalRotate(new Vector3(0, 0, 15), 0.5f).SetLoops(-1, LoopType.Yoyo);
            });
    }

    void DogRunAnim(RectTransform DogBody, float StartDelay = 0)
    {
        DOTween.Sequence()
            .AppendInterval(StartDelay)
            .AppendCallback(delegate
            {
                // Bobs 20 units above the position read when the delay ends, repeating forever.
                DogBody.DOAnchorPosY(DogBody.anchoredPosition.y + 20, 0.6f).SetLoops(-1, LoopType.Yoyo);
            });
    }

    void DunShout()
    {
        // Starts when the dog arrival sequence completes; SetDogs and StopAllAnim call StopEffect
        // afterwards.
        SoundManager.Instance.PlayEffect(SoundName.effect_L4dog, true);
    }

    void StopAllAnim()
    {
        // Kill(false) leaves each tween where it is, without jumping to its end or firing
        // completion. The dog transforms are killed by target, which catches the looping tweens
        // created by DogRunAnim and DogTailAnim.
        SoundManager.Instance.StopEffect();
        m_DogComeOutAnim.Kill(false);
        m_DogsTrans[1].DOKill(false);
        m_DogsTrans[6].DOKill(false);
        m_DogsTrans[3].DOKill(false);
        m_DogsTrans[8].DOKill(false);
    }
}
