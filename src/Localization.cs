using System;
using System.Collections.Generic;
using Dravetix.ColorRoad;

/// <summary>
/// Texts of the current language, read from its table under Data/Language.
/// </summary>
public class Localization
{
    private Dictionary<int, string> texts;

    private Localization()
    {
        Load("zh-CN");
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
