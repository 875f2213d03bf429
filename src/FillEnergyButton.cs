/*
 * Runs a cooldown for a button after the "AdFillBottle" event: the button stops being interactable
 * for 60 seconds while the slider drains from 1 to 0, and Update makes it interactable again when
 * the countdown reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillEnergyButton : MonoBehaviour
{
    const int CD_Time = 60;

    public Slider m_Progress;
    public Button m_Button;
    public Image m_ButtonImage;

    private float mCDTime = 0;

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("AdFillBottle", OnAdFillBottle);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("AdFillBottle", OnAdFillBottle);
    }

    void Update()
    {
        if(mCDTime > 0)
        {
            mCDTime -= Time.deltaTime;
            if(mCDTime <= 0)
            {
                mCDTime = 0;
                m_Button.interactable = true;
            }

            // The slider falls in a straight line with the time left, so 30 seconds left gives
            // 0.5.
            m_Progress.value = mCDTime / CD_Time;
        }
    }

    void OnAdFillBottle(object param)
    {
        m_Button.interactable = false;
        mCDTime = CD_Time;
        m_Progress.value = 1f;
    }
}
