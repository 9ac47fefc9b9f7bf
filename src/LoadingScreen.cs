/*
 * Runs a one-shot scene transition as a per-frame state machine: transition in, change scene,
 * transition out, done. Awake keeps the object across scene loads and pauses the game flow;
 * OnDestroy unpauses it. The object destroys itself on reaching the done phase. A single
 * SystemChrono times the fades, and each fade ends once elapsed time exceeds its configured
 * duration. Subclasses override the virtual hooks to draw the fades and loading animation, or to
 * hold back the transition out through CanTransitionOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour

{
	
	public enum eTransitionPhase
	{
		eTransitionIn,
		eChangeScene,
		eTransitionOut,
		eTransitionDone
	}

	public LoadingScreen.eTransitionPhase me_transitionPhase;

	public float m_startTransitionOutDelay = 0.1f;

	public float mf_fadeInTime = 1f;

	public float mf_fadeOutTime = 1f;

	private SystemChrono mo_TransitionChrono;

	private bool mb_isLoading;

	protected virtual void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
		GameFlowManager.SetPause(true);
		this.mo_TransitionChrono = new SystemChrono();
	}
	
	protected virtual void Start()
	{
		this.StartTransitionIn();
	}
	
	protected virtual void OnDestroy()
	{
		GameFlowManager.SetPause(false);
	}

	protected virtual void Update()
	{
		switch (this.me_transitionPhase)
		{
		case LoadingScreen.eTransitionPhase.eTransitionIn:
		{
			// Shows the indicator on every frame of the fade-in, not once.
			IndicatorPluginBinding.IndicatorShow();
			if (this.UpdateTransitionIn())
			{
				// LoadScene runs synchronously, so mb_isLoading is already false when eChangeScene
				// is checked on the next frame. Only CanTransitionOut can hold back the transition
				// out.
				this.LoadScene();
				this.ChangeTransitionPhase(LoadingScreen.eTransitionPhase.eChangeScene);
			}
			break;
		}
		case LoadingScreen.eTransitionPhase.eChangeScene:
			this.UpdateLoadingAnimation();
			if (!this.IsLoading() && this.CanTransitionOut())
			{
				this.StartTransitionOut();
				this.ChangeTransitionPhase(LoadingScreen.eTransitionPhase.eTransitionOut);
			}
			break;
		case LoadingScreen.eTransitionPhase.eTransitionOut:
		{
			if (this.UpdateTransitionOut())
			{
				this.ChangeTransitionPhase(LoadingScreen.eTransitionPhase.eTransitionDone);
			}
			break;
		}
		case LoadingScreen.eTransitionPhase.eTransitionDone:
			IndicatorPluginBinding.IndicatorHide();
			// Destroying the object triggers OnDestroy, which lifts the game-flow pause set in
			// Awake.
			UnityEngine.Object.Destroy(base.gameObject);
			break;
		}
	}

	protected virtual void StartTransitionIn()
	{
		this.mo_TransitionChrono.Start();
	}

	protected virtual bool UpdateTransitionIn()
	{
		return this.mo_TransitionChrono.GetTime() > this.mf_fadeInTime;
	}

	protected virtual void UpdateLoadingAnimation()
	{
	}

	protected virtual void StartTransitionOut()
	{
		this.mo_TransitionChrono.Reset();
	}

	protected virtual bool UpdateTransitionOut()
	{
		return this.mo_TransitionChrono.GetTime() > this.mf_fadeOutTime;
	}

	protected void ChangeTransitionPhase(LoadingScreen.eTransitionPhase ae_transitionPhase)
	{
		this.me_transitionPhase = ae_transitionPhase;
	}

	protected LoadingScreen.eTransitionPhase GetTransitionPhase()
	{
		return this.me_transitionPhase;
	}

	/// <summary>
	/// Not clamped: 1.2 s into a 1 s fade returns 1.2. Because UpdateTransitionIn tests strictly
	/// greater, the value exceeds 1 on the frame the fade-in phase ends.
	/// </summary>
	protected float GetTransitionInPercent()
	{
		return this.mo_TransitionChrono.GetTime() / this.mf_fadeInTime;
	}

	protected float GetTransitionOutPercent()
	{
		return this.mo_TransitionChrono.GetTime() / this.mf_fadeOutTime;
	}

	protected void LoadScene()
	{
		this.mb_isLoading = true;
		GameFlowManager.ChangeScene();
		this.mb_isLoading = false;
		GameFlowManager.LoadingComplete();
	}

	private IEnumerator LoadNewSceneASync()
	{
		AsyncOperation asyncInfo = GameFlowManager.ChangeSceneAsynch();
		while (!asyncInfo.isDone)
		{
			yield return null;
		}
		this.mb_isLoading = false;
		GameFlowManager.LoadingComplete();
	}

	protected bool IsLoading()
	{
		return this.mb_isLoading;
	}

	protected virtual bool CanTransitionOut()
	{
		return true;
	}
	
}
