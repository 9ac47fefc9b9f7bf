using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A component that queues the events of one enum sent to its object (through EventReceiver) until
/// the object's controller consumes them.
/// </summary>
public class Sellaria_EventList<TEnum> : MonoBehaviour where TEnum : struct
{
	private List<TEnum> _pending = new List<TEnum>();

	public void SendEvent( TEnum e )
	{
		if ( !_pending.Contains( e ) )
		{
			_pending.Add( e );
		}
	}

	/// <summary>
	/// True once for a pending event, which is then removed.
	/// </summary>
	public bool ConsumeEvent( TEnum e )
	{
		return _pending.Remove( e );
	}

	public void ClearEvents()
	{
		_pending.Clear();
	}
}
