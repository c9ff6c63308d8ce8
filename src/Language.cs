/// <summary>
/// Four language codes, CZ, DE, EN and RU, with values 0 to 3.
/// </summary>
public enum Language
{
	CZ,
	DE,
    EN,
    RU
}
