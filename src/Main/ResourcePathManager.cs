using System.IO;
using UnityEngine;

/// <summary>
/// Where the client's files lie: names under the streaming assets folder (the Assets folder that
/// ships beside the program).
/// </summary>
public class ResourcePathManager
{
    static ResourcePathManager instance;

    public static ResourcePathManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ResourcePathManager();
            }
            return instance;
        }
    }

    /// <summary>The full path of a file name relative to the streaming assets folder.</summary>
    public string GetStreamingAssetsPath(string fileName)
    {
        return Path.Combine(Application.streamingAssetsPath, fileName);
    }
}
