/*
 * Sets its TextMesh to the translation of m_id at the point m_updateMode chooses, after the base
 * class has updated the shared language table.
 */
using UnityEngine;

public class LocalizedText : LangDetector {

	public string m_id;
	
	public override void Awake()
	{
		base.Awake();
		
		if(m_updateMode == E_UpdateMode.Awake)
		{
			GetComponent<TextMesh>().text = TextForId(m_id);
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		if(m_updateMode == E_UpdateMode.OnEnable)
		{
			GetComponent<TextMesh>().text = TextForId(m_id);
		}
	}
}
