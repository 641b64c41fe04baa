/*
 * Supplies translated strings and assets for the device language. UpdateLang runs in Awake or
 * OnEnable, as m_updateMode selects. French loads a Texts XML asset from Lang/fr/ into a static
 * table. Every other language uses a built-in English table. The table and folder are static, so
 * every instance shares the last load. TextForId looks in the current table, then in the English
 * one, and returns an empty string if the id is in neither.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class LangDetector : MonoBehaviour
{
	public E_UpdateMode m_updateMode;
		/// <summary>
		/// m_path records which language folder the shared table holds and is the prefix for
		/// Resources paths.
		/// </summary>
		static string m_path = string.Empty;
		 static Dictionary<string, string> m_translations = new Dictionary<string, string>();
		 public static bool m_testMode = false;
		public static SystemLanguage m_langToTest;

	public virtual void Awake()
	{
		if(m_updateMode == E_UpdateMode.Awake)
		{
			UpdateLang();
		}
	}
	
	public virtual void OnEnable()
	{
		if(m_updateMode == E_UpdateMode.OnEnable)
		{
			UpdateLang();
		}
	}
	
	private void UpdateLang()
	{
		String path = "Lang";
		SystemLanguage osLang;
		// In test mode, m_langToTest replaces the device language.
		if(m_testMode)
		{
			osLang = m_langToTest;
		}
		else
		{
			osLang = Application.systemLanguage;
		}
		switch (osLang)
		{
			case SystemLanguage.French:
				path += "/fr/";
				break;
			
			// Any language other than French gets a fresh built-in English table on every call,
			// without going through the path check below.
			default :
				path += "/en/";
				m_path = path;
				m_translations = EnglishTranslationDict();
				return;
		}

		// The French file is parsed only when the folder changes, so later instances reuse the
		// loaded table.
		if(!path.Equals(m_path))
		{
			m_translations.Clear();
			m_path = path;
			
			// For French this loads the TextAsset at Resources path "Lang/fr/Texts".
			string dataAsset = LoadLocalizedAsset<TextAsset>("Texts").text;
			
			XmlContent translation = XmlContent.Parse(dataAsset);
			
			foreach(XmlContent.Translation trad in translation.texts)
			{
				// Ids in the file must be unique, because Dictionary.Add throws ArgumentException
				// on a repeated key.
				m_translations.Add(trad.id,trad.text);
			}
		}
	}
	
	protected bool IsDefaultLanguage()
	{
		// This is false until some instance has run UpdateLang, since m_path starts empty.
		return m_path.Equals("Lang/en/");
	}
	
	public string TextForId(string id)
	{
		if(m_translations.ContainsKey(id))
			return m_translations[id];
		// The default langage contains everything
		if(EnglishTranslationDict().ContainsKey(id))
			return EnglishTranslationDict()[id];
		// This is reached when the id is in neither the current table nor the English table.
		return string.Empty;
	}
	
	public T LoadLocalizedAsset<T>(string name) where T : UnityEngine.Object
	{
		return Resources.Load<T>(m_path+name);
	}
	
	private Dictionary<string, string> EnglishTranslationDict()
	{
		Dictionary<string, string> translations = new Dictionary<string, string>();
		translations.Add("game_press_me","PRESS ME");
		translations.Add("game_hold_to_move","and hold to move");
		translations.Add("game_stay_on","stay on");
		translations.Add("game_line","the line");
		translations.Add("game_touch","don't touch");
		translations.Add("game_edges","the edges");
		// The {0} placeholders are filled by string.Format in LocalizedDistanceMarker.
		translations.Add("marker_sec",@"{0} s ago");
		translations.Add("marker_min",@"{0} m ago");
		translations.Add("marker_hour",@"{0} h ago");
		translations.Add("marker_day",@"{0} d ago");
		translations.Add("marker_highscore","HIGHSCORE");
		translations.Add("over_personal","personal");
		translations.Add("over_best","best");
		translations.Add("over_distance","distance");
		translations.Add("over_next","next");
		translations.Add("over_level","level");
		translations.Add("over_play","play");
		translations.Add("rate_rateme","Rate Me");
		translations.Add("rate_would_you","would You like");
		translations.Add("rate_to_review","to review");
		translations.Add("rate_ftl","FOLLOW THE LINE");
		translations.Add("rate_game","game?");
		translations.Add("about_about","About");
		translations.Add("about_contact","contact:");
		translations.Add("about_more","more");
		translations.Add("about_information","information");
		translations.Add("about_version","version");
		translations.Add("continue_keep","Keep");
		translations.Add("continue_running","Running!");
		translations.Add("continue_you_almost","You almost did it!");
		translations.Add("continue_do_you_want","do You want to");
		translations.Add("continue_keep_running","KEEP RUNNING?");
		translations.Add("like_likeme","Like Me");
		translations.Add("like_follow","follow us on");
		translations.Add("like_facebook","Facebook");
		translations.Add("like_for_lastest","for lastest news");
		translations.Add("like_trick","and tricks");
		return translations;
	}
}
