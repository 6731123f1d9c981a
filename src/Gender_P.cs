/// <summary>
/// A two-valued enum, Female then Male, with values 0 and 1.
/// </summary>
public enum Gender_P
{
    Female,
    Male
}
