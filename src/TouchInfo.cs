/*
 * Tracks one pointer through a per-frame state machine that classifies it as pressed, idle, held,
 * moving, swiping, tapped or released. Subclasses supply Position, Released, Disappeared and
 * GetId. Update runs the current state's callback, which samples the position into a short history
 * buffer and may request a change, and then runs the exit and enter callbacks within the same
 * call. Speeds are computed from that buffer and compared with thresholds converted from
 * centimetres to pixels using the device DPI. Tapped and Released each last one Update before the
 * touch becomes Invalid, after which Exists is false and Update does nothing.
 */
using UnityEngine;

public abstract class TouchInfo
{	
	public const float kf_HoldDetectTime = 0.05f; // This touch info needs to stay still for at least this amount of seconds before being considered as Held
	public const float kf_MoveDetectMinimumDistance = 0.05f; // in centimetres
	public const float kf_SwipeDetectMinimumDistance = 0.1f; // in centimetres
	/// <summary>
	/// Speed thresholds are in centimetres per second here and are converted to pixels per second
	/// below, matching GetAverageSpeed, which measures pixels over seconds of mf_TimeAlive.
	/// </summary>
	public const float kf_MoveStartDetectSpeed = 0.2f;	
	public const float kf_MoveStopDetectSpeed = 0.2f; 	
	public const float kf_SwipeStartDetectSpeed = 0.25f; 
	public const float kf_SwipeStopDetectSpeed = 0.05f; 
	/// <summary>
	/// This is in degrees and is compared with Vector2.Angle, which returns 0 to 180.
	/// </summary>
	public const float kf_SwipeAngleChangeTolerance = 90f; // start dectect a swipe change if we have change our angle by this amount

	private float mf_holdTimer; // When reaches 0, the touch is Held	
	
	/// <summary>
	/// The integer value of each state indexes the three callback arrays built in the constructor,
	/// so their order must match this enum; ke_Count only bounds the range and has no callbacks.
	/// </summary>
	protected enum eState { ke_Pressed, ke_Idle, ke_Move, ke_Swiping, ke_Held, ke_Tapped, ke_Released, ke_Invalid, ke_Count };
	/// <summary>
	/// ke_ExitState means a change was requested during the current callback, and ke_EnterState
	/// means the current state's enter callback is still due.
	/// </summary>
	private enum eSMState { ke_Idle, ke_ExitState, ke_EnterState };
	private int mi_State;
	private int mi_NextState;
	/// <summary>
	/// State_Released_Enter reads this value to skip swipe detection when the touch arrives from
	/// ke_Swiping.
	/// </summary>
	private int mi_PreviousState;
	protected StateCallback[] mtc_stateEnterCallback;
	protected StateCallback[] mtc_stateCallback;
	protected StateCallback[] mtc_stateExitCallback;

	protected Vector2 mv2_StartPosition;
	protected Vector2 mv2_StoppedPosition;
	protected Vector2 mv2_StartMovePosition;	
	/// <summary>
	/// This uses the same time base as the buffered frames (mf_TimeAlive), and OnStartMove sets it.
	/// </summary>
	public float mf_StartMoveTime;
	/// <summary>
	/// The buffer is sized from this value at construction, and every buffer helper indexes with
	/// it, so it must be at least 1 and must not change after construction.
	/// </summary>
	public int ki_NumBufferFrames = 5;
	
	protected Vector2 mv2_Position;
	private struct sBufferedFrame
	{
		public Vector2 mv2_Position;
		public float f_Time;
	};		
	/// <summary>
	/// Slot 0 holds the newest sample and the last slot holds the oldest.
	/// </summary>
	private sBufferedFrame[] mto_BufferedPositions;
		
	/// <summary>
	/// These stay true for the rest of the touch once set, while the three flags below are cleared
	/// at the start of every Update.
	/// </summary>
	private bool mb_WasHeld;
	private bool mb_WasSwiped;
	private bool mb_WasMoved;
	
