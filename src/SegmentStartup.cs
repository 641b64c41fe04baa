/*
 * Plays an intro fill animation on every child MeshRenderer, then restores their shaders and
 * removes itself. Start saves each material's shader in dictMeshes, swaps it for a fade-clip
 * shader (the textured one for the two texture shaders) and sets _Fill to 20. ComboCor waits half
 * a second, lerps _Fill from 10 to 0, then calls ResetShadersAndClean, which restores the saved
 * shaders and destroys this component. A game-over event cuts this short by stopping ComboCor,
 * zeroing _Fill and cleaning up at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SegmentStartup : MonoBehaviour {

	class MeshData{
		public Shader m_shader;
		public Quaternion m_startLocalRotation;
		public Quaternion m_endLocalRotation;

		public MeshData(Shader shader, Quaternion startLocalRotation, Quaternion endLocalRotation) {
			m_shader = shader;

			m_startLocalRotation = startLocalRotation;
			m_endLocalRotation = endLocalRotation;
		}
	}

	private Dictionary<MeshRenderer, MeshData> dictMeshes = new Dictionary<MeshRenderer, MeshData>();
	private Shader m_shader;
	private Shader m_shaderTexture;
	/// <summary>
	/// Composed onto the local rotation of meshes without a Rigidbody2D to form their stored start
	/// rotation.
	/// </summary>
	private Quaternion m_rotationToAdd = Quaternion.Euler(0f, 250f, 334f);

	void OnEnable() {
		GameManager.OnGameOver += OnGameOver;
	}

	void OnDisable() {
		GameManager.OnGameOver -= OnGameOver;
	}

	void OnGameOver() {
		// Stopping by name only affects coroutines started by name, which is why Start starts
		// ComboCor with a string.
		StopCoroutine("ComboCor");
		foreach(var item in dictMeshes){
			item.Key.GetComponent<Renderer>().material.SetFloat("_Fill",0);	
		}
		ResetShadersAndClean(GetComponentsInChildren<MonoBehaviour>());
	}

	// Use this for initialization
	void Start () {
		Dictionary<Rigidbody2D,float> movingData = new Dictionary<Rigidbody2D, float>();
		m_shader = Shader.Find("Custom/SolidFadeClip"); //solid
		m_shaderTexture = Shader.Find("Custom/TextureFadeClip"); //texture
		Shader textureAlphaShader = Shader.Find("Custom/Texture Alpha");
		Shader textureShader = Shader.Find("Custom/Texture");

		GetComponentsInChildren<MeshRenderer>().ToList().ForEach(v => {
			if(v.GetComponent<Rigidbody2D>()==null){
				dictMeshes.Add(v,new MeshData(v.material.shader, v.transform.localRotation*m_rotationToAdd, v.transform.localRotation));
			}else{
				dictMeshes.Add(v,new MeshData(v.material.shader, v.transform.localRotation, v.transform.localRotation));
				movingData.Add(v.GetComponent<Rigidbody2D>(), v.transform.localPosition.z);
			}

			// Meshes on either texture shader get the textured fade shader; all others get the
			// solid one.
			if(v.material.shader == textureAlphaShader || v.material.shader == textureShader){
				v.material.shader = m_shaderTexture;
			}else{
				v.material.shader = m_shader;	
			}
			v.material.SetFloat("_Fill",20);
		});


		StartCoroutine("ComboCor", movingData);
	}

	IEnumerator ComboCor(Dictionary<Rigidbody2D, float> movingData) {
		float t = 0f;
		
		yield return new WaitForSeconds(.5f);
		var behaviours = GetComponentsInChildren<MonoBehaviour>();
		if(behaviours!=null){
			behaviours.ToList().ForEach(v2 => {
				if(v2.GetType()!=typeof(Tile)){
				}
			});
		}
		
		while(t <= 1.0f){
			// t grows by deltaTime/2.5, so the fade takes about 2.5 seconds of scaled time; at t =
			// 0.5, _Fill is 5.
			t += Time.deltaTime / 2.5f;
				foreach(var item in dictMeshes){
					item.Key.GetComponent<Renderer>().material.SetFloat("_Fill", Mathf.Lerp( 10, 0, t));	
				}			
			yield return 0;
		}
		
		yield return 0;
		ResetShadersAndClean(behaviours);
		
	}

	void ResetShadersAndClean(MonoBehaviour[] behaviours) {
		foreach(var item in dictMeshes){
			item.Key.material.shader = item.Value.m_shader;
		}
		if(behaviours!=null){
			behaviours.ToList().ForEach(v2 => {
				if(v2.GetType()!=typeof(Tile)){
				}
			});
		}
		// Only this component is destroyed; the game object and its meshes stay.
		Destroy(this);
	}
}
