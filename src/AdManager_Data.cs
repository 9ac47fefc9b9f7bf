/// <summary>
/// Ad settings, read from Resources/Data/AdManager_Data.json through AssetBundleJSONDataLoader.
/// </summary>
public class AdManager_Data
{
	public bool ELVOFENPromoterBootSplashEnabled;
	public bool ELVOFENPromoterBootInterstitialEnabled;
	public bool ELVOFENPromoterEndGameInterstitialEnabled;
	public bool BurstlyPreGameInterstitialEnabled;
	public bool BurstlyPostGameInterstitialEnabled;
	/// <summary>The post-game interstitial shows on every Nth attempt.</summary>
	public int BurstlyPostGameInterstitialInterval = 1;
	public bool BurstlyEndLevelBannerEnabled;
	public bool CyteraBannerEnabled;
	public string CyteraBannerURL;
	public bool IAdMenuBannerEnabled;
	/// <summary>Full-screen image after a won last stage, with its link.</summary>
	public bool FullScreenEndLevelImageEnabled;
	public string FullScreenEndLevelLabelURL;
	public string FullScreenEndLevelURL;
}
