// Stand-in for the namespace com.adsdk.sdk.burstly of the Burstly ad SDK. AdsManager imports it but
// uses none of its types; C# needs a type for the namespace to exist.
namespace com.adsdk.sdk.burstly
{
	/// <summary>Marks the namespace; nothing uses it.</summary>
	internal static class NamespaceMarker
	{
	}
}
