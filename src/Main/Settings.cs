using System;
using System.IO;
using Newtonsoft.Json.Linq;

/// <summary>
/// The client's settings from Assets/settings.json; an environment variable GAME_KEY (the key in
/// capitals) overrides a key.
/// </summary>
public static class Settings
{
    static JObject values;

    public static string Get(string key, string fallback = "")
    {
        var env = Environment.GetEnvironmentVariable("GAME_" + key.ToUpperInvariant());
        if (!string.IsNullOrEmpty(env)) return env;
        if (values == null)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "settings.json");
            values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }
        return values[key]?.ToString() ?? fallback;
    }
}
