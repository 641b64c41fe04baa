/*
 * Tags a child object with the language it displays, so that a parent can show only the matching
 * one.
 */
using UnityEngine;

public class Language : MonoBehaviour {

	[SerializeField]
	private LanguageManager.Language language = LanguageManager.Language.EN;
	
	public LanguageManager.Language LanguageProp
	{
		get{return language;}
	}
	
	void Awake()
	{
		
	}
}
