/*
 * Shows the selected character's card sprite, with a ribbon when a new character is unlocked, and
 * passes clicks to subscribers through an event carrying the card.
 */
using UnityEngine;

public class LittleCard : MonoBehaviour
{
    public delegate void OnLittleCardClickedHandler(LittleCard littleCard);

    public event OnLittleCardClickedHandler OnLittleCardClicked;

    public UISprite CardSprite;
    public Transform NewRibbon;

    void Awake()
    {
        CardSprite.spriteName = GetSpriteName();

        NewRibbon.gameObject.SetActive(GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked);
    }

    void OnCardClicked()
    {
        if (OnLittleCardClicked != null)
            OnLittleCardClicked(this);
    }

    /// <summary>
    /// Maps the selected character to a sprite name; any value without its own case shares the
    /// default card.
    /// </summary>
    string GetSpriteName()
    {
        switch (GameManager.SelectedCharacter)
        {
            case GameManager.Characters.Mike:
            default:
                return "card_mike";
            case GameManager.Characters.Sulley:
                return "card_sullivan";
            case GameManager.Characters.Squishie:
                return "card_scott";
        }
    }
}
