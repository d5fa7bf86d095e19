using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HotFix_Common
{
    /// <summary>
    /// The local log of link errors (error_log.json in the data folder), a JSON array sent to the
    /// server at the next realm entry.
    /// </summary>
    public class JsonLocalManage
    {
        public static readonly JsonLocalManage Instance = new JsonLocalManage();

        static string FilePath => Path.Combine(Application.persistentDataPath, "error_log.json");

        /// <summary>Adds an entry: what failed, its kind and the command.</summary>
        public void Change(string error, string type, string command)
        {
            string json = GetJsonToString();
            JArray log = json == "" ? new JArray() : JArray.Parse(json);
            log.Add(new JObject { { "error", error }, { "type", type }, { "command", command }, { "time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
            ResetJson(log.ToString());
        }

        /// <summary>The log; "" when there is none.</summary>
        public string GetJsonToString()
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
        }

        public void ResetJson(string json)
        {
            File.WriteAllText(FilePath, json);
        }

        public void DeleteJson()
        {
            File.Delete(FilePath);
        }
    }
}
