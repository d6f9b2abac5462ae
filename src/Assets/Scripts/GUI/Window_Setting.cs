/*
 * Settings panel that toggles shake, music and effects. Each option has a sign image shown while
 * the option is off. The flags live on GameManager and are persisted as strings. Opening during a
 * game (Window_Start.m_GameNow) pauses play by setting timeScale to 0 and shows the in-game-only
 * objects; OnClose sets it back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
public class Window_Setting : WindowBase
{
	public GameObject[] m_GameShowGo;
	/// <summary>
	/// Index 0 is shake, 1 is music and 2 is effects; an enabled sign means the option is off.
	/// </summary>
	public Image[] m_SignClose;
	public override void OnOpen()
	{
		base.OnOpen();
		if (GameManager.m_IsShake)
		{
			m_SignClose[0].enabled = false;
		}
		else
		{
			m_SignClose[0].enabled = true;
		}
		if (GameManager.m_SoundBGM)
		{
			m_SignClose[1].enabled = false;
		}
		else
		{
			m_SignClose[1].enabled = true;
		}
		if (GameManager.m_SoundEffect)
		{
			m_SignClose[2].enabled = false;
		}
		else
		{
			m_SignClose[2].enabled = true;
		}
		if (WindowManager.Instance.GetWindow<Window_Start>(WindowName.Window_Start).m_GameNow)
		{
			Time.timeScale = 0f;
			for (int i = 0; i < m_GameShowGo.Length; i++)
			{
				m_GameShowGo[i].SetActive(true);
			}
		}
		else
		{
			for (int j = 0; j < m_GameShowGo.Length; j++)
			{
				m_GameShowGo[j].SetActive(false);
			}
		}
	}
	public override void OnClose()
	{
		base.OnClose();
		Time.timeScale = 1f;
	}
	public void Btn_Restart()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start).OpenLevel((int)LevelManager.Instance.m_LevelNow.m_LevelName);
		OnClose();
	}
	public void Btn_Other()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		LevelManager.Instance.CloseLevel(LevelManager.Instance.m_LevelNow, destroyNow: true);
		WindowManager.Instance.OpenWindow<Window_Start>(WindowName.Window_Start);
		OnClose();
	}
	public void Btn_Shake()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		// The sign is set from the value before the flip: if shake was on, it is turning off, so
		// the sign appears.
		m_SignClose[0].enabled = GameManager.m_IsShake;
		GameManager.m_IsShake = !GameManager.m_IsShake;
		GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyShake, GameManager.m_IsShake.ToString());
		MyUtility.Shake(1);
	}
	public void Btn_SoundBGM()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		m_SignClose[1].enabled = GameManager.m_SoundBGM;
		GameManager.m_SoundBGM = !GameManager.m_SoundBGM;
		// Music is muted through volume 1 or 0 rather than by stopping the source.
		SoundManager.Instance.m_ASBGM.volume = (GameManager.m_SoundBGM ? 1 : 0);
		GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeySoundBGM, GameManager.m_SoundBGM.ToString());
	}
	public void Btn_SoundEffect()
	{
		m_SignClose[2].enabled = GameManager.m_SoundEffect;
		GameManager.m_SoundEffect = !GameManager.m_SoundEffect;
		SoundManager.Instance.m_ASEffect.volume = (GameManager.m_SoundEffect ? 1 : 0);
		GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeySoundEffect, GameManager.m_SoundEffect.ToString());
		// The click is played after the volume change, so turning effects off stays silent and
		// turning them on is audible.
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
	}
	public void Btn_Store()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		WindowManager.Instance.OpenWindow<Window_Store>(WindowName.Window_Store);
	}
	public void Btn_Share()
	{
		SoundManager.Instance.PlayEffect(SoundName.effect_uiclick);
		// The window is hidden while CaptureShare runs and shown again in its callback before
		// sharing.
		base.gameObject.SetActive(false);
		UIRoot.Instance.CaptureShare(delegate
		{
			base.gameObject.SetActive(true);
			MyUtility.Share(string.Empty, string.Empty);
		});
	}
}
