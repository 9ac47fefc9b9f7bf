/*
 * Event identifiers for the chasing character's event receiver; ke_Count follows the real ones.
 */
using UnityEngine;
using P31.ThePit;

public class ChaseArchieMCEventList : Sellaria_EventList< ChaseArchieMCEventList.eEvents >
{
	public enum eEvents
	{
		ke_CollisionWithArchie = 0,
		ke_Hit,
		ke_InDodgeZone,
		
		ke_StrafeRight,
		ke_StrafeLeft,
		ke_Jump,
		ke_Slide,
		
		ke_Count,
	}
}