	private bool mb_Swipe; // Just became a swipe this frame
	private bool mb_Stop; // stopped from moving or swiping
	private bool mb_Move; // Just became a move this frame
	protected Vector2 mv2_SwipeDirection;
	/// <summary>
	/// This is the sum of Time.deltaTime over every sampled frame, and it timestamps the buffered
	/// frames, so buffer times are relative to when sampling began.
	/// </summary>
	protected float mf_TimeAlive;
	private eSMState me_SMState;
	
	/// <summary>
	/// These are computed once, when the class is first initialized, from
	/// DeviceManager.Instance.Dpi at that moment. For example, 0.25 cm/s at 160 dpi becomes 0.25 /
	/// 2.54 * 160, about 15.7 px/s.
	/// </summary>
	public	static	float		m_GetSwipeStartDetectSpeed	   = GetSwipeStartDetectSpeed();
	public	static	float		m_GetSwipeStopDetectSpeed	   = GetSwipeStopDetectSpeed();
	public	static	float		m_GetMoveDetectMinimumDistance = GetMoveDetectMinimumDistance();
	public	static	float		m_GetSwipeDetectMinimumDistance = GetSwipeDetectMinimumDistance();
	public	static	float		m_GetMoveStartDetectSpeed = GetMoveStartDetectSpeed();
	public	static	float		m_GetMoveStopDetectSpeed = GetMoveStopDetectSpeed();

	/// <summary>
	/// Static initializers run in textual order, so the base values above already exist here. The
	/// squares let callers compare sqrMagnitude without a square root: 0.1 cm at 160 dpi is about
	/// 6.3 px, which squares to about 39.7.
	/// </summary>
	public	static	float   	m_GetSwipeDetectMinimumDistanceSquare = m_GetSwipeDetectMinimumDistance * m_GetSwipeDetectMinimumDistance;
	public	static	float   	m_GetMoveDetectMinimumDistanceSquare  = m_GetMoveDetectMinimumDistance  * m_GetMoveDetectMinimumDistance;
	
    public TouchInfo()
	{
		mb_Swipe = false;
		mb_Move = false;
		mb_Stop = false;
		mb_WasHeld = false;
		mb_WasSwiped = false;
		mb_WasMoved = false;
		mf_TimeAlive = 0f;
		// Position() runs before the subclass constructor body, so any subclass field it reads
		// still holds its default value; TouchscreenTouch samples its finger again once it is set.
		mv2_StartPosition = mv2_StoppedPosition = mv2_Position = Position();
		
		// Every slot starts with the same position and time, so the average speed reads 0 until
		// real samples arrive.
		mto_BufferedPositions = new sBufferedFrame[ki_NumBufferFrames];
		for ( int i = 0; i < ki_NumBufferFrames; i++ )
		{						
			mto_BufferedPositions[i].mv2_Position = mv2_StartPosition;
			mto_BufferedPositions[i].f_Time = mf_TimeAlive;
		}		
		
		mtc_stateEnterCallback = new StateCallback[]
		{
			State_Pressed_Enter,
			State_Idle_Enter,
			State_Move_Enter,
			State_Swipe_Enter,
			State_Held_Enter,
			State_Tapped_Enter,
			State_Released_Enter,
			State_Invalid_Enter
		};
		
		mtc_stateCallback = new StateCallback[]
		{
			State_Pressed,
			State_Idle,
			State_Move,
			State_Swipe,
			State_Held,
			State_Tapped,
			State_Released,
			State_Invalid
		};

		mtc_stateExitCallback = new StateCallback[]
		{
			State_Pressed_Exit,
			State_Idle_Exit,
			State_Move_Exit,
			State_Swipe_Exit,
			State_Held_Exit,
			State_Tapped_Exit,
			State_Released_Exit,
			State_Invalid_Exit
		};
		
		// Starting in ke_EnterState at state 0 (ke_Pressed) means the first Update runs
		// State_Pressed before any enter callback. A change requested there replaces the pending
		// enter, so the enter callback that runs is the next state's.
		me_SMState = eSMState.ke_EnterState;
		mi_State = 0;
		ResetHoldTimer();
	}
	
