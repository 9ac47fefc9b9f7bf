using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Toxicity Challenge hero's brain: the state machine (Run, then End) that moves the hero along
/// the middle lane spline at its run speed, shifted sideways to its lane (three lanes, one change
/// at a time, further requests queued), jumping and sliding on its events, hurt by urchins (too
/// many since the last second chance fail the run), and asking for the second chance when the run
/// fails.
/// </summary>
public class ToxicityChallengeMCControl : StateMachine
{
	private const int kMaxQueuedLaneChanges = 2;
	private const float kHitAnimationTime = 0.5f;

	public ToxicityChallengeMCController.eLanes pe_CurrentLane = ToxicityChallengeMCController.eLanes.ke_Lane2;
	public ToxicityChallengeMCController.eLanes pe_TargetLane = ToxicityChallengeMCController.eLanes.ke_Lane2;

	/// <summary>
	/// A lane change was asked for and starts on the next update.
	/// </summary>
	public bool pb_ChangeLaneRequested;

	private ToxicityChallengeMC mo_ControlledObject;
	private ToxicityChallengeMCEventList mo_EventList;
	private Queue<int> mo_LaneChangeRequests = new Queue<int>();
	private int mi_RequestedDirection;
	private float mf_LaneChangeTime;
	private float mf_LateralOffset;
	private float mf_LaneChangeStartOffset;

	private ToxicityChallengeMC.ColliderType me_Action = ToxicityChallengeMC.ColliderType.Normal;
	private Timer mo_ActionTimer = new Timer();
	private Timer mo_HitTimer = new Timer();
	private float mf_Height;

	/// <summary>
	/// Urchins hit since the run started or the last second chance.
	/// </summary>
	private int mi_UrchinGauge;
	private int mi_TotalNumUrchins;
	private bool mb_FailHandled;

	public ToxicityChallengeMC ControlledObject
	{
		get { return mo_ControlledObject; }
	}

	/// <summary>
	/// Queued lane changes, after the one requested.
	/// </summary>
	public int LaneChangeRequestCount
	{
		get { return mo_LaneChangeRequests.Count; }
	}

	/// <summary>
	/// Urchins hit in the run, at most the last entry of the time bonus tables.
	/// </summary>
	public int TotalNumUrchins
	{
		get { return mi_TotalNumUrchins; }
	}

	protected override void Awake()
	{
		if (GetComponent<ToxicityChallengeMCState_Run>() == null)
			gameObject.AddComponent<ToxicityChallengeMCState_Run>();
		if (GetComponent<ToxicityChallengeMCState_End>() == null)
			gameObject.AddComponent<ToxicityChallengeMCState_End>();

		// A start state that is not one of this object's states (none, or a blank one) is replaced.
		if (mo_StartState == null || mo_StartState.gameObject != gameObject)
			mo_StartState = GetComponent<ToxicityChallengeMCState_Run>();

		// The game manager starts the machine once the hero is attached.
		mb_AutoStartStateMachine = false;

		base.Awake();
	}

	public void AttachToControlledObject(ToxicityChallengeMC controlledObject)
	{
		mo_ControlledObject = controlledObject;
		mo_ControlledObject.AttachControl(this);
		mo_EventList = controlledObject.GetComponent<ToxicityChallengeMCEventList>();
	}

	/// <summary>
	/// Start of a run: no flags, no urchins, no lane change under way, standing on the current lane.
	/// </summary>
	public void Init()
	{
		mo_ControlledObject.StatusFlags.ClearAll();
		mo_ControlledObject.RunSpeed = 0.0f;
		mo_ControlledObject.SetColliderType(ToxicityChallengeMC.ColliderType.Normal);
		mo_LaneChangeRequests.Clear();
		pb_ChangeLaneRequested = false;
		pe_TargetLane = pe_CurrentLane;
		mf_LateralOffset = LaneOffset(pe_CurrentLane);
		me_Action = ToxicityChallengeMC.ColliderType.Normal;
		mf_Height = 0.0f;
		mi_UrchinGauge = 0;
		mi_TotalNumUrchins = 0;
		mb_FailHandled = false;
		if (mo_EventList != null)
			mo_EventList.ClearEvents();
	}

	protected override void Update()
	{
		if (mo_ControlledObject == null)
			return;

		base.Update();

		// Move events not used this frame are dropped.
		if (mo_EventList != null)
			mo_EventList.ClearEvents();
	}

	public override bool CheckAndExecuteTransition(int au16_TransitionID)
	{
		return false;
	}

	//================================================================================
	#region Lanes

	public bool IsChangingLane()
	{
		return pe_CurrentLane != pe_TargetLane;
	}

