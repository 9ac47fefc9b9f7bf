/*
 * Clickable bubble holding an int Value, a label and a sprite; a click raises Clicked with the
 * bubble itself.
 */
using UnityEngine;

public class DifficultyBubble : MonoBehaviour
{
    public delegate void ClickHandler(DifficultyBubble difficultyBubble);

    public int Value;
    public UILabel Label;
    public UISprite Sprite;
    public event DifficultyBubble.ClickHandler Clicked;

    void OnClick()
    {
        if (Clicked != null)
        {
            Clicked(this);
        }
    }
}
