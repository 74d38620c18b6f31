using System;
using System.Collections.Generic;
using System.Globalization;
using Dravetix.ColorRoad;
using UnityEngine;

/// <summary>
/// Texts and pictures of the current language: texts from its table under Data/Language, numbers
/// and dates in its culture, pictures by the language's name. Setting Language loads the new table
/// and raises LanguageChanged.
/// </summary>
public class Localization
{
    private Dictionary<int, string> texts;
    private string language;
    private CultureInfo currentCulture;

    public event Action LanguageChanged;

    private Localization()
    {
        Language = "zh-CN";
    }

    public string Language
    {
        get { return language; }
        set
        {
            if (language == value)
                return;

            Load(value);
            language = value;
            currentCulture = new CultureInfo(value);
            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }
    }

    public CultureInfo CurrentCulture
    {
        get { return currentCulture; }
    }

    private void Load(string language)
    {
        texts = new Dictionary<int, string>();
        var data = DataManager.Instance.Load<LanguageContainer>("Language/" + language);
        foreach (var list in new[] { data.Menu, data.Game, data.Tutorial, data.Hint, data.Enum, data.Data, data.Store })
        {
            if (list == null)
                continue;

            foreach (var item in list)
            {
                texts[item.ID] = item.Text;
            }
        }
    }

    /// <summary>
    /// The text of an ID; an unknown ID gives the ID itself.
    /// </summary>
    public string Get(int id)
    {
        string text;
        return texts.TryGetValue(id, out text) ? text : id.ToString();
    }

    /// <summary>
    /// The language's version of a picture: the sprite named after the picture and the language.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        return Resources.Load<Sprite>(spriteName + "_" + language);
    }

    class Nested
    {
        static Nested()
        {
        }

        internal static readonly Localization instance = new Localization();
    }

    public static Localization Instance
    {
        get { return Nested.instance; }
    }
}
