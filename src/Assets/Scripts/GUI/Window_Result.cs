/*
 * Runs the end-of-level screen. Init builds paused, reusable DOTween sequences once: looping icon
 * animations for each failure and success variant, plus letter-by-letter text animations. Failed
 * or Success then picks a variant by index, recolours the background, activates that variant's
 * objects and restarts its two sequences. Success also advances saved progress and hides the
 * next-level button on the last level. OnClose deactivates and rewinds every variant so the next
 * result starts clean. The buttons hand control back to Window_Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class Window_Result : WindowBase
{
	public Image m_BG;
	public Image[] m_Success1;
	public Image[] m_Failed1;
	public Image[] m_Failed2;
	public Image[] m_Failed3;
	public Image[] m_SpecialAD;
	public Text m_SampleText;
	public RectTransform m_TextRoot;
	public GameObject[] m_SuccessFailedGo;
	public GameObject[] m_SuccessGo;
	public GameObject[] m_FailedGo;
	public GameObject m_NextGo;
	/// <summary>
	/// Success uses index 0 and Failed uses index 1.
	/// </summary>
	public Color[] m_BgColors = new Color[2] {
		new Color(0.96f, 0.58f, 0.44f, 1f),
		new Color(0.55f, 0.78f, 0.96f)
	};
	/// <summary>
	/// These arrays are sized from m_FailedGo and m_SuccessGo, and slot i belongs to the variant
	/// index passed to Failed or Success.
	/// </summary>
	private Sequence[] m_FailTweeners;
	private Sequence[] m_SuccessTweeners;
	private Sequence[] m_FailTxtTweeners;
	private Sequence[] m_SuccessTxtTweener;
	private int m_LevelMax;
	public override void Init(WindowName Name)
	{
		base.Init(Name);
		// Success compares levelIndex + 1 against this count to decide whether a next level
		// exists.
		m_LevelMax = System.Enum.GetValues(typeof(LevelName)).Length;
		m_FailTweeners = new Sequence[m_FailedGo.Length];
		m_FailTxtTweeners = new Sequence[m_FailedGo.Length];
		m_SuccessTweeners = new Sequence[m_SuccessGo.Length];
		m_SuccessTxtTweener = new Sequence[m_SuccessGo.Length];
		// Each sequence is paused, loops forever and has autokill off, so it plays only when
		// restarted and survives completion for reuse. Its scaled-time update freezes it whenever
		// timeScale is 0. Here, two swings last 2 s each (1 s yoyo twice), a scale pulse runs ten
		// 0.2 s halves, and two fills run once over 1.5 s and eight times at 0.25 s.
		m_FailTweeners[0] = DOTween.Sequence().Insert(0f, m_Failed1[1].rectTransform.DORotate(new Vector3(0f, 0f, 10f), 1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear)).Insert(0f, m_Failed1[2].rectTransform.DOScale(new Vector2(0.5f, 0.5f), 0.2f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.Linear)).Insert(0f, m_Failed1[3].rectTransform.DORotate(new Vector3(0f, 0f, -20f), 1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear))
			.Insert(0f, m_Failed1[4].DOFillAmount(1f, 1.5f))
			.Insert(0f, m_Failed1[5].DOFillAmount(1f, 0.25f).SetLoops(8, LoopType.Restart))
			.SetAutoKill(autoKillOnCompletion: false)
			.SetLoops(-1, LoopType.Restart)
			.SetUpdate(isIndependentUpdate: false)
			.Pause();
		// The fill grows from origin 0 while the element scales up over 0.5 s. The origin then
		// switches to 1, so the empty tween inserted at 0.5 s drains from the other side while the
		// element rises to y 270.
		m_FailTweeners[1] = DOTween.Sequence().AppendCallback(delegate
		{
			m_Failed2[2].fillOrigin = 0;
		}).Append(m_Failed2[1].rectTransform.DOScale(Vector3.one, 0.5f))
			.Insert(0f, m_Failed2[2].DOFillAmount(1f, 0.5f))
			.AppendCallback(delegate
			{
				m_Failed2[2].fillOrigin = 1;
			})
			.Append(m_Failed2[1].rectTransform.DOAnchorPosY(270f, 0.5f))
			.Insert(0.5f, m_Failed2[2].DOFillAmount(0f, 0.5f))
			.SetAutoKill(autoKillOnCompletion: false)
			.SetLoops(-1, LoopType.Restart)
			.SetUpdate(isIndependentUpdate: false)
			.Pause();
		// FastBeyond360 makes the -360 target a full turn instead of no rotation.
		m_FailTweeners[2] = DOTween.Sequence().Insert(0f, m_Failed3[1].rectTransform.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.Insert(0f, m_Failed3[2].rectTransform.DORotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
			.SetAutoKill(autoKillOnCompletion: false)
			.SetLoops(-1, LoopType.Restart)
			.SetUpdate(isIndependentUpdate: false)
			.Pause();
		m_SuccessTweeners[0] = DOTween.Sequence().Insert(0f, m_Success1[1].rectTransform.DORotate(new Vector3(0f, 0f, -10f), 0.25f).SetEase(Ease.Linear)).SetAutoKill(autoKillOnCompletion: false).SetLoops(-1, LoopType.Yoyo)
			.SetUpdate(isIndependentUpdate: false)
			.Pause();
		// The localized strings are read once here, when the letters are built.
		m_SuccessTxtTweener[0] = CreateTxtSequence(LanguageManager.Instance.GetLanguage(LanguageID.TxtSuccess1));
		m_FailTxtTweeners[0] = CreateTxtSequence(LanguageManager.Instance.GetLanguage(LanguageID.TxtFailed1));
		m_FailTxtTweeners[1] = CreateTxtSequence(LanguageManager.Instance.GetLanguage(LanguageID.TxtFailed2));
		m_FailTxtTweeners[2] = CreateTxtSequence(LanguageManager.Instance.GetLanguage(LanguageID.TxtFailed3));
		// The sample text is destroyed only after every text sequence is built, because
		// CreateTxtSequence measures it and clones it.
		Object.Destroy(m_SampleText.gameObject);
	}
	public override void OnOpen()
	{
		base.OnOpen();
		UIRoot.Instance.m_LoadingBG.raycastTarget = false;
		LevelManager.Instance.CloseLevel(LevelManager.Instance.m_LevelNow, destroyNow: false);
		WindowManager.Instance.CloseWindow(WindowName.Window_Start);
		// Restores timeScale, which Window_Setting sets to 0 during a game; otherwise the
		// scaled-time tweens would stay frozen.
		Time.timeScale = 1f;
		AdManager.Instance.ShowBannerMed();
		// The special images start hidden on each open; only ShowSpecialDonTrick and
		// ShowSpecialDonHomework enable them.
		for (int i = 0; i < m_SpecialAD.Length; i++)
		{
			m_SpecialAD[i].enabled = false;
		}
	}
	public override void OnClose()
	{
		base.OnClose();
		for (int i = 0; i < m_FailedGo.Length; i++)
		{
			m_FailedGo[i].SetActive(false);
			m_FailTweeners[i].Rewind();
			m_FailTxtTweeners[i].Rewind();
		}
		for (int j = 0; j < m_SuccessGo.Length; j++)
		{
			m_SuccessGo[j].SetActive(false);
			m_SuccessTweeners[j].Rewind();
			m_SuccessTxtTweener[j].Rewind();
		}
		AdManager.Instance.HideBannerMed();
	}
	/// <summary>
	/// Sizes a clone of m_TextRoot to the whole string, then lays out one cloned letter per
	/// character left to right at their summed widths. Each letter falls from y 500 into place. For
	/// a time of 4 and four letters, each letter takes 2.5 s, they start at 0, 1.25, 2.5 and 3.75
	/// s, and the last one lands at 6.25 s.
	/// </summary>
	private Sequence CreateTxtSequence(string txt)
	{
		Sequence sequence = DOTween.Sequence().SetAutoKill(autoKillOnCompletion: false).Pause();
		RectTransform textRoot = Object.Instantiate(m_TextRoot).GetComponent<RectTransform>();
		textRoot.SetParent(base.transform, worldPositionStays: false);
		m_SampleText.text = txt;
		textRoot.sizeDelta = new Vector2(m_SampleText.preferredWidth, m_SampleText.preferredHeight);
		float posX = 0f;
		float duration = AppConst.ResultTweenerTime / txt.Length * 2.5f;
		for (int i = 0; i < txt.Length; i++)
		{
			Text charText = Object.Instantiate(m_SampleText).GetComponent<Text>();
			charText.text = txt[i].ToString();
			charText.rectTransform.SetParent(textRoot, worldPositionStays: false);
			charText.rectTransform.sizeDelta = new Vector2(charText.preferredWidth, charText.preferredHeight);
			charText.rectTransform.anchoredPosition = new Vector2(posX, 0f);
			posX += charText.preferredWidth;
			// From() turns the anchored position set above into the end point, so the letter
			// starts at 500.
			sequence.Insert(i * duration * 0.5f, charText.rectTransform.DOAnchorPosY(500f, duration).SetEase(Ease.OutBack).From());
		}
		return sequence;
	}
	/// <summary>
	/// type indexes m_FailedGo and both fail sequence arrays; Init builds slots 0 to 2.
	/// </summary>
	public void Failed(int type)
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_failed);
		m_BG.color = m_BgColors[1];
		m_SuccessFailedGo[0].SetActive(false);
		m_SuccessFailedGo[1].SetActive(true);
		m_FailedGo[type].SetActive(true);
		m_FailTweeners[type].Restart();
		m_FailTxtTweeners[type].Restart();
	}
	public void Success(int type)
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_success);
		m_BG.color = m_BgColors[0];
		m_SuccessFailedGo[0].SetActive(true);
		m_SuccessFailedGo[1].SetActive(false);
		m_SuccessGo[type].SetActive(true);
		m_SuccessTweeners[type].Restart();
		m_SuccessTxtTweener[type].Restart();
		// Progress only moves when the won level is at or beyond the stored value: with 3 stored,
		// winning level 3 saves 4, while winning level 1 leaves 3. The value saved is stored + 1,
		// not levelIndex + 1.
		int levelReached = GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, string.Empty).ToInt();
		int levelIndex = (int)LevelManager.Instance.m_LevelNow.m_LevelName;
		if (levelIndex >= levelReached)
		{
			GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, (levelReached + 1).ToString());
		}
		// With ten levels, winning index 9 hides Next, so Btn_Next never requests index 10.
		if (levelIndex + 1 >= m_LevelMax)
		{
			m_NextGo.SetActive(false);
		}
		else
		{
			m_NextGo.SetActive(true);
		}
	}
	public void ShowSpecialDonTrick()
	{
		// Showing a special image also hides the medium banner.
		if (!AppConst.HideSpecialBanner)
		{
			m_SpecialAD[0].enabled = true;
			AdManager.Instance.HideBannerMed();
		}
	}
	public void ShowSpecialDonHomework()
	{
		if (!AppConst.HideSpecialBanner)
		{
			m_SpecialAD[1].enabled = true;
			AdManager.Instance.HideBannerMed();
		}
	}
	public void Btn_Next()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		// Opens the following level index; this is reachable only while m_NextGo is shown.
		WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start).OpenLevel((int)LevelManager.Instance.m_LevelNow.m_LevelName + 1);
		OnClose();
	}
	public void Btn_GetHint()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		AdManager.Instance.HideBannerMed();
		WindowManager.Instance.OpenWindow<Window_Hint>(WindowName.Window_Hint);
	}
	public void Btn_Restart()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start).OpenLevel((int)LevelManager.Instance.m_LevelNow.m_LevelName);
		OnClose();
	}
	public void Btn_Back()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		// Unlike OnOpen's close, this one destroys the level immediately, because no level is
		// reopened.
		LevelManager.Instance.CloseLevel(LevelManager.Instance.m_LevelNow, destroyNow: true);
		WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start);
		OnClose();
	}
	public void Btn_Share()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		MyUtility.Share(string.Empty, string.Empty);
	}
	public void Btn_GoToDonTrick()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		Application.OpenURL(AppConst.TrickUrl);
	}
	public void Btn_GoToDonHomework()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		Application.OpenURL(AppConst.DontHomework);
	}
}
