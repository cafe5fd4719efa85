using UnityEngine;

public class GameAdsConfig : MonoBehaviour
{
    public GameObject m_btnShuffle;

    // Use this for initialization
    void Start () {
		// Only hides the button; if the flag is true the button keeps its scene state.
		if(!AdsConfig.m_showRewardVideo)
        {
            m_btnShuffle.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
