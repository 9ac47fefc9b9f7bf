// Stand-in for the NGUI widget kit (2.x names): UICamera keeps the keyboard and gamepad selection.
// It does not turn taps into messages: the Host's `send OBJECT OnClick` does what it would.
using UnityEngine;

/// <summary>
/// The UI's event camera; here it keeps the selected object.
/// </summary>
public class UICamera : MonoBehaviour
{
	private static GameObject _selectedObject;

	/// <summary>
	/// Object that has the keyboard and gamepad focus, or null.
	/// </summary>
	public static GameObject selectedObject
	{
		get { return _selectedObject; }
		set { _selectedObject = value; }
	}
}
