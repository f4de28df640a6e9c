/// <summary>
/// The game's languages by their two-letter code, the name of each language's localisation
/// document.
/// </summary>
public enum LanguageEnum
{
	en,
	da,
	fi,
	fr,
	de,
	it,
	no,
	pl,
	pt,
	ru,
	es,
	sv,
	th,
	tr,
	vi
}
