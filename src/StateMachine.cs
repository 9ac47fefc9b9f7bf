using UnityEngine;
using System;

/// <summary>
/// Simple State Machine Class
/// </summary>
public abstract class StateMachine : MonoBehaviour
{
	/// <summary>
	/// Start state of the machine
	/// </summary>
	public State mo_StartState;
	
	private State mo_CurrentState;
	private State mo_NextState;
	private State mo_LastState;
	
	/// <summary>
	/// Used to enable/disable debug message for this state machine
	/// </summary>
	public bool mb_Debug;
	
	/// <summary>
	/// Used to enable/disable debug message for states changes
	/// </summary>
	public bool mb_DebugStateChanges;
	
	private bool mb_EnableUpdate;
	private bool mb_IsStarted;
	private bool mb_IsStarting;
	
	private bool mb_PauseUpdate;
	private bool mb_NextStateIsDifferent = true;
	
	/// <summary>
	/// Avaible action flags : this bitmask is used to filter out some transitions in 
	/// ExecuteTransitions
	///
	/// For instance if you don't want to handle a transition while this flag is on 
	/// you just need to remove its bit from this mask
	/// </summary>
	protected uint mu32_AvailableAction = 0xFFFFFFFF;
	
	
	/// <summary>
	/// Should the state process be started automatically.
	/// Used to prevent auto start of a State machine when some initializations steps are need
	/// </summary>
	public bool mb_AutoStartStateMachine = true;
	
	/// <summary>
	/// Used to enable or not state change. It prevent any changeState command to work.
	/// Can be usefull to forbid some controller if another one should take the lead
	/// </summary>
	public bool mb_EnableStateChange = true;
	
	/// <summary>
	///
	/// CheckAndExecuteTransition : Must be implemented
	///
	/// This function is used to translate an ActionFlag to a new State change.
	///
	/// Must return true if transition has been found and executed.
	///
	/// </summary>
	public abstract bool CheckAndExecuteTransition(int au16_TransitionID);
	
	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// 
	/// Override the parent OnDestroy() function to add "OnDestroy()" behavior
	/// to your controller classes
	/// </summary>
	///
	protected virtual void OnDestroy() {}
	
	/// <summary>
	/// StateMachine awake function
	///
	/// If you override this function in your own state machine,
	/// call the parent Awake() within yours.
	///
	/// Otherwise you won't get console warning to check your general state machine setup.
	/// </summary>
	///
	protected virtual void Awake()
	{
		mb_IsStarted = false;
		
		// Check State Machine - We want to be sure it's properly setup
		if (mo_StartState == null)
		{
			DebugTools.Warning(string.Format("StateMachine {0} Has no start state!", this.gameObject.name));
			return;
		}
	}
	
	
	/// <summary>
	/// StateMachine start function - this is where it all start.
	/// 
	/// If you override this function in your own state machine,
	/// call the parent Start() within yours.
	///
	/// Otherwise the state machine might not start.
	/// </summary>
	///
	protected virtual void Start()
	{
		if (mb_AutoStartStateMachine)
		{
			StartStateMachine();
		}
	}
	
	/// <summary>
	/// Check if the state machine has been started.
	///
	/// The state machine may need some external input before hand.
	/// </summary>
	///
	public bool IsStarted()
	{
		// This reports the update flag, so it is true right after StartStateMachine, before the
		// start state is entered, and it follows EnableUpdate.
		return mb_EnableUpdate;
	}
	
	/// <summary>
	/// Start State Machine. May need to be called only if not AutoStart
	///
	/// A state machine needs to be started by itself (the first time) or by an external source/function.
	/// </summary>
	///
	public virtual void StartStateMachine()
	{
		DebugTools.Assert(!mb_IsStarted, "State machine is already started!");
		// The start state is not entered here; Update queues it on its next unpaused frame, and
		// until then the current state stays null.
		mb_EnableUpdate = true;
		mo_CurrentState = null;
		mo_LastState = null;
		mo_NextState = mo_StartState;
		mb_IsStarted = false;
		mb_IsStarting = true;
	}
	
	/// <summary>
	///
	/// Stop State Machine
	///
	/// Stop the state machine by disabling the update and 
	/// calling the Out() function on the current state.
	///
	/// To start the state machine again you will need to call StartStateMachine
	/// 
	/// </summary>
	public virtual void StopStateMachine()
	{
		mb_EnableUpdate = false;
		mb_IsStarted = false;
		mb_IsStarting = false;
		
		if (mo_CurrentState != null)
		{
			// The fields are cleared before Out() runs, so code inside Out() already sees no
			// current state.
			State currentState = mo_CurrentState;
			mo_CurrentState = null;
			mo_NextState = null;
			mo_LastState = null;
			
			currentState.Out();
			
		}
	}

	/// <summary>
	/// 
	/// Restart the state machine.
	///
	/// May or may not work depending of the state machine
	/// Might need some adjustments.
	///
	/// </summary>
	public void RestartStateMachine()
	{
		// StopStateMachine clears mb_IsStarted first, so the assert in StartStateMachine holds.
		StopStateMachine();
		StartStateMachine();
	}
	
	/// <summary>
	///
	/// Set the start state with a component script type.
	///
	/// </summary>
	/// <param name="type">
	/// A <see cref="System.Type"/>
	/// Must be a component script type like : ExampleControllerState
	/// </param>
	public void SetStartState(System.Type type)
	{
		// GetComponent gives null if the component is missing. A component that is not a State
		// makes the cast throw.
		mo_StartState = (State)GetComponent(type);
	}
	
	/// <summary>
	/// This reflects the last ChangeState call and is not reset once the transition is done.
	/// </summary>
	public bool IsNextStateDifferent
	{
		get { return mb_NextStateIsDifferent; }
	}
	
