using UnityEngine;

// This class is used in-game to see the current state of the state machine.
// Add this class to the same object as the state machine, then hit play
class StateMachineDebug : MonoBehaviour
{
	private StateMachine _stateMachine;
	
	public void Start()
	{
		_stateMachine = gameObject.GetComponent<StateMachine>();
		DebugTools.Assert(_stateMachine != null, string.Format("{0} StateMachineDebug has no state machine\n", gameObject.name));
		
		// The assert above runs first, even in builds where this component then removes itself.
		if(!Application.isEditor)
		{
			Destroy(this);
		}
	}
	
	public void OnGUI()
	{
		GUI.skin.font = null;
		if(_stateMachine.GetCurrentState() != null)
		{
			GUI.Label(new Rect(10.0f, 70.0f, 400.0f, 60.0f), _stateMachine.GetCurrentState().GetStateName());
		}
		else
		{
			GUI.Label(new Rect(10.0f, 70.0f, 400.0f, 60.0f), "NULL State!");
		}
	}
	
	void Update()
	{
		if(_stateMachine.GetCurrentState() != null)
		{
			// This logs every frame while a state is current.
			Debug.Log(string.Format("{0} - {1}\n", this.gameObject.name, _stateMachine.GetCurrentState().GetStateName()));
		}
	}
}
