/*
 * Manages one garden plant: its persisted growth state and the scene objects that show it. The
 * nested PlantData holds lock state, level, pot and water count. It reads and writes them through
 * CryptoPrefs keys suffixed with the plant id and applies the watering and upgrade rules against
 * per-level costs from the static plant table. The component's Load builds a PlantData, may unlock
 * the plant from game progress, then rebuilds the pot, the flower and, while locked, a cutout
 * sprite; UpdateDisplay sets the level animation and glow. Pots can be previewed with TryUsePot,
 * reverted with CancelTryPot or committed with ChangePot.
 */
using UnityEngine;
using StaticData;
using StaticData.Data;

namespace Garden
{
    public class FlowerPlant : MonoBehaviour
    {
        /// <summary>
        /// Persistent growth state of one plant; its public fields are written to storage only when
        /// Save is called.
        /// </summary>
        public class PlantData
        {
            public const int MaxLevel = 10;
            public ushort mID;
            public bool mLocked;
            /// <summary>
            /// The level and pot defaults match the fallbacks Load uses when nothing is stored.
            /// </summary>
            public int mLevel = 1;
            public ushort mPotID = 1;
            public int mWaterCount;
            private StaticData.Data.PlantData mProto;
            public StaticData.Data.PlantData Proto { get { return mProto; } }

            public PlantData()
            {
            }

            /// <summary>
            /// Does not look up Proto, so LevelMaxWaterCount returns 0 for such an instance and
            /// Water and CanWater then always refuse.
            /// </summary>
            public PlantData(ushort protoId, bool locked, int level, int waterCnt, ushort potID)
            {
                mID = protoId;
                mLocked = locked;
                mLevel = level;
                mWaterCount = waterCnt;
                mPotID = potID;
            }

            /// <summary>
            /// Reads each field from its CryptoPrefs key, falling back to locked, level 1, pot 1
            /// and no water when a key is absent, and binds Proto from the static plant map.
            /// </summary>
            public void Load(ushort protoID)
            {
                mProto = null;
                mID = protoID;
                mLocked = CryptoPrefs.GetBool("PlantLocked" + mID, true);
                mProto = StaticDataMgr.mInstance.mPlantDataMap[mID];
                mLevel = CryptoPrefs.GetInt("PlantLevel" + mID, 1);
                mPotID = (ushort)CryptoPrefs.GetInt("PlantPot" + mID, 1);
                mWaterCount = CryptoPrefs.GetInt("PlantWaterCount" + mID, 0);
                if (!StaticDataMgr.mInstance.mPlantDataMap.ContainsKey(mID))
                {
                    Debug.LogError("No plant found with id = " + mID);
                }
            }

            public void Save()
            {
                CryptoPrefs.SetBool("PlantLocked" + mID, mLocked);
                CryptoPrefs.SetInt("PlantLevel" + mID, mLevel);
                CryptoPrefs.SetInt("PlantPot" + mID, mPotID);
                CryptoPrefs.SetInt("PlantWaterCount" + mID, mWaterCount);
            }

            public static bool IsPlantLocked(ushort plantID)
            {
                return CryptoPrefs.GetBool("PlantLocked" + plantID, true);
            }

            /// <summary>
            /// Adds one water, up to the current level's cost, and saves. It never raises the
            /// level, so CheckUpgrade must be called to turn full water into a level. Returns false
            /// at max level or when the water is already full.
            /// </summary>
            public bool Water()
            {
                if (mLevel >= MaxLevel)
                    return false;

                int waterNeededForCurLevel = LevelMaxWaterCount(mLevel);
                if (mWaterCount >= waterNeededForCurLevel)
                    return false;

                mWaterCount++;

                Save();
                return true;
            }

