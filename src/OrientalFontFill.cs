/*
 * At Start, when the current language is oriental, sets this object's UILabel color to the
 * inspector color.
 */
using UnityEngine;

public class OrientalFontFill : MonoBehaviour 
{
	public Color color = Color.white;

	// Use this for initialization
	void Start()
	{
		if( SellariaLocalization.Instance.IsCurrentLanguageOriental() )
		{
			UILabel btnLbl = GetComponent<UILabel>();
			if( btnLbl != null )
			{
				btnLbl.color = color;
			}
		}
	}
}
