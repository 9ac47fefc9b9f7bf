// Stand-in for the Google Play billing plug-in's purchase record (the store never returns one here).

/// <summary>
/// A Google Play purchase.
/// </summary>
public class GooglePurchase
{
}
