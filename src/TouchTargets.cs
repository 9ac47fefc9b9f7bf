/*
 * Holds one Vector3 message per touch-target id, all registered with a single
 * CustomMessageManager. Senders post positions, readers poll Has and Get, and Update advances the
 * manager on every frame that is not paused. Reset clears every target at once.
 */
using UnityEngine;

public class TouchTargets
{
	public enum eTouchTargetID { ke_Default, ke_Jump, ke_Ring, Count }
	
	private CustomMessageManager mo_CustomMessageManager;
	private CustomMessage<Vector3>[] mto_TouchTargets;
	
	public TouchTargets()
	{
		mo_CustomMessageManager = new CustomMessageManager();
		// The array is sized by the Count sentinel, so each id indexes it directly, and Count
		// itself is not a valid id.
		mto_TouchTargets = new CustomMessage<Vector3>[(int) eTouchTargetID.Count];
		
		for ( int i = 0; i < (int) eTouchTargetID.Count; i++ )
		{
			mto_TouchTargets[i] = new CustomMessage<Vector3>( mo_CustomMessageManager );
		}		
	}
	
	public void Update()
	{
		if ( GameFlowManager.IsPaused() )
			return;
	
		mo_CustomMessageManager.Update();
	}
	
	public void SendTouchTarget( eTouchTargetID ae_TouchTargetID, Vector3 av3_target )
	{
		// An id outside the enum range throws here, because it indexes the array unchecked.
		mto_TouchTargets[(int)ae_TouchTargetID].Send( av3_target );
	}
	
	public bool HasTouchTarget( eTouchTargetID ae_TouchTargetID )
	{
		return mto_TouchTargets[(int)ae_TouchTargetID].Has();
	}
	
	public Vector3 GetTouchTarget( eTouchTargetID ae_TouchTargetID )
	{
		return mto_TouchTargets[(int)ae_TouchTargetID].Get();
	}
	
	public void Reset()
	{
		mo_CustomMessageManager.ClearAll();
	}
}
