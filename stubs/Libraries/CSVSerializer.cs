// Stand-in for the CSVSerializer asset: a CSV text with a header row becomes an array of T, each row filling
// the public fields of T that the header names (numbers, strings, bools, enums); quoted fields may hold commas,
// quotes ("") and line breaks; blank lines are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class CSVSerializer
{
    public static T[] Deserialize<T>(string text)
    {
        var rows = ParseRows(text ?? "");
        if (rows.Count == 0) return new T[0];
        var fields = rows[0].Select(h => FieldOf(typeof(T), h.Trim().TrimStart('\uFEFF'))).ToArray();
        var result = new List<T>();
        for (int r = 1; r < rows.Count; r++)
        {
            object item = Activator.CreateInstance(typeof(T));
            for (int c = 0; c < fields.Length && c < rows[r].Count; c++)
            {
                if (fields[c] == null) continue;
                try { fields[c].SetValue(item, Convert(rows[r][c], fields[c].FieldType)); }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                {
                    Debug.LogError($"CSVSerializer: row {r}, column {fields[c].Name}: \"{rows[r][c]}\" is not a {fields[c].FieldType.Name}");
                }
            }
            result.Add((T)item);
        }
        return result.ToArray();
    }

    static FieldInfo FieldOf(Type t, string name)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        return t.GetField(name, flags) ?? t.GetField(name, flags | BindingFlags.IgnoreCase);
    }

    static object Convert(string raw, Type type)
    {
        string s = raw.Trim();
        var inv = CultureInfo.InvariantCulture;
        if (type == typeof(string)) return raw;
        if (s.Length == 0) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(int)) return int.Parse(s, NumberStyles.Integer, inv);
        if (type == typeof(long)) return long.Parse(s, NumberStyles.Integer, inv);
        if (type == typeof(float)) return float.Parse(s, NumberStyles.Float, inv);
        if (type == typeof(double)) return double.Parse(s, NumberStyles.Float, inv);
        if (type == typeof(bool)) return s == "1" || (s != "0" && bool.Parse(s));
        if (type.IsEnum) return int.TryParse(s, out var n) ? Enum.ToObject(type, n) : Enum.Parse(type, s, true);
        return System.Convert.ChangeType(s, type, inv);
    }

    // Splits the text into rows of cells, by RFC 4180 quoting; \r is dropped.
    static List<List<string>> ParseRows(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false, any = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (ch == '"') quoted = false;
                else if (ch != '\r') cell.Append(ch);
                continue;
            }
            if (ch == '"') { quoted = true; any = true; }
            else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); any = true; }
            else if (ch == '\n') { EndRow(); }
            else if (ch != '\r') { cell.Append(ch); any = true; }
        }
        EndRow();
        return rows;

        void EndRow()
        {
            row.Add(cell.ToString()); cell.Clear();
            if (any && row.Any(c => c.Trim().Length > 0)) rows.Add(row);
            row = new List<string>(); any = false;
        }
    }
}
