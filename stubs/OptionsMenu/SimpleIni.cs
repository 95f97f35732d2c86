// Stand-in for the options-menu package's SimpleIni: reads and writes INI files ([section], key=value, ; or # comments).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class SimpleIni
{
    readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

    public void Initialize() => sections.Clear();

    public void AddCategory(string category)
    {
        if (!sections.ContainsKey(category)) sections[category] = new Dictionary<string, string>();
    }

    public void AddSetStringValue(string category, string key, string value)
    {
        AddCategory(category);
        sections[category][key] = value ?? "";
    }

    public string GetStringValue(string category, string key) =>
        category != null && key != null && sections.TryGetValue(category, out var s) && s.TryGetValue(key, out var v) ? v : "";

    public bool LoadIniFile(string path, bool clearFirst = true)
    {
        if (clearFirst) Initialize();
        if (!File.Exists(path)) return false;
        string category = "";
        foreach (var raw in File.ReadAllLines(path))
        {
            var line = raw.Trim();
            if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
            if (line[0] == '[' && line[line.Length - 1] == ']') { category = line.Substring(1, line.Length - 2).Trim(); AddCategory(category); continue; }
            int eq = line.IndexOf('=');
            if (eq > 0) AddSetStringValue(category, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
        }
        return true;
    }

    public void WriteIniFile(string path)
    {
        var sb = new StringBuilder();
        foreach (var s in sections)
        {
            if (s.Key.Length > 0) sb.Append('[').Append(s.Key).Append("]\n");
            foreach (var kv in s.Value) sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
            sb.Append('\n');
        }
        var dir = Path.GetDirectoryName(Path.GetFullPath(path));
        Directory.CreateDirectory(dir);
        File.WriteAllText(path, sb.ToString());
    }
}
