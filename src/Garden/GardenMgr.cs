/*
 * Runs the garden scene. Start builds one FlowerPlant object for each consecutive plant ID in
 * static data, lines them up under a root, and lets a scroller choose the current plant. The
 * scroller's CurIndex indexes mFlowerPlantObjList, so the list order must match the scroller
 * order. UpdateDisplay redraws the water, level, unlock and pot-preview UI from the current
 * plant's data. It runs after button presses and on the "PlantLevelChanged" and
 * "CurPlantIndexChanged" events. A static instance reference lets pot list items reach this scene
 * through GetCurPlant, TryUsePot and UsePot. Watering, unlocking and buying a previewed pot all
 * spend super flowers, and the charge panel opens when spending fails.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using StaticData;

namespace Garden
{
    public class GardenMgr : MonoBehaviour
    {
        
        public Button m_LeftBtn;
        
        public Button m_RightBtn;
        
        public Button m_WaterBtn;
        
        public Button m_PotBtn;
        
        public SmoothProgress m_WaterProgress;
        
        public Text m_ProgressText;
        
        public Text m_LevelText;
        
        public Transform m_FlowerListRoot;
        
        public GameObject m_FlowerPlantPrefab;
        
        /// <summary>
        /// Plants in load order, so index i holds plant ID i+1; the scroller's CurIndex is used
        /// directly as an index into this list.
        /// </summary>
        private List<FlowerPlant> mFlowerPlantObjList = new List<FlowerPlant>();
        
        /// <summary>
        /// Scene parameter read in Start; OnReturnBtn goes back to the Game scene only if it
        /// contains "Game", otherwise to Menu.
        /// </summary>
        private string mReturnParam = string.Empty;
        
        /// <summary>
        /// Set from outside this class before the scene opens; Start shows the first garden guide
        /// and clears the flag.
        /// </summary>
        public static bool mNeedShowGuide;
        
        /// <summary>
        /// Set in Start; until then the static methods below return early or return null.
        /// </summary>
        private static GardenMgr mInstance = null;
        
        /// <summary>
        /// Horizontal spacing between plants: plant ID 3 sits at local x = (3-1)*8 = 16.
        /// </summary>
        private const float mFlowerXSpace = 8f;
        
        public FlowerListScroller m_FlowerScroller;

        public GameObject m_FlowerUnlockInfo;

        public Text m_FlowerUnlockText;

        public Text m_FlowerUnlockPriceText;

        public GameObject m_PayToUnlockBtn;

        public GameObject m_TryPotUI;

        public Text m_TryPotPrice;
        
        /// <summary>
        /// Pot being previewed, stored by TryUsePot for TryPot_OKBtn and reset to 0 by
        /// TryPot_CancelBtn.
        /// </summary>
        private ushort mTryingPotID;
        
        /// <summary>
        /// Hidden while a screenshot is taken.
        /// </summary>
        public GameObject[] m_CanvasForUI;

        /// <summary>
        /// Shown only while a screenshot is taken; Start hides them.
        /// </summary>
        public GameObject[] m_ObjectsForTakingScreenshot;
        
        // Use this for initialization
        void Start()
        {
            mReturnParam = SceneLoader.GetParam();
            
            // The instance must be set before LoadPlants and UpdateDisplay, because GetCurPlant
            // reaches the plant list through it.
            mInstance = this;
            LoadPlants();
            
            // Restores the selection saved by OnLeftBtn and OnRightBtn, defaulting to the first
            // plant; the scroller must be initialised before jumping to it.
            int curPlantIndex = CryptoPrefs.GetInt("GardenCurPlantIndex", 0);
            m_FlowerScroller.Init();
            m_FlowerScroller.JumpToIndex(curPlantIndex);
            
            UpdateDisplay(false);

            //初始时不显示
            foreach (GameObject obj in m_ObjectsForTakingScreenshot)
            {
                obj.SetActive(false);
            }

            //显示指导
            if (mNeedShowGuide)
            {
                // Cleared before showing, so each request shows the guide once.
                mNeedShowGuide = false;
                GuideMgr.ShowGuide("Guide_Garden1");
            }
        }

        /// <summary>
        /// Handlers are added here and removed in OnDisable, so events raised while this object is
        /// inactive are not handled.
        /// </summary>
        void OnEnable()
        {
            //在这里而不是Start里添加，效果较好
            EventMgr.AddEventHandler("PlantLevelChanged", OnPlantLevelChanged);
            EventMgr.AddEventHandler("CurPlantIndexChanged", OnCurPlantIndexChanged);
        }

        void OnDisable()
        {
            EventMgr.RemoveEventHandler("PlantLevelChanged", OnPlantLevelChanged);
            EventMgr.RemoveEventHandler("CurPlantIndexChanged", OnCurPlantIndexChanged);
        }
        
        /// <summary>
        /// Rebuilds all plant objects. IDs are walked from 1 to 99, stopping at the first ID
        /// missing from mPlantDataMap. If the map holds 1, 2, 3 and 5, only three plants are made.
        /// </summary>
        void LoadPlants()
        {
            //先销毁旧的
            foreach (FlowerPlant plant in mFlowerPlantObjList)
            {
                Destroy(plant.gameObject);
            }
            mFlowerPlantObjList.Clear();
            
            for (ushort plantID = 1; plantID < 100; ++plantID)
            {
                if (!StaticDataMgr.mInstance.mPlantDataMap.ContainsKey(plantID))
                    break;
                
                //创建一个对象
                GameObject plantObj = Instantiate(m_FlowerPlantPrefab);
                Vector3 plantObjPos = new Vector3((plantID-1)*mFlowerXSpace, 0, 0);
                // The parent is set before localPosition, so the offset is measured from
                // m_FlowerListRoot.
                plantObj.transform.parent = m_FlowerListRoot;
                plantObj.transform.localPosition = plantObjPos;
                
                FlowerPlant plant = plantObj.GetComponent<FlowerPlant>();
                
                //读取
                plant.Load(plantID);

                mFlowerPlantObjList.Add(plant);
            }
        }
        
        /// <summary>
        /// Redraws the panel and plays a level-up effect that is destroyed after one second; with
        /// no current plant the effect stays where EffectCreator placed it.
        /// </summary>
        void OnPlantLevelChanged(object param)
        {
            UpdateDisplay(false);

            float delay = 1f;

            GameObject effectObj = EffectCreator.CreateEffect("GardenFlowerLevelUp");
            FlowerPlant curPlant = GetCurPlant();
            if (curPlant != null)
            {
                effectObj.transform.position = curPlant.GetEffectPos();
            }
            Destroy(effectObj, delay);

            SoundMgr.PlaySoundEffect("GardenLevelUp");
        }
        
        void OnCurPlantIndexChanged(object param)
        {
            // If the selection changes while a pot preview is open, the preview is cancelled on
            // every plant; TryPot_CancelBtn redraws the panel itself.
            if (m_TryPotUI.activeInHierarchy)
            {
                TryPot_CancelBtn();
            }
            else if (mFlowerPlantObjList.Count > 0)
            {
                UpdateDisplay(false);
            }
        }
        
        public void OnLeftBtn()
        {
            m_FlowerScroller.ScrollToPrevious();
            // Saving the index lets Start restore it; the arrow buttons are disabled at either end
            // of the list.
            CryptoPrefs.SetInt("GardenCurPlantIndex", m_FlowerScroller.CurIndex);
            
            m_LeftBtn.interactable = m_FlowerScroller.HasPrevious;
            m_RightBtn.interactable = m_FlowerScroller.HasNext;
        }
        
        public void OnRightBtn()
        {
            m_FlowerScroller.ScrollToNext();
            CryptoPrefs.SetInt("GardenCurPlantIndex", m_FlowerScroller.CurIndex);
            
            m_LeftBtn.interactable = m_FlowerScroller.HasPrevious;
            m_RightBtn.interactable = m_FlowerScroller.HasNext;
        }
        
        /// <summary>
        /// Redraws the panel from the current plant; smoothProgress chooses an animated or an
        /// instant change of the progress bar.
        /// </summary>
        void UpdateDisplay(bool smoothProgress)
        {
            FlowerPlant curPlant = GetCurPlant();
            //状态按钮
            if (curPlant != null && curPlant.Data.CanWater)
            {
                m_WaterBtn.interactable = true;
            }
            else
            {
                m_WaterBtn.interactable = false;
            }
            
            if (curPlant != null)
            {
                curPlant.UpdateDisplay();
                if (!curPlant.Data.mLocked)
                {
                    m_WaterProgress.gameObject.SetActive(true);
                    m_WaterBtn.gameObject.SetActive(true);
                    m_PotBtn.gameObject.SetActive(true);
                    m_FlowerUnlockInfo.SetActive(false);

                    // With 3 of 10 water the bar shows 0.3 and the text reads "3/10"; at max level
                    // the bar is full while the text still shows the counts.
                    int curWater = curPlant.Data.mWaterCount;
                    int maxWater = curPlant.Data.LevelMaxWaterCount(curPlant.Data.mLevel);
                    float progress = 0;
                    if (curPlant.Data.IsMaxLevel)
                    {
                        progress = 1;
                    }
                    else
                    {
                        progress = (float)curWater / (float)maxWater;
                    }
                    if(smoothProgress)
                    {
                        m_WaterProgress.SmoothToValue(progress);
                    }
                    else
                    {
                        m_WaterProgress.JumpToValue(progress);
                    }
                    m_ProgressText.text = curWater.ToString() + "/" + maxWater.ToString();
                    m_LevelText.text = curPlant.Data.mLevel.ToString();
                }
                else
                {
                    m_WaterProgress.gameObject.SetActive(false);
                    m_WaterBtn.gameObject.SetActive(false);
                    m_PotBtn.gameObject.SetActive(false);
                    m_FlowerUnlockInfo.SetActive(true);

                    string unlockInfo = StringMgr.Get("FlowerUnlockInfo");
                    int area = 1;
                    int stage = 1;
                    // mUnlockLevel is split into area and stage; if it converts to area 2, stage
                    // 5, then "[level]" in the localized text becomes "2-5".
                    GlobalData.ConvertLevelNumber(curPlant.Data.Proto.mUnlockLevel, out area, out stage);
                    unlockInfo = unlockInfo.Replace("[level]", area.ToString() + "-" + stage);
                    m_FlowerUnlockText.text = unlockInfo;

                    m_FlowerUnlockPriceText.text = "x " + curPlant.Data.Proto.mUnlockCost;
                }

                //闪花盆UI
                if (curPlant.mTryingPot)
                {
                    // This check comes after the locked/unlocked branch and hides that branch's
                    // widgets again, so the preview UI replaces both layouts.
                    m_TryPotUI.SetActive(true);
                    m_WaterProgress.gameObject.SetActive(false);
                    m_WaterBtn.gameObject.SetActive(false);
                    m_PotBtn.gameObject.SetActive(false);
                    m_FlowerUnlockInfo.SetActive(false);
                }
                else
                {
                    m_TryPotUI.SetActive(false);
                }
            }
            
            //按钮条
            m_LeftBtn.interactable = m_FlowerScroller.HasPrevious;
            // The arrow buttons are updated even when there is no current plant.
            m_RightBtn.interactable = m_FlowerScroller.HasNext;
        }
        
        /// <summary>
        /// Linear search by plant ID; ID 0 never matches.
        /// </summary>
        FlowerPlant GetPlantByID(ushort plantID)
        {
            foreach (FlowerPlant plant in mFlowerPlantObjList)
            {
                if (plant.PlantID == plantID && plantID != 0)
                    return plant;
            }
            
            return null;
        }
        
        /// <summary>
        /// Returns null for an out-of-range index instead of throwing.
        /// </summary>
        FlowerPlant GetPlantByIndex(int index)
        {
            if(index >= 0 && index < mFlowerPlantObjList.Count)
            {
                return mFlowerPlantObjList[index];
            }
            
            return null;
        }
        
        /// <summary>
        /// Static access for other objects. It returns null before Start has run, and also when the
        /// scroller index has no plant, which is logged as an error.
        /// </summary>
        public static FlowerPlant GetCurPlant()
        {
            if (mInstance == null)
                return null;
            
            int index = mInstance.m_FlowerScroller.CurIndex;
            FlowerPlant plant = mInstance.GetPlantByIndex(index);
            if (plant == null)
            {
                Debug.LogError("GardenMgr.GetCurPlant:mCurSelectIndex="+index+" while Plant count="+mInstance.mFlowerPlantObjList.Count);
                return null;
            }

            return plant;
        }

        public void OnReturnBtn()
        {
            // Every plant's data is saved before the scene changes.
            foreach (FlowerPlant plant in mFlowerPlantObjList)
            {
                plant.Data.Save();
            }
            
            if (mReturnParam.Contains("Game"))
            {
                SceneLoader.LoadScene("Game", string.Empty);
            }
            else
            {
                SceneLoader.LoadScene("Menu", string.Empty);
            }
        }

        /// <summary>
        /// Watering costs one super flower, spent before Water is called; if spending fails the
        /// charge panel opens instead. Nothing happens when CanWater is false.
        /// </summary>
        public void OnWaterBtn()
        {
            FlowerPlant curPlant = GetCurPlant();
            if (curPlant == null)
            {
                return;
            }

            if (curPlant.Data.CanWater)
            {
                if(GlobalData.SpendSuperFlower(1))
                {
                    if (curPlant.Data.Water())
                    {
                        UpdateDisplay(true);

                        float delay = 1f;

                        GameObject effectObj = EffectCreator.CreateEffect("GardenFlowerWater");
                        effectObj.transform.position = curPlant.GetEffectPos();
                        Destroy(effectObj, delay);

                        SoundMgr.PlaySoundEffect("GardenWater");
                        
                        // The upgrade check runs 0.5 s later on the plant captured here, so it
                        // applies to the watered plant even if the selection moves in the
                        // meantime.
                        EventMgr.DelayAction(delegate { 
                            curPlant.Data.CheckUpgrade();
                        }, 0.5f);
                    }
                }
                else
                {
                    OnChargeBtn();
                }
            }
        }
        
        public void OnChargeBtn()
        {
            SFChargeMgr.Show();
        }

        public void OnPotBtn()
        {
            PotMgr.Show();
        }

        public void OnScreenshotBtn()
        {
            StartCoroutine(_TakeScreenshot());
        }

        /// <summary>
        /// Hides the UI canvases and shows the screenshot-only objects, then waits one frame so the
        /// change is rendered before the capture. After 0.3 s it restores both sets and shows a
        /// tip.
        /// </summary>
        IEnumerator _TakeScreenshot()
        {
            //隐藏UI
            foreach (GameObject obj in m_CanvasForUI)
            {
                obj.SetActive(false);
            }

            //打开反射
            foreach (GameObject obj in m_ObjectsForTakingScreenshot)
            {
                obj.SetActive(true);
            }

            //一定要等一帧
            yield return null;            

            //拍屏幕
            System.DateTime currentDate = DateTime.Now;
            // ToBinary of the current time changes with every tick, giving each capture its own
            // file name.
            string fileName = "Flower_Journey_" + currentDate.ToBinary() + ".png";
            string filePathName = ScreenCapture.Take(fileName);

            Debug.Log("Screenshot Saved:"+filePathName);

            //等待一帧让截屏生效
            yield return new WaitForSeconds(0.3f);
            
            //显示UI
            foreach (GameObject obj in m_CanvasForUI)
            {
                obj.SetActive(true);
            }
            
            //隐藏反射
            foreach (GameObject obj in m_ObjectsForTakingScreenshot)
            {
                obj.SetActive(false);
            }

            //显示截屏完成提示
            string title = StringMgr.Get("Screenshot_Tip_Title");
            string text = StringMgr.Get("Screenshot_Tip_Text");
            GameTipMgr.AddTextTip(title, text);
        }
        
        /// <summary>
        /// Unlocking spends the plant's mUnlockCost in super flowers, and the charge panel opens if
        /// that fails; plants that are already unlocked are ignored.
        /// </summary>
        public void OnPayUnlockBtn()
        {
            FlowerPlant curPlant = GetCurPlant();
            if (curPlant == null)
            {
                return;
            }

            if (curPlant.Data.mLocked)
            {
                int cost = curPlant.Data.Proto.mUnlockCost;
                if(GlobalData.SpendSuperFlower(cost))
                {
                    curPlant.Unlock();
                    UpdateDisplay(false);
                }
                else
                {
                    OnChargeBtn();
                }
            }
        }

        /// <summary>
        /// Starts a pot preview on the current unlocked plant. The plant enters trying mode, and
        /// the redraw shows the try-pot panel. The price comes from the pot's list item, and the ID
        /// is kept for TryPot_OKBtn.
        /// </summary>
        public static void TryUsePot(ushort potID)
        {
            if (mInstance == null)
            {
                return;
            }

            FlowerPlant curPlant = GetCurPlant();
            if (curPlant == null)
            {
                return;
            }

            if (curPlant.Data.mLocked)
            {
                return;
            }

            curPlant.TryUsePot(potID);
            mInstance.UpdateDisplay(false);

            PotListItem potItem = PotMgr.GetPot(potID);
            mInstance.m_TryPotPrice.text = potItem.Data.Proto.mPrice.ToString();

            mInstance.mTryingPotID = potID;
        }

        /// <summary>
        /// Changes the current unlocked plant's pot without charging; pot counts are handled by the
        /// caller.
        /// </summary>
        public static void UsePot(ushort potID)
        {
            if (mInstance == null)
            {
                return;
            }

            FlowerPlant curPlant = GetCurPlant();
            if (curPlant == null)
            {
                return;
            }

            if (curPlant.Data.mLocked)
            {
                return;
            }

            curPlant.ChangePot(potID);
            mInstance.UpdateDisplay(false);
        }

        /// <summary>
        /// Confirms the preview. It pays the previewed pot's price and puts the plant's old pot
        /// back in the inventory by adding one to its count, then switches to the previewed pot. If
        /// payment fails, the charge panel opens and the preview stays.
        /// </summary>
        public void TryPot_OKBtn()
        {
            if (mInstance == null)
            {
                return;
            }

            FlowerPlant curPlant = GetCurPlant();
            if (curPlant == null)
            {
                return;
            }

            if (curPlant.Data.mLocked)
            {
                return;
            }

            if (!curPlant.mTryingPot)
            {
                return;
            }

            PotListItem potItem = PotMgr.GetPot(mTryingPotID);
            if (potItem == null)
            {
                return;
            }

            if (!GlobalData.SpendSuperFlower(potItem.Data.Proto.mPrice))
            {
                SFChargeMgr.Show();
                return;
            }
            
            //增加花盆计数
            ushort oldPotID = curPlant.Data.mPotID;
            PotListItem oldPot = PotMgr.GetPot(oldPotID);
            oldPot.Data.AddOne();

            curPlant.ChangePot(mTryingPotID);
            UpdateDisplay(false);
        }

        /// <summary>
        /// Cancels on every plant, not only the current one, because this also runs after the
        /// selection has moved away from the plant being previewed.
        /// </summary>
        public void TryPot_CancelBtn()
        {
            foreach (FlowerPlant plant in mFlowerPlantObjList)
            {
                plant.CancelTryPot();
            }

            mTryingPotID = 0;

            UpdateDisplay(false);
        }
    }

}
