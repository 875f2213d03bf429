/*
 * Scrolls a horizontal row of FlowerPlant children by moving this root transform along x, so that
 * index i puts the root at minus i times the flower spacing. Init measures the spacing from the
 * children's positions and must run before Update does anything. Update turns pointer drags into
 * direct movement of the root and, on release, picks a new index by swipe distance or by the
 * nearest flower, then glides the root there. ScrollToNext, ScrollToPrevious and JumpToIndex
 * change the same mCurIndex, and these index changes fire CurPlantIndexChanged.
 */
using UnityEngine;
using Garden;

public class FlowerListScroller : MonoBehaviour {

    bool mInitialized;
    /// <summary>
    /// Even x step between neighbouring flowers; it stays 0 with a single flower, so every index
    /// then maps to root x 0.
    /// </summary>
    float mSpaceBetweenFlowers;
    float mXStartPos;
    float mXEndPos;
    int mTotalCount;
    int mCurIndex;
    /// <summary>
    /// Set when the root must glide toward the current index's x; cleared when a drag starts or
    /// when the target is reached.
    /// </summary>
    bool mNeedAutoScroll;

    public int CurIndex{ get{ return mCurIndex; } }
    float mDestScrollValue = -1;

	void Start () {
        
	}
    /// <summary>
    /// Call after the flowers are children of this object; with none it returns early and the
    /// scroller stays inactive. Example: five flowers from x 0 to x 8 give a spacing of 2 and an
    /// mXEndPos of -8.
    /// </summary>
    public void Init()
    {
        FlowerPlant[] flowers = transform.GetComponentsInChildren<FlowerPlant>();
        if (flowers.Length == 0)
            return;
        mTotalCount = flowers.Length;
        Vector3 minPos = Vector3.zero;
        Vector3 maxPos = Vector3.zero;
        foreach (FlowerPlant f in flowers)
        {
            if (f.transform.position.x < minPos.x)
                minPos = f.transform.position;

            if (f.transform.position.x > maxPos.x)
                maxPos = f.transform.position;
        }

        if (mTotalCount >= 2)
            mSpaceBetweenFlowers = (maxPos.x - minPos.x) / (mTotalCount - 1);

        //因為我們是移動root,所以往右滾動時,要把start值設為0
        //往左滾動直到yoffset:1=0,所以root的x便是0-(左x-右x)
        mXStartPos = 0;
        mXEndPos = mXStartPos - (maxPos.x - minPos.x);

        mInitialized = true;

        // Clamps into 0..count-1 an index stored earlier by JumpToIndex, which before
        // initialization only records it.
        mCurIndex = Mathf.Max(0, mCurIndex);
        mCurIndex = Mathf.Min(mTotalCount - 1, mCurIndex);
        JumpToIndex(mCurIndex);
    }

