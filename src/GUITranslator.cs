using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Looks up GUI texts by key in the language chosen (DE, EN, ES, FR). The table is the tab-separated
/// file Translations.tsv next to the game (columns key, DE, EN, ES, FR); a key with no entry shows
/// the key itself.
/// </summary>
public class GUITranslator : MonoBehaviour
{
    public static GUITranslator Instance;
    public static readonly string[] Languages = { "DE", "EN", "ES", "FR" };
    public string TableFile = "Translations.tsv";

    public string CurrentLanguage { get; set; }

    private Dictionary<string, string[]> _table;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Keeps a known language code (upper case, first two letters); an empty or unknown one falls
    /// back to the system language, else EN. Then the GUI is relabelled.
    /// </summary>
    public void CheckLanguageAndCode(string language)
    {
        string code = ToCode(language);
        if (code == null)
        {
            code = ToCode(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? "EN";
        }
        UpdateGUI(code);
    }

    /// <summary>
    /// Switches to the language and relabels every text on screen (active or not) whose content is
    /// a key or a translation of one.
    /// </summary>
    public void UpdateGUI(string language)
    {
        CurrentLanguage = ToCode(language) ?? "EN";
        Dictionary<string, string> keyByText = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string[]> row in Table)
        {
            foreach (string text in row.Value)
            {
                if (!string.IsNullOrEmpty(text) && !keyByText.ContainsKey(text))
                {
                    keyByText[text] = row.Key;
                }
            }
        }
        foreach (Text label in FindObjectsOfType<Text>(true))
        {
            label.text = Relabel(label.text, keyByText);
        }
        foreach (TextMeshProUGUI label in FindObjectsOfType<TextMeshProUGUI>(true))
        {
            label.text = Relabel(label.text, keyByText);
        }
    }

    public string GetLocalisedText(string key)
    {
        string[] row;
        if (key == null || !Table.TryGetValue(key, out row))
        {
            return key;
        }
        int column = Array.IndexOf(Languages, ToCode(CurrentLanguage) ?? "EN");
        string text = row[column];
        // An empty cell falls back to English, then to the key.
        return !string.IsNullOrEmpty(text) ? text : !string.IsNullOrEmpty(row[1]) ? row[1] : key;
    }

    private string Relabel(string text, Dictionary<string, string> keyByText)
    {
        string key;
        if (string.IsNullOrEmpty(text) || Table.ContainsKey(text))
        {
            return GetLocalisedText(text);
        }
        return keyByText.TryGetValue(text, out key) ? GetLocalisedText(key) : text;
    }

    private static string ToCode(string language)
    {
        if (string.IsNullOrEmpty(language) || language.Length < 2)
        {
            return null;
        }
        string code = language.Substring(0, 2).ToUpperInvariant();
        return Array.IndexOf(Languages, code) >= 0 ? code : null;
    }

    private Dictionary<string, string[]> Table
    {
        get
        {
            if (_table == null)
            {
                _table = Load(Path.Combine(AppContext.BaseDirectory, TableFile));
            }
            return _table;
        }
    }

    /// <summary>
    /// One row per line: key, then the texts in the order of Languages, separated by tabs. "\n" in a
    /// text stands for a line break; empty lines and lines starting with # are skipped.
    /// </summary>
    private static Dictionary<string, string[]> Load(string path)
    {
        Dictionary<string, string[]> table = new Dictionary<string, string[]>();
        if (!File.Exists(path))
        {
            Debug.LogError("Translation table not found: " + path);
            return table;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] cells = line.Split('\t');
            string[] row = new string[Languages.Length];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : "";
            }
            table[cells[0]] = row;
        }
        return table;
    }
}
