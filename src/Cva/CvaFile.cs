using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Libraries.Cva
{
    /// <summary>
    /// Reads a SoftPaq description file (.cva, or a .dpb file of the same form): "[Section]" and
    /// "Key=Value" lines, names matched ignoring case, blank lines and ";" lines skipped. A file
    /// that cannot be read is logged as an error and reads as having no keys.
    /// </summary>
    public class CvaFile
    {
        private string m_strFilename = "";

        /// <summary>
        /// Entries in file order: section, key, value
        /// </summary>
        private List<string[]> m_listEntries = new List<string[]>();

        /// <summary>
        /// Reads the file
        /// </summary>
        /// <param name="log"></param>
        /// <param name="strFilename"></param>
        public CvaFile(LogClass log, string strFilename)
        {
            string strMethodName = "CvaFile()";

            log.LogRoutineIn(strMethodName);

            m_strFilename = strFilename;

            try
            {
                string strSection = "";

                foreach (string strRawLine in File.ReadAllLines(strFilename))
                {
                    string strLine = strRawLine.Trim();

                    if ((strLine.Length == 0) || strLine.StartsWith(";"))
                        continue;

                    if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                    {
                        strSection = strLine.Substring(1, strLine.Length - 2).Trim();
                    }
                    else
                    {
                        int iEquals = strLine.IndexOf('=');

                        if (iEquals > 0)
                        {
                            m_listEntries.Add(new string[] { strSection, strLine.Substring(0, iEquals).Trim(), strLine.Substring(iEquals + 1).Trim() });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.LogError(string.Format("CVA file [{0:s}] could not be read: {1:s}", strFilename, ex.Message));
            }

            log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Path of the file read
        /// </summary>
        public string Filename
        {
            get { return m_strFilename; }
        }

        /// <summary>
        /// [Software Title] US
        /// </summary>
        public string Key_SoftwareTitle_US
        {
            get { return GetValue("Software Title", "US"); }
        }

        /// <summary>
        /// [General] Version
        /// </summary>
        public string Key_General_Version
        {
            get { return GetValue("General", "Version"); }
        }

        /// <summary>
        /// [General] Category
        /// </summary>
        public string Key_General_Category
        {
            get { return GetValue("General", "Category"); }
        }

        /// <summary>
        /// [General] Type
        /// </summary>
        public string Key_General_Type
        {
            get { return GetValue("General", "Type"); }
        }

        /// <summary>
        /// [General] VendorName
        /// </summary>
        public string Key_General_VendorName
        {
            get { return GetValue("General", "VendorName"); }
        }

        /// <summary>
        /// True where [Private] DPBCompliant is YES
        /// </summary>
        public bool Key_Private_DPBCompliant
        {
            get { return string.Equals(GetValue("Private", "DPBCompliant"), "YES", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Values of every [Private] line with this key (for example "W764_INFPATH"), in file
        /// order, with "\" turned into the platform's directory separator
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public string[] GetDpbPaths(string strKey)
        {
            List<string> listPaths = new List<string>();

            foreach (string[] astrEntry in FindEntries("Private", strKey))
            {
                listPaths.Add(astrEntry[2].Replace('\\', Path.DirectorySeparatorChar));
            }

            return listPaths.ToArray();
        }

        /// <summary>
        /// Value of the first line with this key in this section, or null
        /// </summary>
        private string GetValue(string strSection, string strKey)
        {
            List<string[]> listEntries = FindEntries(strSection, strKey);

            return (listEntries.Count > 0) ? listEntries[0][2] : null;
        }

        /// <summary>
        /// Entries with this key in this section, names matched ignoring case
        /// </summary>
        private List<string[]> FindEntries(string strSection, string strKey)
        {
            return m_listEntries.FindAll(a => string.Equals(a[0], strSection, StringComparison.OrdinalIgnoreCase) &&
                                              string.Equals(a[1], strKey, StringComparison.OrdinalIgnoreCase));
        }
    }
}
