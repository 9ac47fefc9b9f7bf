using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// The Chase Archie hero's body: its place on the track (spline follower), rigidbody, animator,
	/// sounds, shadow, pick-up collector and the events its controller sends. ChaseArchieMCControl and
	/// its states decide what it does.
	/// </summary>
	public class ChaseArchieMC : Sellaria_GameObject
	{
		/// <summary>
		/// Screen and Archie taps, kept until the control consumes them or its next update ends.
		/// </summary>
		public enum eEvents
		{
			ke_ArchieTapped = 0,
			ke_ScreenTapped,
			ke_ScreenTappedLeft,
			ke_ScreenTappedRight,
			ke_UpperThirdOfScreenTapped,

			ke_Count,
		}

		public enum eColliderType
		{
			ke_Normal = 0,
			ke_Slide,
			ke_Ride,
		}

		[SerializeField] private Animator _animator;
		[SerializeField] private SoundBank _soundBank;
		[SerializeField] private SoundBank _voSoundBank;
		[SerializeField] private SoundSample _runSample;
		[SerializeField] private Transform _model;
		[SerializeField] private Transform _shadow;

		private Rigidbody _rigidBody;
		private RigidBodyFollower _rigidBodyFollower;
		private Collector _collector;
		private EventReceiver _eventReceiver;
		private SplineFollowerData _splineFollowerData = new SplineFollowerData();
		private SplineFollowerPhysic _splineFollowerPhysic;
		private bool[] _events = new bool[(int)eEvents.ke_Count];
		private eColliderType _colliderType = eColliderType.ke_Normal;
		private bool _isShadowSnapped;

		public float RunSpeed;
		public float TopSpeed;

		public Animator po_Animator					{ get { return _animator; } }
		public Rigidbody po_RigidBody				{ get { return _rigidBody; } }
		public RigidBodyFollower po_RigidBodyFollower	{ get { return _rigidBodyFollower; } }
		public SoundBank po_SoundBank				{ get { return _soundBank; } }
		public SoundBank po_VOSoundBank				{ get { return _voSoundBank; } }
		public SoundSample po_RunSample				{ get { return _runSample; } }
		public EventReceiver po_EventReceiver		{ get { return _eventReceiver; } }
		public SplineFollowerData po_SplineFollowerData	{ get { return _splineFollowerData; } }
		public SplineFollowerPhysic SplineFollowerPhysic	{ get { return _splineFollowerPhysic; } }
		public Collector CachedCollector			{ get { return _collector; } }

		/// <summary>
		/// The game locks the hero's input (tutorial steps).
		/// </summary>
		public bool IsLockedInput
		{
			get { return ManagerSingleton<GameManager>.IsValid() && ManagerSingleton<GameManager>.Instance.IsLockedInput; }
		}

		protected virtual void Awake()
		{
			_collector = Collector.AddHeroBody(gameObject);
			_rigidBody = GetComponent<Rigidbody>();

			_rigidBodyFollower = GetComponent<RigidBodyFollower>();
			if (_rigidBodyFollower == null)
				_rigidBodyFollower = gameObject.AddComponent<RigidBodyFollower>();

			if (GetComponent<ChaseArchieMCEventList>() == null)
				gameObject.AddComponent<ChaseArchieMCEventList>();

			_eventReceiver = new EventReceiver(gameObject);
			_splineFollowerPhysic = new SplineFollowerPhysic(this, _splineFollowerData);
		}

		public void SendEvent(eEvents eventId)
		{
			_events[(int)eventId] = true;
		}

		/// <summary>
		/// True once for an event sent since the last ClearEvents.
		/// </summary>
		public bool ConsumeEvent(eEvents eventId)
		{
			bool sent = _events[(int)eventId];
			_events[(int)eventId] = false;
			return sent;
		}

		public void ClearEvents()
		{
			for (int i = 0; i < _events.Length; ++i)
				_events[i] = false;
		}

		public void SetRotation(Quaternion rotation)
		{
			transform.rotation = rotation;
		}

		public Vector3 GetTransform_Forward()
		{
			return transform.forward;
		}

		public void SetKinematic(bool kinematic)
		{
			_rigidBody.isKinematic = kinematic;
			if (kinematic)
				_rigidBody.velocity = Vector3.zero;
			_splineFollowerPhysic.IsKinematic = kinematic;
		}

		public bool IsGrounded()
		{
			return _rigidBody.isKinematic || _rigidBodyFollower.IsGrounded;
		}

		public void ResetModelRotation()
		{
			_model.localRotation = Quaternion.identity;
		}

		public void SetColliderType(eColliderType type)
		{
			_colliderType = type;
			_animator.SetBool("Slide", type == eColliderType.ke_Slide);
		}

		/// <summary>
		/// A snapped shadow stays under the hero's feet; otherwise ShadowPointDown drops it to the
		/// track.
		/// </summary>
		public void SnapShadow(bool snap)
		{
			_isShadowSnapped = snap;
		}

		public void ShadowPointDown()
		{
			if (_shadow == null)
				return;

			Vector3 position = GetPosition();
			if (!_isShadowSnapped)
				position.y = _rigidBodyFollower.GroundHeight;
			_shadow.position = position;
			_shadow.rotation = Quaternion.identity;
		}

		protected virtual void FixedUpdate()
		{
			// The ground under the hero is the height of its spline point.
			if (!_splineFollowerData.IsPath(null))
				_rigidBodyFollower.GroundHeight = _splineFollowerData.GetCurrentPosition().y;
		}

		/// <summary>
		/// An obstacle touched is a hit unless the hero clears it (a jump over a low one, a slide
		/// under a high one, riding or invulnerable), which counts as a dodge; Archie touched is a
		/// collision with him.
		/// </summary>
		protected virtual void OnCollisionEnter(Collision collision)
		{
			OnTriggerEnter(collision.collider);
		}

		protected virtual void OnTriggerEnter(Collider other)
		{
			Obstacle obstacle = other.gameObject.GetComponent<Obstacle>();
			if (obstacle != null)
			{
				bool cleared = (obstacle.IsLow && !IsGrounded())
					|| (obstacle.IsHigh && _colliderType == eColliderType.ke_Slide)
					|| _colliderType == eColliderType.ke_Ride
					|| _collector.ActivePowerupType == PowerupType.Invulnerability;

				_eventReceiver.SendEvent(cleared ? ChaseArchieMCEventList.eEvents.ke_InDodgeZone : ChaseArchieMCEventList.eEvents.ke_Hit);
				return;
			}

			if (other.gameObject.GetComponent<Archie>() != null)
			{
				_eventReceiver.SendEvent(ChaseArchieMCEventList.eEvents.ke_CollisionWithArchie);
			}
		}
	}
}
