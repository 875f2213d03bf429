using UnityEngine;

/// <summary>
/// The game scene's background: one picture per level.
/// </summary>
public class GameBg : MonoBehaviour
{
    public static GameBg mInstance = null;

    public SpriteRenderer m_Bg;

    void Awake()
    {
        mInstance = this;
    }

    public static void LoadBackgroundForLevel(int level)
    {
        if (mInstance == null)
            return;

        mInstance.m_Bg.sprite = H.GetResourceSprite("Bg" + level, "GameBg");
    }
}
