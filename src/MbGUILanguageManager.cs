/*
 * Sets the shared language manager, subscribes to language changes, and selects English, then the
 * supported system language if there is one; each change refreshes the three labels.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MbGUILanguageManager : MbBehaviour
{

	public Text pickBranaBanner;
	public Text shareOptions;
	public Text moreOptions;

	void Awake()
	{
		
		languageManager = LanguageManager.Instance;
		
		// listen to OnChangeLanguage event
		languageManager.OnChangeLanguage += OnChangeLanguage;
		
		// start with english
		languageManager.ChangeLanguage("en");
		
		SmartCultureInfo systemLanguage = languageManager.GetSupportedSystemLanguage();
		// When this is null, English stays selected.
		if (systemLanguage != null) {
			languageManager.ChangeLanguage(systemLanguage);
		}
	}

	void OnChangeLanguage(LanguageManager languageManager)
	{
		// Reads from the passed-in manager, which hides the static field of the same name.
		pickBranaBanner.text = languageManager.GetTextValue("PICK_BRANA");
		shareOptions.text = languageManager.GetTextValue("SHARE_OPTIONS");
		moreOptions.text = languageManager.GetTextValue("MORE_OPTIONS");
	}
}
