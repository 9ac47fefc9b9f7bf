/// <summary>
/// Device tags that a bundle variant can carry in its name (after BundleConfig's
/// TagsDetectionCharacter), beside the retina tag, a language (Locales.Code) and a resolution.
/// </summary>
public class BundleTags
{
	/// <summary>
	/// The iOS device generation, oldest first, so that a setting can be disabled below one.
	/// </summary>
	public enum iDeviceGeneration
	{
		Unknown,
		iPhone3GS,
		iPodTouch4Gen,
		iPhone4,
		iPad2Gen,
		iPhone4S,
		iPad3Gen,
		iPadMini1Gen,
		iPhone5,
		iPad4Gen,
	}
}
