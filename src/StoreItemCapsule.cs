/*
 * Store entry that sells second chances for coins. SetValues fills the labels from the item data
 * inside a try that logs any failure. OnBuyClicked grants the quantity and spends the cost when
 * the player has enough coins; otherwise it shows a not-enough-coins popup and blocks sweeping
 * until the popup closes.
 */
using UnityEngine;
using System;

public class StoreItemCapsule : StoreGenericCapsule
{
	public enum ItemType
	{
		SecondChance
	}
	
	private Store_Data.JSONTabItems.JSONItem _data;
	
	public override void SetValues(object CapsuleData, int level, StoreMenu menu)
	{
		base.SetValues(CapsuleData, level, menu);
	
		_data = CapsuleData as Store_Data.JSONTabItems.JSONItem;
		
		try{
			LabelTitle.text = SellariaLocalization.Instance.GetValue(_data.TitleStringKey);
			SellariaLocalize.AutoFitLabel(LabelTitle);
			
			LabelQuantity.text = String.Format("{0} ",SellariaLocalization.Instance.GetFormattedInt(_data.ItemQuantity));
			
			LabelPrice.text = String.Format("{0}", SellariaLocalization.Instance.GetFormattedInt(_data.CoinCost));
		
			SpriteIcon.spriteName = _data.Icon;
			
		}catch(System.Exception e){
			Debug.Log(GetType().ToString()+" error :"+e.Message);
		}
	}
		
	public override void OnBuyClicked(){
		// Raises OnClick first, whatever the coin check decides.
		base.OnBuyClicked();
		
		// Equal coins are enough: a cost of 100 with 100 coins buys the item and leaves 0.
		if(GameData.Instance.CurrentPlayerData.Coins >= _data.CoinCost){
			GameData.Instance.AddSecondChances(_data.ItemQuantity);
			GameData.Instance.SpendCoins(_data.CoinCost);
			Buy();
			AnalyticsEvent.SendInAppCurrencyAction(_data.CoinCost,"saves purchase",_data.TypeName.ToString(),1,GameData.Instance.CurrentPlayerData.Coins,"Store",0);
		}
		else {
			_menu.canSweep = false;		
			PopupMenu.ShowPopup("StoreNoEnoughCoinTitle","StoreNoEnoughCoinDescription", onOneButtonPopupClosed);
		}
		
	}
	
}
