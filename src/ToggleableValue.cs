using UnityEngine;

/// <summary>
/// A value that steps through named states, one step per toggle, back to the first after the last
/// (a ToggleButton's value).
/// </summary>
public class ToggleableValue : MonoBehaviour
{
	public string[] mts_StateNames = new string[] { "Off", "On" };
	public int mi_CurrentState;

	/// <summary>
	/// Moves to the next state; false when there is no other state to move to.
	/// </summary>
	public bool ToggleValue()
	{
		if ( mts_StateNames == null || mts_StateNames.Length < 2 )
		{
			return false;
		}
		mi_CurrentState = ( mi_CurrentState + 1 ) % mts_StateNames.Length;
		return true;
	}

	public string GetCurrentToggleStateName()
	{
		if ( mts_StateNames == null || mi_CurrentState < 0 || mi_CurrentState >= mts_StateNames.Length )
		{
			return string.Empty;
		}
		return mts_StateNames[mi_CurrentState];
	}
}
