// Stand-in for the namespaces of the ad SDK that Burstly ships with (com.adsdk.sdk, .mma, .burstly) and of GT.Managers.
// AdsManager imports them but uses none of their types; C# needs a type for a namespace to exist.
namespace com.adsdk.sdk
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.adsdk.sdk.mma
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.adsdk.sdk.burstly
{
	internal static class NamespaceMarker
	{
	}
}

namespace GT.Managers
{
	internal static class NamespaceMarker
	{
	}
}
