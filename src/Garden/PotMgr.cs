/*
 * Manages the pot inventory panel with three classes. PotData holds one pot's count, saved under
 * "PotCount" plus its ID, together with its static proto. PotMgr builds one PotListItem for each
 * consecutive pot ID when it starts, and its static Show and Close play open and close animations
 * that cannot overlap. PotListItem draws one pot relative to the garden's current plant. It sends
 * owned pots to GardenMgr.UsePot and unowned ones to GardenMgr.TryUsePot, then closes the panel
 * 0.3 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using StaticData;
using Garden;

namespace Garden
{
    /// <summary>
    /// One row of the pot list, showing the pot's count, its price when not owned, and whether it
    /// is on the current plant.
    /// </summary>
    public class PotListItem : MonoBehaviour
    {
        public Text m_Title;
        public Image m_Icon;
        public Text m_CountText;
        public Button m_UseBtn;
        public Button m_TryBtn;
        public Text m_PriceText;
        public Image m_ItemBg;
        public Sprite m_BgSpriteForOwned;
        public Sprite m_BgSpriteForNotOwned;

        PotData mPotData = null;

        public PotData Data
        {
            get { return mPotData; }
        }

        void Start()
        {
            
        }

        /// <summary>
        /// Redraws each time the row is activated, which the panel's show animation does, so the
        /// current-pot marker follows the garden selection.
        /// </summary>
        void OnEnable()
        {
            UpdateDisplay();
        }

        public void Load(PotData potData)
        {
            mPotData = potData;
            UpdateDisplay();
        }

        void UpdateDisplay()
        {
            // Does nothing until Load has supplied data.
            if (mPotData == null)
                return;
            
            //是否当前使用中
            ushort curPotID = 0;
            FlowerPlant curPlant = GardenMgr.GetCurPlant();
            if (curPlant != null)
            {
                curPotID = curPlant.Data.mPotID;
            }

            //计数
            if (mPotData.Count > 0)
            {
                // Owned pots (count above 0) get the owned background and a Use button; pots with
                // count 0 get a Try button and their price.
                m_ItemBg.sprite = m_BgSpriteForOwned;
                m_UseBtn.gameObject.SetActive(true);
                m_TryBtn.gameObject.SetActive(false);
            }
            else
            {
                m_ItemBg.sprite = m_BgSpriteForNotOwned;
                m_UseBtn.gameObject.SetActive(false);
                m_TryBtn.gameObject.SetActive(true);
                m_PriceText.text = "*" + mPotData.Proto.mPrice;
            }

            // The current plant's pot has both buttons disabled and a suffix on its title; with no
            // current plant curPotID stays 0 and no row matches.
            if (curPotID == mPotData.mID)
            {
                m_UseBtn.interactable = false;
                m_TryBtn.interactable = false;
                m_Title.text = StringMgr.Get(mPotData.Proto.mName) + StringMgr.Get("CurrentPot");
            }
            else
            {
                m_UseBtn.interactable = true;
                m_TryBtn.interactable = true;
                m_Title.text = StringMgr.Get(mPotData.Proto.mName);
            }
            
            m_CountText.text = mPotData.Count.ToString();
            m_Icon.sprite = H.GetResourceSprite("pot"+mPotData.mID, "PotIcon");
            m_Icon.SetNativeSize();
        }

        /// <summary>
        /// Only pots with count 0 that are not already on the current plant can be previewed; the
        /// panel closes 0.3 s later.
        /// </summary>
        public void OnTryBtn()
        {
            if (mPotData == null)
            {
                return;
            }

            if (mPotData.Count == 0)
            {
                ushort curPotID = GardenMgr.GetCurPlant().Data.mPotID;
                if (curPotID != mPotData.mID)
                {
                    //应用虚拟花盆
                    GardenMgr.TryUsePot(mPotData.mID);
                    
                    //关闭界面
                    EventMgr.DelayAction(delegate
                    {
                        PotMgr.Close();
                    }, 0.3f);
                }
            }
        }

        /// <summary>
        /// Moves one pot from the inventory onto the current plant and puts the plant's old pot
        /// back. With pot 2 at 1 and pot 1 at 10, using pot 2 leaves pot 2 at 0 and pot 1 at 11.
        /// The old pot's row is redrawn here; this row refreshes the next time it is activated.
        /// </summary>
        public void OnUseBtn()
        {
            if (mPotData == null)
            {
                return;
            }

            if (mPotData.Count > 0)
            {
                //自己数量减一
                ushort oldID = GardenMgr.GetCurPlant().Data.mPotID;
                if (oldID != mPotData.mID)
                {
                    if (mPotData.UseOne())
                    {
                        //切换花盆
                        GardenMgr.UsePot(mPotData.mID);

                        //旧盆+1
                        PotListItem oldPot = PotMgr.GetPot(oldID);
                        oldPot.Data.AddOne();
                        oldPot.UpdateDisplay();

                        //关闭界面
                        EventMgr.DelayAction(delegate { 
                            PotMgr.Close();
                        }, 0.3f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inventory count for one pot ID plus its static proto; every change to the count is saved at
    /// once.
    /// </summary>
    public class PotData
    {
        public ushort mID;

        //数量
        int mCount;

        StaticData.Data.PotData mProto;
        
        public int Count
        {
            get { return mCount; }
        }

        public StaticData.Data.PotData Proto
        {
            get { return mProto; }
        }

        /// <summary>
        /// Returns false when the ID is missing from mPotDataMap, leaving the proto null and the
        /// count unread; mID is set in both cases.
        /// </summary>
        public bool Load(ushort id)
        {
            mID = id;

            if (!StaticData.StaticDataMgr.mInstance.mPotDataMap.ContainsKey(id))
            {
                Debug.LogError("PotData.Load("+id+"). no pot with this id ");
                return false;
            }
            mProto = StaticData.StaticDataMgr.mInstance.mPotDataMap[id];

            //初始赠送
            if (mID == 1)
            {
                // Pot 1 starts with 10 when nothing is stored; every other pot starts with 0.
                mCount = CryptoPrefs.GetInt("PotCount" + id, 10);
            }
            else
            {
                mCount = CryptoPrefs.GetInt("PotCount" + id, 0);
            }
            
            return true;
        }
        
        /// <summary>
        /// Skips pots with ID 0 or without a proto, so a pot whose Load failed is never written.
        /// </summary>
        public void Save()
        {
            if (mID == 0)
                return;

            if (mProto == null)
                return;

            CryptoPrefs.SetInt("PotCount" + mID, mCount);
        }

        public void AddOne()
        {
            ++mCount;
            Save();
        }

        /// <summary>
        /// Returns false and changes nothing when the count is 0.
        /// </summary>
        public bool UseOne()
        {
            if (mCount > 0)
            {
                --mCount;
                Save();
                return true;
            }
            return false;
        }
    }

    public class PotMgr : MonoBehaviour
    {
        public GameObject m_PotPanel;
        
        public Image m_BlackMask;

        public GameObject m_PotScrollView;
        public GameObject m_UpArrow;
        public GameObject m_DownArrow;
        public GameObject m_ReturnBtn;

        //每个花盆的参考样板
        public PotListItem m_PotItemTemplate;

        public RectTransform m_PotListRoot;

        //只有一个实例，否则单例会出问题
        static PotMgr mInstance = null;

        /// <summary>
        /// True while a show or close coroutine runs; Show and Close are ignored during that time.
        /// </summary>
        bool mAnimating = false;

        /// <summary>
        /// One row per pot ID, filled once by LoadPotData.
        /// </summary>
        Dictionary<ushort, PotListItem> mPotItemDic = new Dictionary<ushort, PotListItem>();

        void Awake()
        {
            // Set in Awake so that GetPot works when other objects call it from their Start.
            mInstance = this;
        }

        // Use this for initialization
        void Start ()
        {
            // The rows are built before the panel is hidden.
            LoadPotData();
            
            m_PotPanel.SetActive(false);
        }

        //加载花盆列表
        void LoadPotData()
        {
            // Prevents the rows from being built twice.
            if (mPotItemDic.Count > 0)
                return;

            float itemHeight = m_PotItemTemplate.GetComponent<RectTransform>().rect.height;
            float itemSpace = 5;
            float totalHeight = 0;
            for (ushort potID = 1; potID < 100; ++potID)
            {
                if (!StaticData.StaticDataMgr.mInstance.mPotDataMap.ContainsKey(potID))
                    break;

                PotData potData = new PotData();
                if (potData.Load(potID))
                {
                    PotListItem potItem = null;
                    // Pot 1 uses the template row itself; later pots are clones of it.
                    if (potID == 1)
                    {
                        potItem = m_PotItemTemplate;
                    }
                    else
                    {
                        GameObject go = Instantiate(m_PotItemTemplate.gameObject);

                        //设置父对象等，否则大小不对
                        go.transform.SetParent(m_PotItemTemplate.transform.parent);
                        go.transform.localScale = Vector3.one;

                        //y位置调整（最上一个花盆和最接近设一样）
                        go.transform.localPosition = m_PotItemTemplate.transform.localPosition - (potID-1) * (itemSpace + itemHeight) * Vector3.up;

                        potItem = go.GetComponent<PotListItem>();
                    }

                    potItem.name = "PotList_Pot" + potID;

                    potItem.Load(potData);

                    mPotItemDic.Add(potID, potItem);

                    //先简单累加计算
                    totalHeight += itemSpace + itemHeight;
                }
            }

            //最终的高度要把裁边算进去
            totalHeight += itemHeight * 0.5f;

            //设置容器大小
            m_PotListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
        }

        /// <summary>
        /// Returns null when PotMgr has not woken yet or the ID has no row.
        /// </summary>
        public static PotListItem GetPot(ushort potId)
        {
            if (mInstance == null)
                return null;

            if (mInstance.mPotItemDic.ContainsKey(potId))
                return mInstance.mPotItemDic[potId];

            return null;
        }

        /// <summary>
        /// Ignored while animating or when the panel is already open.
        /// </summary>
        public static void Show()
        {
            if (mInstance == null)
            {
                return;
            }

            if (mInstance.mAnimating)
            {
                return;
            }

            if (mInstance.m_PotPanel.activeInHierarchy)
            {
                return;
            }

            if (mInstance != null)
            {
                mInstance.StartCoroutine(mInstance._ShowProcess());
            }
        }

        /// <summary>
        /// Fades the mask from 0 to at least 0.9 at 3 alpha per second (about 0.3 s). It then
        /// reveals the rows one every 0.02 s, then the arrows, and after 0.1 s the return button.
        /// </summary>
        IEnumerator _ShowProcess()
        {
            if (mAnimating)
            {
                yield break;
            }

            mAnimating = true;

            //打开根节点
            m_PotPanel.SetActive(true);

            //黑色遮罩淡入
            Color maskColor = m_BlackMask.color;
            maskColor.a = 0;
            m_BlackMask.color = maskColor;

            m_PotScrollView.SetActive(false);

            for (int i = 0; i < m_PotListRoot.childCount; ++i)
            {
                m_PotListRoot.GetChild(i).gameObject.SetActive(false);
            }

            m_UpArrow.SetActive(false);
            m_DownArrow.SetActive(false);
            m_ReturnBtn.SetActive(false);

            while (maskColor.a < 0.9f)
            {
                maskColor.a += Time.deltaTime * 3;
                m_BlackMask.color = maskColor;
                yield return null;
            }

            m_PotScrollView.SetActive(true);

            for (int i = 0; i < m_PotListRoot.childCount; ++i)
            {
                m_PotListRoot.GetChild(i).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.02f);
            }

            //箭头
            m_UpArrow.SetActive(true);
            m_DownArrow.SetActive(true);

            //返回按钮
            yield return new WaitForSeconds(0.1f);
            m_ReturnBtn.SetActive(true);

            mAnimating = false;
        }

        /// <summary>
        /// Reverses the show sequence: the return button, then the arrows, then the rows from last
        /// to first, then the mask fades to 0 before the panel is hidden.
        /// </summary>
        IEnumerator _CloseProcess()
        {
            if (mAnimating)
            {
                yield break;
            }

            mAnimating = true;

            m_ReturnBtn.SetActive(false);
            yield return new WaitForSeconds(0.05f);

            //箭头
            m_UpArrow.SetActive(false);
            m_DownArrow.SetActive(false);
            yield return new WaitForSeconds(0.05f);

            for (int i = m_PotListRoot.childCount-1; i >= 0; --i)
            {
                m_PotListRoot.GetChild(i).gameObject.SetActive(false);
                yield return new WaitForSeconds(0.02f);
            }

            //黑色遮罩淡出
            Color maskColor = m_BlackMask.color;
            while (maskColor.a > 0)
            {
                maskColor.a -= Time.deltaTime * 3;
                m_BlackMask.color = maskColor;
                yield return null;
            }

            //关闭根节点
            m_PotPanel.SetActive(false);

            mAnimating = false;
        }

        /// <summary>
        /// Ignored while animating or when the panel is already closed, so a delayed close from a
        /// pot row does nothing if the panel is still opening.
        /// </summary>
        public static void Close()
        {
            if (mInstance == null)
            {
                return;
            }

            if (mInstance.mAnimating)
            {
                return;
            }

            if (!mInstance.m_PotPanel.activeInHierarchy)
            {
                return;
            }

            if (mInstance != null)
            {
                mInstance.StartCoroutine(mInstance._CloseProcess());
            }
        }

        public void OnReturnBtn()
        {
            Close();
        }
    }
}
