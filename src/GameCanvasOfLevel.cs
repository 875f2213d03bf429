using UnityEngine;
using System.Collections;

/// <summary>
/// The level map shown between levels: a tower per level and the girl walking to the next one.
/// </summary>
public class GameCanvasOfLevel : MonoBehaviour
{
    public LevelIcon[] m_LevelIcons;
    public GirlController m_Girl;

    void OnEnable()
    {
        // Loaded on every show, as the proverb number on the icons may have changed.
        for (int i = 0; i < m_LevelIcons.Length; i++)
        {
            m_LevelIcons[i].LoadLevel((ushort)(i + 1));
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowLevelPassAnimation(int level, System.Action finishAction)
    {
        StartCoroutine(_LevelPassProcess(level, finishAction));
    }

    IEnumerator _LevelPassProcess(int level, System.Action finishAction)
    {
        LevelIcon passedIcon = m_LevelIcons[level - 1];
        m_Girl.transform.position = passedIcon.m_GirlStandPos.position;
        m_Girl.LightUp();
        // The icons read the passed level from GlobalData.CurLevel.
        EventMgr.FireEvent("LevelInfoChanged");

        yield return new WaitForSeconds(1f);

        if (level < m_LevelIcons.Length)
        {
            LevelIcon nextIcon = m_LevelIcons[level];
            Vector3[] path = { nextIcon.m_StairEndPos.position, nextIcon.m_GirlStandPos.position };
            m_Girl.WalkToPos(path, finishAction);
        }
        else
        {
            m_Girl.Stand();
            if (finishAction != null)
            {
                finishAction();
            }
        }
    }
}
