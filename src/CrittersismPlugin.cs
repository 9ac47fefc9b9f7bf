/*
 * Wraps a Java bridge class through Unity's AndroidJavaClass, exposing a lazily created shared
 * instance whose Init passes the stored app key to the bridge's static Init method.
 */
using UnityEngine;

public class CrittersismPlugin {
		
	AndroidJavaClass CrittersismBridgeClass;
	
	private string _androidAppKey = "YOUR_CRITTERCISM_APP_KEY";
		
	public CrittersismPlugin(){
		// Through Instance, this lookup runs on first access.
		CrittersismBridgeClass = new AndroidJavaClass("com.sellaria.crittersismbridge.CrittersismBridge");
	}
	
	////////////
	// Singleton
		private static CrittersismPlugin s_instance = null;
	
		public static CrittersismPlugin Instance {
				get{
						if(s_instance == null){
								s_instance = new CrittersismPlugin();	
						}
				return s_instance;
				}
		}
		
		/////////
		// Init
		public void Init() {
			CrittersismBridgeClass.CallStatic("Init", _androidAppKey);
		}  
}
