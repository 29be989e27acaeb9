/*
 * Title window that hides itself when StartButton is clicked. On entry it fades the start image's
 * alpha to 1, and on exit it fades the whole CanvasGroup to 0. In both cases the window manager's
 * callback is reported only when the 0.5 s tween ends. On hide it also calls ShowStage(-1) on the
 * level system.
 */
using Game;
using Game.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[UIResPath("UIPrefabs/Windows/Start/Panel_GameStart")]
public class PanelGameStart : BaseWindow, IWindowAnimation
{
	private CanvasGroup canvasGroup;
	private Image m_StartImage;
	private bool isTouch;

	public PanelGameStart()
	{
	}

	protected override void OnInitProperty(ref UIWindowProperty property)
	{
		property.windowType = UIWindowType.Normal;
		property.bgMaskMode = UIWindowBgMaskMode.Normal;
	}

	protected override void OnInit()
	{
		canvasGroup = transform.GetComponent<CanvasGroup>();
		m_StartImage = transform.Find("StartButton").GetComponent<Image>();
		// The background mode is switched once, when the window is first initialized, not on every
		// show.
		UnitySingleton<SaveBGCamera>.Instance.ChangeModeBG();
	}

	protected override void OnAfterShow(UIWindowContextData showData)
	{
	}

	protected override void OnAfterHide(UIWindowContextData hideData)
	{
		base.OnAfterHide(hideData);
		AppSystem.GetSystem<LevelSystem>().ShowStage(-1);
	}

	protected override void OnClickCollider(GameObject go)
	{
		if (go.name == "StartButton")
		{
			Debug.Log("click start");
			Hide();
		}
	}

	public void EnterAnimation(UIWindowContextData showData, Action onComplete)
	{
		DOTween.ToAlpha(() => m_StartImage.color, delegate(Color _color)
		{
			m_StartImage.color = _color;
		}, 1f, 0.5f).OnComplete(delegate()
		{
			onComplete();
		});
	}

	public void ExitAnimation(UIWindowContextData hideData, Action onComplete)
	{
		DOTween.To(() => canvasGroup.alpha, delegate(float alpha)
		{
			canvasGroup.alpha = alpha;
		}, 0f, 0.5f).OnComplete(delegate()
		{
			onComplete();
		});
	}
}
