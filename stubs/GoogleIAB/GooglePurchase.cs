// Stand-in for the Google billing plug-in's purchase record (the store never returns one here).

/// <summary>
/// A Google billing purchase.
/// </summary>
public class GooglePurchase
{
}
