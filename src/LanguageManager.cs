/*
 * Picks and cycles the player's language. The choice is stored as an enum int in PlayerPrefs
 * "Language", along with its name under "Language_CountryCode". On the first run only, the device
 * language is mapped to the enum, with EN as the fallback, and a flag makes later runs keep the
 * stored choice. The language button advances the choice, updates the label and raises
 * ChangeLanguage.
 */
using UnityEngine;
using System;

public class LanguageManager : MonoBehaviour {

	public enum Language {EN, CN, FR, DE, KR, PL, ES};
	
	/// <summary>
	/// Starting with an empty delegate means calling it needs no null check, even with no
	/// subscribers.
	/// </summary>
	public static Action ChangeLanguage = () => {};
	public TextMesh language;
	
	void Awake()
	{
		if(PlayerPrefs.GetInt("FirstRunApplicationWithLanguage", 0) == 0)
		{
			switch (Application.systemLanguage) 
			{
				case SystemLanguage.English:
					PlayerPrefs.SetString("Language_CountryCode", Language.EN.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.EN);
					break;

				case SystemLanguage.Chinese:
					PlayerPrefs.SetString("Language_CountryCode", Language.CN.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.CN);
					break;

				case SystemLanguage.French:
					PlayerPrefs.SetString("Language_CountryCode", Language.FR.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.FR);
					break;

				case SystemLanguage.German:
					PlayerPrefs.SetString("Language_CountryCode", Language.DE.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.DE);
					break;

				case SystemLanguage.Korean:
					PlayerPrefs.SetString("Language_CountryCode", Language.KR.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.KR);
					break;

				case SystemLanguage.Polish:
					PlayerPrefs.SetString("Language_CountryCode", Language.PL.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.PL);
					break;

				case SystemLanguage.Spanish:
					PlayerPrefs.SetString("Language_CountryCode", Language.ES.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.ES);
					break;

				default:
					PlayerPrefs.SetString("Language_CountryCode", Language.EN.ToString());
					PlayerPrefs.SetInt("Language", (int)Language.EN);
					break;
			}
			// Setting this flag stops later launches from overwriting a language the player
			// picked.
			PlayerPrefs.SetInt("FirstRunApplicationWithLanguage", 1);
		}
		
		language.text = ((Language)PlayerPrefs.GetInt("Language")).ToString();
		
		GameManager.OnLanguageButtonClicked += ButtonClick;
	}
	
	public void ButtonClick()
	{
		// The choice wraps around the enum's seven names. For example, ES is 6, and 6 + 1 = 7 >=
		// 7, so it goes back to EN.
		if(PlayerPrefs.GetInt("Language", (int)Language.EN)+1 >= Enum.GetNames(typeof(Language)).Length)
		{
			PlayerPrefs.SetInt("Language", (int)Language.EN);
		}
		else
		{
			PlayerPrefs.SetInt("Language", PlayerPrefs.GetInt("Language", (int)Language.EN)+1);
		}
		
		language.text = ((Language)PlayerPrefs.GetInt("Language",(int)Language.EN)).ToString();
		
		ChangeLanguage();
	}
}
