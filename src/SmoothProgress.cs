using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar on a Slider: jumps to a value or moves to it over a short time.
/// </summary>
public class SmoothProgress : MonoBehaviour
{
    public float m_SmoothTime = 0.5f;

    Slider mSlider = null;
    float mTargetValue = 0;

    public void JumpToValue(float value)
    {
        mSlider = GetComponent<Slider>();
        mTargetValue = value;
        mSlider.value = value;
    }

    public void SmoothToValue(float value)
    {
        mSlider = GetComponent<Slider>();
        mTargetValue = value;
    }

    void Update()
    {
        if (mSlider == null || mSlider.value == mTargetValue)
            return;

        // Full range in m_SmoothTime seconds.
        float step = Time.deltaTime / m_SmoothTime;
        if (mSlider.value < mTargetValue)
            mSlider.value = Mathf.Min(mSlider.value + step, mTargetValue);
        else
            mSlider.value = Mathf.Max(mSlider.value - step, mTargetValue);
    }
}
