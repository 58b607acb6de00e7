// A stand-in for the maker's MineRia library (replaces IniFile), written for running this program
// on this machine. A plain text INI file: [Section] lines and Key=Value lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MineRia
{
    public class IniFile
    {
        private static readonly object s_objLock = new object();
        private readonly string m_strPath;

        public IniFile(string strPath)
        {
            m_strPath = strPath;
        }

        public string ReadValue(string strSection, string strKey, string strDefault)
        {
            string strValue;
            return TryReadValue(strSection, strKey, out strValue) ? strValue : strDefault;
        }

        public string ReadValueSaveIfMissing(string strSection, string strKey, string strDefault)
        {
            string strValue;
            if (TryReadValue(strSection, strKey, out strValue))
            {
                return strValue;
            }
            WriteValue(strSection, strKey, strDefault);
            return strDefault;
        }

        public int ReadValueSaveIfMissing(string strSection, string strKey, int nDefault)
        {
            string strValue;
            if (TryReadValue(strSection, strKey, out strValue))
            {
                int nValue;
                return int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue) ? nValue : nDefault;
            }
            WriteValue(strSection, strKey, nDefault);
            return nDefault;
        }

        public bool ReadValueSaveIfMissing(string strSection, string strKey, bool bDefault)
        {
            string strValue;
            if (TryReadValue(strSection, strKey, out strValue))
            {
                bool bValue;
                return bool.TryParse(strValue, out bValue) ? bValue : bDefault;
            }
            WriteValue(strSection, strKey, bDefault);
            return bDefault;
        }

        public void WriteValue(string strSection, string strKey, int nValue)
        {
            WriteValue(strSection, strKey, nValue.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteValue(string strSection, string strKey, bool bValue)
        {
            WriteValue(strSection, strKey, bValue ? "True" : "False");
        }

        public void WriteValue(string strSection, string strKey, string strValue)
        {
            lock (s_objLock)
            {
                List<string> lstLines = ReadLines();
                string strNewLine = strKey + "=" + (strValue ?? string.Empty);
                int nSectionLine = FindSection(lstLines, strSection);
                if (nSectionLine < 0)
                {
                    if (lstLines.Count > 0 && lstLines[lstLines.Count - 1].Trim().Length > 0)
                    {
                        lstLines.Add(string.Empty);
                    }
                    lstLines.Add("[" + strSection + "]");
                    lstLines.Add(strNewLine);
                }
                else
                {
                    int nKeyLine = FindKey(lstLines, nSectionLine, strKey);
                    if (nKeyLine >= 0)
                    {
                        lstLines[nKeyLine] = strNewLine;
                    }
                    else
                    {
                        // Add after the last non-blank line of the section, so a blank line
                        // between sections stays where it is.
                        int nInsert = nSectionLine + 1;
                        for (int i = nSectionLine + 1; i < lstLines.Count && !IsSectionLine(lstLines[i]); i++)
                        {
                            if (lstLines[i].Trim().Length > 0)
                            {
                                nInsert = i + 1;
                            }
                        }
                        lstLines.Insert(nInsert, strNewLine);
                    }
                }
                string strFolder = Path.GetDirectoryName(m_strPath);
                if (!string.IsNullOrEmpty(strFolder))
                {
                    Directory.CreateDirectory(strFolder);
                }
                File.WriteAllLines(m_strPath, lstLines);
            }
        }

        private bool TryReadValue(string strSection, string strKey, out string strValue)
        {
            strValue = null;
            lock (s_objLock)
            {
                List<string> lstLines = ReadLines();
                int nSectionLine = FindSection(lstLines, strSection);
                if (nSectionLine < 0)
                {
                    return false;
                }
                int nKeyLine = FindKey(lstLines, nSectionLine, strKey);
                if (nKeyLine < 0)
                {
                    return false;
                }
                string strLine = lstLines[nKeyLine];
                strValue = strLine.Substring(strLine.IndexOf('=') + 1).Trim();
                return true;
            }
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(m_strPath))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(m_strPath));
        }

        private static bool IsSectionLine(string strLine)
        {
            string strTrim = strLine.Trim();
            return strTrim.StartsWith("[") && strTrim.EndsWith("]");
        }

        private static int FindSection(List<string> lstLines, string strSection)
        {
            for (int i = 0; i < lstLines.Count; i++)
            {
                if (IsSectionLine(lstLines[i]))
                {
                    string strTrim = lstLines[i].Trim();
                    string strName = strTrim.Substring(1, strTrim.Length - 2).Trim();
                    if (string.Equals(strName, strSection, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lstLines, int nSectionLine, string strKey)
        {
            for (int i = nSectionLine + 1; i < lstLines.Count && !IsSectionLine(lstLines[i]); i++)
            {
                string strTrim = lstLines[i].Trim();
                if (strTrim.StartsWith(";") || strTrim.StartsWith("#"))
                {
                    continue; // comment line
                }
                int nEquals = strTrim.IndexOf('=');
                if (nEquals > 0 && string.Equals(strTrim.Substring(0, nEquals).Trim(), strKey.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
