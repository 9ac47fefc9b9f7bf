/*
 * Adapts one finger, identified by its fingerId, to the TouchInfo state machine by looking its
 * Touch up in Input.touches on every call.
 */
using UnityEngine;

public class TouchscreenTouch : TouchInfo
{
	private int mi_FingerId;
	
	public TouchscreenTouch( int ai_FingerId )
	{
		mi_FingerId = ai_FingerId;
		mv2_StartPosition = mv2_StoppedPosition = mv2_Position = Position();
		// Rewriting every buffered frame with the fresh sample keeps the earlier sample from
		// counting as movement in the first speed and distance checks.
		ResetBufferedFrames( mv2_StartPosition, mf_TimeAlive );
	}
	
    protected override bool Released()
	{	
		return GetTouch().phase == TouchPhase.Ended;
	}
		
    protected override bool Disappeared()
	{
		return ( TouchExists( mi_FingerId ) == false );
	}
	
    protected override Vector2 Position()
	{
		return GetTouch().position;		
	}
	
	public static bool TouchExists( int ai_FingerId )
	{
		// The index serves only as a found flag, so the result is true when any current touch
		// carries this id.
		int i = -1;
		
		for ( int k = 0; k < Input.touchCount; k++ )
		{
			if ( Input.touches[k].fingerId == ai_FingerId )
			{
				i = k;
				break;
			}
		}				
				
		return i != -1;
	}

	
    public override int GetId()
	{
		return mi_FingerId;
	}	
	
	private Touch GetTouch()
	{	
		// When the array is shorter than touchCount, a default Touch is returned. Its phase is
		// TouchPhase.Began, so Released reads false.
		if ( Input.touches == null || Input.touches.Length < Input.touchCount )
		{
			return new Touch();
		}
		
		for ( int i = 0; i < Input.touches.Length ; i++ )
		{
			if ( Input.touches[i].fingerId == mi_FingerId )
			{
				return Input.GetTouch( i );
			}
		}
		
		DebugTools.Assert( false, string.Format("Could not find touch with fingerId {0}\n", mi_FingerId ));
		// If the finger is absent, the default Touch gives position zero.
		return new Touch();
	}
}