    public bool HasNext { get { return mCurIndex < mTotalCount - 1; } }
    public bool HasPrevious { get { return mCurIndex > 0; } }
    bool mMouseDown;
    Vector3 mMouseDownPos = Vector3.zero;
    Vector3 mMouseDownRootPos = Vector3.zero;
    void Update()
    {
        if (!mInitialized)
            return;

        // A drag starts only while none is active and the pointer is not over UI; it records the
        // press point and the root position that the drag is measured from.
        if (H.IsPointerDown() && !mMouseDown && !H.IsPointerOverUIObject())
        {
            mMouseDownPos = H.PointerPosition;
            mMouseDownRootPos = transform.position;
            mMouseDown = true;
            mNeedAutoScroll = false;
        }
        if (H.IsPointerUp() && mMouseDown)
        {
            mMouseDown = false;
            // Swipe distance as a fraction of screen width: on a 1000-pixel screen a 250-pixel
            // move right gives 0.25, past the 0.2 threshold, so the previous flower is chosen.
            float diffX = (H.PointerPosition.x - mMouseDownPos.x) / Screen.width;
            if (diffX > 0.2f)
            {
                if (HasPrevious)
                {
                    mCurIndex--;
                    mNeedAutoScroll = true;
                    EventMgr.FireEvent("CurPlantIndexChanged", null);
                }
            }
            else if (diffX < -0.2f)
            {
                if (HasNext)
                {
                    mCurIndex++;
                    mNeedAutoScroll = true;
                    EventMgr.FireEvent("CurPlantIndexChanged", null);
                }
            }
            else
            {
                // A short drag snaps to whichever flower the root is now nearest to.
                mCurIndex = GetIndexByCurRootPos();
                mNeedAutoScroll = true;
                EventMgr.FireEvent("CurPlantIndexChanged", null);
            }
        }
        if (mMouseDown)
        {
            // The root follows the pointer's world-space movement since the press, clamped to the
            // scroll range so it can't pass the first or last flower; y and z stay fixed.
            Vector3 diff = Camera.main.ScreenToWorldPoint(H.PointerPosition) - Camera.main.ScreenToWorldPoint(mMouseDownPos);
            Vector3 pos = mMouseDownRootPos + diff;
            pos.x = Mathf.Min(mXStartPos, pos.x);
            pos.x = Mathf.Max(mXEndPos, pos.x);
            pos.y = transform.position.y;
            pos.z = transform.position.z;
            transform.position = pos;
        }
        else if (mNeedAutoScroll)
        {
            // Glides at 20 world units per second and clamps at the target so it never overshoots;
            // the exact equality test ends the glide once it has been clamped.
            float destRootXPos = GetRootXPosForIndex(mCurIndex);
            float speedX = 20;
            float diff = destRootXPos - transform.position.x;
            Vector3 pos = transform.position;
            if (diff > 0)
            {
                pos.x += Time.deltaTime * speedX;
                if (pos.x > destRootXPos)
                    pos.x = destRootXPos;
            }
            else if (diff < 0)
            {
                pos.x -= Time.deltaTime * speedX;
                if (pos.x < destRootXPos)
                    pos.x = destRootXPos;
            }
            if (pos.x == destRootXPos)
                mNeedAutoScroll = false;
            transform.position = pos;
        }
    }
    float GetRootXPosForIndex(int index)
    {
        // Index 3 with a spacing of 2 gives root x -6, which places that flower where index 0 sat.
        return index * (-mSpaceBetweenFlowers);
    }
    int GetIndexByCurRootPos()
    {
        float curX = transform.position.x;
        for (int i = 0; i < mTotalCount; i++)
        {
            float targetRootX = GetRootXPosForIndex(i);
            if (Mathf.Abs(targetRootX - curX) < mSpaceBetweenFlowers * 0.5f)
                return i;
        }
        return mCurIndex;
    }

    public void JumpToIndex(int toIndex)
    {
        // Before Init only the index is stored; afterwards the root moves there at once, clamped
        // to the range.
        mCurIndex = toIndex;
        if (!mInitialized)
            return;
        Vector3 pos = transform.position;
        pos.x = GetRootXPosForIndex(toIndex);
        pos.x = Mathf.Min(mXStartPos, pos.x);
        pos.x = Mathf.Max(mXEndPos, pos.x);
        transform.position = pos;
        EventMgr.FireEvent("CurPlantIndexChanged", null);
    }
    public void ScrollToNext()
    {
        // Ignored during a drag so that the release logic keeps control of the index.
        if (mMouseDown)
            return;
        if(HasNext)
        {
            mCurIndex++;
            mNeedAutoScroll = true;
            EventMgr.FireEvent("CurPlantIndexChanged", null);
        }
    }

    public void ScrollToPrevious()
    {
        if (mMouseDown)
            return;
        if (HasPrevious)
        {
            mCurIndex--;
            mNeedAutoScroll = true;
            EventMgr.FireEvent("CurPlantIndexChanged", null);
        }
    }
}
