// Stand-in for the SmartLocalization package: loads the project's language files (Language.<code>.txt,
// a KEY=text a line) and raises OnChangeLanguage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SmartLocalization;

public class SmartCultureInfo {
	public string languageCode;

	public SmartCultureInfo(string languageCode) {
		this.languageCode = languageCode;
	}
}

public class LanguageManager {
	public static LanguageManager Instance = new();
	public event Action<LanguageManager> OnChangeLanguage;
	Dictionary<string, string> texts;

	static string FilePath(string code) => Path.Combine(AppContext.BaseDirectory, "Language." + code + ".txt");

	public void ChangeLanguage(string code) {
		texts = File.ReadAllLines(FilePath(code)).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
		OnChangeLanguage?.Invoke(this);
	}

	public void ChangeLanguage(SmartCultureInfo culture) {
		ChangeLanguage(culture.languageCode);
	}

	public SmartCultureInfo GetSupportedSystemLanguage() {
		var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		return File.Exists(FilePath(code)) ? new SmartCultureInfo(code) : null;
	}

	/// <summary>
	/// A key missing from the file throws KeyNotFoundException here; SmartLocalization logs an
	/// error and returns null.
	/// </summary>
	public string GetTextValue(string key) {
		return texts[key];
	}
}
