/// <summary>
/// Languages the game is shown in; the name is also the folder of localized clips.
/// </summary>
public enum LanguageCode
{
	EN,
	AR
}
