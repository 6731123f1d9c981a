/*
 * Holds one selectable character as an editor-created asset: names in two languages, gender, vote
 * counts and a row text colour. The name properties read Preferences.Instance.LANG on every
 * access, so their text follows the current language without reloading the asset. The sprite-name
 * properties always stay in English.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Create New Person")]
public class Person : ScriptableObject
{
    [Header("Person Information")]
    [SerializeField] private int id;
    public string sourceLink;
    [Header("Russain")]
    [SerializeField] private string first_name_ru;
    [SerializeField] private string last_name_ru;
    [Header("English")]
    [SerializeField] private string first_name_en;
    [SerializeField] private string last_name_en;

    [Header("Other")]
    public Gender_P GENDER;

    [Header("Statistics Information")]
    public int total_votes = 2;
    public int waifu_votes = 1;

    [Header("Technical Variables")]
    public bool isWaifu;
    public Color textColor = new Color(0.878431f, 0.878431f, 0.878431f, 1f);

    public int ID
    {
        get { return id; }
        set { id = value; }
    }

    public string FIRST_NAME
    {
        get
        {
            // Russian selects the _ru fields; any other language returns the English ones.
            return SingletonScriptableObject<Preferences>.Instance.LANG == Language.ru ? first_name_ru : first_name_en;
        }
    }
    public string LAST_NAME
    {
        get
        {
            return SingletonScriptableObject<Preferences>.Instance.LANG == Language.ru ? last_name_ru : last_name_en;
        }
    }
    public string FULL_NAME
    {
        get
        {
            // A null or empty last name yields just the first name, so no trailing space appears.
            if(LAST_NAME == null || LAST_NAME == string.Empty)
            {
                return FIRST_NAME;
            }
            return FIRST_NAME + " " + LAST_NAME;
        }
    }

    public string REVERSE_FULL_NAME
    {
        get
        {
            if(LAST_NAME == null || LAST_NAME == string.Empty)
            {
                return FIRST_NAME;
            }
            return LAST_NAME + " " + FIRST_NAME;
        }
    }

    public string SPRITE_NAME
    {
        get
        {
            // Built only from the English fields regardless of LANG, so this name is the same in
            // both languages.
            if (last_name_en == null || last_name_en == string.Empty)
            {
                return first_name_en;
            }
            return first_name_en + " " + last_name_en;
        }
    }

    public string REVERSE_SPRITE_NAME
    {
        get
        {
            if(last_name_en == null || last_name_en == string.Empty)
            {
                return first_name_en;
            }
            return last_name_en + " " + first_name_en;
        }
    }
}
