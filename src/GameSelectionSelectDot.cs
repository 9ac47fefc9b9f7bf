/*
 * Switches the child UISprite between the selected and unselected dot sprites whenever Selected is
 * set, and once in Awake so that a new dot starts unselected.
 */
using UnityEngine;

public class GameSelectionSelectDot : MonoBehaviour 
{
	private UISprite _sprite;
	
	private bool _selected;
	public bool Selected
	{
		get { return _selected; }
		set 
		{ 
			// The setter refreshes even when the value has not changed, and it needs _sprite from
			// Awake to be set already.
			_selected = value;
			UpdateSelection ();
		}
	}
	
	#region Mono behavior methods
	
	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		_sprite = base.gameObject.GetComponentInChildren<UISprite>();
		
		UpdateSelection ();
	}
	
	private void UpdateSelection()
	{
		_sprite.spriteName = _selected ? "dot_selected" : "dot_not_selected";
	}
	
	#endregion
}
