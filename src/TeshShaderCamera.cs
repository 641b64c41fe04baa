using UnityEngine;

public class TeshShaderCamera : MonoBehaviour {

	public Shader transparentShader;

	// Use this for initialization
	void Start () {
		// Every camera render uses the replacement shader, picked by each shader's RenderType tag.
		GetComponent<Camera>().SetReplacementShader(transparentShader, "RenderType");
		
		// This draws one frame at once with the same shader.
		GetComponent<Camera>().RenderWithShader(transparentShader, "RenderType");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
