/// <summary>
/// Two language codes, en then ru, with values 0 and 1.
/// </summary>
public enum Language
{
    en,
    ru
}
