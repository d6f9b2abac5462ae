/*
 * Drives the puzzle flow of one level: UI event handlers and arrival checkpoints move m_StepNow
 * forward and play DOTween sequences, and each one ends in either a failure or a success. Feeding
 * the earthworm to the mole spawns a shower of gold and corn and sets m_IsSaiManTurnHead, which is
 * the only state that makes taking the banana safe. Taking the banana enables the inputer's
 * raycast; clicking the inputer then rotates the mount and electrifies the screen. After that,
 * screen clicks swap which guards are visible, and ArrivePos uses that to decide whether the
 * walker is caught at checkpoints 1 and 3.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level23 : LevelBase
{
	public GameObject m_Corn;

	public GameObject[] m_Gold;

	public Image m_Banana;

	public Image m_MoneyBg;

	public Image m_BetchBg;

	public Image ScreenMask;

	public Image m_PanicFace;

	public Image m_InputerBad;

	public Image m_BananaOnStore;

	public Image m_InputerEventRayCast;

	public RectTransform m_MountTai;

	public RectTransform m_Surprise;

	public RectTransform m_SpownPoint;

	public RectTransform m_CornAndGoldOutPosi;

	public Image[] m_Hole;

	public Image[] m_Staffs;

	public Image[] m_SaiMans;

	public Image[] m_Gangsters;

	public Image[] m_BeChMainBites;

	public RectTransform[] m_Mole;

	/// <summary>
	/// Starts true, so the first accepted screen click switches to the betch background (step 5)
	/// and the next one switches back to the money background (step 4).
	/// </summary>
	private bool m_ScreenBgType = true;

	/// <summary>
	/// Filled by StartTurnGold; index 0 holds the spawn point's own RectTransform, not a spawned
	/// item.
	/// </summary>
	private RectTransform[] m_GoldsAndCorns;

	private bool m_IsElectriced;

	private bool m_IsSaiManTurnHead;

	/// <summary>
	/// Stops the money effect, which StartTurnGold plays on loop, so it does not keep playing after
	/// the level object is disabled.
	/// </summary>
	private void OnDisable()
	{
		SoundManager.Instance.StopEffect();
	}

	public override void Init(LevelName levelName)
	{
		base.Init(levelName);
	}

	public void ClickMoleEvent()
	{
		// The chained assignment sets both flags true; the walker is frozen before either branch
		// runs.
		this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
		this.m_CHMain.StopMove();
		if (this.m_WindowBag.IsSelect("L23Earthworm"))
		{
			this.m_StepNow = 1;
			this.m_WindowBag.UseItem(true);
			// The mole rises, a second mole appears, the gold starts, and after 1 s more the guard
			// turns its head, which opens the banana step.
			DOTween.Sequence().AppendCallback(delegate()
			{
				this.m_Hole[0].color = Color.white;
			}).Append(this.m_Mole[0].DOAnchorPosY(-130f, 0.8f, false).SetEase(Ease.Linear)).AppendInterval(0.3f).AppendCallback(delegate()
			{
				this.m_Hole[1].color = Color.white;
			}).Append(this.m_Mole[1].DOAnchorPosY(0f, 0.8f, false).SetEase(Ease.Linear)).AppendInterval(0.3f).AppendCallback(delegate()
			{
				this.m_Mole[1].GetComponent<Image>().color = Color.clear;
			}).AppendCallback(delegate()
			{
				this.GetAchieve(1);
				this.StartTurnGold();
				// Stops the looping money sound 3 s after the gold starts, while the items are
				// still flying.
				DOTween.Sequence().AppendInterval(3f).AppendCallback(delegate()
				{
					SoundManager.Instance.StopEffect();
				});
			}).AppendInterval(1f).AppendCallback(delegate()
			{
				this.m_SaiMans[0].color = Color.clear;
				this.m_SaiMans[1].color = Color.white;
				this.m_IsSaiManTurnHead = true;
			});
			return;
		}
		// Captured for the callbacks below: it is hidden during the bite and shown again by the
		// car's second callback.
		Image MoleImg = this.m_Mole[0].GetComponent<Image>();
		this.m_WindowStart.GameFinish();
		this.m_WindowStart.m_PointerTweener.Pause<Sequence>();
		this.StopAllAnim();
		DOTween.Sequence().AppendCallback(delegate()
		{
			MoleImg.color = Color.clear;
			this.m_CHMain.m_Face.color = Color.clear;
			this.m_CHMain.m_Body.color = Color.clear;
			this.m_BeChMainBites[0].color = Color.white;
			this.m_BeChMainBites[1].color = Color.white;
		}).Append(this.m_BeChMainBites[1].GetComponent<RectTransform>().DOAnchorPos(new Vector2(-76.4f, 8.6f), 0.5f, false).SetEase(Ease.Linear)).Append(this.m_BeChMainBites[0].GetComponentInParent<RectTransform>().DOShakeAnchorPos(0.3f, 5f, 30, 90f, false, true).SetEase(Ease.Linear)).OnComplete(delegate()
		{
			// The first callback ends the level as failure 1; the second hides the bite images and
			// shows the mole again.
			this.m_WindowStart.m_Cars[0].InitPos(this.m_CHMain.transform.position, delegate
			{
				this.Failed(1, null);
			}, delegate
			{
				this.m_BeChMainBites[0].color = Color.clear;
				this.m_BeChMainBites[1].color = Color.clear;
				MoleImg.color = Color.white;
			});
		});
	}

	public void GetL23Banana()
	{
		// Only true once the earthworm sequence has run, so the banana can be taken safely only
		// after the guard has turned away.
		if (this.m_IsSaiManTurnHead)
		{
			this.m_StepNow = 2;
			this.m_WindowBag.GetItem("L23Banana", true);
			this.m_BananaOnStore.color = Color.clear;
			// Makes the inputer clickable, which is the only way ClickInputerEvent becomes
			// reachable through this step.
			this.m_InputerEventRayCast.raycastTarget = true;
			return;
		}
		this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
		this.m_CHMain.StopMove();
		this.m_WindowStart.GameFinish();
		this.m_WindowStart.m_PointerTweener.Pause<Sequence>();
		this.StopAllAnim();
		SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2, 1f);
		DOTween.Sequence().Append(this.m_Surprise.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack)).Append(this.m_SaiMans[0].GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 5f, 30, 90f, false, true)).AppendCallback(delegate()
		{
			this.m_CHMain.m_Face.color = Color.clear;
			this.m_PanicFace.color = Color.white;
		}).AppendCallback(delegate()
		{
			this.m_WindowStart.m_Cars[1].InitPos(this.m_CHMain.transform.position, delegate
			{
				this.Failed(2, null);
			}, null);
		});
	}

	public void ClickInputerEvent()
	{
		// Insert uses absolute times, so the monkey sound plays at 1.2 s and the power-on at 2.5
		// s, both during the 4 s rotation that starts at 0 s.
		DOTween.Sequence().InsertCallback(1.2f, delegate()
		{
			SoundManager.Instance.PlayEffect(SoundName.effect_L23monkey, 1f);
		}).Insert(0f, this.m_MountTai.DORotate(new Vector3(0f, 0f, 190f), 4f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic)).InsertCallback(2.5f, delegate()
		{
			SoundManager.Instance.PlayEffect(SoundName.effect_L23poweron, 1f);
			this.m_Banana.color = Color.clear;
			this.m_MountTai.GetChild(1).GetComponent<Image>().color = Color.white;
			this.m_InputerBad.color = Color.clear;
			this.m_IsElectriced = true;
			this.ScreenMask.color = new Color(0.42745098f, 0.6901961f, 1f, 1f);
		});
	}

	public void ScreenClickEvent()
	{
		// Screen clicks are ignored until the operation dictionary holds a ClickInputerEvent key.
		if (!this.m_OperationDic.ContainsKey("ClickInputerEvent"))
		{
			return;
		}
		this.m_ScreenBgType = !this.m_ScreenBgType;
		// The two states are mirror images: on the money background Staffs[0] is clear and
		// Gangsters[0] is shown, and on the betch background it is the other way round.
		if (this.m_ScreenBgType)
		{
			this.m_StepNow = 4;
			this.m_MoneyBg.transform.SetAsLastSibling();
			this.m_Staffs[0].color = Color.white;
			this.m_Staffs[1].color = Color.clear;
			this.m_Gangsters[0].color = Color.clear;
			this.m_Gangsters[1].color = Color.white;
			return;
		}
		this.m_StepNow = 5;
		this.m_BetchBg.transform.SetAsLastSibling();
		this.m_Staffs[0].color = Color.clear;
		this.m_Staffs[1].color = Color.white;
		this.m_Gangsters[0].color = Color.white;
		this.m_Gangsters[1].color = Color.clear;
	}

	public void ClickDoorEvent()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_Alldoor, 1f);
		this.GetAchieve(0);
		this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
		this.m_CHMain.StopMove();
		this.m_WindowStart.GameFinish();
		this.m_WindowStart.m_PointerTweener.Pause<Sequence>();
		// Kills the item tweens so the gold does not keep falling behind the ending.
		this.StopAllAnim();
		DOTween.Sequence().AppendInterval(0.5f).AppendCallback(delegate()
		{
			SoundManager.Instance.PlayEffect(SoundName.effect_Allthank, 1f);
		}).AppendInterval(0.8f).AppendCallback(delegate()
		{
			this.m_CHMain.m_Root.localScale = Vector3.one;
			this.m_CHMain.StartMove();
			// Walks the character right to x = 1000 over 2 s; the level is won only once that
			// tween completes.
			this.m_CHMain.GetComponent<RectTransform>().DOAnchorPosX(1000f, 2f, false).OnComplete(delegate
			{
				this.Success(0, null);
			});
		});
	}

	/// <summary>
	/// Each index is a stopping point. At indices 1 and 3 the walker is caught if the guard it
	/// meets is still visible; if that image is clear, the walker stops nowhere and keeps moving.
	/// </summary>
	public override void ArrivePos(int index)
	{
		if (index == 0)
		{
			this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
			this.m_CHMain.StopMove();
			return;
		}
		if (index == 1)
		{
			// Passing here needs Gangsters[0] to be clear, which happens on the betch background
			// (m_ScreenBgType false).
			if (!this.m_Gangsters[0].color.Equals(Color.clear))
			{
				this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
				this.m_CHMain.StopMove();
				SoundManager.Instance.PlayEffect(SoundName.effect_Allguard2, 1f);
				this.GetAchieve(2);
				this.m_WindowStart.GameFinish();
				this.m_WindowStart.m_PointerTweener.Pause<Sequence>();
				this.StopAllAnim();
				DOTween.Sequence().AppendCallback(delegate()
				{
					this.m_Gangsters[0].color = Color.clear;
					this.m_Gangsters[2].color = Color.white;
					this.m_CHMain.m_Face.color = Color.clear;
					this.m_PanicFace.color = Color.white;
				}).AppendInterval(0.5f).AppendCallback(delegate()
				{
					this.Failed(0, null);
				});
				return;
			}
		}
		else if (index == 2)
		{
			this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
			this.m_CHMain.StopMove();
			return;
		}
		else if (index == 3)
		{
			// Passing here needs Staffs[0] to be clear, which happens on the money background, so
			// the screen has to be toggled between the two checkpoints.
			if (!this.m_Staffs[0].color.Equals(Color.clear))
			{
				this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
				this.m_CHMain.StopMove();
				SoundManager.Instance.PlayEffect(SoundName.effect_Allguard1, 1f);
				this.m_WindowStart.GameFinish();
				this.m_WindowStart.m_PointerTweener.Pause<Sequence>();
				this.StopAllAnim();
				DOTween.Sequence().AppendCallback(delegate()
				{
					this.m_Staffs[0].color = Color.clear;
					this.m_Staffs[2].color = Color.white;
					this.m_CHMain.m_Face.color = Color.clear;
					this.m_PanicFace.color = Color.white;
				}).AppendInterval(0.5f).AppendCallback(delegate()
				{
					this.Failed(0, null);
				});
				return;
			}
		}
		else if (index == 4)
		{
			this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
			this.m_CHMain.StopMove();
			return;
		}
		else if (index == 5)
		{
			this.m_WindowStart.m_StopMove = (this.m_WindowStart.m_StopWheel = true);
			this.m_CHMain.StopMove();
		}
	}

	private void GoldThroughOut(RectTransform gold, float DelayTime)
	{
		// The item rises 500 units with an x jitter in [-50, 50). It is then reparented with its
		// world position kept and drops to a random anchor with x in [-200, 200) and y in [-150,
		// -100).
		DOTween.Sequence().AppendInterval(DelayTime).Append(gold.DOAnchorPos(new Vector2(gold.anchoredPosition.x + UnityEngine.Random.Range(-50, 50), gold.anchoredPosition.y + 500f), 1f, false)).AppendCallback(delegate()
		{
			gold.SetParent(this.m_CornAndGoldOutPosi, true);
		}).Append(gold.DOAnchorPos(new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(-150, -100)), 1.2f, false).SetEase(Ease.InCubic));
	}

	private void StopAllAnim()
	{
		// The flag is set 1 s after StartTurnGold fills the array, so the short-circuit keeps the
		// array from being read while it is still null.
		if (this.m_IsSaiManTurnHead && this.m_GoldsAndCorns.Length > 1)
		{
			for (int i = 1; i < this.m_GoldsAndCorns.Length; i++)
			{
				this.m_GoldsAndCorns[i].DOKill(false);
			}
		}
	}

	private void SpownItem(GameObject CopyObj, int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject item = UnityEngine.Object.Instantiate<GameObject>(CopyObj);
			// Passing false keeps the prefab's local layout values under the spawn point.
			item.transform.SetParent(this.m_SpownPoint, false);
		}
	}

	private void StartTurnGold()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_L23money, true);
		float delay = 0f;
		// Spawns 10 corn plus 10 of each of the three gold prefabs, 40 items in total.
		this.SpownItem(this.m_Corn, 10);
		for (int i = 0; i < 3; i++)
		{
			this.SpownItem(this.m_Gold[i], 10);
		}
		this.m_GoldsAndCorns = this.m_SpownPoint.GetComponentsInChildren<RectTransform>();
		// Starts at 1 to skip the spawn point itself. Each delay adds 0 to 0.1 s to the previous
		// one, so 40 items are launched one after another over a few seconds at most.
		for (int j = 1; j < this.m_GoldsAndCorns.Length; j++)
		{
			delay += UnityEngine.Random.Range(0f, 0.1f);
			this.GoldThroughOut(this.m_GoldsAndCorns[j], delay);
		}
	}
}
