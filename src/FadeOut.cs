using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades this object's Image out, then runs the finish action; the caller hides the object.
/// </summary>
public class FadeOut : MonoBehaviour
{
    public float m_FadeTime = 0.3f;

    public void StartFadeOut(Action finishAction)
    {
        StartCoroutine(_FadeProcess(finishAction));
    }

    IEnumerator _FadeProcess(Action finishAction)
    {
        Image image = GetComponent<Image>();
        Color startColor = image != null ? image.color : Color.white;
        float time = 0;
        while (time < m_FadeTime)
        {
            time += Time.deltaTime;
            if (image != null)
            {
                Color color = startColor;
                color.a = startColor.a * Mathf.Max(0f, 1 - time / m_FadeTime);
                image.color = color;
            }
            yield return null;
        }

        finishAction?.Invoke();

        // Restored so the next show starts opaque.
        if (image != null)
        {
            image.color = startColor;
        }
    }
}
