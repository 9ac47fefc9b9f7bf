/*
 * On a tapped touch, publishes a world position under this control's touch-target id through
 * InputController. It sends the configured transform's position if one is set, otherwise the hit
 * point that the collision query reports for this control. Nothing is sent while the game is
 * paused.
 */
using UnityEngine;
using System.Collections.Generic;

// A TouchTargetSetter is a control that detects player input (like a touch) and publishes it as a message that disappears for the rest of the current frame.
public class TouchTargetSetter : InputControl 
{
// config
	public Transform mo_TouchTarget;
	public TouchTargets.eTouchTargetID me_TouchTargetID;

	protected override void Awake()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
	}

	protected override void Update()
	{
		base.Update();
		
		if ( GameFlowManager.IsPaused() )
			return;
				
		if ( AssignedTouches.Count > 0 )
		{
			// Only the first assigned touch is examined.
			InputController.sAssignedTouch assignedTouch = AssignedTouches[0];
			TouchInfo touchInfo = assignedTouch.GetTouchInfo();

			// IsTapped is checked rather than IsReleased, so a touch that moved or was held, and
			// therefore ends as Released, sends nothing.
			if ( touchInfo.IsTapped() )			
			{																
				if ( mo_TouchTarget != null )
				{	
					InputController.GetInstance().SendTouchTarget( me_TouchTargetID, mo_TouchTarget.position );
				}
				else
				{
					// The list is filled by reference, and it can hold hits on other controls
					// besides this one.
					List<InputController.sTouchCollision> collisions = new List<InputController.sTouchCollision>();
					
					if ( InputController.GetInstance().CollideTouchPoint( touchInfo.GetPosition(), assignedTouch.GetCamera(), ref collisions ) )
					{
						foreach ( InputController.sTouchCollision collision in collisions )
						{									
							// The first collision that belongs to this control supplies the point,
							// and the rest are ignored.
							if ( collision.o_CollidedControl == this )
							{
								InputController.GetInstance().SendTouchTarget( me_TouchTargetID, collision.o_HitInfo.point );
								break;
							}
						}
					}
				}				
			}																		
		}
	}
}
