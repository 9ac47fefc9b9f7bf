/*
 * Holds one ad manager that survives scene loads and offers banner and interstitial calls to the
 * rest of the game.
 */
using UnityEngine;

public class SellariaIADManager : ManagerSingletonPlugins<SellariaIADManager>
{
	protected override void Init()
	{
		base.Init();
		// Keeps this object alive when a new scene loads, so the single instance persists.
		DontDestroyOnLoad(gameObject);
	}
	
	
	void interstitalAdFailed( string error )
	{
	}
	
	
	void interstitialAdLoaded()
	{
	}
	
	
	bool InitializeInterstitial()
	{
		return true;
	}
	
	
	public void CreateBanner( bool bannerOnBottom )
	{
	}
	
	
	public void DestroyBanner()
	{
	}
	
	
	public bool IsInterstitalLoaded()
	{
		return true;
	}
	
	
	public bool ShowInterstitial()
	{
		return true;
	}
}
