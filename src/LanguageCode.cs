/// <summary>
/// The languages the localization blueprint may have, by the code of its rows.
/// </summary>
public enum LanguageCode
{
	EN,
	FR,
	DE,
	IT,
	ES,
	PT,
	RU,
	JA,
	KO,
	ZH
}
