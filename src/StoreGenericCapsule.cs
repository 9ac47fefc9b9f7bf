/*
 * Shared label and icon fields for coin-pack and item store entries.
 */
using UnityEngine;

public class StoreGenericCapsule : StoreCapsule {
		
	// Objects interface
	public UILabel		 LabelTitle;	
	public UILabel		 LabelQuantity;
    public UILabel       LabelPrice;
	
    // Icon
    public UISprite SpriteIcon;

}
