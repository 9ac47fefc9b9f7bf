// Stand-in for the namespace GT.Managers of the ad SDK that Burstly ships with. AdsManager imports
// it but uses none of its types; C# needs a type for the namespace to exist.
namespace GT.Managers
{
	/// <summary>Marks the namespace; nothing uses it.</summary>
	internal static class NamespaceMarker
	{
	}
}
