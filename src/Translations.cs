/// <summary>
/// The language the game is shown in; localized clips are loaded from a folder of this name.
/// </summary>
public static class Translations
{
	public static LanguageCode CurrentLanguage = LanguageCode.EN;
}
