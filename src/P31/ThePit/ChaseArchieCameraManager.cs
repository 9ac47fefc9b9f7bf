/*
 * Each late frame, this picks a camera state from the hero's status flags and eases the camera
 * toward an offset set in the hero's own frame, then aims it just above him. Win and fail share
 * one end offset, ahead of the hero and to his side. IsRidingState reports the state set by the
 * last LateUpdate.
 */
using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// The Chase Archie camera: it follows the hero from behind, higher and farther while he rides
	/// Archie (the riding state, in which left and right steer the ride instead of strafing).
	/// </summary>
	public class ChaseArchieCameraManager : ManagerSingleton<ChaseArchieCameraManager>
	{
		public enum eCameraState
		{
			ke_Run = 0,
			ke_Ride,
			ke_Win,
			ke_Fail,
		}

		private const float kf_FollowSharpness = 5.0f;
		private const float kf_LookHeight = 1.5f;
		private static readonly Vector3 kv3_RunOffset = new Vector3(0.0f, 4.0f, -7.0f);
		private static readonly Vector3 kv3_RideOffset = new Vector3(0.0f, 6.0f, -9.0f);
		private static readonly Vector3 kv3_EndOffset = new Vector3(3.0f, 3.0f, 6.0f);

		private eCameraState _state = eCameraState.ke_Run;

		public bool IsRidingState()
		{
			return _state == eCameraState.ke_Ride;
		}

		private void LateUpdate()
		{
			ChaseArchieGameManager gameManager = ChaseArchieGameManager.Instance;
			ChaseArchieMCControl control = gameManager != null ? gameManager.GetMainCharacterControl() : null;
			if (control == null || control.ControlledObject == null)
				return;

			// The order sets priority: a hero flagged both riding and winning gets the win view.
			if (control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Win))
				_state = eCameraState.ke_Win;
			else if (control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Fail))
				_state = eCameraState.ke_Fail;
			else if (control.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding))
				_state = eCameraState.ke_Ride;
			else
				_state = eCameraState.ke_Run;

			Transform target = control.ControlledObject.transform;
			Vector3 offset = _state == eCameraState.ke_Ride ? kv3_RideOffset : (_state == eCameraState.ke_Run ? kv3_RunOffset : kv3_EndOffset);
			Vector3 wanted = target.position + target.rotation * offset;

			// The camera closes a share of the remaining gap each frame: at 60 fps that is 5/60,
			// about 8%. From 0.2 s per frame up, it snaps to the spot.
			transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(kf_FollowSharpness * Time.deltaTime));
			Vector3 lookAt = target.position + Vector3.up * kf_LookHeight - transform.position;
			// When the camera sits exactly on the look point there is no direction, so the
			// rotation is kept.
			if (lookAt.sqrMagnitude > 0.0f)
				transform.rotation = Quaternion.LookRotation(lookAt);
		}
	}
}
