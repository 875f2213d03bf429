using UnityEngine;
using StaticData;

/// <summary>
/// Fills with scored points; each time it is full the level's super flower reward grows by one.
/// </summary>
public class MagicBottle : MonoBehaviour
{
    private int mNeedPetals = 1;
    private int mCurPetals = 0;

    public int NeedPetals { get { return mNeedPetals; } }

    public int CurPetals { get { return mCurPetals; } }

    void Start()
    {
        UpdateNeedPetals();
    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("BottleLevelChanged", UpdateNeedPetals);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("BottleLevelChanged", UpdateNeedPetals);
    }

    void UpdateNeedPetals(object param = null)
    {
        mNeedPetals = StaticDataMgr.mInstance.mBottleLevelDataMap[(ushort)GlobalData.MagicBottleLevel].mNeedPetals;
    }

    public void AddPetals(int score)
    {
        mCurPetals += score;
        while (mCurPetals >= mNeedPetals)
        {
            mCurPetals -= mNeedPetals;
            GameLogic.mInstance.mAddSuperFlower++;
        }
    }

    public void LoadData(int needPetals, int curPetals)
    {
        mNeedPetals = needPetals;
        mCurPetals = curPetals;
    }

    /// <summary>
    /// The fill-energy button: offers the fill on WatchAdDialog's bonus page; its watched ad fills the bottle up.
    /// </summary>
    public void OnFillEnergyBtn()
    {
        WatchAdDialog.Show(WatchAdDialog.EType.Bonus, delegate()
        {
            AddPetals(mNeedPetals - mCurPetals);
            EventMgr.FireEvent("AdFillBottle");
        });
    }
}
