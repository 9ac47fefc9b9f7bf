using UnityEngine;
using P31.ThePit.DataInfo;

namespace P31.ThePit
{
	/// <summary>
	/// Runs Archie along the track ahead of the hero: still during the countdown, at his level's speed
	/// during the chase (slowing down when too far ahead, unless ridden), and braking to a stop once
	/// the hero has won, which the hero's animator learns as DoneBreaking.
	/// </summary>
	public class ArchieControl : MonoBehaviour
	{
		private Archie _archie;
		private ChaseArchieMCControl _heroControl;
		private ArchieEventList _events;
		private float _speed;
		private float _brakeDeceleration;
		private bool _doneBreaking;

		public Archie ControlledObject
		{
			get { return _archie; }
		}

		public void AttachToControlledObject(Archie archie, ChaseArchieMCControl heroControl)
		{
			_archie = archie;
			_heroControl = heroControl;
			_events = archie.GetComponent<ArchieEventList>();
			Restart();
		}

		public void Restart()
		{
			_speed = 0.0f;
			_brakeDeceleration = 0.0f;
			_doneBreaking = false;
			if (_archie != null)
				_archie.RunSpeed = 0.0f;
		}

		private void FixedUpdate()
		{
			ChaseArchieGameManager gameManager = ChaseArchieGameManager.Instance;
			if (_archie == null || _heroControl == null || gameManager == null || GameFlowManager.IsPaused() || _archie.po_SplineFollowerData.IsPath(null))
				return;

			float dt = Time.fixedDeltaTime;
			bool ridden = _events != null && _events.ConsumeEvent(ArchieEventList.eEvents.ke_Ride);

			if (_heroControl.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Win))
			{
				if (_brakeDeceleration <= 0.0f)
					_brakeDeceleration = Mathf.Max(_speed * _speed / (2.0f * Archie_Data.Instance.BrakeDistance), 0.01f);

				_speed = Tools.MoveToTargetValue(_speed, 0.0f, _brakeDeceleration * dt);
				if (_speed <= 0.0f && !_doneBreaking)
				{
					_doneBreaking = true;
					_archie.po_Animator.SetBool("Win", true);
					_heroControl.ControlledObject.po_Animator.SetBool("Win", true);
					_heroControl.ControlledObject.po_Animator.SetBool("DoneBreaking", true);
				}
			}
			else if (!gameManager.IsRunning)
			{
				_speed = 0.0f;
			}
			else
			{
				_speed = gameManager.CurrentLevelData.ArchieRunSpeed;

				// His lead along the track (his way), negative when the hero is ahead.
				float lead = Vector3.Dot(_archie.GetPosition() - _heroControl.ControlledObject.GetPosition(), _archie.transform.forward);
				if (!ridden && lead > Archie_Data.Instance.MaxLeadDistance)
					_speed *= Archie_Data.Instance.SlowDownPercent;
			}

			_archie.RunSpeed = _speed;
			_archie.po_Animator.SetFloat("Moving Speed", _speed);

			if (_speed > 0.0f)
			{
				Vector3 previous = _archie.GetPosition();
				Vector3 next = _archie.po_SplineFollowerData.GetNextPosition(_speed * dt);
				if ((next - previous).sqrMagnitude > Archie_Data.Instance.StopMovementDistance * Archie_Data.Instance.StopMovementDistance)
					_archie.FaceDirection_XZ((next - previous).normalized);
				_archie.SetPosition(next);
			}
		}
	}
}
