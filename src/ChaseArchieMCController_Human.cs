/*
 * Turns player input into events for the chasing character each frame while the game is not
 * paused. Update first reads Archie's own tap zone. Through the global input controller it then
 * reads keyboard and gamepad buttons, screen touches and swipes. Each result goes either straight
 * to the controlled object or to its event receiver, depending on the event type. When input is
 * locked, only a tutorial path and screen touches still act. The accelerometer choice comes from
 * game settings in Start and is pushed into whichever control is attached, so the control's analog
 * ride mode follows it.
 */
using UnityEngine;
using P31.ThePit.DataInfo;
using P31.ThePit;

public class ChaseArchieMCController_Human : ChaseArchieMCController
{
	/// <summary>
	/// Half-width in degrees of the swipe bands centred on 0 and 180; with 40 the right band covers
	/// 0 to 40 and 320 to 360, and the left band covers 140 to 220.
	/// </summary>
	public const float kf_HorizontalAngleRange = 40.0f;
	
	private bool mb_UseAccelerometer = true;
	
	private static float mNextEvent = 0;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		// The property setter is used rather than the field, so an attached control also gets its
		// analog ride mode set from the saved setting.
		pb_UseAccelerometer = ManagerSingleton<SettingsManager>.Instance.GameSettings.UseAccelerometer;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void AttachToControl( ChaseArchieMCControl ao_Control )
	{
		base.AttachToControl( ao_Control );
		
		// Reapplies the stored choice to the newly attached control, since the setter only reaches
		// a control that exists at the moment it runs.
		pb_UseAccelerometer = mb_UseAccelerometer;
	}

	/// <summary>
	/// Returns the global input controller; the touch and swipe checks in Update read its assigned
	/// touches, while the egg tap reads Archie's own tap zone instead.
	/// </summary>
	public InputControl GetInputControl()
	{
		return InputController.GetInstance();
	}
	