            /// <summary>
            /// Example: at level 2 with a cost of 5 and 7 waters, water drops to 2 and the level
            /// becomes 3; it fires PlantLevelChanged, saves and grants the level-3 achievement.
            /// Only one level is gained per call.
            /// </summary>
            public bool CheckUpgrade()
            {
                if (mLevel >= MaxLevel)
                    return false;

                int waterNeededForCurLevel = LevelMaxWaterCount(mLevel);
                if (mWaterCount >= waterNeededForCurLevel)
                {
                    mWaterCount -= waterNeededForCurLevel;
                    mLevel++;
                    EventMgr.FireEvent("PlantLevelChanged", null);
                    Save();

                    if (mLevel == 3)
                    {
                        AchievementMgr.ActiveAchievement("PlantLevel_3");
                    }
                    else if (mLevel == 5)
                    {
                        AchievementMgr.ActiveAchievement("PlantLevel_5");
                    }
                    else if (mLevel == 7)
                    {
                        AchievementMgr.ActiveAchievement("PlantLevel_7");
                    }
                    else if (mLevel == 9)
                    {
                        AchievementMgr.ActiveAchievement("PlantLevel_9");
                    }
                    else if (mLevel == MaxLevel)
                    {
                        AchievementMgr.ActiveAchievement("PlantLevel_10");
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same tests as Water plus the lock, so callers can check before watering.
            /// </summary>
            public bool CanWater
            {
                get
                {
                    if (mLocked)
                        return false;

                    if (mLevel >= MaxLevel)
                        return false;

                    int waterNeededForCurLevel = LevelMaxWaterCount(mLevel);
                    if (mWaterCount >= waterNeededForCurLevel)
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// The cost is read from mUpgradeCosts indexed by level, so that array needs entries up
            /// to index 9; levels outside 1..9, or a missing Proto, cost 0.
            /// </summary>
            public int LevelMaxWaterCount(int level)
            {
                int cost = 0;
                if (mProto != null && level > 0 && level < MaxLevel)
                {
                    cost = mProto.mUpgradeCosts[level];
                }
                return cost;
            }

            public bool IsMaxLevel
            {
                get { return (mLevel >= MaxLevel); }
            }
        }

        [HideInInspector]
        PlantData mData;
        public PlantData Data { get { return mData; } }

        /// <summary>
        /// Scene objects created by Load and LoadPot and owned by this component, which destroys
        /// each one before replacing it.
        /// </summary>
        GameObject mPot = null;
        GameObject mFlower = null;
        GameObject mGlowEffect = null;
        GameObject mFlowerCutout = null;
        Animator mFlowerAnimator;

        /// <summary>
        /// Set by LoadPot from the pot's children: the point where the pot rests on the tray and
        /// the point where the flower is placed.
        /// </summary>
        [HideInInspector]
        public UnityEngine.Transform mPotBottomPos = null;
        [HideInInspector]
        public UnityEngine.Transform mPotFlowerPos = null;

        [UnityEngine.HideInInspector]
        public ushort PlantID { get { return mData == null ? (ushort)0 : mData.mID; } }
        public Transform mTrayTopPos;

        /// <summary>
        /// True while a previewed pot is shown in place of the saved mPotID.
        /// </summary>
        [UnityEngine.HideInInspector]
        public bool mTryingPot;

        void Start()
        {

        }

        public void UpdateDisplay()
        {
            if (mData == null)
                return;

            if (mFlowerAnimator == null)
            {
                Debug.LogError("PlowerPlant.SetLevel while mFlowerAnimator is null");
                return;
            }
            // Plays the animator state named Lv plus the level on layer 0, for example Lv4.
            mFlowerAnimator.Play("Lv" + mData.mLevel, 0);

            // Levels 3 to 6 get the small glow, 7 and above the big one, and below 3 none.
            string glowEffectKey = string.Empty;
            if (mData.mLevel >= 3 && mData.mLevel < 7)
            {
                glowEffectKey = "GardenFlowerGlow_Small";
            }
            else if (mData.mLevel >= 7)
            {
                glowEffectKey = "GardenFlowerGlow_Big";
            }

            if (glowEffectKey == string.Empty && mGlowEffect != null)
            {
                Destroy(mGlowEffect);
            }
            else if (glowEffectKey != string.Empty)
            {
                // The effect object's name holds its key, so a level crossing 7 swaps the small
                // glow for the big one instead of keeping both.
                if (mGlowEffect != null && glowEffectKey != mGlowEffect.name)
                {
                    Destroy(mGlowEffect);
                    mGlowEffect = null;
                }

                if (mGlowEffect == null)
                {
                    mGlowEffect = EffectCreator.CreateEffect(glowEffectKey);
                    mGlowEffect.name = glowEffectKey;
                    mGlowEffect.transform.parent = transform;
                }
                mGlowEffect.transform.position = GetEffectPos();
            }
        }

        /// <summary>
        /// Rebuilds everything for the plant id; Unlock also uses it to refresh after the lock
        /// changes.
        /// </summary>
        public void Load(ushort protoID)
        {
            mData = new PlantData();
            mData.Load(protoID);
            gameObject.name = "FlowerPlant" + mData.mID;

            if (mData.mLocked)
            {
                // A locked plant unlocks itself, saving at once, when its proto's unlock level is
                // at or below the value ConvertLevelNumber derives from the proverb count and the
                // current level.
                int maxUnlockedLv = GlobalData.ConvertLevelNumber(GlobalData.ProverbCount + 1, GlobalData.CurLevel);
                if (mData.Proto.mUnlockLevel <= maxUnlockedLv)
                {
                    mData.mLocked = false;
                    mData.Save();

                    if (mData.mID == 1)
                    {
                        AchievementMgr.ActiveAchievement("UnlockPlant_1");
                    }
                    else if (mData.mID == 2)
                    {
                        AchievementMgr.ActiveAchievement("UnlockPlant_2");
                    }
                    else if (mData.mID == 3)
                    {
                        AchievementMgr.ActiveAchievement("UnlockPlant_3");
                    }
                    else if (mData.mID == 4)
                    {
                        AchievementMgr.ActiveAchievement("UnlockPlant_4");
                    }
                }
            }

            LoadPot(mData.mPotID);
            // Pot and flower are hidden while the plant is locked; the cutout sprite placed at the
            // tray top stands in for them.
            mPot.SetActive(!mData.mLocked);

            if (mFlower != null)
            {
                Destroy(mFlower);
                mFlower = null;
            }

            // With no flower prefab the method stops here, leaving no flower and skipping the
            // display and cutout setup.
            GameObject flowerPrefab = (GameObject)H.GetResource("Flower" + mData.mID, "GardenFlowers");

            if (flowerPrefab == null)
                return;
            mFlower = Instantiate<GameObject>(flowerPrefab);
            mFlower.name = "Flower";
            mFlower.transform.parent = transform;
            mFlower.transform.position = mPotFlowerPos.position;
            // The animator must be found before UpdateDisplay, which otherwise logs an error and
            // returns.
            mFlowerAnimator = mFlower.GetComponentInChildren<Animator>();

            UpdateDisplay();

            mFlower.SetActive(!mData.mLocked);

            if (mData.mLocked)
            {
                if (mFlowerCutout == null)
                {
                    mFlowerCutout = new GameObject("FlowerCutout");
                    SpriteRenderer sr = mFlowerCutout.AddComponent<SpriteRenderer>();
                    sr.sprite = H.GetResourceSprite("Flower" + mData.mID, "FlowerCutouts");
                    mFlowerCutout.transform.parent = transform;
                    mFlowerCutout.transform.position = mTrayTopPos.position;
                }
                mFlowerCutout.SetActive(true);
            }
            else if (mFlowerCutout != null)
            {
                Destroy(mFlowerCutout);
                mFlowerCutout = null;
            }
        }

        /// <summary>
        /// Replaces the pot object and refreshes the two anchor transforms; an existing flower is
        /// moved onto the new pot.
        /// </summary>
        void LoadPot(ushort potID)
        {
            if (mPot != null)
            {
                Destroy(mPot);
                mPot = null;
            }
            GameObject potPrefab = (GameObject)H.GetResource("Pot" + potID, "Pots");
            if (potPrefab == null)
            {
                Debug.LogError("No pot prefab named: Pot" + potID);
                return;
            }
            mPot = Instantiate<GameObject>(potPrefab);
            mPot.name = "Pot";
            mPot.transform.parent = transform;

            mPotBottomPos = null;
            mPotFlowerPos = null;

            for (int i = 0; i < mPot.transform.childCount; i++)
            {
                Transform t = mPot.transform.GetChild(i);
                // Name matching is a case-insensitive substring test, and a later matching child
                // overrides an earlier one.
                if (t.name.ToLower().Contains("bottom"))
                {
                    mPotBottomPos = t;
                }
                if (t.name.ToLower().Contains("flower"))
                {
                    mPotFlowerPos = t;
                }
            }

            if (mPotBottomPos == null)
                Debug.LogError("Pot" + potID + " doesn't have a child named : BottomPos");

            if (mPotFlowerPos == null)
                Debug.LogError("Pot" + potID + " doesn't have a child named : FlowerPos");

            // Positions the pot so its bottom anchor lands on the tray top. Example: a pot origin
            // at y 0 with its bottom at -0.5 gives a diffY of 0.5; with the tray top at y 2, the
            // pot moves to y 2.5 and its bottom to 2.
            float diffY = mPot.transform.position.y - mPotBottomPos.position.y;
            Vector3 potPos = new Vector3(mTrayTopPos.position.x, diffY + mTrayTopPos.position.y, 0);
            mPot.transform.position = potPos;

            if (mFlower != null)
            {
                mFlower.transform.position = mPotFlowerPos.position;
            }
        }

        public Vector3 GetEffectPos()//special z pos for configuring camera :-5
        {
            Vector3 effectPos = transform.position;
            if (mFlower != null)
            {
                effectPos = mFlower.transform.position;
                // Raises the effect with the flower's level; at level 4 it sits 1.04 units above
                // the flower's origin.
                effectPos.y += 0.6f + 0.11f * mData.mLevel;
            }
            effectPos.z -= 5f;
            return effectPos;
        }

        /// <summary>
        /// Does nothing unless a loaded plant is locked. The unlock is saved before Load because
        /// Load rereads the lock from CryptoPrefs and would otherwise show the plant as locked
        /// again.
        /// </summary>
        public void Unlock()
        {
            if (mData == null)
                return;

            if (!mData.mLocked)
                return;

            mData.mLocked = false;
            mData.Save();

            Load(mData.mID);

            GameObject go = EffectCreator.CreateEffect("GardenFlowerLevelUp");
            go.transform.position = GetEffectPos();
            // The level-up effect is destroyed after one second.
            Destroy(go, 1);
            SoundMgr.PlaySoundEffect("GardenLevelUp", 1);
            if (mData.mID == 1)
            {
                AchievementMgr.ActiveAchievement("UnlockPlant_1");
            }
            else if (mData.mID == 2)
            {
                AchievementMgr.ActiveAchievement("UnlockPlant_2");
            }
            else if (mData.mID == 3)
            {
                AchievementMgr.ActiveAchievement("UnlockPlant_3");
            }
            else if (mData.mID == 4)
            {
                AchievementMgr.ActiveAchievement("UnlockPlant_4");
            }
        }

        /// <summary>
        /// Makes the pot permanent and saves it; a pot on trial is replaced even by the saved one.
        /// The achievement fires even when the pot is unchanged.
        /// </summary>
        public void ChangePot(ushort potID)
        {
            if (potID != Data.mPotID || mTryingPot)
            {
                LoadPot(potID);
                Data.mPotID = potID;
                Data.Save();
            }
            mTryingPot = false;

            AchievementMgr.ActiveAchievement("ChangePot");
        }

        /// <summary>
        /// Shows the pot without saving it; ChangePot commits it and CancelTryPot restores the
        /// saved pot.
        /// </summary>
        public void TryUsePot(ushort potID)
        {
            LoadPot(potID);
            mTryingPot = true;
        }

        public void CancelTryPot()
        {
            // Without an active preview there is nothing to restore, so no reload happens.
            if (!mTryingPot)
                return;

            mTryingPot = false;
            LoadPot(Data.mPotID);
        }
    }
}
