/*
 * Plain row types for the static tables. StaticDataMgr sets each public field from the XML
 * attribute named like the field without its m prefix, so renaming a field means renaming that
 * attribute in its table. Fields a row does not set keep their defaults: 0 for numbers, null for
 * arrays, and empty for the strings initialised here.
 */
namespace StaticData.Data
{
    // One row of each table in Resources/StaticData, filled by StaticDataMgr.

    public class LevelData
    {
        public int mMoves;
        public int mTotalScore;
        public float mRedScorePercent;
        public float mBlueScorePercent;
        public float mYellowScorePercent;
        public float mGreenScorePercent;
        public float mStoneProbability;
        public float mBubbleFlowerProbability;
        public float mSwitchFlowerProbability;
        public int mLadyBugCount;
    }

    public class UnlockData
    {
        public string mRefName = string.Empty;
        public int mUnlockFromLevel;
    }

    public class PlantData
    {
        public int mUnlockLevel;
        public int mUnlockCost;
        public int[] mUpgradeCosts;     // water needed at each level, index = level (0 unused)
    }

    public class PotData
    {
        public string mName = string.Empty;     // string key
        public int mPrice;
    }

    public class IAPData
    {
        public string mRefName = string.Empty;
        /// <summary>
        /// Filled from an attribute spelled Chanel, matching this field's name.
        /// </summary>
        public GlobalDefine.EChannel mChanel;
        public string mIAPID = string.Empty;
        public GlobalDefine.EIAPFunction mIAPFunction;
        public int mParamID;
        public int mParamCount;
        public float mPrice;
    }

    public class ProverbData
    {
        public float mDifficulty;
    }

    public class AchievementData
    {
        public string mRefName = string.Empty;
        public string mIconName = string.Empty;
        public string mTitle = string.Empty;    // string key
        public string mDesc = string.Empty;     // string key
    }

    public class BottleLevelData
    {
        public int mNeedPetals;
    }
}
