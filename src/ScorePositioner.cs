/*
 * Sets this object's world Y to -0.95 while the ad banner is visible and back to 0 when it hides,
 * listening only while enabled.
 */
using UnityEngine;

public class ScorePositioner : MonoBehaviour {

	void OnEnable() {
		AdAdapter.OnBannerVisible += OnBannerVisible;
	}

	void OnDisable() {
		AdAdapter.OnBannerVisible -= OnBannerVisible;
	}

	void OnBannerVisible(bool visible) {
		if(visible){
			transform.position = new Vector3(transform.position.x, -0.95f, transform.position.z);
		}else{
			transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		}
	}
}