    public abstract int GetId();
	protected abstract bool Released(); // finger has Released this frame	
	protected abstract bool Disappeared(); // finger has Disappeared this frame
	protected abstract Vector2 Position(); 
	
	private static float GetSwipeStartDetectSpeed() { Debug.Log("D3 GetSwipeStartDetectSpeed : "+kf_SwipeStartDetectSpeed/2.54f*DeviceManager.Instance.Dpi); return kf_SwipeStartDetectSpeed / 2.54f * DeviceManager.Instance.Dpi; }
	private static float GetSwipeStopDetectSpeed() { Debug.Log("D3 GetSwipeStopDetectSpeed : "+kf_SwipeStopDetectSpeed/2.54f*DeviceManager.Instance.Dpi); return kf_SwipeStopDetectSpeed / 2.54f * DeviceManager.Instance.Dpi; }
	private static float GetMoveDetectMinimumDistance() { Debug.Log("D3 GetMoveDetectMinimumDistance : "+kf_MoveDetectMinimumDistance/2.54f*DeviceManager.Instance.Dpi); return kf_MoveDetectMinimumDistance / 2.54f * DeviceManager.Instance.Dpi; }
	private static float GetSwipeDetectMinimumDistance() { Debug.Log("D3 GetSwipeDetectMinimumDistance : "+kf_SwipeDetectMinimumDistance/2.54f*DeviceManager.Instance.Dpi); return kf_SwipeDetectMinimumDistance / 2.54f * DeviceManager.Instance.Dpi; }
	private static float GetMoveStartDetectSpeed() { Debug.Log("D3 GetMoveStartDetectSpeed : "+kf_MoveStartDetectSpeed/2.54f*DeviceManager.Instance.Dpi); return kf_MoveStartDetectSpeed / 2.54f * DeviceManager.Instance.Dpi; }
	private static float GetMoveStopDetectSpeed() { Debug.Log("D3 GetMoveStopDetectSpeed : "+kf_MoveStopDetectSpeed/2.54f*DeviceManager.Instance.Dpi); return kf_MoveStopDetectSpeed / 2.54f * DeviceManager.Instance.Dpi; }
		
	// Positions
	public Vector2 GetStartPosition()
	{
		return mv2_StartPosition;
	}
	
	public Vector2 GetStoppedPosition()
	{
		return mv2_StoppedPosition;
	}
	
	protected void SetStoppedPosition( Vector2 av2_StoppedPosition )
	{
		mv2_StoppedPosition = av2_StoppedPosition;
	}
	
	public Vector2 GetStartMovePosition()
	{
		return mv2_StartMovePosition;
	}
	
	protected void SetStartMovePosition( Vector2 av2_StartMovePosition )
	{
		mv2_StartMovePosition = av2_StartMovePosition;
	}

	public float GetTimeSinceMoveStart()
	{
		return GetNewestBufferedFrame().f_Time - mf_StartMoveTime;
	}	
	
	public Vector2 GetMovement()
	{
		return GetNewestBufferedFrame().mv2_Position - GetStartMovePosition();
	}
	
	public Vector2 GetPosition()
	{
		return mv2_Position;
	}
	
	public Vector2 GetDeltaPos()
	{
		return GetPosition() - GetPreviousBufferedFrame().mv2_Position;	
	}
		
	public Vector2 GetDeltaPosFromStart()
	{
		return GetPosition() - GetStartPosition();
	}
	
	public Vector2 GetDeltaPosFromStopped()
	{			
		return GetPosition() - GetStoppedPosition();
	}

