// Stand-in for the iTween animation package: ScaleTo as AwardMgr calls it, a linear scale tween
// over the given time that removes itself when done.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 mFrom;
    private Vector3 mTo;
    private float mTime;
    private float mElapsed;

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.mFrom = target.transform.localScale;
        tween.mTo = scale;
        tween.mTime = time;
    }

    void Update()
    {
        mElapsed += Time.deltaTime;
        float t = Mathf.Clamp01(mElapsed / mTime);
        transform.localScale = mFrom + (mTo - mFrom) * t;
        if (t >= 1f)
            Destroy(this);
    }
}
