using UnityEngine;
using P31.ThePit.DataInfo;

namespace P31.ThePit
{
	/// <summary>
	/// The Chase Archie hero's brain: the state machine whose State components (Idle, Run, Jump,
	/// Pounce, RideArchie, Fall, Stunned, HitObstacle, End) live on this object. Transitions are the
	/// eMCStates bits; running strafes between three lanes, slides, and speeds up to the top speed.
	/// </summary>
	public class ChaseArchieMCControl : StateMachine
	{
		public enum eStatusFlags
		{
			ke_Win = 0,
			ke_Fail,
			ke_FallingOffArchie,
			ke_Stunned,
			ke_Pouncing,
			ke_Riding,
			ke_Sliding,
		}

		private const float kf_SpeedBoostFactor = 1.3f;

		private ChaseArchieMC mo_ControlledObject;
		private Archie mo_Archie;
		private ChaseArchieMCEventList mo_EventList;
		private ParticleDictionary mo_ParticleDictionary;
		private StatusFlags<eStatusFlags> mo_StatusFlags = new StatusFlags<eStatusFlags>();
		private Timer mo_SlideTimer = new Timer();
		/// <summary>
		/// Strafe lane: -1 left, 0 middle, 1 right.
		/// </summary>
		private int mi_Lane;

		/// <summary>
		/// Riding steers with the tilt (pf_AccelerometerXPercent) instead of taps.
		/// </summary>
		public bool pb_RideModeAnalog;
		public float pf_AccelerometerXPercent;

		/// <summary>
		/// Balance while riding Archie: 0 is steady, -1 or 1 throws the hero off.
		/// </summary>
		public float RideLean;

		public ChaseArchieMC ControlledObject					{ get { return mo_ControlledObject; } }
		public Archie po_Archie									{ get { return mo_Archie; } }
		public StatusFlags<eStatusFlags> StatusFlags			{ get { return mo_StatusFlags; } }
		public ParticleDictionary ParticleDictionary			{ get { return mo_ParticleDictionary; } }
		public SplineFollowerData SplineFollowerData			{ get { return mo_ControlledObject.po_SplineFollowerData; } }

		protected override void Awake()
		{
			AddStateIfMissing<ChaseArchieMCState_Idle>();
			AddStateIfMissing<ChaseArchieMCState_Run>();
			AddStateIfMissing<ChaseArchieMCState_Jump>();
			AddStateIfMissing<ChaseArchieMCState_Pounce>();
			AddStateIfMissing<ChaseArchieMCState_RideArchie>();
			AddStateIfMissing<ChaseArchieMCState_Fall>();
			AddStateIfMissing<ChaseArchieMCState_Stunned>();
			AddStateIfMissing<ChaseArchieMCState_HitObstacle>();
			AddStateIfMissing<ChaseArchieMCState_End>();

			// A start state that is not one of this object's states (none, or a blank one) is replaced.
			if (mo_StartState == null || mo_StartState.gameObject != gameObject)
				mo_StartState = GetComponent<ChaseArchieMCState_Idle>();

			mo_ParticleDictionary = GetComponent<ParticleDictionary>();
			if (mo_ParticleDictionary == null)
				mo_ParticleDictionary = gameObject.AddComponent<ParticleDictionary>();

			// The game manager starts the machine once the hero is attached.
			mb_AutoStartStateMachine = false;

			base.Awake();
		}

		private void AddStateIfMissing<T>() where T : State
		{
			if (GetComponent<T>() == null)
				gameObject.AddComponent<T>();
		}

		public void AttachToControlledObject(ChaseArchieMC controlledObject, Archie archie)
		{
			mo_ControlledObject = controlledObject;
			mo_Archie = archie;
			mo_EventList = controlledObject.GetComponent<ChaseArchieMCEventList>();
		}

		/// <summary>
		/// Back to the start of a run: no flags, middle lane, no lean, no slide.
		/// </summary>
		public void Init()
		{
			mo_StatusFlags.ClearAll();
			mi_Lane = 0;
			RideLean = 0.0f;
			mo_SlideTimer.Reset();
			if (mo_ControlledObject != null)
			{
				mo_ControlledObject.SetColliderType(ChaseArchieMC.eColliderType.ke_Normal);
				mo_ControlledObject.po_SplineFollowerData.LateralOffset = 0.0f;
				mo_ControlledObject.ClearEvents();
			}
			if (mo_EventList != null)
				mo_EventList.ClearEvents();
		}

		protected override void Update()
		{
			if (mo_ControlledObject == null)
				return;

			base.Update();

			// Input not used by the states this frame is dropped.
			mo_ControlledObject.ClearEvents();
			if (mo_EventList != null)
				mo_EventList.ClearEvents();
		}

		protected override void FixedUpdate()
		{
			if (mo_ControlledObject == null)
				return;

			base.FixedUpdate();
		}

		protected override void LateUpdate()
		{
			if (mo_ControlledObject == null)
				return;

			base.LateUpdate();
		}

		/// <summary>
		/// A pounce needs a running game, a hero on his feet and free, and Archie ahead within
		/// pounce distance.
		/// </summary>
		public bool CanPounce()
		{
			if (mo_ControlledObject == null || mo_Archie == null)
				return false;

			if (ChaseArchieGameManager.Instance == null || !ChaseArchieGameManager.Instance.IsRunning)
				return false;

			if (mo_StatusFlags.GetFlag(eStatusFlags.ke_Stunned) || mo_StatusFlags.GetFlag(eStatusFlags.ke_Pouncing)
				|| mo_StatusFlags.GetFlag(eStatusFlags.ke_Riding) || mo_StatusFlags.GetFlag(eStatusFlags.ke_FallingOffArchie)
				|| mo_StatusFlags.GetFlag(eStatusFlags.ke_Win) || mo_StatusFlags.GetFlag(eStatusFlags.ke_Fail))
				return false;

			// Archie's lead along the track: he must be ahead, and no farther than the pounce distance.
			float lead = Vector3.Dot(mo_Archie.GetPosition() - mo_ControlledObject.GetPosition(), mo_Archie.transform.forward);
			return lead >= 0.0f && lead <= AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.PounceDistance;
		}

