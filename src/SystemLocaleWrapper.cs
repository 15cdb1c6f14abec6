using System.Globalization;

// The machine's preferred language as a two-letter code (e.g. "de", "zh").
public static class SystemLocaleWrapper {
	
	public static string GetPreferredLocale() {
		return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
	}
}
