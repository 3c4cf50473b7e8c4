// Stand-in for the AdMob ad service: no ad is served here, ShowInterstitial only prints that one is shown.
using UnityEngine;

public class AdmobManager {

	public static AdmobManager instance = new AdmobManager ();

	public void ShowInterstitial () {
		Debug.Log ("Interstitial ad shown");
	}
}