	// Swipe flags	
	public bool WasHeld() { return mb_WasHeld; }
	public bool WasSwiped() { return mb_WasSwiped; }
	public bool WasMoved() { return mb_WasMoved; }
	
	// Swipe states
	public bool IsSwiped() { return mb_Swipe; }
	public bool IsStopped() { return mb_Stop; }
	public bool IsMoved() { return mb_Move; }
	
	public Vector2 GetSwipeDirection()
	{
		return mv2_SwipeDirection;
	}
		
	public float GetDeltaTime()
	{
		return mf_TimeAlive;
	}

	public virtual void Update()
	{			
		// The one-frame flags are cleared before the callbacks run. A flag set by an enter
		// callback in this call therefore stays visible to callers until the next Update.
		mb_Swipe = false;
		mb_Move = false;
		mb_Stop = false;
		
		// Once the state is ke_Invalid, no callback runs again, so the touch stays invalid.
		if ( Exists() )
		{
			mtc_stateCallback[mi_State]();
			
			if ( me_SMState == eSMState.ke_ExitState )
			{
				mtc_stateExitCallback[mi_State]();
				me_SMState = eSMState.ke_EnterState;
				mi_PreviousState = mi_State;
				// The switch happens after the old state's callback has returned, so the new
				// state's update callback first runs on the next Update, while its enter callback
				// runs now.
				mi_State = mi_NextState;
			}

			if ( me_SMState == eSMState.ke_EnterState )
			{
				mtc_stateEnterCallback[mi_State]();
				me_SMState = eSMState.ke_Idle;
			}
		}
	}
		
	/* Get state */
	public bool IsPressed()
	{
		return GetState() == eState.ke_Pressed;
	}

	public bool IsIdle()
	{
		return GetState() == eState.ke_Idle;
	}
	
	public bool IsReleased()
	{
		// Both terminal states count as released, so callers see IsReleased for exactly one Update
		// whichever way the touch ended.
		return GetState() == eState.ke_Released || GetState() == eState.ke_Tapped;
	}
		
	public bool IsClicked()
	{
		// A swipe detected on entry to ke_Tapped or ke_Released also sets WasSwiped, so a flick
		// lifted quickly is not counted as a click.
		return IsReleased() && IsSwiped() == false && WasSwiped() == false;
	}
	
	public bool IsSwipping()
	{
		return GetState() == eState.ke_Swiping;
	}
	
	public bool IsMoving()
	{
		return GetState() == eState.ke_Move;
	}
	
	public bool IsHeld()
	{
		return GetState() == eState.ke_Held;
	}
	
	public bool IsTapped()
	{
		return GetState() == eState.ke_Tapped;
	}
	
	public bool Exists()
	{
		return GetState() != eState.ke_Invalid;
	}
	
	/// <summary>
	/// Averaged over the whole buffer. For example, 40 px between the oldest and newest samples
	/// taken 0.1 s apart gives 400 px/s. No time between them (a time scale of 0) gives 0.
	/// </summary>
	private float GetAverageSpeed()
	{ 
		float d = (GetNewestBufferedFrame().mv2_Position - GetOldestBufferedFrame().mv2_Position).magnitude;
		float t = (GetNewestBufferedFrame().f_Time - GetOldestBufferedFrame().f_Time);
		
		return t > 0f ? d / t : 0f;		
	}	

	// Buffered positions
	private sBufferedFrame GetOldestBufferedFrame()	{	return mto_BufferedPositions[ki_NumBufferFrames - 1]; }
	private sBufferedFrame GetNewestBufferedFrame() { return mto_BufferedPositions[0]; }
	/// <summary>
	/// With a one-slot buffer this falls back to the newest frame, and GetDeltaPos then returns
	/// zero.
	/// </summary>
	private sBufferedFrame GetPreviousBufferedFrame()
	{ 
		if ( ki_NumBufferFrames > 1 )
		{
			return mto_BufferedPositions[1]; 
		}
	
		return mto_BufferedPositions[0]; 
	}

