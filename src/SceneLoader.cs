using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene and keeps a parameter that the new scene reads with GetParam.
/// </summary>
public class SceneLoader
{
    static string sParam = string.Empty;

    public static void LoadScene(string name, string param = "")
    {
        sParam = param;
        SceneManager.LoadScene(name);
    }

    public static string GetParam()
    {
        return sParam;
    }
}
