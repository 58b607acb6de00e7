// A stand-in for the maker's MineRia library (replaces FlowPreferenceItem, FlowConnect and the
// extension methods of the ReaderUtils namespace), written for running this program on this
// machine. FlowConnect reads the server's preferences from <server>/blade/preferences?format=xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using MineRia;

namespace ReaderUtils
{
    public class FlowPreferenceItem
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class FlowConnect
    {
        private const int TIMEOUT_MS = 10000;

        public FlowConnect(string strUrl)
        {
            string strServer = (strUrl ?? string.Empty).Trim();
            if (strServer.IndexOf("://", StringComparison.Ordinal) < 0)
            {
                strServer = "http://" + strServer;
            }
            this.FlowServer = strServer.TrimEnd('/');
        }

        /// <summary>
        /// The server URL made absolute, without a trailing '/'.
        /// </summary>
        public string FlowServer { get; private set; }

        public ICollection<FlowPreferenceItem> GetPreferences()
        {
            List<FlowPreferenceItem> lstItems = new List<FlowPreferenceItem>();
            string strUrl = this.FlowServer + "/blade/preferences?format=xml";
            try
            {
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                objRequest.Method = "GET";
                objRequest.Timeout = TIMEOUT_MS;
                objRequest.ReadWriteTimeout = TIMEOUT_MS;
                XDocument objDoc;
                using (HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse())
                using (Stream objStream = objResponse.GetResponseStream())
                {
                    objDoc = XDocument.Load(objStream);
                }
                foreach (XElement objPref in objDoc.Root.Elements("Preference"))
                {
                    FlowPreferenceItem objItem = new FlowPreferenceItem();
                    objItem.Name = (string)objPref.Element("Name") ?? string.Empty;
                    objItem.Value = (string)objPref.Element("Value") ?? string.Empty;
                    lstItems.Add(objItem);
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogError("FlowConnect::GetPreferences from '" + strUrl + "' failed. Reason: " + exc.Message);
                lstItems.Clear();
            }
            return lstItems;
        }
    }

    public static class ReaderExtensions
    {
        /// <summary>
        /// The value of the preference named strName (case-insensitive), or "" when absent.
        /// </summary>
        public static string GetValue(this ICollection<FlowPreferenceItem> lstItems, string strName)
        {
            if (lstItems != null)
            {
                foreach (FlowPreferenceItem objItem in lstItems)
                {
                    if (objItem != null && string.Equals(objItem.Name, strName, StringComparison.OrdinalIgnoreCase))
                    {
                        return objItem.Value ?? string.Empty;
                    }
                }
            }
            return string.Empty;
        }

        public static bool IsNullOrEmpty(this string strValue)
        {
            return string.IsNullOrEmpty(strValue);
        }

        public static bool IsNullOrEmptyOrWhitespace(this string strValue)
        {
            return string.IsNullOrWhiteSpace(strValue);
        }
    }
}
