using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// Base of what drives the Chase Archie hero (ChaseArchieMCController_Human reads the player's
	/// input): it is attached to the hero's ChaseArchieMCControl and sends its events through it.
	/// </summary>
	public class ChaseArchieMCController : MonoBehaviour
	{
		private ChaseArchieMCControl mo_Control;

		public ChaseArchieMCControl Control
		{
			get { return mo_Control; }
		}

		public virtual void AttachToControl( ChaseArchieMCControl ao_Control )
		{
			mo_Control = ao_Control;
		}

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void FixedUpdate()
		{
		}
	}
}
