/*
 * Fades the tiles and extra objects out on game over and back in on restart. GameOverSequence
 * disables every tile behaviour, swaps opaque shaders for alpha variants through m_shaderMap, and
 * records the original tile shaders in m_fadedDict. RestartShadersAndAlpha re-enables the
 * behaviours and restores those shaders at full alpha.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneFader : MonoBehaviour
{
	//objects that will be nessecary to fade
	public List<Transform> m_otherObjectsToFade;
	Dictionary<Shader, Shader> m_shaderMap;
	/// <summary>
	/// Holds the original shader of each tile renderer; GameOverSequence fills it and each
	/// game-over start clears it.
	/// </summary>
	Dictionary<Renderer, Shader> m_fadedDict = new Dictionary<Renderer, Shader>();

	void Awake()
	{
		m_shaderMap = new Dictionary<Shader, Shader>
			{
				{ Shader.Find("Custom/Solid Color"), Shader.Find("Custom/Solid Color Alpha") },
				{ Shader.Find("Custom/Texture"), Shader.Find("Custom/Texture Alpha") },
			};
	}

	//1start sequence func
	public void PlayGameOverSequence(Transform tilesHolder)
	{
		// The dictionary is cleared first because Dictionary.Add throws on a renderer that is
		// already recorded.
		m_fadedDict.Clear();
		StartCoroutine(GameOverSequence(tilesHolder, SingletonPerScene<GameManager>.Instance.GameState));
	}

	public void RestartShadersAndAlpha(Transform tilesHolder)
	{
		tilesHolder.GetComponentsInChildren<MonoBehaviour>()
			.ToList().ForEach(v => v.enabled = true);

		foreach (KeyValuePair<Renderer, Shader> kvp in m_fadedDict)
		{
			kvp.Key.material.shader = kvp.Value;
			ChangeAlpha(kvp.Key.material, 1f);
		}
	}

	public void PlayRestartSequence(Transform tilesHolder)
	{
		List<Renderer> renderers = new List<Renderer>();

		m_otherObjectsToFade.ForEach( v => {renderers.Add(v.GetComponent<Renderer>());});

		StartCoroutine(RestartSequence(tilesHolder, renderers));
	}

	//restarting with now alphas //partially duplicated
	IEnumerator RestartSequence(Transform tilesHolder, List<Renderer> renderers)
	{
		float t = 0;

		m_otherObjectsToFade.ForEach( v => {renderers.Add(v.GetComponent<Renderer>());});

		while (t < 1)
		{
			// Dividing by 0.8 makes the fade-in last 0.8 s of unscaled time, so it runs even when
			// the time scale is zero.
			t += Time.unscaledDeltaTime / 0.8f;
			renderers.ForEach(v => ChangeAlpha(v.material, Mathf.Lerp(0f,1f,t)));
			yield return 0;
		}
	}

	IEnumerator GameOverSequence(Transform tilesHolder, E_GameState prevGamestate)
	{
		tilesHolder.GetComponentsInChildren<MonoBehaviour>()
			.ToList().ForEach(v => v.enabled = false);

		// The fade waits 1.2 s, except when the previous state was Resurrect.
		yield return new WaitForSeconds(prevGamestate == E_GameState.Resurrect ? 0f : 1.2f);

		float t = 0;
		List<Renderer> renderers = tilesHolder.GetComponentsInChildren<Renderer>().ToList();
		// Only tile renderers are recorded for restore; the extra objects, added next, are never
		// switched back.
		renderers.ForEach(v => m_fadedDict.Add(v, v.material.shader));
		m_otherObjectsToFade.ForEach( v => {renderers.Add(v.GetComponent<Renderer>());});

		foreach (Renderer renderer in renderers)
		{
			foreach (KeyValuePair<Shader, Shader> kvp in m_shaderMap)
			{
				if (renderer.material.shader == kvp.Key)
					renderer.material.shader = kvp.Value;
			}

			ChangeAlpha(renderer.material, 1f);
		}

		// The fade-out lasts about one second of unscaled time.
		while (t <= 1f)
		{
			yield return 0;
			t += Time.unscaledDeltaTime;
			renderers.ForEach(v => ChangeAlpha(v.material, Mathf.Lerp(1f,0f,t)));			
		}

		yield return 0;
	}

	void ChangeAlpha(Material mat, float alpha)
	{
		// Materials without _Color are skipped and keep their alpha.
		if (mat.HasProperty("_Color"))
		{
			Color color = mat.color;
			color.a = alpha;
			mat.color = color;
		}
	}
}
