using System;
using System.Collections.Generic;
using System.Reflection;
using Dravetix.Platform.Android;

/// <summary>
/// Game events sent to the phone's analytics service.
/// </summary>
public class AnalyticsManager
{
    private AnalyticsManager()
    {
    }

    /// <summary>
    /// An event counted by its ID only.
    /// </summary>
    public void SendEvent(string eventId)
    {
        WBServiceProvider.Instance.SendEvent(eventId, null);
    }

    /// <summary>
    /// An event named after the data's type, with its public fields as attributes.
    /// </summary>
    public void SendEvent(object eventData)
    {
        var attributes = new Dictionary<string, string>();
        foreach (var field in eventData.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            attributes[field.Name] = Convert.ToString(field.GetValue(eventData));
        }
        WBServiceProvider.Instance.SendEvent(eventData.GetType().Name, attributes);
    }

    class Nested
    {
        internal static readonly AnalyticsManager instance = new AnalyticsManager();
    }

    public static AnalyticsManager Instance
    {
        get { return Nested.instance; }
    }
}