	/// <summary>
	/// Because every slot gets the same time, the average speed reads 0 until new samples spread
	/// the times apart.
	/// </summary>
	protected void ResetBufferedFrames( Vector2 av2_Position, float af_Time )
	{
		for ( int i = 0; i < ki_NumBufferFrames; i++ )
		{						
			mto_BufferedPositions[i].mv2_Position = av2_Position;
			mto_BufferedPositions[i].f_Time = af_Time;
		}		
	}
		
	private void BufferFrame( Vector2 av2_Position, float af_Time )
	{
		// Move the positions down
		for ( int i = ki_NumBufferFrames - 1; i > 0 ; i-- )
			mto_BufferedPositions[i] = mto_BufferedPositions[i-1];
			
		mto_BufferedPositions[0].mv2_Position = av2_Position;
		mto_BufferedPositions[0].f_Time = af_Time;
	}
	
	public void DebugPrintBufferedFrames()
	{
		string log = string.Empty;
		for ( int i = 0; i < ki_NumBufferFrames; i++)
		{			
			log += string.Format( "{0},{1} - ", mto_BufferedPositions[i].mv2_Position, mto_BufferedPositions[i].f_Time );
		}
		
		Debug.Log( log );
	}
	
	private void ResetHoldTimer()
	{
		mf_holdTimer = kf_HoldDetectTime;
	}
	
	/// <summary>
	/// Only the non-terminal state callbacks call this, and only while the pointer is present, so
	/// the position and buffer stay frozen from the frame the touch ends.
	/// </summary>
	private void UpdateTouchInfo()
	{
		mv2_Position = Position();
		mf_TimeAlive += Time.deltaTime;
		BufferFrame( mv2_Position, mf_TimeAlive );
	}

