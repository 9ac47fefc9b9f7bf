using UnityEngine;

/// <summary>
/// Hands an event to every Sellaria_EventList of the event's enum type on an object and its
/// children (the hero's ChaseArchieMCEventList, Archie's ArchieEventList, ...).
/// </summary>
public class EventReceiver
{
	private readonly GameObject _owner;

	public EventReceiver(GameObject owner)
	{
		_owner = owner;
	}

	public void SendEvent<TEnum>(TEnum eventId) where TEnum : struct
	{
		if (_owner == null)
			return;

		foreach (Sellaria_EventList<TEnum> list in _owner.GetComponentsInChildren<Sellaria_EventList<TEnum>>())
		{
			list.SendEvent(eventId);
		}
	}
}
