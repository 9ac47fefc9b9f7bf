// Stand-in for the namespace Cytera.MobileNetwork of the publisher's mobile network plug-in.
// SettingsManager imports it but uses none of its types; C# needs a type for the namespace to exist.
namespace Cytera.MobileNetwork
{
	/// <summary>Marks the namespace; nothing uses it.</summary>
	internal static class NamespaceMarker
	{
	}
}
