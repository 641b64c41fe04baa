/*
 * In a non-default language, replaces the object's texture or sprite with the asset of the same
 * name from that language's folder. Setting sharedMaterial changes every renderer using that
 * material.
 */
using UnityEngine;

public class LocalizedTexture : LangDetector {

	public string m_name;
	public E_LocalizedContentType m_type;
	
	public override void Awake()
	{
		base.Awake();		
		if(IsDefaultLanguage())
			return;
		if(m_type == E_LocalizedContentType.Texture)
		{
			GetComponent<Renderer>().sharedMaterial.mainTexture = LoadLocalizedAsset<Texture>(m_name);
		}
		else if(m_type == E_LocalizedContentType.Sprite)
		{
			transform.GetComponent<SpriteRenderer>().sprite = LoadLocalizedAsset<Sprite>(m_name);
		}
	}
}
