using UnityEngine;

public class test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Logs the world bounds maximum every frame.
		Debug.Log(GetComponent<Renderer>().bounds.max);
	}
}
