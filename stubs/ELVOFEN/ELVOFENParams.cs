// Stand-in for the publisher's (ELVOFEN) analytics event parameter.

/// <summary>
/// One key and value of an analytics event.
/// </summary>
public class ELVOFENParams
{
	internal readonly string Key;
	internal readonly string Value;

	public ELVOFENParams(string key, string value)
	{
		Key = key;
		Value = value;
	}
}
