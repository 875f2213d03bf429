using UnityEngine;
using System.IO;

public class ScreenCapture
{
    /// <summary>
    /// Saves a picture of the screen under persistentDataPath and returns its path. There is no
    /// renderer here, so the file is a blank placeholder.
    /// </summary>
    public static string Take(string fileName)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        string path = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllBytes(path, new byte[0]);
        return path;
    }
}
