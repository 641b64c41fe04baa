/*
 * Decides which scene follows loading. Start begins two asynchronous checks: whether an Android
 * package is installed, and whether the country is allowed. Each result callback unsubscribes
 * itself and sets its flag. Update polls each frame until both flags are set. It then loads the
 * interactive ad scene only if no ad was watched, the package was never recorded as installed, and
 * the country is allowed. In every other case it loads the FTL scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using SA.Common.Pattern;
using SA.Common.Models;

public class LoadingSceneManager : MonoBehaviour {
	public string interactiveAdSceneName;
	public string FTLSceneName;
	public string appPackage = "com.company.example";
	public UrlCountryChecker countryChecker;
	
	private bool racerInstalled = false;
	private bool isChecked = false;
	private bool isCountryChecked = false;
	private bool isCountryAllowed = false;
		static bool analyticsInited = false;

	void Awake ()
	{
		if(!analyticsInited)
		{
			analyticsInited = true;
		}
	}

	void Start () {
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult;
		Singleton<AndroidNativeUtility>.Instance.CheckIsPackageInstalled(appPackage);
		countryChecker.OnCountryLoaded += OnCountryCheckerResult;
		countryChecker.DoRequest();
	}

	void Update(){
		if(isChecked && isCountryChecked)
		{
			string levelToLoad;
			// A successful package check is stored in PlayerPrefs, so it still counts on later
			// launches even when the current check fails.
			bool isAppInstalled = PlayerPrefs.GetInt("WasInstalled-" + appPackage, 0) == 1;
			bool canLoadAd = !LoadingStaticVariable.wasInteractiveAdWatched && !isAppInstalled && isCountryAllowed;
			levelToLoad = canLoadAd ? interactiveAdSceneName : FTLSceneName;
			Application.LoadLevel(levelToLoad);
		}
	}

	IEnumerator CheckFileAllowAd(float maxTime)
	{
		UrlAdChecker.Instance.DoRequestRespectingTime();
		yield return 0;
		float t = 0.0f;
		// t measures elapsed unscaled time as a fraction of maxTime. Example: with maxTime 2, the
		// loop ends after about 2 seconds, or at once when loading stops, because t is set to 2.
		while(t <= 1.0f) {
			t += Time.unscaledDeltaTime / maxTime;
			if(!UrlAdChecker.Instance.p_loading)
				t = 2.0f;

			yield return 0;
		}
		if(UrlAdChecker.Instance.p_AdAllowed)
		{
			isChecked = true;
		}
		else // stop
		{
			Application.LoadLevel("GameScene");
			yield break;
		}
	}

	void OnPackageCheckResult(AN_PackageCheckResult res)
	{
		if(res.IsSucceeded)
		{
			PlayerPrefs.SetInt("WasInstalled-" + appPackage, 1);
		}
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult;
		// The check counts as done whether or not the package was found.
		isChecked = true;
	}

	void OnCountryCheckerResult(bool result)
	{
		isCountryAllowed = result;
		countryChecker.OnCountryLoaded -= OnCountryCheckerResult;
		isCountryChecked = true;
	}
}
