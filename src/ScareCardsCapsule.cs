using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Used for group of Scare cards.
/// </summary>
public class ScareCardsCapsule : MonoBehaviour 
{
	public Transform CardsTransform;
	/// <summary>
	/// Array is using ScareCard values as indexes, so array should be already sorted by enum values
	/// </summary>
	public GameObject[] NewBanners;

    private List<UISprite> _buttons = new List<UISprite>();

    public delegate void OnClickHandler(GameObject sender);
    public event OnClickHandler OnClick;

    /// <summary>
    /// Each child sprite of CardsTransform is named after a ScareCard value. An unlocked card hides
    /// this sprite. A locked card keeps it but loses its collider, so it cannot be clicked.
    /// </summary>
    protected void Awake()
    {
        for (int i = 0; i < CardsTransform.GetChildCount(); i++)
        {
            UISprite sprite = CardsTransform.GetChild(i).GetComponent<UISprite>();
            if (sprite != null)
            {
                _buttons.Add(sprite);    	
    			
				// Stays COUNT when the sprite name matches no ScareCard value; Enum.Parse throws
				// then and the exception is swallowed.
				ScareCard currentScareCardType = ScareCard.COUNT;
				
				try
				{
					currentScareCardType = (ScareCard)System.Enum.Parse(typeof(ScareCard), sprite.name);
				}
				catch{}
				
				if (GameData.Instance.CurrentPlayerData.UnlockedScareCards.Contains(currentScareCardType))
				{
					//Scare card is already unlocked by the character
					sprite.enabled = false;
					
					//Check if this character was recently unlocked
					if (GameData.Instance.CurrentPlayerData.NewUnlockedScareCards.Contains(currentScareCardType))
					{
						// Removing the card from the new list shows the banner only on the first
						// opening after the unlock.
						GameData.Instance.CurrentPlayerData.NewUnlockedScareCards.Remove(currentScareCardType);
						NewBanners[(int)currentScareCardType].SetActive(true);
					}
					else
					{
						NewBanners[(int)currentScareCardType].SetActive(false);
					}
				}
				else
				{
					//Disable Box Collider
					BoxCollider boxCollider = sprite.GetComponent<BoxCollider>();
					if (boxCollider != null)
					{
						boxCollider.enabled = false;
					}
					
					//Disable the 'NEW!' banner
					NewBanners[(int)currentScareCardType].SetActive(false);
				}
            }
        }
    }

    private void OnSelectClicked(GameObject sender)
    {
        // Locked cards had their collider disabled in Awake, so this check drops their clicks.
        if (OnClick != null && sender.collider.enabled != false)
            OnClick(sender);
    }
}