	/// <summary>
	/// Setting this stores the value and, when a control is attached, mirrors it into that
	/// control's analog ride mode.
	/// </summary>
	public bool pb_UseAccelerometer
	{
		get { return mb_UseAccelerometer; }
		set 
		{
			mb_UseAccelerometer = value;
			if( Control != null )
			{
				Control.pb_RideModeAnalog = value;	
			}
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// Returning here skips every input check, so nothing pressed during a pause is turned into
		// an event.
		if( GameFlowManager.IsPaused() )
		{
			return;
		}
		
		//
		// Tap to knock the egg out of Archies mouth
		//
		if( Control != null && Control.po_Archie != null )
		{
			InputControl control = Control.po_Archie.po_TapZone;
			
			// Only the first assigned touch is looked at; a click on it sends ArchieTapped to the
			// controlled object.
			if( control.AssignedTouches != null && control.AssignedTouches.Count > 0 )
			{
				InputController.sAssignedTouch assignedTouch = control.AssignedTouches[ 0 ];

				TouchInfo TI = assignedTouch.GetTouchInfo();
				
				if( TI.IsClicked() )
				{
					Control.ControlledObject.SendEvent( ChaseArchieMC.eEvents.ke_ArchieTapped );	
				}
			}
		}
		
		
		
		if( Control != null && InputController.GetInstance() != null )
		{
			// Locked input blocks this branch and the swipe block below; the tap-zone check above
			// and the touch block below still run.
			if( !Control.ControlledObject.IsLockedInput )
			{
				
				//
				// Accelerometer:
				//
				if( pb_UseAccelerometer )
				{
					// Overwritten each frame with the force from the input controller while the
					// accelerometer is on; when it is off, the last written value stays.
					Control.pf_AccelerometerXPercent = InputController.GetInstance().GetAccelerometerForceX();
				}
				
				// Pressing H sends the Hit event directly to the event receiver.
				if( Input.GetKeyDown(KeyCode.H) )
				{
					Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >( ChaseArchieMCEventList.eEvents.ke_Hit );
				}
				
				//
				// Keyboard:
				//
			    int HorizontalInput = 0;
			    // The joystick wins, and the D-pad is read only when the joystick gives 0, so a
			    // single value per axis is compared below against 1 and -1.
			    HorizontalInput = InputController.GetDirection( "Joystick Horizontal" );
			   
			
			    if (HorizontalInput == 0) HorizontalInput = InputController.GetDirection( "Dpad Horizontal" );
			
			
			    int VerticalInput = 0;
			    VerticalInput = InputController.GetDirection( "Joystick Vertical" );
			    if (VerticalInput == 0 ) 
			    	VerticalInput = InputController.GetDirection( "Dpad Vertical" );
			
				// The else-if chain lets one action fire per frame, in the order right, up, left,
				// down, confirm; pressing D and W together gives only the right action.
				if ( Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D) || HorizontalInput == 1 )
				{
					Debug.Log("Fensafen Clicked on Right button");
					// While the camera is in its riding state, a right press acts like a tap on
					// the right of the screen instead of a strafe; the left branch below does the
					// same.
					if (ChaseArchieCameraManager.Instance.IsRidingState() == true) {
						Control.ControlledObject.SendEvent(
					        ChaseArchieMC.eEvents.ke_ScreenTappedRight );
					}
					else 
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
							ChaseArchieMCEventList.eEvents.ke_StrafeRight );	
					}
				}
				else if ( Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W) || VerticalInput == 1 )
				{
					Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
						ChaseArchieMCEventList.eEvents.ke_Jump );
				}
				else if ( Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A) || HorizontalInput == -1 )
				{
					Debug.Log("Fensafen Clicked on Left button");
					if (ChaseArchieCameraManager.Instance.IsRidingState() == true) {
						Control.ControlledObject.SendEvent(
					        ChaseArchieMC.eEvents.ke_ScreenTappedLeft );
					}
					else 
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
							ChaseArchieMCEventList.eEvents.ke_StrafeLeft );	
					}
				}
				else if ( Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S) || VerticalInput == -1)
				{
					Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
						ChaseArchieMCEventList.eEvents.ke_Slide );
				}
				else if( Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Joystick A") )
				{
					Debug.Log("Fensafen Clicked on Space button");
					// Return or the A button stands in for the egg tap.
					Control.ControlledObject.SendEvent( ChaseArchieMC.eEvents.ke_ArchieTapped );
				}
			}
			else if ( ManagerSingleton<CA_HUDData>.Instance.IsPauseEnabled == true 
				&& ManagerSingleton<GameManager>.Instance.IsTutorialLevel == true ) 
			{
				// With input locked, only a tutorial level with pause enabled still listens, and
				// only while the character can pounce or riding time is on; keys then map to the
				// same screen-tap events a touch would send.
				if ( ChaseArchieGameManager.Instance.GetMainCharacterControl().CanPounce() == true
				   	|| CA_TutorialManager.Instance.IsRidingTimeActivated == true )
				{
					
					int HorizontalInput = 0;
				    HorizontalInput = InputController.GetDirection( "Joystick Horizontal" );
				    if (HorizontalInput == 0 ) HorizontalInput = InputController.GetDirection( "Dpad Horizontal" );
				    int VerticalInput = 0;
				    VerticalInput = InputController.GetDirection( "Joystick Vertical" );
				    if (VerticalInput == 0) VerticalInput = InputController.GetDirection( "Dpad Vertical" );
				
					
					// Confirm sends ScreenTapped and then ArchieTapped, so one press raises both
					// the general tap and the egg tap.
					if( Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Joystick A") )
					{
						Control.ControlledObject.SendEvent( ChaseArchieMC.eEvents.ke_ScreenTapped );
						Control.ControlledObject.SendEvent( ChaseArchieMC.eEvents.ke_ArchieTapped );
					}
					else if ( Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D) || HorizontalInput == 1 )
					{
						Control.ControlledObject.SendEvent(
					        ChaseArchieMC.eEvents.ke_ScreenTappedRight );
					}
					else if( Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A) || HorizontalInput == -1 )
					{
						Control.ControlledObject.SendEvent(
						    ChaseArchieMC.eEvents.ke_ScreenTappedLeft );
					}
					else if( Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W) || VerticalInput == 1 )
					{
						Control.ControlledObject.SendEvent(
						    ChaseArchieMC.eEvents.ke_UpperThirdOfScreenTapped );
					}
				}
			}
			
			//
			// Touch:
			//
			if( GetInputControl().AssignedTouches != null && GetInputControl().AssignedTouches.Count > 0 )
			{
				// Runs whether or not input is locked; a press sends ScreenTapped, then exactly
				// one of right or left, then the upper-third event when it applies.
				InputController.sAssignedTouch assignedTouch = GetInputControl().AssignedTouches[ 0 ];

				TouchInfo TI = assignedTouch.GetTouchInfo();
			
				if( TI.IsPressed() )
				{
					Control.ControlledObject.SendEvent( ChaseArchieMC.eEvents.ke_ScreenTapped );
					
					// On a 1080-pixel-wide screen, x 600 is past the 540 midpoint and counts as
					// right; x of exactly 540 counts as left.
					if( TI.GetPosition().x > Screen.width * 0.5f )
					{
						Control.ControlledObject.SendEvent(
						        ChaseArchieMC.eEvents.ke_ScreenTappedRight );
					}
					else
					{
						Control.ControlledObject.SendEvent(
						    ChaseArchieMC.eEvents.ke_ScreenTappedLeft );
					}
					
					// On a 1920-pixel-tall screen, y must exceed about 1278.7 for the upper-third
					// event.
					if( TI.GetPosition().y > Screen.height * 0.666f )
					{
						Control.ControlledObject.SendEvent(
						    ChaseArchieMC.eEvents.ke_UpperThirdOfScreenTapped );
					}
				}
			}
			
			//Touch to track swipes
			
			if( GetInputControl() != null )
			if( !Control.ControlledObject.IsLockedInput && GetInputControl().AssignedTouches != null && GetInputControl().AssignedTouches.Count > 0 )
			{
				// Swipes act only when input is unlocked, and only the first touch is checked.
				InputController.sAssignedTouch assignedTouch = GetInputControl().AssignedTouches[ 0 ];

				TouchInfo TI = assignedTouch.GetTouchInfo();
				
				if( TI.IsSwiped() )
				{
					Vector2 lo_SwipeDir = TI.GetSwipeDirection();
				    float lf_Angle = VectorTools.GetAbsoluteAngle( lo_SwipeDir );
					// At most 40 or at least 320 is right, below 140 is jump, below 220 is left,
					// and 220 to 320 is slide; for example, 90 gives a jump and 250 a slide.
					if( lf_Angle <= kf_HorizontalAngleRange || lf_Angle >= (360.0f - kf_HorizontalAngleRange) )
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
								ChaseArchieMCEventList.eEvents.ke_StrafeRight );
					}
					else if( lf_Angle < (180.0f - kf_HorizontalAngleRange) )
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
								ChaseArchieMCEventList.eEvents.ke_Jump );
					}
					else if( lf_Angle < (180.0f + kf_HorizontalAngleRange) )
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
								ChaseArchieMCEventList.eEvents.ke_StrafeLeft );
					}
					else
					{
						Control.ControlledObject.po_EventReceiver.SendEvent< ChaseArchieMCEventList.eEvents >(
								ChaseArchieMCEventList.eEvents.ke_Slide );
					}
				}
			}
		}
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if( GameFlowManager.IsPaused() )
		{
			return;
		}
	}
}