	/// <summary>
	/// Asks for a lane change, -1 to the left or 1 to the right. While a change runs, a few more
	/// are queued. None is taken outside play.
	/// </summary>
	public void RequestLaneChange(int direction)
	{
		ToxicityChallengeGameManager gameManager = ToxicityChallengeGameManager.Instance;
		if (direction == 0 || gameManager == null || !gameManager.IsInPlayableGamePhase())
			return;

		if (IsChangingLane() || pb_ChangeLaneRequested)
		{
			if (mo_LaneChangeRequests.Count < kMaxQueuedLaneChanges)
				mo_LaneChangeRequests.Enqueue(direction);
			return;
		}

		mi_RequestedDirection = direction;
		pb_ChangeLaneRequested = true;
	}

	/// <summary>
	/// Side offset of a lane from the middle lane spline (ke_Lane2 is the middle).
	/// </summary>
	private static float LaneOffset(ToxicityChallengeMCController.eLanes lane)
	{
		return ((int)lane - (int)ToxicityChallengeMCController.eLanes.ke_Lane2) * AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.LaneWidth;
	}

	private void UpdateLanes(float dt)
	{
		if (!IsChangingLane() && !pb_ChangeLaneRequested && mo_LaneChangeRequests.Count > 0)
		{
			mi_RequestedDirection = mo_LaneChangeRequests.Dequeue();
			pb_ChangeLaneRequested = true;
		}

		if (pb_ChangeLaneRequested && !IsChangingLane())
		{
			pb_ChangeLaneRequested = false;
			int target = Mathf.Clamp((int)pe_CurrentLane + mi_RequestedDirection, (int)ToxicityChallengeMCController.eLanes.ke_Lane1, (int)ToxicityChallengeMCController.eLanes.ke_Lane3);
			if (target != (int)pe_CurrentLane)
			{
				pe_TargetLane = (ToxicityChallengeMCController.eLanes)target;
				mf_LaneChangeTime = 0.0f;
				mf_LaneChangeStartOffset = mf_LateralOffset;
				GameData.Instance.IncreaseToxicityLaneChange();
			}
		}

		if (IsChangingLane())
		{
			float duration = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.LaneChangeTime;
			mf_LaneChangeTime += dt;
			float ratio = duration > 0.0f ? Mathf.Clamp01(mf_LaneChangeTime / duration) : 1.0f;
			mf_LateralOffset = Mathf.Lerp(mf_LaneChangeStartOffset, LaneOffset(pe_TargetLane), ratio);
			if (ratio >= 1.0f)
				pe_CurrentLane = pe_TargetLane;
		}
		else
		{
			mf_LateralOffset = LaneOffset(pe_CurrentLane);
		}
	}

	#endregion
	//================================================================================
	#region Run

