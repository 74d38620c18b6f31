/*
 * Drives a UI Text from a data context. One binding writes values into the Text property, whose
 * setter formats them with the current localization culture, and an optional second binding writes
 * the Text component's color. Start builds both bindings, registers the list with the nearest data
 * context found from this transform, and subscribes to language changes; OnDestroy undoes both. On
 * a language change the text binding refreshes its target, so the same value is formatted again in
 * the new culture.
 */
using Dravetix.DataBinding;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CultureTextBinder : MonoBehaviour
{    
    public string textSourcePath;
    public string textFormatString;
    public string colorSourcePath;

    Text target;
    IDataContext dataContext;
    Binding textBinding;
    List<IBinding> bindingList;
    /// <summary>
    /// Write-only entry point that the text binding targets by the name "Text"; every value set
    /// here goes through SetText.
    /// </summary>
    public object Text
    {
        set { SetText(value); }
    }

    // Use this for initialization
    void Start()
    {
        // The binding list must exist before the data context is looked up, because it is handed
        // over right after.
        CreateBinding();

        dataContext = BindingUtility.FindDataContext(transform);

        if (dataContext == null)
        {
            Debug.LogError("Failed to find DataContext", this.gameObject);
        }
        else
        {
            dataContext.AddBinding(bindingList);
        }

        // Subscribed even when no data context was found; OnLocalize then does nothing while the
        // binding reports it is not bound.
        Localization.Instance.LanguageChanged += OnLocalize;
    }

    void OnDestroy()
    {
        if (dataContext != null)
        {
            dataContext.RemoveBinding(bindingList);
        }

        Localization.Instance.LanguageChanged -= OnLocalize;
    }

    void CreateBinding()
    {
        target = GetComponent<Text>();
        bindingList = new List<IBinding>();

        textBinding = new Binding(textSourcePath, this, "Text");
        bindingList.Add(textBinding);

        if (!String.IsNullOrEmpty(colorSourcePath))
        {
            // The color binding writes to the Text component's color member directly, not through
            // this class.
            var colorBinding = new Binding(colorSourcePath, target, "color");

            bindingList.Add(colorBinding);
        }
    }

    void SetText(object value)
    {
        // With no format string a null value clears the text. Otherwise the value is argument {0}:
        // format "Gold: {0:N0}" with 12345 gives "Gold: 12,345" under an en-US culture.
        if (String.IsNullOrEmpty(textFormatString))
        {
            if (value == null)
            {
                target.text = null;
            }
            else
            {
                target.text = string.Format(Localization.Instance.CurrentCulture, "{0}", value);
            }
        }
        else
        {
            target.text = string.Format(Localization.Instance.CurrentCulture, textFormatString, value);
        }
    }

    void OnLocalize()
    {
        if (!textBinding.IsBound)
        {
            return;
        }

        textBinding.UpdateTarget();
    }
}