	/// <summary>
	/// This function is called every frame, if the object is enabled.
	///
	/// Override the parent Update() function to add "update loop" behavior
	/// to your controller classes
	/// </summary>
	/// 
	protected virtual void Update()
	{ 
		// Do total pause
		if (GameFlowManager.IsPaused( ))
		{
			// Only Update checks the global pause; FixedUpdate and LateUpdate keep running while
			// the game is paused.
			return;
		}

		if (mb_PauseUpdate || mb_EnableUpdate == false)
		{
			return;
		}
		
		// On the first frame the start state is only queued and In() waits for the next frame. If
		// state changes are disabled, nothing is queued, but the machine is still marked as
		// started.
		if (mb_IsStarting)
		{
			ChangeState(mo_StartState);
			mb_IsStarting = false;
			mb_IsStarted = true;
			return;
		}
		
		// Se we can do recurrent mo_NextState
		do
		{
			// In() or Execute() may call ChangeState, so several transitions can run in one frame.
			// Each one gets Out, ResetState and In.
			if (mo_NextState != null)
			{
				// log the new state
				if (mb_DebugStateChanges)
				{
					Debug.Log(string.Format( "{0} -> {1} \n", mo_CurrentState, mo_NextState) );
				}
				
				//call the OUT function on the current state
				if (mo_CurrentState != null)
				{
					mo_CurrentState.Out();
				}
				
				// change states
				mo_LastState = mo_CurrentState;
				mo_CurrentState = mo_NextState;
				// mo_NextState is cleared before In() so that a ChangeState made inside In() can
				// be detected just after it.
				mo_NextState = null;
				mo_CurrentState.ResetState();
				
				// call the IN function on the new state and check if we've changed state
				bool retvalue = mo_CurrentState.In();
				// In() queued another state, so this state's Execute is skipped and the next one
				// is entered in the same frame.
				if (mo_NextState != null)
				{
					continue;
				}
				else
				{
					// Check for return value - if false 
					// then previous state do not have context anymore
					if (!retvalue)
					{
						// When In() returns false, Execute is skipped for this frame, but the
						// state stays current.
						return;
					}
					
					//call the Execute function on the new state
					mo_CurrentState.Execute();
				}
			}
			else if (mo_CurrentState != null)
			{
				//call the Execute function on the current state
				mo_CurrentState.Execute();
			}
		} while (mo_NextState != null);
	}
	
	protected virtual void FixedUpdate()
	{
		if (mb_PauseUpdate || mb_EnableUpdate == false)
		{
			return;
		}
		
		
		// call the Fixedxecute function on the current state (if we've not changed state)
		if ( mo_CurrentState != null && mo_NextState == null)
		{
			// A state with a transition pending gets no FixedExecute; the change happens in the
			// next Update.
			mo_CurrentState.FixedExecute();
		}
	}
	
	protected virtual void LateUpdate()
	{
		if (mb_PauseUpdate || mb_EnableUpdate == false)
		{
			return;
		}
		
		// call the LateExecute function on the current state (if we've not changed state)
		if ( mo_CurrentState != null && mo_NextState == null)
		{
			mo_CurrentState.LateExecute();
		}
	}
	
	public void EnableUpdate(bool enable)
	{
		mb_EnableUpdate = enable;
	}
	
	public void PauseUpdate(bool pause)
	{
		mb_PauseUpdate = pause;
	}
	
	/// <summary>
	///
	/// ExecuteTransitions : Filter with current avaibleaction and call CheckAndExecuteTransition.
	///
	/// </summary>
	/// <param name="au32_transitionsToCheck">
	/// A <see cref="System.UInt32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public bool ExecuteTransitions(uint au32_transitionsToCheck)
	{
		// Bits removed from mu32_AvailableAction are dropped before any check.
		au32_transitionsToCheck &= mu32_AvailableAction;
		
		// Bits are tried from lowest to highest and the first accepted transition wins. For
		// example, 0x6 tries 2 and then 4. Bit 31 is passed as the negative int 1 << 31.
		for (int i = 0; i < 32; ++i)
		{
			if (Convert.ToBoolean(au32_transitionsToCheck & (1 << i)))
			{
				// Call CheckAndExecuteTransition
				if (CheckAndExecuteTransition(1 << i))
				{
					return true;
				}
			}
		}

		return false;
	}
	
	
	#region State Change Management. 
	public bool ChangeState(System.Type type)
	{
		State newState = (State)GetComponent(type);

		if (newState != null)
		{
			return ChangeState(newState) ;
		}

		return false;
	}

	public bool ChangeState(State state)
	{
		// A later call in the same frame overwrites the queued state. Choosing the current state
		// again still re-runs Out, ResetState and In.
		if ((mb_EnableStateChange == true)
				&& (state != null))
		{
			mo_NextState = state;
			mb_NextStateIsDifferent = (mo_CurrentState != mo_NextState);
			return true;
		}
		
		return false;
	}
	
	public State GetCurrentState()
	{
		return mo_CurrentState;
	}

	public State GetNextState()
	{
		return mo_NextState;
	}

	public State GetLastState()
	{
		return mo_LastState;
	}
	
	public virtual void Reset()
	{
		// This only queues the start state; a stopped machine stays stopped.
		ChangeState(mo_StartState);
	}
	#endregion

	
	/// <summary>
	///
	/// State Machine debug message
	///
	/// </summary>
	/// <param name="asz_debugString">
	/// A <see cref="System.String"/>
	/// </param>
	public void SMDebug( string asz_debugString)
	{
		if (mb_Debug)
		{
			Debug.Log( string.Format( "{0}\n", asz_debugString) );
		}		
	}
}
