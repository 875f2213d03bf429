using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lose screen's bar of the levels of a stage, filled up to the current level.
/// </summary>
public class StageProgressController : MonoBehaviour
{
    public Slider m_Progress;

    public void SetCurLevel(int level)
    {
        m_Progress.value = (float)level / GlobalData.TotalLevelCount;
    }
}
