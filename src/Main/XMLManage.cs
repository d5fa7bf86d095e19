/*
 * Keeps the player's settings as child elements of one XML root in the persistent data folder.
 * Every read loads the file again, and every Change rewrites the whole file. A missing file reads
 * as an empty root, so any key gives "" and the typed getters give their fallback.
 */
using System.IO;
using System.Xml.Linq;
using UnityEngine;

/// <summary>Saved settings of the player (username, token, volumes...), kept in config.xml in the data folder.</summary>
public class XMLManage
{
    public static readonly XMLManage Instance = new XMLManage();

    static string FilePath => Path.Combine(Application.persistentDataPath, "config.xml");

    XElement Load()
    {
        return File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("config");
    }

    /// <summary>The saved value; "" when there is none.</summary>
    public string getVal(string key)
    {
        return Load().Element(key)?.Value ?? "";
    }

    public int getIntValue(string key, int fallback = 0)
    {
        // Text that is not an integer, such as "" or "abc", gives the fallback.
        return int.TryParse(getVal(key), out int v) ? v : fallback;
    }

    public float getFloatValue(string key, float fallback = 0)
    {
        // Uses the invariant culture, as Change writes it, so a saved "0.5" reads back the same on
        // any device locale.
        return float.TryParse(getVal(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : fallback;
    }

    public void Change(string key, object value)
    {
        XElement root = Load();
        root.SetElementValue(key, System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        root.Save(FilePath);
    }
}
