/*
 * Shows the child object whose Language tag matches the stored language and hides all the others.
 * It falls back to the EN child when none matches, and re-runs whenever ChangeLanguage fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LanguageParentManager : MonoBehaviour
{
	private List<Language> languageList;
	
	void Start()
	{
		// Passing true includes inactive children, which is needed because all but one of them are
		// hidden.
		languageList = GetComponentsInChildren<Language>(true).ToList();
		
		MakeActiveLanguage();
		
		LanguageManager.ChangeLanguage+= MakeActiveLanguage;
	}

	void OnDestroy()
	{
		LanguageManager.ChangeLanguage -= MakeActiveLanguage;
	}

	void MakeActiveLanguage()
	{
		bool isFind = false;
		foreach(Language lang in languageList)
		{
			if((int)lang.LanguageProp == PlayerPrefs.GetInt("Language"))
			{
				lang.gameObject.SetActive(true);
				isFind = true;
			}
			else
			{
				lang.gameObject.SetActive(false);
			}
		}

		if(!isFind)
		{
			Language engLanguage = languageList.Find(x =>x.LanguageProp == LanguageManager.Language.EN);
			engLanguage.gameObject.SetActive(true);
		}
	}
}
