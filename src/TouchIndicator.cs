/*
 * Places one particle emitter under each assigned touch, converting the touch's screen position to
 * world space with the camera on this object, and turns off emission on the emitters left over.
 */
using UnityEngine;

public class TouchIndicator : MonoBehaviour 
{	
//config
	public ParticleEmitter mo_touchIndicatorEffect;
	public ParticleEmitter[] mto_touchIndicatorEffects;
	
//variables
	private Camera mo_camera;	
	
	void Start() 
	{    	
		mo_camera = this.GetComponent<Camera>();
    	DebugTools.Assert( mo_camera != null, string.Format( "Side Scrolling camera \"{0}\" Has no main camera\n", this.gameObject.name ) ); 
	}	

	void Update () 
	{  
		if ( GameFlowManager.IsPaused() )
			return;
		
		int i = 0;
		// Emitters are paired with touches by index: with 2 touches and 4 emitters, the first two
		// follow the touches and the last two stop emitting.
		foreach ( ParticleEmitter pt in mto_touchIndicatorEffects )
		{
			if ( i < InputController.GetInstance().AssignedTouches.Count )
			{
				Vector3 screenPoint = InputController.GetInstance().AssignedTouches[i].GetTouchInfo().GetPosition();
				Vector3 mouseWorldPoint = mo_camera.ScreenToWorldPoint( screenPoint );
				// The screen point has z 0, so it is converted at the camera's position, and the
				// world z is then forced to 75.
				mouseWorldPoint.z = 75.0f;
  				pt.transform.position = mouseWorldPoint;
				pt.emit = true;
				i++;
			}
			else
				pt.emit = false;
		}
	}
}
