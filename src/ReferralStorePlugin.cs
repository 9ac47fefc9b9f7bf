/*
 * Shows an Android "more games" store through a Java bridge class and reports its visibility
 * through a caller-supplied delegate. Instance lazily creates the hosting GameObject, and Awake
 * passes that object's name to the bridge so native code can message it back. Opening reports
 * true; a native dismiss or an app resume then reports false once and clears the delegate.
 */
using UnityEngine;

public class ReferralStorePlugin : MonoBehaviour
{
    public delegate void OnShowReferralStoreDelegate(bool show);
    private OnShowReferralStoreDelegate _onShowReferralStoreDelegate;
    private AndroidJavaClass ReferralStoreBridgeClass = null;
    private static ReferralStorePlugin _instance;

    public static ReferralStorePlugin Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject singleton = new GameObject(typeof(ReferralStorePlugin).ToString());
                Debug.Log("Creating ReferralStorePlugin....");
                _instance = singleton.AddComponent<ReferralStorePlugin>();
            }
            return _instance;
        }
    }

    public void Awake ()
    {
        Debug.Log("----------- Referral store plugin initializing !");

        ReferralStoreBridgeClass = new AndroidJavaClass("com.sellaria.referralstorebridge.ReferralStoreBridge");
        // The bridge uses this name as its message target for DismissMoreGames, so renaming the
        // object afterwards stops callbacks from arriving.
        ReferralStoreBridgeClass.CallStatic("init", gameObject.name);

        DontDestroyOnLoad(gameObject);
    }

    public void OpenMoreGamesWindow(OnShowReferralStoreDelegate onShowReferralStoreDelegate)
    {
        _onShowReferralStoreDelegate = onShowReferralStoreDelegate;
        
        // A null argument throws here, before the store opens.
        _onShowReferralStoreDelegate(true);
        
        // Opening again before a dismiss replaces the stored delegate, so only the latest caller
        // is told false.
        ReferralStoreBridgeClass.CallStatic("OpenMoreGames");
    }
    
    /// <summary>
    /// DismissMoreGames
    /// </summary>
    /// <remarks>
    /// dummy string is there because Unity requires callbacks to UnitySendMessage to have a parameter
    /// </remarks>    
    public void DismissMoreGames(string dummy)
    {
        if (_onShowReferralStoreDelegate != null)
        {
            _onShowReferralStoreDelegate(false);
            _onShowReferralStoreDelegate = null;
        }
        else
        {
            Debug.LogWarning("ReferralStorePlugin.DismissMoreGames - _onShowReferralStoreDelegate is null");
        }
    }
    
    public void OnApplicationPause (bool pause)
    {
        // Resuming reports false and clears the delegate, as DismissMoreGames does, so a later
        // dismiss only logs a warning.
        if (!pause && _onShowReferralStoreDelegate != null)
        {
            _onShowReferralStoreDelegate(false);
            _onShowReferralStoreDelegate = null;
        }
    }
}