	public bool DetectSwipe()
	{
		// Both tests must pass: with the 160 dpi figures, a buffer covering 40 px in 0.1 s (400
		// px/s) clears the speed test, but it is still rejected unless the current position is
		// more than about 6.3 px from the stopped position.
		if ( GetAverageSpeed() > m_GetSwipeStartDetectSpeed )
		{	
			if ( ( GetPosition() - GetStoppedPosition() ).sqrMagnitude > m_GetSwipeDetectMinimumDistanceSquare )
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool DetectSwipeDirectionChange()
	{
	// we have just changed direction
		Vector2 newDirection = GetNewestBufferedFrame().mv2_Position - GetPreviousBufferedFrame().mv2_Position;
		float angleChange = Mathf.Abs( Vector2.Angle( newDirection, mv2_SwipeDirection ) );
		if ( angleChange > kf_SwipeAngleChangeTolerance )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// This records the origin and start time that GetMovement and GetTimeSinceMoveStart measure
	/// from.
	/// </summary>
	private void OnStartMove()
	{	
		mb_WasMoved = true;
		mb_Move = true;
		SetStartMovePosition( GetNewestBufferedFrame().mv2_Position );
		mf_StartMoveTime = GetNewestBufferedFrame().f_Time;
	}
	
	private void OnStop()
	{
		mb_Stop = true;
	}
	
	public delegate void StateCallback();

/* State machine: Generic functions*/
	protected void SM_ChangeState( int ai_state )
	{
		DebugTools.Assert( ai_state >= 0 && ai_state < mtc_stateCallback.Length, string.Format( "Invalid State {0}\n", ai_state ) );
		mi_NextState = ai_state;
		me_SMState = eSMState.ke_ExitState;		
	}
	
	private void ChangeState( eState ae_state )
	{
		SM_ChangeState( (int)ae_state );
	}
	
	private eState GetState()
	{
		DebugTools.Assert( mi_State >= 0, string.Format( "Touch Info State {0} is invalid\n", mi_State ) );
		DebugTools.Assert( mi_State < (int)eState.ke_Count, string.Format( "Touch Info State {0} is invalid\n", mi_State ) );
		return (eState)mi_State;
	}
	
	public void DebugPrintState()
	{
		Debug.Log( string.Format( "{0}\n", (eState)mi_State ) );
	}
	
/* State machine: Pressed */
	private void State_Pressed_Enter()
	{
		SetStoppedPosition( GetNewestBufferedFrame().mv2_Position );
	}
	
	/// <summary>
	/// Every branch requests a change, so ke_Pressed lasts exactly one Update, and a finger lifted
	/// on that frame goes straight to ke_Tapped.
	/// </summary>
	private void State_Pressed()
	{					
		// The position is not sampled here, because the pointer can no longer be read.
		if ( Disappeared() )
		{
			ChangeState( eState.ke_Tapped );
		}			
		else
		{	
			UpdateTouchInfo();
		
			if ( Released() )
			{
				ChangeState( eState.ke_Tapped );
			}
			else if ( DetectMove() )
			{
// We have detected a move						
				if ( DetectSwipe() )
				{
					ChangeState( eState.ke_Swiping );
				}
				else
				{
					ChangeState( eState.ke_Move );			
				}
			}
			else
			{
				ChangeState( eState.ke_Idle );
			}
		}
	}
	
	private void State_Pressed_Exit()
	{				
	}	
	
/* State machine: Idle */	
	private void State_Idle_Enter()
	{
		// DetectMoveMinimumDistance measures from this point, so re-entering Idle restarts the
		// distance test from where the pointer settled.
		SetStoppedPosition( GetNewestBufferedFrame().mv2_Position );
	}
	
	private void State_Idle()
	{
		if ( Disappeared() )
		{
			ChangeState( eState.ke_Tapped );				
		}			
		else
		{	
			UpdateTouchInfo();
		
			if ( Released() )
			{
				ChangeState( eState.ke_Tapped );
			}
			else if ( DetectMove() )
			{
// We have detected a move
				if ( DetectSwipe() )
				{
					ChangeState( eState.ke_Swiping );
				}
				else
				{
					ChangeState( eState.ke_Move );			
				}
			}
			else 
			{								
				// The hold timer is set only in the constructor, so idle time adds up across
				// separate visits to Idle. At 60 fps the 0.05 s budget runs out after about three
				// or four still frames.
				mf_holdTimer -= Time.deltaTime;
				if ( mf_holdTimer <= 0f )
				{	
					ChangeState( eState.ke_Held );
				}						
			}
		}
	}
	
	private void State_Idle_Exit()
	{				
	}
	
	public bool DetectMove()
	{
		// Both a speed above the move start threshold and a distance beyond the minimum from the
		// stopped position are needed, so slow drift never counts as a move.
		if ( GetAverageSpeed() > m_GetMoveStartDetectSpeed && DetectMoveMinimumDistance() )
		{		
			return true;
		}
		
		return false;		
	}
	
	public bool DetectMoveMinimumDistance()
	{
		if ( GetDeltaPosFromStopped().sqrMagnitude > m_GetMoveDetectMinimumDistanceSquare )
		{
			return true;
		}

		return false;
	}
	
/* State machine: Move */
	private void State_Move_Enter()
	{
		OnStartMove();		
	}
	
	private void State_Move()
	{
		// A touch that has moved ends in ke_Released rather than ke_Tapped.
		if ( Disappeared() )
		{
			ChangeState( eState.ke_Released );
			OnStop();
		}
		else
		{	
			UpdateTouchInfo();
		
			// Release is checked first, then promotion to a swipe, then slowing down.
			if ( Released() )
			{
				ChangeState( eState.ke_Released );
				OnStop();
			}
			else if ( DetectSwipe() )
			{
				ChangeState( eState.ke_Swiping );
			}
			else if ( GetAverageSpeed() <= m_GetMoveStopDetectSpeed )
			{			
				ChangeState( eState.ke_Idle );
				OnStop();
			}
		}
	}
	
	private void State_Move_Exit()
	{				
	}	
		
/* State machine: Swipe */
	private void State_Swipe_Enter()
	{	
		mb_WasSwiped = true;
		mb_Swipe = true;
		// The direction spans the whole buffer, not just the last step, and a buffer with no
		// displacement normalizes to zero.
		mv2_SwipeDirection = ( GetNewestBufferedFrame().mv2_Position - GetOldestBufferedFrame().mv2_Position ).normalized;
		OnStartMove();		
	}
	
	private void State_Swipe()
	{		
		if ( Disappeared() )
		{
			ChangeState( eState.ke_Released );
			OnStop();
		}
		else
		{		
			UpdateTouchInfo();
		
			if ( Released() )
			{
				ChangeState( eState.ke_Released );
				OnStop();
			}		
			else if ( GetAverageSpeed() <= m_GetSwipeStopDetectSpeed )
			{
				if ( GetAverageSpeed() <= m_GetMoveStopDetectSpeed )
				{
					ChangeState( eState.ke_Idle );	
					OnStop();
				}
				else
				{
					ChangeState( eState.ke_Move );
				}
			}
			else if ( DetectSwipeDirectionChange() )
			{	
				ChangeState( eState.ke_Idle );
				OnStop();
			}			
		}
	}
	
	private void State_Swipe_Exit()
	{				
	}
		
/* State machine: Held */		
	private void State_Held_Enter()
	{
		mb_WasHeld = true;
	}
	
	/// <summary>
	/// Unlike Move and Swipe, ending from Held calls no OnStop, so IsStopped stays false.
	/// </summary>
	private void State_Held()
	{
		if ( Disappeared() )
		{
			ChangeState( eState.ke_Released );
		}		
		else
		{						
			UpdateTouchInfo();
			
			if ( Released() )			
			{
				ChangeState( eState.ke_Released );
			}
			else if ( DetectMove() )
			{
				if ( DetectSwipe() )
				{
					ChangeState( eState.ke_Swiping );
				}
				else
				{
					ChangeState( eState.ke_Move );
				}
			}
		}
	}		
	
	private void State_Held_Exit()
	{
	}
		
/* State machine: Tapped */
	private void State_Tapped_Enter()
	{	
		// A flick lifted before Move or Swipe could be detected is still reported as a swipe,
		// using the buffer as it stood at the last sample.
		if ( DetectSwipe() )
		{
			mb_WasSwiped = true;
			mb_Swipe = true;
			mv2_SwipeDirection = ( GetNewestBufferedFrame().mv2_Position - GetOldestBufferedFrame().mv2_Position ).normalized;
			OnStartMove();		
			OnStop();
		}
	}
	
	private void State_Tapped()
	{	
		// Tapped lasts one Update, and then the touch becomes invalid.
		ChangeState( eState.ke_Invalid );
	}
	
	private void State_Tapped_Exit()
	{	
	}
	
/* State machine: Released */
	private void State_Released_Enter()
	{
		// Arriving from ke_Swiping, the swipe flags and direction were already set when that state
		// was entered, so detection is skipped.
		if ( mi_PreviousState != (int) eState.ke_Swiping  && DetectSwipe() )
		{
			mb_WasSwiped = true;
			mb_Swipe = true;
			mv2_SwipeDirection = ( GetNewestBufferedFrame().mv2_Position - GetOldestBufferedFrame().mv2_Position ).normalized;
			OnStartMove();
			OnStop();
		}
	}
	
	private void State_Released()
	{	
		ChangeState( eState.ke_Invalid );
	}
	
	private void State_Released_Exit()
	{	
	}

/* State machine: Invalid */	
	private void State_Invalid_Enter()
	{
	}
	
	private void State_Invalid()
	{
	}
	
	private void State_Invalid_Exit()
	{
	}
}
