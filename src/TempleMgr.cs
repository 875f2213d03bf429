using UnityEngine;

public class TempleMgr : MonoBehaviour
{
    /// <summary>
    /// unlocked: a new proverb was unlocked by the level just passed.
    /// </summary>
    public static void EnterTemple(bool unlocked)
    {
        SceneLoader.LoadScene("Temple", unlocked.ToString());
    }
}
