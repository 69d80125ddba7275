// Shows the translation of key on the Text beside it (the Text's own text is the fallback), passed
// through the visitors added by code.
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour
{
    public string key;

    private string fallback;
    private readonly List<Func<string, string>> visitors = new List<Func<string, string>>();

    private void Awake()
    {
        fallback = GetComponent<Text>().text;
        ForceRefresh();
    }

    public void AddVisitor(Func<string, string> visitor)
    {
        visitors.Add(visitor);
    }

    public void ForceRefresh()
    {
        string text = Manager.Contains<TranslationsManager>() ? Manager.Get<TranslationsManager>().GetText(key, fallback) : fallback;
        foreach (Func<string, string> visitor in visitors)
        {
            text = visitor(text);
        }
        GetComponent<Text>().text = text;
    }
}
