using UnityEngine;

/// <summary>
/// The Toxicity Challenge hero's body: its place on the lane splines, animator, collider shape
/// (normal, jumping, sliding), status flags (how the run ends), pick-up collector, and the events
/// that the game and the controller send to it. ToxicityChallengeMCControl moves it.
/// </summary>
public class ToxicityChallengeMC : Sellaria_GameObject
{
	public enum eStatusFlags
	{
		FailByClock = 0,
		FailByUrchin,
		Win,
		DoneBreaking,
	}

	/// <summary>
	/// Game events, handled at once by the hero's control.
	/// </summary>
	public enum eEvents
	{
		HackFail = 0,
		SaveMe,
		DeclineSaveMe,
	}

	public enum ColliderType
	{
		Normal = 0,
		Jump,
		Slide,
	}

	[SerializeField] private Animator _animator;

	private Rigidbody _rigidBody;
	private Collector _collector;
	private EventReceiver _eventReceiver;
	private ToxicityChallengeMCControl _control;
	private SplineFollowerData _splineFollowerData = new SplineFollowerData();
	private StatusFlags<eStatusFlags> _statusFlags = new StatusFlags<eStatusFlags>();
	private ColliderType _colliderType = ColliderType.Normal;

	public float TopSpeed;
	public float RunSpeed;

	public Animator Animator						{ get { return _animator; } }
	public SplineFollowerData SplineFollowerData	{ get { return _splineFollowerData; } }
	public StatusFlags<eStatusFlags> StatusFlags	{ get { return _statusFlags; } }
	public Collector CachedCollector				{ get { return _collector; } }
	public EventReceiver EventReceiver				{ get { return _eventReceiver; } }

	protected virtual void Awake()
	{
		_collector = Collector.AddHeroBody(gameObject);
		_rigidBody = GetComponent<Rigidbody>();

		if (GetComponent<ToxicityChallengeMCEventList>() == null)
			gameObject.AddComponent<ToxicityChallengeMCEventList>();

		if (_animator == null)
			_animator = gameObject.AddComponent<Animator>();

		_eventReceiver = new EventReceiver(gameObject);
	}

	/// <summary>
	/// Links the hero to the control that handles its game events.
	/// </summary>
	public void AttachControl(ToxicityChallengeMCControl control)
	{
		_control = control;
	}

	public void SendEvent(eEvents eventId)
	{
		if (_control != null)
			_control.OnMCEvent(eventId);
	}

	public void SetKinematic(bool kinematic)
	{
		_rigidBody.isKinematic = kinematic;
	}

	public void SetRotation(Quaternion rotation)
	{
		transform.rotation = rotation;
	}

	public void SetColliderType(ColliderType type)
	{
		_colliderType = type;
		_animator.SetBool("Jump", type == ColliderType.Jump);
		_animator.SetBool("Slide", type == ColliderType.Slide);
	}

	/// <summary>
	/// An urchin touched hurts unless the hero jumps over a low one or slides under a high one.
	/// </summary>
	protected virtual void OnCollisionEnter(Collision collision)
	{
		OnTriggerEnter(collision.collider);
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		Urchin urchin = other.gameObject.GetComponent<Urchin>();
		if (urchin == null)
			return;

		bool cleared = (!urchin.IsHigh && _colliderType == ColliderType.Jump) || (urchin.IsHigh && _colliderType == ColliderType.Slide);
		if (!cleared)
			_eventReceiver.SendEvent(ToxicityChallengeMCEventList.eEvents.ke_Hit);
	}
}
