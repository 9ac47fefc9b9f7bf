/*
 * Button control that advances a ToggleableValue when a single touch is released inside its zone.
 * It can show the value's current state name on a TextMesh. Update runs a two-state machine over
 * the touches that the base class assigns.
 */
using UnityEngine;

// A ToggleButton is a button which toggles between multiple states with every press
public class ToggleButton : InputControl
{
	enum eState { ke_Up, ke_Down }

// config 
	public ToggleableValue mo_ToggleableValue;
	public TextMesh mo_Text;
	
// variables
	eState me_state;

	protected override void Awake()
	{	
		base.Awake ();
		DebugTools.Assert( mo_ToggleableValue != null, string.Format( "ToggleButton {0} has no mo_ToggleableValue\n", gameObject.name ) ); 
	}

	protected override void Start()
	{
		base.Start();
		
		me_state = eState.ke_Up;
		
	// update the texmesh
		if ( mo_Text != null )
			mo_Text.text = mo_ToggleableValue.GetCurrentToggleStateName();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
	}

	protected override void Update()
	{	
		base.Update();
		switch ( me_state )
		{
			case eState.ke_Up:
			{
				// Any assigned touch arms the button, and the toggle is decided on later frames in
				// ke_Down.
				if ( AssignedTouches.Count > 0 ) 
				{
					me_state = eState.ke_Down;	
				}
				
				break;
			}
			
			case eState.ke_Down:
			{	
				if ( AssignedTouches.Count > 0 )
				{
					// While two or more touches are assigned, the button stays down and does
					// nothing until the count changes.
					if ( AssignedTouches.Count == 1 )
					{	
						// A release outside the zone leaves the state at ke_Down, and it returns
						// to ke_Up once the touch list is empty.
						if ( AssignedTouches[0].GetTouchInfo().IsReleased() )
						{
							if ( IsTouchInZone( AssignedTouches[0].GetTouchInfo().GetPosition() ) )
							{
// button has been tapped
								if ( mo_ToggleableValue.ToggleValue() )
								{
									// The text is refreshed only when ToggleValue returns true.
									if ( mo_Text != null )
										mo_Text.text = mo_ToggleableValue.GetCurrentToggleStateName();
								}
																
								me_state = eState.ke_Up;			
							}
						}
					}
				}
				else
					me_state = eState.ke_Up;				
								
				break;
			}
		}	
	}
}