	/// <summary>
	/// One frame of running: move events (jump, slide, urchin hits), lanes, speed, the move along
	/// the track, and the fail check.
	/// </summary>
	public void UpdateRun(float dt)
	{
		ToxicityGameManager_Data data = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance;
		ToxicityChallengeGameManager gameManager = ToxicityChallengeGameManager.Instance;
		bool playing = gameManager != null && gameManager.IsInPlayableGamePhase();

		if (mo_EventList != null)
		{
			if (mo_EventList.ConsumeEvent(ToxicityChallengeMCEventList.eEvents.ke_Hit) && playing)
				Hurt(1);

			if (me_Action == ToxicityChallengeMC.ColliderType.Normal && playing)
			{
				if (mo_EventList.ConsumeEvent(ToxicityChallengeMCEventList.eEvents.ke_Jump))
					StartAction(ToxicityChallengeMC.ColliderType.Jump, data.JumpTime);
				else if (mo_EventList.ConsumeEvent(ToxicityChallengeMCEventList.eEvents.ke_Slide))
					StartAction(ToxicityChallengeMC.ColliderType.Slide, data.SlideTime);
			}
		}

		if (me_Action != ToxicityChallengeMC.ColliderType.Normal)
		{
			mo_ActionTimer.Update(dt);
			float t = mo_ActionTimer.GetPercentTimeElapsed();
			mf_Height = me_Action == ToxicityChallengeMC.ColliderType.Jump ? 4.0f * data.JumpHeight * t * (1.0f - t) : 0.0f;
			if (mo_ActionTimer.IsDone())
				StartAction(ToxicityChallengeMC.ColliderType.Normal, 0.0f);
		}

		if (mo_HitTimer.IsDone() == false)
		{
			mo_HitTimer.Update(dt);
			if (mo_HitTimer.IsDone())
				mo_ControlledObject.Animator.SetBool("Hit", false);
		}

		UpdateLanes(dt);

		float topSpeed = playing ? mo_ControlledObject.TopSpeed : 0.0f;
		if (mo_ControlledObject.CachedCollector.ActivePowerupType == PowerupType.SpeedBoost)
			topSpeed *= 1.3f;
		if (mo_ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByClock) || mo_ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin))
			topSpeed = 0.0f;
		mo_ControlledObject.RunSpeed = Tools.MoveToTargetValue(mo_ControlledObject.RunSpeed, topSpeed, data.Acceleration * dt);

		MoveAlongTrack(mo_ControlledObject.RunSpeed * dt);

		// A failed run asks once for the second chance (which may decline at once).
		bool failed = mo_ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByClock) || mo_ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin);
		if (failed && !mb_FailHandled && playing)
		{
			mb_FailHandled = true;
			gameManager.StartSaveMe();
		}
	}

	private void StartAction(ToxicityChallengeMC.ColliderType action, float duration)
	{
		me_Action = action;
		mf_Height = 0.0f;
		mo_ControlledObject.SetColliderType(action);
		if (action != ToxicityChallengeMC.ColliderType.Normal)
			mo_ActionTimer.Start(duration);
	}

	/// <summary>
	/// Moves the hero the given distance along the middle lane spline, shifted to its lane and
	/// lifted by its jump, facing the way it goes.
	/// </summary>
	public void MoveAlongTrack(float distance)
	{
		SplineFollowerData follower = mo_ControlledObject.SplineFollowerData;
		if (follower.IsPath(null))
			return;

		Vector3 previous = follower.GetCurrentPosition();
		Vector3 next = follower.GetNextPosition(distance);
		Vector3 forward = next - previous;
		forward.y = 0.0f;
		if (forward.sqrMagnitude > 0.000001f)
			mo_ControlledObject.SetRotation(Quaternion.LookRotation(forward));

		Vector3 right = mo_ControlledObject.transform.right;
		mo_ControlledObject.SetPosition(next + right * mf_LateralOffset + Vector3.up * mf_Height);
		mo_ControlledObject.Animator.SetFloat("Moving Speed", mo_ControlledObject.RunSpeed);
	}

	/// <summary>
	/// Urchin hits: each slows the hero down and fills the gauge; outside the tutorial a full gauge
	/// fails the run. Hurt(0) only shows the gauge again.
	/// </summary>
	public void Hurt(int urchins)
	{
		ToxicityGameManager_Data data = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance;
		ToxicityChallengeGameManager gameManager = ToxicityChallengeGameManager.Instance;

		if (urchins > 0)
		{
			if (mo_ControlledObject.CachedCollector.ActivePowerupType == PowerupType.Invulnerability)
				return;

			mi_UrchinGauge += urchins;
			mi_TotalNumUrchins = Mathf.Min(mi_TotalNumUrchins + urchins, data.TimeBonusPerUrchinHit.Length - 1);
			for (int i = 0; i < urchins; ++i)
				GameData.Instance.IncreaseToxicityUrchins();

			mo_ControlledObject.RunSpeed *= data.HitSpeedPercent;
			mo_ControlledObject.Animator.SetBool("Hit", true);
			mo_HitTimer.Start(kHitAnimationTime);

			if (mi_UrchinGauge >= data.UrchinsToFail && gameManager != null && !gameManager.IsTutorialLevel)
				mo_ControlledObject.StatusFlags.SetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin);
		}

		ManagerSingleton<TC_HUDData>.Instance.UrchinCount = mi_UrchinGauge;
	}

	public void StopPowerups()
	{
		mo_ControlledObject.CachedCollector.EndPowerup(mo_ControlledObject.CachedCollector.ActivePowerupType);
	}

	/// <summary>
	/// The hero's game events: a debug fail by urchins, the second chance taken (the gauge empties
	/// and the run goes on) or declined (the run ends).
	/// </summary>
	public void OnMCEvent(ToxicityChallengeMC.eEvents eventId)
	{
		switch (eventId)
		{
			case ToxicityChallengeMC.eEvents.HackFail:
				mo_ControlledObject.StatusFlags.SetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin);
				break;

			case ToxicityChallengeMC.eEvents.SaveMe:
				mi_UrchinGauge = 0;
				mb_FailHandled = false;
				break;

			case ToxicityChallengeMC.eEvents.DeclineSaveMe:
				if (ToxicityChallengeGameManager.Instance != null && !ToxicityChallengeGameManager.Instance.IsGameEnd)
					ToxicityChallengeGameManager.Instance.EndGame(false);
				break;
		}
	}

	#endregion
}
