using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// Archie, the pig the hero chases: his body on his own spline follower, his tap zone (a tap on
	/// it pounces), the point the hero snaps to when riding him, and the grab button over him.
	/// ArchieControl runs him.
	/// </summary>
	public class Archie : Sellaria_GameObject
	{
		[SerializeField] private TouchPad _tapZone;
		[SerializeField] private Animator _animator;
		[SerializeField] private Transform _characterSnapPosition;
		[SerializeField] private GameObject _grabButton;

		private EventReceiver _eventReceiver;
		private SplineFollowerData _splineFollowerData = new SplineFollowerData();

		public float RunSpeed;

		public InputControl po_TapZone					{ get { return _tapZone; } }
		public Animator po_Animator						{ get { return _animator; } }
		public Transform CharacterSnapPosition			{ get { return _characterSnapPosition; } }
		public GameObject GrabButton					{ get { return _grabButton; } }
		public EventReceiver po_EventReceiver			{ get { return _eventReceiver; } }
		public SplineFollowerData po_SplineFollowerData	{ get { return _splineFollowerData; } }

		protected virtual void Awake()
		{
			if (GetComponent<ArchieEventList>() == null)
				gameObject.AddComponent<ArchieEventList>();

			if (_animator == null)
				_animator = gameObject.AddComponent<Animator>();
			if (_characterSnapPosition == null)
				_characterSnapPosition = transform;
			if (_grabButton == null)
			{
				_grabButton = new GameObject("GrabButton");
				_grabButton.transform.parent = transform;
			}
			if (_tapZone == null)
			{
				GameObject tapZone = new GameObject("TapZone");
				tapZone.transform.parent = transform;
				_tapZone = tapZone.AddComponent<TouchPad>();
			}

			_eventReceiver = new EventReceiver(gameObject);
		}

		/// <summary>
		/// Lights Archie up while a pounce is possible.
		/// </summary>
		public void SetHighlighted(bool highlighted)
		{
			_animator.SetBool("Highlighted", highlighted);
		}
	}
}