		public override bool CheckAndExecuteTransition(int au16_TransitionID)
		{
			bool lb_Playing = ChaseArchieGameManager.Instance != null && ChaseArchieGameManager.Instance.IsRunning;

			if (au16_TransitionID == Bit(eMCStates.ke_Win))
			{
				return mo_StatusFlags.GetFlag(eStatusFlags.ke_Win) && ChangeState(typeof(ChaseArchieMCState_End));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_Fail))
			{
				return mo_StatusFlags.GetFlag(eStatusFlags.ke_Fail) && ChangeState(typeof(ChaseArchieMCState_End));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_HitObstacle))
			{
				// An invulnerable hero takes no hit.
				return ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_Hit) && lb_Playing
					&& mo_ControlledObject.CachedCollector.ActivePowerupType != PowerupType.Invulnerability
					&& ChangeState(typeof(ChaseArchieMCState_HitObstacle));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_Jump))
			{
				return ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_Jump) && lb_Playing && mo_ControlledObject.IsGrounded()
					&& ChangeState(typeof(ChaseArchieMCState_Jump));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_Pounce))
			{
				return mo_ControlledObject.ConsumeEvent(ChaseArchieMC.eEvents.ke_ArchieTapped) && CanPounce()
					&& ChangeState(typeof(ChaseArchieMCState_Pounce));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_Run))
			{
				return lb_Playing && ChangeState(typeof(ChaseArchieMCState_Run));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_RideArchie))
			{
				return ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_CollisionWithArchie) && lb_Playing
					&& !mo_StatusFlags.GetFlag(eStatusFlags.ke_Stunned)
					&& ChangeState(typeof(ChaseArchieMCState_RideArchie));
			}
			if (au16_TransitionID == Bit(eMCStates.ke_FallOffArchie))
			{
				return Mathf.Abs(RideLean) >= 1.0f && ChangeState(typeof(ChaseArchieMCState_Fall));
			}
			return false;
		}

		private static int Bit(eMCStates state)
		{
			return 1 << (int)state;
		}

		private bool ConsumeEvent(ChaseArchieMCEventList.eEvents eventId)
		{
			return mo_EventList != null && mo_EventList.ConsumeEvent(eventId);
		}

		/// <summary>
		/// Frame part of running: strafes, slide, dodges counted, speed toward the top speed.
		/// </summary>
		public void UpdateRun()
		{
			ChaseArchieMC_Data data = AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance;
			float dt = Time.deltaTime;

			if (ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_StrafeLeft))
				mi_Lane = Mathf.Max(mi_Lane - 1, -1);
			if (ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_StrafeRight))
				mi_Lane = Mathf.Min(mi_Lane + 1, 1);

			if (ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_Slide) && !mo_StatusFlags.GetFlag(eStatusFlags.ke_Sliding) && mo_ControlledObject.IsGrounded())
			{
				mo_StatusFlags.SetFlag(eStatusFlags.ke_Sliding);
				mo_SlideTimer.Start(data.SlideTime);
				mo_ControlledObject.SetColliderType(ChaseArchieMC.eColliderType.ke_Slide);
			}
			if (mo_StatusFlags.GetFlag(eStatusFlags.ke_Sliding))
			{
				mo_SlideTimer.Update(dt);
				if (mo_SlideTimer.IsDone())
					EndSlide();
			}

			if (ConsumeEvent(ChaseArchieMCEventList.eEvents.ke_InDodgeZone))
				GameData.Instance.IncreaseCatchArchieObstacleDodged(1);

			float topSpeed = mo_ControlledObject.TopSpeed;
			if (mo_ControlledObject.CachedCollector.ActivePowerupType == PowerupType.SpeedBoost)
				topSpeed *= kf_SpeedBoostFactor;

			mo_ControlledObject.RunSpeed = Tools.MoveToTargetValue(mo_ControlledObject.RunSpeed, topSpeed, data.Acceleration * dt);
			mo_ControlledObject.po_Animator.SetFloat("Moving Speed", mo_ControlledObject.RunSpeed);
		}

		/// <summary>
		/// Physics part of running: the side offset eases to the lane, and the body follows the
		/// spline at the run speed. The offset is the spline follower's, so it holds in the other
		/// states that follow the spline (a hit).
		/// </summary>
		public void FixedUpdateRun()
		{
			ChaseArchieMC_Data data = AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance;

			SplineFollowerData.LateralOffset = Tools.MoveToTargetValue(SplineFollowerData.LateralOffset, mi_Lane * data.StrafeDistance, data.StrafeSpeed * Time.fixedDeltaTime);

			mo_ControlledObject.SplineFollowerPhysic.FixedExecute(data.FollowNodeDistance, mo_ControlledObject.RunSpeed,
				mo_ControlledObject.po_RigidBody, true);
		}

		private void EndSlide()
		{
			mo_StatusFlags.ClearFlag(eStatusFlags.ke_Sliding);
			mo_ControlledObject.SetColliderType(ChaseArchieMC.eColliderType.ke_Normal);
		}

		/// <summary>
		/// The hero is hurt by an obstacle: a slide ends and he cries out.
		/// </summary>
		public void Hurt()
		{
			if (mo_StatusFlags.GetFlag(eStatusFlags.ke_Sliding))
				EndSlide();

			mo_ControlledObject.po_VOSoundBank.Play("Hurt");
		}
	}
}
