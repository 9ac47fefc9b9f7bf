/*
 * Adapts one mouse button to the TouchInfo state machine, so that while the button is down it is
 * tracked like a finger at the cursor position.
 */
using UnityEngine;

public class MouseTouch : TouchInfo
{			
	private int mi_ButtonId;

	public MouseTouch( int ai_ButtonId )
	{
		mi_ButtonId = ai_ButtonId;
	}
	
    protected override bool Released()
	{	
		return Input.GetMouseButtonUp( mi_ButtonId );
	}
		
    protected override bool Disappeared()
	{
		return MouseTouchExists( mi_ButtonId ) == false;	
	}
	
    protected override Vector2 Position()
	{
		return Input.mousePosition;	
	}

    public override int GetId()
	{
		// The id is the negated button index, so button 1 reports -1.
		return -mi_ButtonId; 
	}
		
	public bool MouseTouchExists( int ai_FingerId )
	{		
		// A button counts as present on its down frame, on its up frame and on every held frame
		// between them.
		return Input.GetMouseButton( ai_FingerId ) ||
			   Input.GetMouseButtonUp( ai_FingerId ) ||
			   Input.GetMouseButtonDown( ai_FingerId );
	}	
}
