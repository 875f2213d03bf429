using System.Collections.Generic;
using System.Xml;

namespace StaticData
{
    /// <summary>
    /// Texts by key from Resources/StaticData/String.xml, loaded on first use. A key with no text
    /// comes back as itself.
    /// </summary>
    public static class StringMgr
    {
        static Dictionary<string, string> sStrings = null;

        public static string Get(string key)
        {
            if (sStrings == null)
            {
                sStrings = new Dictionary<string, string>();
                XmlDocument doc = StaticDataMgr.LoadXml("String");
                if (doc != null)
                {
                    foreach (XmlElement row in doc.DocumentElement.SelectNodes("*"))
                        sStrings[row.GetAttribute("Key")] = row.InnerText;
                }
            }

            string text;
            return sStrings.TryGetValue(key, out text) ? text : key;
        }
    }
}
