using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// Archie, the pig the hero chases: his body (a trigger the hero runs into) on his own spline
	/// follower, his tap zone (a tap on it pounces), the point the hero snaps to when riding him, and
	/// the grab button over him. ArchieControl runs him.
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
			// The tap zone is a box around him: a zone with no collider would take taps anywhere.
			if (_tapZone.GetComponent<Collider>() == null)
				AddBox(_tapZone.gameObject, new Vector3(1.5f, 1.5f, 2.5f));
			// His body: a trigger as wide as the three lanes, so the hero runs into him, not past him.
			if (GetComponent<Collider>() == null)
				AddBox(gameObject, new Vector3(4.0f, 1.5f, 1.5f));

			_eventReceiver = new EventReceiver(gameObject);
		}

		/// <summary>
		/// A trigger box of the given size standing on the owner's origin.
		/// </summary>
		private static void AddBox(GameObject owner, Vector3 size)
		{
			BoxCollider box = owner.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			box.center = new Vector3(0.0f, size.y * 0.5f, 0.0f);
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
