/*
 * Static settings shared by every scene: the ad unit identifiers, the reward-video switch, and a
 * flag recording that the ads SDK was initialized.
 */
using UnityEngine;

public class AdsConfig {
    public static string m_admobAppID = "ca-app-pub-0000000000000000~0000000000";

    //pass level
    public static string m_admobInterstitialPassLevel = "ca-app-pub-0000000000000000/0000000001";

    //splash ads
    public static string m_admobInterstitialSplash = "ca-app-pub-0000000000000000/0000000002";

    //shuffle
    public static string m_admobVideoFlushCell = "ca-app-pub-0000000000000000/0000000003";
    public static bool m_showRewardVideo = true;

    /// <summary>
    /// Set after the first initialization so later scene starts skip it.
    /// </summary>
    public static bool m_isInitialize;
}
