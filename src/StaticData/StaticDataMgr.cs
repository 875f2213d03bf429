/*
 * Loads every game table into ID-keyed dictionaries. LoadData must run before the maps are read,
 * since they stay null until then. For each table, LoadXml fetches the text asset, LoadTable
 * builds one object per root child by reflection, and Parse turns attribute text into the field's
 * type. A missing table logs an error and leaves an empty map, and an unknown attribute is logged
 * and skipped. A bad value or ID throws, and the tables after it are not loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;
using StaticData.Data;

namespace StaticData
{
    /// <summary>
    /// The game's tables, read from Resources/StaticData/&lt;Table&gt;.xml. Each element under the root
    /// is one row: its ID attribute is the key, every other attribute fills the field named "m" + attribute.
    /// </summary>
    public class StaticDataMgr
    {
        public static StaticDataMgr mInstance = new StaticDataMgr();

        public Dictionary<ushort, LevelData> mLevelDataMap;
        public Dictionary<ushort, UnlockData> mUnlockDataMap;
        public Dictionary<ushort, PlantData> mPlantDataMap;
        public Dictionary<ushort, PotData> mPotDataMap;
        public Dictionary<ushort, IAPData> mIAPDataMap;
        public Dictionary<ushort, ProverbData> mProverbDataMap;
        public Dictionary<ushort, AchievementData> mAchievementDataMap;
        public Dictionary<ushort, BottleLevelData> mBottleLevelDataMap;

        public void LoadData()
        {
            mLevelDataMap = LoadTable<LevelData>("Level");
            mUnlockDataMap = LoadTable<UnlockData>("Unlock");
            mPlantDataMap = LoadTable<PlantData>("Plant");
            mPotDataMap = LoadTable<PotData>("Pot");
            mIAPDataMap = LoadTable<IAPData>("Iap");
            mProverbDataMap = LoadTable<ProverbData>("Proverb");
            mAchievementDataMap = LoadTable<AchievementData>("Achievement");
            mBottleLevelDataMap = LoadTable<BottleLevelData>("BottleLevel");
        }

        static Dictionary<ushort, T> LoadTable<T>(string table) where T : new()
        {
            var map = new Dictionary<ushort, T>();
            XmlDocument doc = LoadXml(table);
            if (doc == null)
                return map;

            // Every child element counts as a row, whatever its tag name.
            foreach (XmlElement row in doc.DocumentElement.SelectNodes("*"))
            {
                T data = new T();
                foreach (XmlAttribute attr in row.Attributes)
                {
                    if (attr.Name == "ID")
                        continue;
                    // This lookup finds only public fields, and the match is case-sensitive.
                    FieldInfo field = typeof(T).GetField("m" + attr.Name);
                    if (field == null)
                    {
                        Debug.LogError("StaticDataMgr: " + table + " has no field m" + attr.Name);
                        continue;
                    }
                    field.SetValue(data, Parse(attr.Value, field.FieldType));
                }
                // A missing or non-numeric ID, one above 65535, or a repeated ID throws here.
                map.Add(ushort.Parse(row.GetAttribute("ID")), data);
            }
            return map;
        }

        // enums by name, arrays as comma separated values, numbers in invariant culture
        static object Parse(string value, Type type)
        {
            if (type.IsEnum)
                return System.Enum.Parse(type, value);

            if (type.IsArray)
            {
                string[] parts = value.Split(',');
                Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++)
                    array.SetValue(Parse(parts[i].Trim(), type.GetElementType()), i);
                return array;
            }
            // Invariant culture reads "0.25" as a quarter whatever the device's locale.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static XmlDocument LoadXml(string table)
        {
            TextAsset asset = Resources.Load<TextAsset>("StaticData/" + table);
            if (asset == null)
            {
                Debug.LogError("StaticDataMgr: no table StaticData/" + table);
                return null;
            }
            XmlDocument doc = new XmlDocument();
            // Malformed XML throws here and is not caught.
            doc.LoadXml(asset.text);
            return doc;
        }
    }
}
