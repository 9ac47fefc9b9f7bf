// Stand-in for the Tapjoy offer-wall wrapper of the store. No offer wall is ever opened here.

/// <summary>
/// The store's offer wall.
/// </summary>
public class StoreTapjoy
{
	/// <summary>The one offer wall (always there, so the store can ask it).</summary>
	public static readonly StoreTapjoy _instance = new StoreTapjoy();

	/// <summary>True while the offer wall covers the store: never here.</summary>
	public bool IsAdViewOpen
	{
		get { return false; }
	}
}
