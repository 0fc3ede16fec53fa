using UnityEngine;

public class StartUp : MonoBehaviour {

	// Use this for initialization
	void Start () {


		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY_HERE");
		print("AppsFlyerId = " + AppsFlyer.getAppsFlyerId ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
