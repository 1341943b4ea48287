/*
 * Holds a table of localized text as a ScriptableObject asset: dataArray has one LocalizationData
 * row per key, and each row carries one string per language. The sheet and worksheet names are
 * stored as hidden serialized fields and reached through properties marked ExposeProperty.
 * OnEnable replaces a null dataArray with an empty one, so readers never meet null.
 */
using UnityEngine;
[System.Serializable]
public class Localization : ScriptableObject
{
    public LocalizationData[] dataArray;

    /// <summary>
    /// HideInInspector keeps the raw field out of the default Inspector, while SerializeField still
    /// saves it with the asset; the SheetName property below reads and writes it.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public string sheetName = string.Empty;

    [ExposeProperty]
    public string SheetName
    {
        get
        {
            return this.sheetName;
        }
        set
        {
            this.sheetName = value;
        }
    }

    /// <summary>
    /// Saved and hidden the same way as sheetName, behind WorksheetName.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public string worksheetName = string.Empty;

    [ExposeProperty]
    public string WorksheetName
    {
        get
        {
            return this.worksheetName;
        }
        set
        {
            this.worksheetName = value;
        }
    }


    /// <summary>
    /// Unity calls this when the asset loads; an empty array instead of null lets loops over the
    /// rows simply run zero times.
    /// </summary>
    void OnEnable()
    {
        if (dataArray == null)
            dataArray = new LocalizationData[0];
    }
}

/// <summary>
/// One row: a key and its text in Korean, English, Japanese, Chinese, Spanish, Russian, Portuguese,
/// German and French.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    /// <summary>
    /// Each value sits in a private serialized field so Unity stores it, and a public property over
    /// the same field gives scripts access.
    /// </summary>
    [SerializeField]
    private string key;

    [ExposeProperty]
    public string KEY
    {
        get
        {
            return this.key;
        }
        set
        {
            this.key = value;
        }
    }

    [SerializeField]
    private string korean;

    [ExposeProperty]
    public string Korean
    {
        get
        {
            return this.korean;
        }
        set
        {
            this.korean = value;
        }
    }

    [SerializeField]
    private string english;

    [ExposeProperty]
    public string English
    {
        get
        {
            return this.english;
        }
        set
        {
            this.english = value;
        }
    }

    [SerializeField]
    private string japanese;

    [ExposeProperty]
    public string Japanese
    {
        get
        {
            return this.japanese;
        }
        set
        {
            this.japanese = value;
        }
    }

    [SerializeField]
    private string chinese;

    [ExposeProperty]
    public string Chinese
    {
        get
        {
            return this.chinese;
        }
        set
        {
            this.chinese = value;
        }
    }

    [SerializeField]
    private string spanish;

    [ExposeProperty]
    public string Spanish
    {
        get
        {
            return this.spanish;
        }
        set
        {
            this.spanish = value;
        }
    }

    [SerializeField]
    private string russian;

    [ExposeProperty]
    public string Russian
    {
        get
        {
            return this.russian;
        }
        set
        {
            this.russian = value;
        }
    }

    [SerializeField]
    private string portuguese;

    [ExposeProperty]
    public string Portuguese
    {
        get
        {
            return this.portuguese;
        }
        set
        {
            this.portuguese = value;
        }
    }

    [SerializeField]
    private string german;

    [ExposeProperty]
    public string German
    {
        get
        {
            return this.german;
        }
        set
        {
            this.german = value;
        }
    }

    [SerializeField]
    private string french;

    [ExposeProperty]
    public string French
    {
        get
        {
            return this.french;
        }
        set
        {
            this.french = value;
        }
    }
}
