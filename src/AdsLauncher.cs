using UnityEngine;
using UnityEngine.UI;

using GoogleMobileAds.Api;

/// <summary>
/// Menu-side ad setup: initialises the SDK once and shows a splash interstitial as soon as it
/// loads.
/// </summary>
public class AdsLauncher : MonoBehaviour {
    public Toggle m_rewardSetting;

    private InterstitialAd m_splashAds;

// Use this for initialization
void Start () {
        // LevelLogicController runs the same guard, so whichever scene starts first initialises
        // the SDK.
        if (!AdsConfig.m_isInitialize)
        {
            MobileAds.SetiOSAppPauseOnBackground(true);
            MobileAds.Initialize(AdsConfig.m_admobAppID);
        }
        AdsConfig.m_isInitialize = true;

        m_rewardSetting.onValueChanged.AddListener(OnRewardSettingChanged);
        // Setting isOn after adding the listener fires it, but the flag is also set explicitly in
        // case the value did not change.
        m_rewardSetting.isOn = true;
        AdsConfig.m_showRewardVideo = true;
        RequestInterstitial();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnDestroy()
    {
        // The splash ad goes with the menu scene, so a load that ends later does not show it.
        if (m_splashAds != null)
        {
            m_splashAds.Destroy();
        }
    }

    void OnRewardSettingChanged(bool check)
    {
        AdsConfig.m_showRewardVideo = check;
    }

    /// <summary>
    /// Shows the splash ad immediately on load, so it appears whenever loading finishes, not at a
    /// fixed moment.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        if (m_splashAds.IsLoaded())
        {
            m_splashAds.Show();
        }
        print("HandleAdLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    /// <summary>
    /// Destroys any previous ad before creating a new one so only one splash instance exists.
    /// </summary>
    private void RequestInterstitial()
    {
        // Initialize an InterstitialAd.
        if (m_splashAds != null)
        {
            m_splashAds.Destroy();
        }
        m_splashAds = new InterstitialAd(AdsConfig.m_admobInterstitialSplash);
        m_splashAds.OnAdLoaded += HandleInterstitialLoaded;
        m_splashAds.OnAdFailedToLoad += HandleInterstitialFailedToLoad;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        m_splashAds.LoadAd(request);
    }
}
