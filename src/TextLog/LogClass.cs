using System;
using System.IO;

namespace IXVEVO.Libraries.TextLog
{
    /// <summary>
    /// Text log of the engine: one line an entry, with date and time, a level word and the text.
    /// Each entry is flushed at once, so a copy of the file taken at any time holds it. Entries
    /// written after LogClose are dropped.
    /// </summary>
    public class LogClass
    {
        private string m_strLogFilename = "";
        private StreamWriter m_swLog = null;
        private readonly object m_oLock = new object();

        /// <summary>
        /// Creates the log file anew
        /// </summary>
        /// <param name="strLogFilename"></param>
        public LogClass(string strLogFilename)
        {
            m_strLogFilename = strLogFilename;
            m_swLog = File.CreateText(strLogFilename);
        }

        /// <summary>
        /// Path of the log file
        /// </summary>
        public string LogFilename
        {
            get { return m_strLogFilename; }
        }

        /// <summary>
        /// Logs a status entry
        /// </summary>
        public void LogStatus(string strText)
        {
            WriteEntry("STATUS", strText);
        }

        /// <summary>
        /// Logs a warning entry
        /// </summary>
        public void LogWarning(string strText)
        {
            WriteEntry("WARNING", strText);
        }

        /// <summary>
        /// Logs an error entry
        /// </summary>
        public void LogError(string strText)
        {
            WriteEntry("ERROR", strText);
        }

        /// <summary>
        /// Logs an exception entry
        /// </summary>
        public void LogException(string strText)
        {
            WriteEntry("EXCEPTION", strText);
        }

        /// <summary>
        /// Logs entry into the named method
        /// </summary>
        public void LogRoutineIn(string strMethodName)
        {
            WriteEntry("IN", strMethodName);
        }

        /// <summary>
        /// Logs exit from the named method
        /// </summary>
        public void LogRoutineOut(string strMethodName)
        {
            WriteEntry("OUT", strMethodName);
        }

        /// <summary>
        /// Closes the log file; later entries are dropped
        /// </summary>
        public void LogClose()
        {
            lock (m_oLock)
            {
                if (m_swLog != null)
                {
                    m_swLog.Close();
                    m_swLog = null;
                }
            }
        }

        /// <summary>
        /// Writes one entry and flushes it, unless the log is closed
        /// </summary>
        private void WriteEntry(string strLevel, string strText)
        {
            lock (m_oLock)
            {
                if (m_swLog != null)
                {
                    m_swLog.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-9} {2}", DateTime.Now, strLevel, strText));
                    m_swLog.Flush();
                }
            }
        }
    }
}
