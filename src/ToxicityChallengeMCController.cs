using UnityEngine;

/// <summary>
/// The player's hand on the Toxicity Challenge hero: left and right (arrows, A/D, stick, d-pad,
/// horizontal swipes) change lane; up (arrows, W, swipe up) jumps; down (S, swipe down) slides.
/// Nothing is read while the game is paused or the input is locked (tutorial).
/// </summary>
public class ToxicityChallengeMCController : MonoBehaviour
{
	public const float kf_HorizontalAngleRange = 40.0f;

	/// <summary>
	/// The three lanes, left to right; ke_Lane2 runs on the middle lane spline.
	/// </summary>
	public enum eLanes
	{
		ke_Lane1 = 0,
		ke_Lane2,
		ke_Lane3,
	}

	private ToxicityChallengeMCControl mo_Control;

	public ToxicityChallengeMCControl Control
	{
		get { return mo_Control; }
	}

	public void AttachToControl(ToxicityChallengeMCControl control)
	{
		mo_Control = control;
	}

	private void Update()
	{
		if (mo_Control == null || mo_Control.ControlledObject == null || GameFlowManager.IsPaused())
			return;

		if (ManagerSingleton<GameManager>.IsValid() && ManagerSingleton<GameManager>.Instance.IsLockedInput)
			return;

		int horizontal = InputController.GetDirection("Joystick Horizontal");
		if (horizontal == 0)
			horizontal = InputController.GetDirection("Dpad Horizontal");
		int vertical = InputController.GetDirection("Joystick Vertical");
		if (vertical == 0)
			vertical = InputController.GetDirection("Dpad Vertical");

		if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A) || horizontal == -1)
			Send(180.0f);
		else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D) || horizontal == 1)
			Send(0.0f);
		else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W) || vertical == 1)
			Send(90.0f);
		else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S) || vertical == -1)
			Send(270.0f);

		InputController input = InputController.GetInstance();
		if (input != null && input.AssignedTouches != null && input.AssignedTouches.Count > 0)
		{
			TouchInfo touch = input.AssignedTouches[0].GetTouchInfo();
			if (touch.IsSwiped())
				Send(VectorTools.GetAbsoluteAngle(touch.GetSwipeDirection()));
		}
	}

	/// <summary>
	/// A move in a direction given as an angle (0 right, 90 up), sorted in 40-degree sectors around
	/// the horizontal as the Chase Archie controller does.
	/// </summary>
	private void Send(float angle)
	{
		if (angle <= kf_HorizontalAngleRange || angle >= 360.0f - kf_HorizontalAngleRange)
			mo_Control.RequestLaneChange(1);
		else if (angle < 180.0f - kf_HorizontalAngleRange)
			mo_Control.ControlledObject.EventReceiver.SendEvent(ToxicityChallengeMCEventList.eEvents.ke_Jump);
		else if (angle < 180.0f + kf_HorizontalAngleRange)
			mo_Control.RequestLaneChange(-1);
		else
			mo_Control.ControlledObject.EventReceiver.SendEvent(ToxicityChallengeMCEventList.eEvents.ke_Slide);
	}
}
