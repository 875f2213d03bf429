using UnityEngine;

/// <summary>
/// Sprite frame animation on this object's SpriteRenderer; starts from the first frame each enable.
/// </summary>
public class FrameAnim : MonoBehaviour
{
    public Sprite[] m_Frames;
    public float m_FrameTime = 0.05f;

    int mFrameIndex = 0;
    float mFrameTimer = 0;

    void OnEnable()
    {
        mFrameIndex = 0;
        mFrameTimer = 0;
    }

    void Update()
    {
        if (m_Frames == null || m_Frames.Length == 0)
            return;

        mFrameTimer += Time.deltaTime;
        if (mFrameTimer >= m_FrameTime)
        {
            mFrameTimer -= m_FrameTime;
            mFrameIndex = (mFrameIndex + 1) % m_Frames.Length;
        }
        GetComponent<SpriteRenderer>().sprite = m_Frames[mFrameIndex];
    }
}
