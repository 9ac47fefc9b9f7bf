using System.Collections.Generic;

/// <summary>
/// Ages the CustomMessages made with it. A message survives the first Update after it is sent and
/// is dropped by the second, so every reader gets a full frame to see it whatever the order of
/// updates.
/// </summary>
public class CustomMessageManager
{
	private List<System.Action> mto_UpdateCallbacks = new List<System.Action>();
	private List<System.Action> mto_ClearCallbacks = new List<System.Action>();

	public void Register( System.Action ao_Update, System.Action ao_Clear )
	{
		mto_UpdateCallbacks.Add( ao_Update );
		mto_ClearCallbacks.Add( ao_Clear );
	}

	/// <summary>
	/// Once a frame.
	/// </summary>
	public void Update()
	{
		foreach ( System.Action update in mto_UpdateCallbacks )
		{
			update();
		}
	}

	public void ClearAll()
	{
		foreach ( System.Action clear in mto_ClearCallbacks )
		{
			clear();
		}
	}
}
