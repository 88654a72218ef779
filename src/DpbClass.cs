/*
 * Builds a driver pack from a folder tree of packages described by .cva files, each with an
 * optional .dpb companion, in three BackgroundWorker stages that share this object's state. The
 * Analyze worker sorts every .cva file under InputDirectory into a candidate list or a rejected
 * list. The Build worker takes an array of .cva paths, empties and re-creates Level2, and copies
 * each declared driver folder to Level2\category\vendor\package\path, recording each folder in the
 * in-pack or not-in-pack list. The Compress worker zips a folder. Once Level2 exists, the Generate
 * methods and SaveLogFile write a readme, a CSV contents file, an XML manifest, its schema and a
 * copy of the log into it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXVEVO.Libraries.TextLog;
using System.ComponentModel;
using System.IO;
using IXVEVO.Libraries.Cva;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Core;
using System.Reflection;
using System.Security;

namespace IXVEVO.Libraries.DriverPackBuilder
{
    /// <summary>
    /// One instance holds the whole session: the paths and options set through properties, the
    /// result lists and the three workers. The DoWork handlers run on thread-pool threads and
    /// append to the shared lists without any locking, so read a list only after its worker has
    /// completed. Nothing in this class clears the lists or resets the cancel flags. A second run
    /// on the same instance therefore adds to the first run's results unless the caller clears them
    /// through the list properties.
    /// </summary>
    public class DpbClass
    {
        #region Constants, Enums, Variables

        private const string constHPCaption = "IXVEVO";
        /// <summary>
        /// Written as the tool name into the readme, the CSV contents file and the manifest's Tool
        /// element, next to the assembly version.
        /// </summary>
        private const string constApplicationName = "IXVEVO Driver Pack Builder Engine";
        /// <summary>
        /// These names are fixed file names inside Level2, and each writer refuses to overwrite its
        /// file. The XSD name is also written into the manifest's noNamespaceSchemaLocation
        /// attribute, so the schema must sit next to the manifest under exactly this name.
        /// </summary>
        private const string constReadMeFilename = "readme.txt";
        private const string constContentsFilename = "Driver_Pack_Contents.csv";
        private const string constManifestXmlFilename = "HPDriverPackManifest.xml";
        private const string constManifestXsdFilename = "HPDriverPackManifest.xsd";
        /// <summary>
        /// Vendor folder names are cut to this many characters before invalid characters are
        /// replaced and the name is lowercased. For example, a vendor value of "Examplecorp"
        /// becomes "Examplec" and then "examplec".
        /// </summary>
        private const int constMaxVendorNameDirectory = 8;
        
        private string[] arrayDefaultExtensions = { "cab", "cat", "dll", "exe", "inf", "msi", "sys", "??_" };
        /// <summary>
        /// Category keywords, tested in this order against the lowercased category text read from
        /// the .cva file. The first keyword contained in that text names the category folder, and
        /// text that matches none of them gives "other". Order matters: "Audio Controller" yields
        /// "audio", because audio is tested before controller.
        /// </summary>
        private string[] m_arrayCategories = { "audio", "chipset", "controller", "display", "graphics", "keyboard", "network", "storage" };

        private string m_strName = "";
        private string m_strAuthor = "";
        /// <summary>
        /// Level2 is the driver pack root. Build deletes it with its contents and re-creates it,
        /// copies the drivers below it, and every Generate method and SaveLogFile writes into it.
        /// Level1 is only created by Build, just before Level2.
        /// </summary>
        private string m_strLevel1 = "";
        private string m_strLevel2 = "";
        /// <summary>
        /// InputDirectory is searched recursively for .cva files by the Analyze worker.
        /// BuildDirectory must be a non-empty path to an existing folder before Analyze or Build
        /// will run, although neither copies anything into it. OutputDirectory is only stored and
        /// returned by this class.
        /// </summary>
        private string m_strInputDirectory = "";
        private string m_strBuildDirectory = "";
        private string m_strOutputDirectory = "";

        /// <summary>
        /// A plain string, not the eOsBitness enum. GetDpbPaths appends "_INFPATH" to it to form
        /// the key it looks up, so "WT64" selects "WT64_INFPATH". GetNewZipFilename puts it into
        /// the zip name, and m_strOsBitnessText is only printed in the readme and CSV headers.
        /// </summary>
        private string m_eOsBitness = "";
        private string m_strOsBitnessText = "";
        /// <summary>
        /// Extension filter applied by CopyDirectory through FileExtensionsIsInList, with entries
        /// given without the leading period. The default single "*" lets every file through, and so
        /// does an empty array. The .cva and .dpb copies made by the Build worker bypass the
        /// filter.
        /// </summary>
        private string[] m_arrayExtensions = { "*" };

        private LogClass m_Log;

        /// <summary>
        /// These are public so the caller can attach ProgressChanged and RunWorkerCompleted
        /// handlers, set WorkerReportsProgress and start them with RunWorkerAsync. The handlers
        /// here call ReportProgress, which throws unless WorkerReportsProgress is true. The
        /// constructor leaves that property at its default of false.
        /// </summary>
        public BackgroundWorker backgroundWorker_Analyze;
        public BackgroundWorker backgroundWorker_Build;
        public BackgroundWorker backgroundWorker_Compress;

        /// <summary>
        /// Cancellation runs through these flags rather than BackgroundWorker.CancelAsync, and each
        /// worker checks its own flag between items. The Analyze and Build workers also set their
        /// flag to true when an input check fails. After a run, a true flag therefore means either
        /// a user stop or an early failure, and the reason is in e.Result.
        /// </summary>
        private bool m_bAnalyzeCancel = false;
        private bool m_bBuildCancel = false;
        private bool m_bCompressCancel = false;

        public enum eOsBitness
        {
            none = -1,
            w732 = 0,
            w764 = 1,
            w832 = 2,
            w864 = 3,
            w8132 = 4,
            w8164 = 5,
            wt32 = 6,
            wt64 = 7
        }

        /// <summary>
        /// Filled only from outside, through the list properties, because these getters return the
        /// live lists. This class only reads them, when printing the selected and downloaded
        /// sections of the readme and the CSV file.
        /// </summary>
        List<string> m_listSelectedSoftPaqs = new List<string>();
        List<string> m_listDownloadedSoftPaqs = new List<string>();

        /// <summary>
        /// Filled by the Analyze worker. A .cva file goes to the candidate list when it declares
        /// driver paths for the current OsBitness and its folder tree holds at least one .inf file;
        /// otherwise it goes to the rejected list.
        /// </summary>
        List<BuildRecord> m_listCandidateSoftPaqs = new List<BuildRecord>();
        List<BuildRecord> m_listRejectedSoftPaqs = new List<BuildRecord>();

        /// <summary>
        /// Filled by the Build worker through LogBuildStatus and LogBuildError, with one record per
        /// driver folder attempted. A package with several folders can have records in both lists.
        /// SoftPaqsInDriverPack and SoftPaqsNotInDriverPack count packages from these lists.
        /// </summary>
        List<DriverPackRecord> m_listDirectoriesInDriverPack = new List<DriverPackRecord>();
        List<DriverPackRecord> m_listDirectoriesNotInDriverPack = new List<DriverPackRecord>();

        /// <summary>
        /// Summary rows carrying a Status text; nothing in this class adds to these lists. The
        /// readme, CSV and manifest writers read them, and the manifest groups the successful list
        /// by SoftPaqID in list order.
        /// </summary>
        List<SummaryRecord> m_listSuccessfulDirectories = new List<SummaryRecord>();
        List<SummaryRecord> m_listFailedDirectories = new List<SummaryRecord>();

        List<string> m_listHash = new List<string>();

        /// <summary>
        /// Filled only through the list properties. The readme prints the count and the entries of
        /// m_listDownloadFailed; the two string lists are only exposed.
        /// </summary>
        List<BuildRecord> m_listDownloadFailed = new List<BuildRecord>();
        List<string> m_listDownloadFailedSoftPaqs = new List<string>();
        List<string> m_listDownloadFailedCvas = new List<string>();

        /// <summary>
        /// One driver folder attempted by the Build worker. It holds the .cva path it came from,
        /// the target folder (empty when no source or DPB folder was found) and the success or
        /// error message passed to LogBuildStatus or LogBuildError.
        /// </summary>
        public class DriverPackRecord
        {
            public string CvaFilename;
            public string DpbDirectory;
            public string Message;
        }

        /// <summary>
        /// One analysed .cva file. Name, Version, Category and Type are copied from the file's
        /// keys. SoftPaqID is the .cva file name without its extension, and DpbCompliant holds
        /// "Yes" or "No" as set by the Analyze worker.
        /// </summary>
        public class BuildRecord
        {
            public string Name;
            public string Version;
            public string Category;
            public string Type;
            public string SoftPaqID;
            public string CvaFilename;
            public string DpbCompliant;
        }

        /// <summary>
        /// A row of the summary lists. The writers compare Status with "failed", ignoring letter
        /// case, to decide whether to append the notice that at least one package failed.
        /// </summary>
        public class SummaryRecord
        {
            public string Status;
            public string Name;
            public string Version;
            public string Category;
            public string Type;
            public string SoftPaqID;
            public string CvaFilename;
            public string DpbDirectory;
            public string Message;
        }

        /// <summary>
        /// Declared in the same order as m_arrayBuildColumnNames and
        /// m_arrayBuildColumnRightJustify, so a value cast to int indexes both arrays. For example,
        /// DpbCompliant is 4 and picks "DPB-Compliant".
        /// </summary>
        public enum BuildColumnNames
        {
            Name,
            Version,
            Category,
            Type,
            DpbCompliant,
            SoftPaqID,
            CvaFilename
        };

        /// <summary>
        /// The summary header texts are these identifiers' names, produced with ToString. The
        /// right-justify array has one entry per value, nine in all, so the two arrays line up by
        /// index.
        /// </summary>
        public enum SummaryColumnNames
        {
            Status,
            Name,
            Version,
            Category,
            Type,
            SoftPaqID,
            CvaFilename,
            Directory,
            Message
        };

        // Column Names
        private string[] m_arrayBuildColumnNames = { "Name",
                                                     "Version",
                                                     "Category",
                                                     "Type",
                                                     "DPB-Compliant",
                                                     "SoftPaq #",
                                                     "CVA" };

        // Right Justify for Column
        bool[] m_arrayBuildColumnRightJustify = { false,
                                                  false,
                                                  false,
                                                  false,
                                                  false,
                                                  false,
                                                  false };
 
        // Column Names
        private string[] m_arraySummaryColumnNames = { SummaryColumnNames.Status.ToString(),
                                                       SummaryColumnNames.Name.ToString(),
                                                       SummaryColumnNames.Version.ToString(),
                                                       SummaryColumnNames.Category.ToString(),
                                                       SummaryColumnNames.Type.ToString(),
                                                       SummaryColumnNames.SoftPaqID.ToString(),
                                                       SummaryColumnNames.CvaFilename.ToString(),
                                                       SummaryColumnNames.Directory.ToString(),
                                                       SummaryColumnNames.Message.ToString() };

        // Right Justify for Column
        bool[] m_arraySummaryColumnRightJustify = { false,
                                                    false,
                                                    false,
                                                    false,
                                                    false,
                                                    false,
                                                    false,
                                                    false,
                                                    false };
        #endregion

        #region Initialization and properties
        /// <summary>
        /// DpbClass constructor
        /// </summary>
        /// <param name="log"></param>
        public DpbClass(LogClass log)
        {
            // Only the DoWork handlers are wired here; progress and completion handlers,
            // WorkerReportsProgress and starting the workers are left to the caller. Every handler
            // logs through the log object stored below, so it must not be null.
            backgroundWorker_Analyze = new BackgroundWorker();
            backgroundWorker_Analyze.DoWork += new DoWorkEventHandler(backgroundWorker_Analyze_DoWork);

            backgroundWorker_Build = new BackgroundWorker();
            backgroundWorker_Build.DoWork += new DoWorkEventHandler(backgroundWorker_Build_DoWork);

            backgroundWorker_Compress = new BackgroundWorker();
            backgroundWorker_Compress.DoWork += new DoWorkEventHandler(backgroundWorker_Compress_DoWork);

            m_Log = log;
        }

        /// <summary>
        /// Name of Driver Pack
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// Name of Author
        /// </summary>
        public string Author
        {
            get { return m_strAuthor; }
            set { m_strAuthor = value; }
        }

        /// <summary>
        /// Level1 directory path
        /// </summary>
        public string Level1
        {
            get { return m_strLevel1; }
            set { m_strLevel1 = value; }
        }

        /// <summary>
        /// Level2 directory path
        /// </summary>
        public string Level2
        {
            get { return m_strLevel2; }
            set { m_strLevel2 = value; }
        }

        /// <summary>
        /// Input directory path (top directory)
        /// </summary>
        public string InputDirectory
        {
            get { return m_strInputDirectory; }
            set { m_strInputDirectory = value; }
        }

        /// <summary>
        /// Build directory path (Drive:\\Directory)
        /// </summary>
        public string BuildDirectory
        {
            get { return m_strBuildDirectory; }
            set { m_strBuildDirectory = value; }
        }

        /// <summary>
        /// Output Build directory path (Drive:\\Directory)
        /// </summary>
        public string OutputDirectory
        {
            get { return m_strOutputDirectory; }
            set { m_strOutputDirectory = value; }
        }
        
        /// <summary>
        /// Flag that indicates that there was a cancel during analysis process
        /// </summary>
        public bool AnalyzeCancel
        {
            get { return m_bAnalyzeCancel; }
            set { m_bAnalyzeCancel = value; }
        }

        /// <summary>
        /// Flag that indicates that there was a cancel during build process
        /// </summary>
        public bool BuildCancel
        {
            get { return m_bBuildCancel; }
            set { m_bBuildCancel = value; }
        }

        /// <summary>
        /// Flag that indicates that there was a cancel during compress process
        /// </summary>
        public bool CompressCancel
        {
            get { return m_bCompressCancel; }
            set { m_bCompressCancel = value; }
        }

        /// <summary>
        /// OS-Bitness that will be processed
        /// </summary>
        public string OsBitness
        {
            get { return m_eOsBitness; }
            set { m_eOsBitness = value; }
        }

        /// <summary>
        /// OS-Bitness (text) that will be processed
        /// </summary>
        public string OsBitnessText
        {
            get { return m_strOsBitnessText; }
            set { m_strOsBitnessText = value; }
        }

        /// <summary>
        /// List of extensions
        /// </summary>
        public string[] Extensions
        {
            get { return m_arrayExtensions; }
            set { m_arrayExtensions = value; }
        }

        /// <summary>
        /// ReadMe File
        /// </summary>
        public string ReadMeFilename
        {
            // Gives the same path GenerateReadMeFile writes to, Level2 combined with readme.txt.
            // It is computed on each read, so it follows later changes to Level2. Unlike the
            // writer, it does not trim Level2.
            get { return Path.Combine(m_strLevel2, constReadMeFilename); }
        }

        /// <summary>
        /// List of SoftPaq IDs selected for build
        /// </summary>
        public List<string> ListSelectedSoftPaqs
        {
            // Returns the live list, not a copy. Callers fill the selected IDs through this
            // property before the readme or CSV file is written.
            get { return m_listSelectedSoftPaqs; }
        }

        /// <summary>
        /// List of Hashes
        /// </summary>
        public List<string> ListHash
        {
            get { return m_listHash; }
        }

        /// <summary>
        /// List of downloaded failed 
        /// </summary>
        public List<BuildRecord> ListDownloadedFailed
        { 
            get { return m_listDownloadFailed; }
        }

        /// <summary>
        /// List of SoftPaqs that did not download successfully
        /// </summary>
        public List<string> ListDownloadedFailedSoftPaqs
        { 
            get { return m_listDownloadFailedSoftPaqs; }
        }

        /// <summary>
        /// List of Cvas that did not download successfully
        /// </summary>
        public List<string> ListDownloadedFailedCvas
        { 
            get { return m_listDownloadFailedCvas; }
        }
         
        /// <summary>
        /// List of SoftPaqs that were downloaded successfully
        /// </summary>
        public List<string> ListDownloadedSoftPaqs
        {
            get { return m_listDownloadedSoftPaqs; }
        }

        /// <summary>
        /// List of Candisate SoftPaqs to be considered for Driver Pack (i.e., DPB Compliant)
        /// </summary>
        public List<BuildRecord> ListCandidateSoftPaqs
        {
            get { return m_listCandidateSoftPaqs; }
        }

        /// <summary>
        /// List of Candisate SoftPaqs to be not considered for Driver Pack (i.e., Not DPB Compliant)
        /// </summary>
        public List<BuildRecord> ListRejectedSoftPaqs
        {
            get { return m_listRejectedSoftPaqs; }
        }

        /// <summary>
        /// List of Directories contents in Driver Pack
        /// </summary>
        public List<DriverPackRecord> ListDirectoriesInDriverPack
        {
            get { return m_listDirectoriesInDriverPack; }
        }

        /// <summary>
        /// List of Directories contentes not in Driver Pack
        /// </summary>
        public List<DriverPackRecord> ListDirectoriesNotInDriverPack
        {
            get { return m_listDirectoriesNotInDriverPack; }
        }

        /// <summary>
        /// Counts packages rather than folders in m_listDirectoriesInDriverPack. SoftPaqCount
        /// explains how runs of records are turned into a count.
        /// </summary>
        public int SoftPaqsInDriverPack
        {
            get { return SoftPaqCount(m_listDirectoriesInDriverPack); }
        }

        public int SoftPaqsNotInDriverPack
        {
            get { return SoftPaqCount(m_listDirectoriesNotInDriverPack); }
        }

        /// <summary>
        /// List of Successful directories in Driver Pack
        /// </summary>
        public List<SummaryRecord> ListSuccessfulDirectories
        {
            get { return m_listSuccessfulDirectories; }
        }

        /// <summary>
        /// List of Failed directories not in Driver Pack
        /// </summary>
        public List<SummaryRecord> ListFailedDirectories
        {
            get { return m_listFailedDirectories; }
        }

        public string[] ArrayBuildColumnNames
        {
            get { return m_arrayBuildColumnNames; }
        }

        public bool[] ArrayBuildColumnRightJustify
        {
            get { return m_arrayBuildColumnRightJustify; }
        }

        public string[] ArraySummaryColumnNames
        {
            get { return m_arraySummaryColumnNames; }
        }

        public bool[] ArraySummaryColumnRightJustify
        {
            get { return m_arraySummaryColumnRightJustify; }
        }

       #endregion

        #region Public functions
        /// <summary>
        /// Build new ZIP filename for Driver Pack
        /// </summary>
        /// <returns></returns>
        public string GetNewZipFilename()
        {
            String strZipFilename = "";

            // Returns only a file name, <name>_<OsBitness>_<local time>.zip, with path-invalid
            // characters and spaces in the trimmed Name turned into underscores. For example, Name
            // " My Pack: v2 " with OsBitness "WT64" gives "My_Pack__v2_WT64_", then the time and
            // ".zip". The double underscore comes from the colon and the space after it. If Name
            // or OsBitness is null, the code throws inside the try and the method returns an empty
            // string, so callers have to test for that.
            try
            {
                DateTime dt = DateTime.Now;
                strZipFilename = ReplaceInvalidCharacters(this.m_strName.Trim());
                strZipFilename = strZipFilename.Replace(' ','_');
                strZipFilename = strZipFilename + "_" + m_eOsBitness.ToString();
                // The time uses 24-hour HH and dashes instead of colons, which keeps the name
                // valid as a Windows file name. Builds started in different seconds get different
                // names.
                strZipFilename = strZipFilename + "_" + dt.ToString("yyyy-MM-dd_HH-mm-ss");
                strZipFilename = strZipFilename + ".zip";
            }
            catch (System.Exception)
            {
                strZipFilename = "";
            }

            return strZipFilename;
        }

        /// <summary>
        /// Get Build Directory
        /// </summary>
        /// <returns></returns>
        public string GetBuildDirectory()
        {
            // Returns the same field as the BuildDirectory property, untrimmed.
            return m_strBuildDirectory;
        }

        /// <summary>
        /// Create driver pack ReadMe file
        /// </summary>
        public void GenerateReadMeFile()
        {
            string strMethodName = "GenerateReadMeFile()";

            m_Log.LogRoutineIn(strMethodName);

            StreamWriter sw = null;

            try
            {
                // The readme goes straight into Level2. Nothing is written when Level2 is empty,
                // missing or already holds a readme.txt; each of these cases only logs an error,
                // and the method returns nothing the caller can test. Build's deletion of Level2
                // is what lets a new build write a fresh readme.
                string strDriverPackDirectory = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strDriverPackDirectory))
                {
                    if (Directory.Exists(strDriverPackDirectory))
                    {
                        // Calculate filename
                        string strFilename = Path.Combine(strDriverPackDirectory, constReadMeFilename);

                        if (!string.IsNullOrEmpty(strFilename))
                        {
                            if (!File.Exists(strFilename))
                            {
                                // File.CreateText creates a new UTF-8 text file. The existence
                                // check above keeps it from replacing a readme already in Level2.
                                try
                                {
                                    //  Create new text file
                                    sw = File.CreateText(strFilename);

                                    ////
                                    sw.WriteLine(string.Format("IXVEVO Driver Pack ReadMe Text File"));
                                    sw.WriteLine(string.Format(""));
                                    sw.WriteLine(string.Format("     Driver Pack Name: [{0:s}]", m_strName.Trim()));
                                    sw.WriteLine(string.Format("         Date Created: [{0:s}]", DateTime.Now.ToLongDateString()));
                                    sw.WriteLine(string.Format("         Time Created: [{0:s}]", DateTime.Now.ToLongTimeString()));
                                    sw.WriteLine(string.Format("               Author: [{0:s}]", m_strAuthor.Trim()));
                                    sw.WriteLine(string.Format("           OS-Bitness: [{0:s}]", m_strOsBitnessText));
                                    sw.WriteLine(string.Format("      Input Directory: [{0:s}]", m_strInputDirectory.Trim()));
                                    sw.WriteLine(string.Format("     Output Directory: [{0:s}]", m_strLevel2.Trim()));
                                    sw.WriteLine(string.Format(""));
                                    sw.WriteLine(string.Format("***** WARNINGS *****"));
                                    // These three counts come from lists filled in different ways.
                                    // Rejected packages come from the Analyze worker, while failed
                                    // downloads and failed folders come only through the list
                                    // properties, so they read 0 unless the caller filled them.
                                    sw.WriteLine(string.Format("  # SoftPaqs rejected: {0:d}", m_listRejectedSoftPaqs.Count));
                                    sw.WriteLine(string.Format("  # Download failed: {0:d}", m_listDownloadFailed.Count));
                                    sw.WriteLine(string.Format("  # Failed directories: {0:d}", m_listFailedDirectories.Count));
                                    sw.WriteLine(string.Format("***** WARNINGS *****"));
                                    sw.WriteLine(string.Format(""));

                                    // Each stored ID is printed with "sp" put in front of it. The
                                    // section is left out entirely when nothing was selected, but
                                    // the candidate and rejected headings below are printed even
                                    // when their lists are empty.
                                    if (m_listSelectedSoftPaqs.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaq IDs selected for Driver Pack Build: {0:d}", m_listSelectedSoftPaqs.Count));

                                        foreach (string strSofPaqID in m_listSelectedSoftPaqs)
                                        {
                                            sw.WriteLine(string.Format("  [sp{0:s}]", strSofPaqID));
                                        }

                                        sw.WriteLine(string.Format(""));
                                    }

                                    // Each candidate line carries its own "\n" before WriteLine
                                    // adds the line end, so entries are separated by blank lines
                                    // in the file.
                                    sw.WriteLine(string.Format("SoftPaq Candidates successfully downloaded for Driver Pack: {0:d}", m_listCandidateSoftPaqs.Count));

                                    foreach (BuildRecord rec in m_listCandidateSoftPaqs)
                                    {
                                        sw.WriteLine(string.Format("[{0:s}] [{1:s}] [{2:s}] [{3:s}]\n", rec.SoftPaqID, rec.Name, rec.Version, rec.Category, rec.Type));
                                    }

                                    sw.WriteLine(string.Format(""));

                                    if (m_listDownloadFailed.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("Failed SoftPaq Downloads: {0:d}", m_listDownloadFailed.Count));

                                        foreach (BuildRecord rec in m_listDownloadFailed)
                                        {
                                            sw.WriteLine(string.Format("[Failed] - [sp{0:s}] - [{1:s}] - [{2:s}] ", rec.SoftPaqID, rec.Name, rec.Type));
                                        }

                                        sw.WriteLine(string.Format(""));
                                    }

                                    sw.WriteLine(string.Format("Rejected SoftPaq Candidates for Driver Pack: {0:d}", m_listRejectedSoftPaqs.Count));

                                    foreach (BuildRecord rec in m_listRejectedSoftPaqs)
                                    {
                                        sw.WriteLine(string.Format("[{0:s}] [{1:s}] [{2:s}] [{3:s}] [No INF Path entries exist for selected OS-Bitness]\n", rec.SoftPaqID, rec.Name, rec.Version, rec.Category, rec.Type));
                                    }

                                    sw.WriteLine(string.Format(""));

                                    ////
                                    sw.WriteLine(string.Format(""));
                                    sw.WriteLine(string.Format(""));
                                    sw.WriteLine(string.Format("==================================== Driver Pack Contents Section =========================================================="));
                                    sw.WriteLine(string.Format(""));

                                    sw.WriteLine(string.Format("SoftPaqs/DPB directories in Driver Pack: {0:d}", m_listSuccessfulDirectories.Count));

                                    // Set when any row in either summary list has the Status
                                    // "failed", in any letter case. It only decides whether the
                                    // two-line notice is written after both lists.
                                    bool bFailed = false;

                                    foreach (SummaryRecord rec in m_listSuccessfulDirectories)
                                    {
                                        sw.WriteLine(string.Format("[{0:s}] - [{1:s}] - [{2:s}] - [{3:s}]", rec.Status, rec.SoftPaqID, rec.Name, rec.DpbDirectory));

                                        if (rec.Status.ToLower() == "failed")
                                            bFailed = true;
                                    }

                                    sw.WriteLine(string.Format(""));

                                    sw.WriteLine(string.Format("Failed SoftPaq Directories in Driver Pack: {0:d}", m_listFailedDirectories.Count));

                                    foreach (SummaryRecord rec in m_listFailedDirectories)
                                    {
                                        sw.WriteLine(string.Format("[{0:s}] - [{1:s}] - [{2:s}] - [{3:s}]", rec.Status, rec.SoftPaqID, rec.Name, rec.DpbDirectory));

                                        if (rec.Status.ToLower() == "failed")
                                            bFailed = true;
                                    }

                                    sw.WriteLine(string.Format(""));

                                    if (bFailed)
                                    {
                                        sw.WriteLine(string.Format("At least one SoftPaq failed."));
                                        sw.WriteLine(string.Format("Please refer to Driver Pack Builder log file for more information."));
                                        sw.WriteLine(string.Format(""));
                                    }

                                    // The version printed is that of the assembly containing this
                                    // class, read through reflection at the moment the file is
                                    // written.
                                    sw.WriteLine(string.Format("Generated by {0:s} Version {1:s}", constApplicationName, Assembly.GetExecutingAssembly().GetName().Version.ToString()));
                                    sw.WriteLine(string.Format("Copyright 2015 IXVEVO Development Company, L.P."));
                                    sw.WriteLine(string.Format(""));

                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                    sw = null;
                                }
                                catch (System.Exception ex)
                                {
                                    m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                                }

                                // Reached with sw still set only when an exception stopped the
                                // write part-way, because a complete write sets sw to null. The
                                // partial file is then flushed and closed so its handle is
                                // released. If that flush throws as well, the outer catch logs it.
                                if (sw != null)
                                {
                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("ReadMe file [{0:s}] already exists", strFilename));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid ReadMe file calculated"));
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDriverPackDirectory));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid ReadMe file calculated"));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Create driver pack Comma Separated Values file
        /// </summary>
        public void GenerateCommaSeparatedValuesFile()
        {
            string strMethodName = "GenerateCommaSeparatedValuesFile()";

            m_Log.LogRoutineIn(strMethodName);

            StreamWriter sw = null;

            try
            {
                // Uses the same guards as the readme: Driver_Pack_Contents.csv is written into
                // Level2 only when Level2 exists and the file is absent, and otherwise the method
                // only logs. Unlike the readme, every list section is left out when its list is
                // empty.
                string strDriverPackDirectory = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strDriverPackDirectory))
                {
                    if (Directory.Exists(strDriverPackDirectory))
                    {
                        // Calculate filename
                        string strFilename = Path.Combine(strDriverPackDirectory, constContentsFilename);

                        if (!string.IsNullOrEmpty(strFilename))
                        {
                            if (!File.Exists(strFilename))
                            {
                                try
                                {
                                    //  Create new text file
                                    sw = File.CreateText(strFilename);

                                    ////
                                    sw.WriteLine(string.Format("IXVEVO Driver Pack Contents File"));
                                    sw.WriteLine(string.Format(""));
                                    // Free text goes through ConvertToCSVField, which quotes a
                                    // value only when it contains a comma. IDs and Status texts
                                    // are written as they are.
                                    sw.WriteLine(string.Format("Driver Pack Name:,{0:s}", ConvertToCSVField(m_strName.Trim())));
                                    sw.WriteLine(string.Format("Date Created:,{0:s}", ConvertToCSVField(DateTime.Now.ToLongDateString())));
                                    // The apostrophe before the time, like the one before each
                                    // version below, is written into the cell. Spreadsheet
                                    // programs take a leading apostrophe as a mark for text, so
                                    // the value is not converted into a time or a number.
                                    sw.WriteLine(string.Format("Time Created:,'{0:s}", ConvertToCSVField(DateTime.Now.ToLongTimeString())));
                                    sw.WriteLine(string.Format("Author:,{0:s}", ConvertToCSVField(m_strAuthor.Trim())));
                                    // Unlike the other header lines, this one has no comma, so the
                                    // label and the bracketed value share one cell.
                                    sw.WriteLine(string.Format("OS-Bitness: [{0:s}]", m_strOsBitnessText));
                                    sw.WriteLine(string.Format("Input Directory:,{0:s}", ConvertToCSVField(m_strInputDirectory.Trim())));
                                    sw.WriteLine(string.Format("Output Directory:,{0:s}", ConvertToCSVField(m_strLevel2.Trim())));
                                    sw.WriteLine(string.Format(""));

                                    if (m_listSelectedSoftPaqs.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaq IDs selected for Driver Pack Build:,{0:d}", m_listSelectedSoftPaqs.Count));
                                        // Section rows start with two empty cells, so the detail
                                        // values line up under the column header row written just
                                        // before them.
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #"));

                                        foreach (string strSofPaqID in m_listSelectedSoftPaqs)
                                        {
                                            sw.WriteLine(string.Format(",,Selected,{0:s}", strSofPaqID));
                                        }

                                        sw.WriteLine(string.Format(""));
                                    }

                                    if (m_listDownloadedSoftPaqs.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaq IDs successfully downloaded for Driver Pack:,{0:d}", m_listDownloadedSoftPaqs.Count));
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #"));

                                        foreach (string strSofPaqID in m_listDownloadedSoftPaqs)
                                        {
                                            sw.WriteLine(string.Format(",,Downloaded,{0:s}", strSofPaqID));
                                        }
                                    
                                        sw.WriteLine(string.Format(""));
                                    }

                                    if (m_listCandidateSoftPaqs.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaq Candidates for Driver Pack:,{0:d}", m_listCandidateSoftPaqs.Count));
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #,Name,Version,Type"));

                                        foreach (BuildRecord rec in m_listCandidateSoftPaqs)
                                        {
                                            sw.WriteLine(string.Format(",,Candidate,{0:s},{1:s},'{2:s},{3:s}", 
                                                rec.SoftPaqID, 
                                                ConvertToCSVField(rec.Name), 
                                                ConvertToCSVField(rec.Version), 
                                                ConvertToCSVField(rec.Category), 
                                                ConvertToCSVField(rec.Type)));
                                        }

                                        sw.WriteLine(string.Format(""));
                                    }

                                    if (m_listRejectedSoftPaqs.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("Rejected SoftPaq Candidates for Driver Pack:,{0:d}", m_listRejectedSoftPaqs.Count));
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #,Name,Version,Type"));

                                        foreach (BuildRecord rec in m_listRejectedSoftPaqs)
                                        {
                                            sw.WriteLine(string.Format(",,Rejected,{0:s},{1:s},'{2:s},{3:s}", 
                                                rec.SoftPaqID, 
                                                ConvertToCSVField(rec.Name), 
                                                ConvertToCSVField(rec.Version), 
                                                ConvertToCSVField(rec.Category), 
                                                ConvertToCSVField(rec.Type)));
                                        }

                                        sw.WriteLine(string.Format(""));
                                    }

                                    ////
                                    bool bFailed = false;

                                    if (m_listSuccessfulDirectories.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaqs/DPB directories in Driver Pack:,{0:d}", m_listSuccessfulDirectories.Count));
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #,Name,Version,Directory Path"));

                                        foreach (SummaryRecord rec in m_listSuccessfulDirectories)
                                        {
                                            sw.WriteLine(string.Format(",,{0:s},{1:s},{2:s},'{3:s},{4:s}", 
                                                rec.Status, 
                                                rec.SoftPaqID, 
                                                ConvertToCSVField(rec.Name), 
                                                ConvertToCSVField(rec.Version), 
                                                ConvertToCSVField(rec.DpbDirectory)));

                                            if (rec.Status.ToLower() == "failed")
                                                bFailed = true;
                                        }
                                        
                                        sw.WriteLine(string.Format(""));
                                    }

                                    if (m_listFailedDirectories.Count > 0)
                                    {
                                        sw.WriteLine(string.Format("SoftPaqs/DPB directories not in Driver Pack:,{0:d}", m_listFailedDirectories.Count));
                                        sw.WriteLine(string.Format(",,Status,SoftPaq #,Name,Version,Directory Path"));

                                        foreach (SummaryRecord rec in m_listFailedDirectories)
                                        {
                                            sw.WriteLine(string.Format(",,{0:s},{1:s},{2:s},'{3:s},{4:s}", 
                                                rec.Status, 
                                                rec.SoftPaqID, 
                                                ConvertToCSVField(rec.Name), 
                                                ConvertToCSVField(rec.Version), 
                                                ConvertToCSVField(rec.DpbDirectory)));

                                            if (rec.Status.ToLower() == "failed")
                                                bFailed = true;
                                        }
                                        
                                        sw.WriteLine(string.Format(""));
                                    }

                                    if (bFailed)
                                    {
                                        sw.WriteLine(string.Format("At least one SoftPaq failed."));
                                        sw.WriteLine(string.Format("Please refer to Driver Pack Builder log file for more information."));
                                        sw.WriteLine(string.Format(""));
                                    }

                                    sw.WriteLine(string.Format("Generated by {0:s} Version {1:s}", constApplicationName, Assembly.GetExecutingAssembly().GetName().Version.ToString()));
                                    // Wrapped in quotes because the text contains a comma, which
                                    // would otherwise split the line into two cells.
                                    sw.WriteLine(string.Format("\"Copyright 2015 IXVEVO Development Company, L.P.\""));
                                    sw.WriteLine(string.Format(""));

                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                    sw = null;
                                }
                                catch (System.Exception ex)
                                {
                                    m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                                }

                                if (sw != null)
                                {
                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Contents file [{0:s}] already exists", strFilename));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid Contents file calculated"));
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDriverPackDirectory));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid Contents file calculated"));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Save Log file in the Level2 directory
        /// </summary>
        public void SaveLogFile()
        {
            string strMethodName = "SaveLogFile()";

            m_Log.LogRoutineIn(strMethodName);

            try
            {
                // The log is closed first, and its file, named by m_Log.LogFilename, is then
                // copied into Level2 as DriverPackBuilder.log. The messages this method logs
                // afterwards go to the already-closed log object, so what happens to them depends
                // on LogClass.
                m_Log.LogClose();

                string strDriverPackDirectory = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strDriverPackDirectory))
                {
                    if (Directory.Exists(strDriverPackDirectory))
                    {
                        // Calculate filename
                        string strFilename = Path.Combine(strDriverPackDirectory, "DriverPackBuilder.log");

                        if (!string.IsNullOrEmpty(strFilename))
                        {
                            // The copy runs only when the target is absent, so a second call keeps
                            // the first copy. The overwrite argument true matters only if the file
                            // appears between the check and the copy.
                            if (!File.Exists(strFilename))
                            {
                                // Copy file
                                File.Copy(m_Log.LogFilename, strFilename, true);
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Log file [{0:s}] already exists", strFilename));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid log file calculated"));
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDriverPackDirectory));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid log file calculated"));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Generate Manifest XML file
        /// </summary>
        public void GenerateManifestXmlFile()
        {
            string strMethodName = "GenerateManifestXmlFile()";

            m_Log.LogRoutineIn(strMethodName);

            StreamWriter sw = null;

            try
            {
                // Writes the manifest named by constManifestXmlFilename line by line with fixed
                // indentation from PadLeft, not through an XML writer. Text taken from the data
                // therefore has to be escaped by hand; SecurityElement.Escape turns &, <, >,
                // quotes and apostrophes into entities. Like the other writers, it does nothing
                // but log when Level2 is missing or the file already exists.
                string strDriverPackDirectory = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strDriverPackDirectory))
                {
                    if (Directory.Exists(strDriverPackDirectory))
                    {
                        // Calculate filename
                        string strFilename = Path.Combine(strDriverPackDirectory, constManifestXmlFilename);

                        if (!string.IsNullOrEmpty(strFilename))
                        {
                            if (!File.Exists(strFilename))
                            {
                                try
                                {
                                    //  Create new text file
                                    sw = File.CreateText(strFilename);

                                    ////
                                    sw.WriteLine(string.Format("{0:s}<?xml version=\"1.0\" encoding=\"utf-8\"?>", PadLeft(0)));
                                    // File.CreateText writes UTF-8, which matches the encoding in
                                    // the declaration above. The root element names the schema by
                                    // its bare file name, so the schema is resolved next to the
                                    // manifest, where GenerateManifestXsdFile writes it. The
                                    // schemaVersion value "1.0" fits the schema's
                                    // digits-dot-digits pattern.
                                    sw.WriteLine(string.Format("{0:s}<HPDriverPack schemaVersion=\"1.0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"{1:s}\">", PadLeft(0), constManifestXsdFilename));

                                    sw.WriteLine(string.Format("{0:s}<Info>", PadLeft(2)));
                                    sw.WriteLine(string.Format("{0:s}<DriverPackTitle>{1:s}</DriverPackTitle>", PadLeft(4), SecurityElement.Escape(Name)));
                                    // The "s" format applied to the DateTime gives the sortable
                                    // pattern yyyy-MM-ddTHH:mm:ss, which fits the xs:dateTime type
                                    // the schema declares. The value is converted to UTC first,
                                    // and the pattern carries no zone suffix.
                                    sw.WriteLine(string.Format("{0:s}<CreatedTime>{1:s}</CreatedTime>", PadLeft(4), System.DateTime.Now.ToUniversalTime()));
                                    sw.WriteLine(string.Format("{0:s}<Author>{1:s}</Author>", PadLeft(4), SecurityElement.Escape(Author)));
                                    sw.WriteLine(string.Format("{0:s}<GeneratedBy>", PadLeft(4)));
                                    sw.WriteLine(string.Format("{0:s}<Tool>{1:s}</Tool>", PadLeft(6), constApplicationName));
                                    string strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                                    sw.WriteLine(string.Format("{0:s}<Version>{1:s}</Version>", PadLeft(6), strVersion));
                                    sw.WriteLine(string.Format("{0:s}</GeneratedBy>", PadLeft(4)));
                                    sw.WriteLine(string.Format("{0:s}</Info>", PadLeft(2)));

                                    sw.WriteLine(string.Format("{0:s}<IncludedSoftPaq>", PadLeft(2)));

                                    // Consecutive rows with the same SoftPaqID are merged into one
                                    // SoftPaq element with several Dir children, and a change of
                                    // ID closes the open element first. For IDs A, A, B the output
                                    // is a SoftPaq for A with two Dir lines, then one for B. Rows
                                    // of one ID separated by another ID would produce two elements
                                    // for that ID, so the list order matters.
                                    string strSoftPaqID = "";

                                    foreach (SummaryRecord rec in m_listSuccessfulDirectories)
                                    {
                                        if (strSoftPaqID != rec.SoftPaqID)
                                        {
                                            if (!string.IsNullOrEmpty(strSoftPaqID))
                                            {
                                                sw.WriteLine(string.Format("{0:s}</IncludedDir>", PadLeft(6)));
                                                sw.WriteLine(string.Format("{0:s}</SoftPaq>", PadLeft(4)));
                                            }

                                            strSoftPaqID = rec.SoftPaqID;
                                            sw.WriteLine(string.Format("{0:s}<SoftPaq>", PadLeft(4)));
                                            sw.WriteLine(string.Format("{0:s}<SoftPaqNumber>{1:s}</SoftPaqNumber>", PadLeft(6), SecurityElement.Escape(rec.SoftPaqID)));
                                            sw.WriteLine(string.Format("{0:s}<SoftPaqTitle>{1:s}</SoftPaqTitle>", PadLeft(6), SecurityElement.Escape(rec.Name)));
                                            sw.WriteLine(string.Format("{0:s}<Version>{1:s}</Version>", PadLeft(6), SecurityElement.Escape(rec.Version)));
                                            sw.WriteLine(string.Format("{0:s}<IncludedDir>", PadLeft(6)));
                                            sw.WriteLine(string.Format("{0:s}<Dir>{1:s}</Dir>", PadLeft(8), SecurityElement.Escape(rec.DpbDirectory)));
                                        }
                                        else
                                            sw.WriteLine(string.Format("{0:s}<Dir>{1:s}</Dir>", PadLeft(8), SecurityElement.Escape(rec.DpbDirectory)));
                                    }

                                    // Closes the last group. With an empty list no SoftPaq element
                                    // was opened and IncludedSoftPaq stays empty, which the schema
                                    // allows through minOccurs="0".
                                    if (!string.IsNullOrEmpty(strSoftPaqID))
                                    {
                                        sw.WriteLine(string.Format("{0:s}</IncludedDir>", PadLeft(6)));
                                        sw.WriteLine(string.Format("{0:s}</SoftPaq>", PadLeft(4)));
                                    }

                                    sw.WriteLine(string.Format("{0:s}</IncludedSoftPaq>", PadLeft(2)));

                                    sw.WriteLine(string.Format("{0:s}</HPDriverPack>", PadLeft(0)));

                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                    sw = null;
                                }
                                catch (System.Exception ex)
                                {
                                    m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                                }
                                
                                if (sw != null)
                                {
                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Manifest file [{0:s}] already exists", strFilename));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid Manifest file calculated"));
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDriverPackDirectory));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid Manifest file calculated"));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Generate Manifest XSD file
        /// </summary>
        public void GenerateManifestXsdFile()
        {
            string strMethodName = "GenerateManifestXsdFile()";

            m_Log.LogRoutineIn(strMethodName);

            // XSD file contents
            string[] strXsdFile = {"<?xml version=\"1.0\" encoding=\"UTF-8\"?>",
                "<!--W3C Schema generated by XMLSpy v2008 rel. 2 sp1 (http://www.altova.com)-->",
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">",
                    "\t<xs:element name=\"SoftPaqTitle\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"Version\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"SoftPaqNumber\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"Dir\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"IncludedDir\">",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:annotation>",
                                "\t\t\t\t<xs:documentation>The list of locations to driver files in a SoftPaq</xs:documentation>",
                            "\t\t\t</xs:annotation>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"Dir\" minOccurs=\"0\" maxOccurs=\"unbounded\"/>",
                            "\t\t\t</xs:sequence>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                    "\t<xs:element name=\"SoftPaq\">",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"SoftPaqNumber\"/>",
                                "\t\t\t\t<xs:element ref=\"SoftPaqTitle\"/>",
                                "\t\t\t\t<xs:element ref=\"Version\"/>",
                                "\t\t\t\t<xs:element ref=\"IncludedDir\"/>",
                            "\t\t\t</xs:sequence>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                    "\t<xs:element name=\"DriverPackTitle\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"CreatedTime\" type=\"xs:dateTime\"/>",
                    "\t<xs:element name=\"Author\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"Tool\" type=\"xs:string\"/>",
                    "\t<xs:element name=\"GeneratedBy\">",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"Tool\"/>",
                                "\t\t\t\t<xs:element ref=\"Version\"/>",
                            "\t\t\t</xs:sequence>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                    "\t<xs:element name=\"Info\">",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:annotation>",
                                "\t\t\t\t<xs:documentation>The general information about an IXVEVO driver pack</xs:documentation>",
                            "\t\t\t</xs:annotation>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"DriverPackTitle\"/>",
                                "\t\t\t\t<xs:element ref=\"CreatedTime\"/>",
                                "\t\t\t\t<xs:element ref=\"Author\"/>",
                                "\t\t\t\t<xs:element ref=\"GeneratedBy\"/>",
                            "\t\t\t</xs:sequence>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                    "\t<xs:element name=\"IncludedSoftPaq\">",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"SoftPaq\" minOccurs=\"0\" maxOccurs=\"unbounded\"/>",
                            "\t\t\t</xs:sequence>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                    "\t<xs:element name=\"HPDriverPack\">",
                        "\t\t<xs:annotation>",
                            "\t\t\t<xs:documentation>All the information about an IXVEVO driver pack</xs:documentation>",
                        "\t\t</xs:annotation>",
                        "\t\t<xs:complexType>",
                            "\t\t\t<xs:sequence>",
                                "\t\t\t\t<xs:element ref=\"Info\"/>",
                                "\t\t\t\t<xs:element ref=\"IncludedSoftPaq\"/>",
                            "\t\t\t</xs:sequence>",
                            "\t\t\t<xs:attribute name=\"schemaVersion\" use=\"required\">",
                                "\t\t\t\t<xs:simpleType>",
                                    "\t\t\t\t\t<xs:restriction base=\"xs:string\">",
                                        "\t\t\t\t\t\t<xs:pattern value=\"\\d{1,5}\\.\\d{1,5}\"/>",
                                    "\t\t\t\t\t</xs:restriction>",
                                "\t\t\t\t</xs:simpleType>",
                            "\t\t\t</xs:attribute>",
                        "\t\t</xs:complexType>",
                    "\t</xs:element>",
                "</xs:schema>"
            };


            ////////////////////////////////////////

            StreamWriter sw = null;

            // The schema text is fixed, and each array entry becomes one line, with tabs for
            // indentation. The doubled backslashes in the pattern string become single ones in the
            // file. Its sequences fix the element order that GenerateManifestXmlFile writes (Info,
            // then IncludedSoftPaq, with SoftPaqNumber, SoftPaqTitle, Version and IncludedDir
            // inside each SoftPaq), so a change to either writer has to be mirrored in the other.
            try
            {
                string strDriverPackDirectory = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strDriverPackDirectory))
                {
                    if (Directory.Exists(strDriverPackDirectory))
                    {
                        // Calculate filename
                        string strFilename = Path.Combine(strDriverPackDirectory, constManifestXsdFilename);

                        if (!string.IsNullOrEmpty(strFilename))
                        {
                            if (!File.Exists(strFilename))
                            {
                                try
                                {
                                    //  Create new text file
                                    sw = File.CreateText(strFilename);

                                    ////
                                    foreach (string str in strXsdFile)
                                        sw.WriteLine(str);

                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                    sw = null;
                                }
                                catch (System.Exception ex)
                                {
                                    m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                                }

                                if (sw != null)
                                {
                                    // Flush the write buffer
                                    sw.Flush();
                                    sw.Close();
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Manifest file [{0:s}] already exists", strFilename));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid Manifest XSD file calculated"));
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDriverPackDirectory));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid Manifest XSD file calculated"));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Returns iPad spaces; for example, PadLeft(4) gives four spaces. The manifest uses steps
        /// of two per nesting level. A negative count would make String.PadLeft throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string PadLeft(int iPad)
        {
            string strPad = "";
            return strPad.PadLeft(iPad);
        }

        #endregion

        #region Background Worker Members
        /// <summary>
        /// Call method on Analyze task
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_Analyze_DoWork(object sender, DoWorkEventArgs e)
        {
            string strMethodName = "backgroundWorker_Analyze_DoWork()";

            m_Log.LogRoutineIn(strMethodName);

            try
            {
                // Runs on a worker thread. The input folder and the build folder must both be
                // non-empty and exist. Each failed check puts a message in e.Result and sets
                // AnalyzeCancel, so the caller sees a failed check the same way as a user stop. On
                // success e.Result stays at its default of null.
                string strInputDirectory = m_strInputDirectory.Trim();
                string strOutputDirectory = m_strBuildDirectory.Trim();

                if (!string.IsNullOrEmpty(strInputDirectory))
                {
                    if (Directory.Exists(strInputDirectory))
                    {
                        if (!string.IsNullOrEmpty(strOutputDirectory))
                        {
                            if (Directory.Exists(strOutputDirectory))
                            {
                                string[] astrFiles;

                                m_Log.LogStatus(string.Format("Analyzing directory: [{0:s}]", strInputDirectory));

                                // Scan all CVA files
                                astrFiles = astrFiles = Directory.GetFiles(strInputDirectory, "*.cva", SearchOption.AllDirectories);

                                if (astrFiles.Length > 0)
                                {
                                    m_Log.LogStatus(string.Format("Number of CVA files found: [{0:d}]", astrFiles.Length));

                                    foreach (string strFilename in astrFiles)
                                    {
                                        // The flag is checked before each file, so a stop takes
                                        // effect after the file in progress. Files already sorted
                                        // stay in the candidate and rejected lists.
                                        if (!m_bAnalyzeCancel)
                                        {
                                            m_Log.LogStatus(string.Format("Analyzing [{0:s}]...", strFilename));

                                            //
                                            CvaFile cf = new CvaFile(m_Log, strFilename);

                                            //
                                            BuildRecord rec = new BuildRecord();
                                            // The record's text fields are copied from the CvaFile
                                            // keys. SoftPaqID comes from the file name, so
                                            // C:\in\pkg1\pkg1.cva gives "pkg1", the same value
                                            // GetSoftPaqID later uses as the package folder name.
                                            rec.Name = cf.Key_SoftwareTitle_US;
                                            m_Log.LogStatus(string.Format("  Name: [{0:s}]", rec.Name));
                                            rec.Version = cf.Key_General_Version;
                                            m_Log.LogStatus(string.Format("  Version: [{0:s}]", rec.Version));
                                            rec.Category = cf.Key_General_Category;
                                            m_Log.LogStatus(string.Format("  Category: [{0:s}]", rec.Category));
                                            rec.Type = cf.Key_General_Type;
                                            m_Log.LogStatus(string.Format("  Type: [{0:s}]", rec.Type));
                                            rec.SoftPaqID = Path.GetFileNameWithoutExtension(strFilename);
                                            m_Log.LogStatus(string.Format("  SoftPaqID: [{0:s}]", rec.SoftPaqID));
                                            rec.CvaFilename = strFilename;

                                            // Determine if SoftPaq is DPB compliant
                                            bool bSoftpaqDPBCompliant = IsSoftPaqDpbCompliantFromCvaOrDpbFile(cf);
                                            // Compliance means GetDpbPaths found at least one path
                                            // for the current OsBitness. The paths are read from
                                            // the .dpb file when one sits next to the .cva, and
                                            // otherwise from the .cva itself.
                                            rec.DpbCompliant = (bSoftpaqDPBCompliant) ? ("Yes") : ("No");
                                            m_Log.LogStatus(string.Format("  DPB Compliant: [{0:s}]", rec.DpbCompliant));

                                            // Ensure directory has at least one INF file
                                            string strCvaDirectory = Path.GetDirectoryName(strFilename);
                                            // The .inf search covers the .cva's folder and every
                                            // folder below it. A package that declares DPB paths
                                            // but has no .inf file anywhere there is still
                                            // rejected, while its DpbCompliant field stays "Yes".
                                            string[] astrInfFiles = Directory.GetFiles(strCvaDirectory, "*.inf", SearchOption.AllDirectories);
                                            
                                            if (bSoftpaqDPBCompliant && (astrInfFiles.Length > 0))
                                            {
                                                m_listCandidateSoftPaqs.Add(rec);
                                            }
                                            else
                                            {
                                                m_listRejectedSoftPaqs.Add(rec);
                                            }

                                            // Progress carries no percentage and no state, so a
                                            // handler can only count calls, one per analysed file.
                                            backgroundWorker_Analyze.ReportProgress(0);
                                        }
                                        else
                                        {
                                            m_Log.LogWarning(string.Format("User cancellation detected", strInputDirectory));
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    string strError = string.Format("No CVA files found in directory [{0:s}]", strInputDirectory);
                                    e.Result = strError;
                                    m_bAnalyzeCancel = true;
                                }
                            }
                            else
                            {
                                string strError = string.Format("Output directory [{0:s}] does not exists", strOutputDirectory);
                                e.Result = strError;
                                m_bAnalyzeCancel = true;
                            }
                        }
                        else
                        {
                            string strError = string.Format("Invalid output directory", strInputDirectory);
                            e.Result = strError;
                            m_bAnalyzeCancel = true;
                        }
                    }
                    else
                    {
                        string strError = string.Format("Input directory [{0:s}] does not exists", strInputDirectory);
                        e.Result = strError;
                        m_bAnalyzeCancel = true;
                    }
                }
                else
                {
                    string strError = string.Format("Invalid input directory", strInputDirectory);
                    e.Result = strError;
                    m_bAnalyzeCancel = true;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as an access error from the folder searches or from
                // ReportProgress, ends the scan. The exception message becomes the result and
                // AnalyzeCancel is set.
                e.Result = ex.Message; 
                m_bAnalyzeCancel = true;
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        /// Call method on Build driver pack task
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_Build_DoWork(object sender, DoWorkEventArgs e)
        {
            string strMethodName = "backgroundWorker_Build_DoWork()";

            m_Log.LogRoutineIn(strMethodName);

            // Default result
            e.Result = null;

            // Continue
            bool bContinue = false;

            try
            {
                // e.Result starts as null and stays null on a clean run. LogBuildError replaces it
                // with a generic message, and a user stop, a failed check or an exception replaces
                // that in turn. The input and build folders are only validated here; the sources
                // come from the .cva paths passed as the worker argument.
                string strInputDirectory = m_strInputDirectory.Trim();
                string strOutputDirectory = m_strBuildDirectory.Trim();
                string strLevel1 = m_strLevel1.Trim();
                string strLevel2 = m_strLevel2.Trim();

                if (!string.IsNullOrEmpty(strInputDirectory))
                {
                    if (Directory.Exists(strInputDirectory))
                    {
                        if (!string.IsNullOrEmpty(strOutputDirectory))
                        {
                            if (Directory.Exists(strOutputDirectory))
                            {
                                m_Log.LogStatus(string.Format("Building Driver Pack on directory: [{0:s}]", strOutputDirectory));

                                // An existing Level2 is deleted with all its contents before
                                // anything is copied, so each build starts from an empty pack
                                // folder and the writers' file-exists checks pass again.
                                // ClearDirectory's result is not checked: if the delete stops
                                // part-way, the build continues over whatever is left.
                                if (Directory.Exists(strLevel2))
                                {
                                    ClearDirectory(strLevel2);
                                    bContinue = true;
                                }
                                else
                                {
                                    bContinue = true;
                                }

                                // Level1 and then Level2 are created through
                                // Directory.CreateDirectory. That call also makes any missing
                                // parents and succeeds when the folder is already there.
                                if (bContinue)
                                {
                                    // Create Level1 directory
                                    if (MakeDirectory(strLevel1))
                                    {
                                        m_Log.LogStatus(string.Format("Level 1 directory [{0:s}] created successfully.", strLevel1));

                                        // Create Level2 directory
                                        if (MakeDirectory(strLevel2))
                                        {
                                            m_Log.LogStatus(string.Format("Level 2 directory [{0:s}] created successfully.", strLevel2));

                                            // The worker argument must be a string array of .cva
                                            // paths, normally chosen from the Analyze candidates.
                                            // A null argument or an argument of another type makes
                                            // this line or the next one throw, ending the run in
                                            // the catch with the exception message.
                                            string[] astrDpbCompliantSoftPaqs = (string[])e.Argument;

                                            if (astrDpbCompliantSoftPaqs.Length > 0)
                                            {
                                                m_Log.LogStatus(string.Format("Number of DPB-Compliant SoftPaqs to be processed: [{0:d}]", astrDpbCompliantSoftPaqs.Length));

                                                // Counts distinct .cva files reported so far.
                                                // LogBuildStatus and LogBuildError raise it only the
                                                // first time a file appears, so a package with three
                                                // folders still counts once.
                                                int iNumberSoftPaqsProcessed = 0;

                                                // Loop through the selected CVA files
                                                foreach (string strFilename in astrDpbCompliantSoftPaqs)
                                                {
                                                    // BuildCancel is read here before each .cva file and
                                                    // inside CopyDirectory between entries. A stop set
                                                    // during a copy ends that copy early, yet the copy
                                                    // can still be reported as a success; the next .cva
                                                    // file then sees the flag here.
                                                    if (!m_bBuildCancel)
                                                    {
                                                        CvaFile cf = new CvaFile(m_Log, strFilename);

                                                        m_Log.LogStatus(string.Format("Processing [{0:s}]...", strFilename));

                                                        // Step 1  Get source path of SoftPaq
                                                        string strSourceDirectory = Path.GetDirectoryName(strFilename);

                                                        // Step 2  Get all DPB directories for SoftPaq
                                                        string[] astrDpbDirectories = GetDpbPathsFromCvaOrDpbFile(cf);

                                                        // Each declared DPB path is handled on its own: find
                                                        // the source folder, build the target folder, copy
                                                        // it, then copy the .cva and .dpb files into the
                                                        // package folder. Unless an exception ends the run,
                                                        // every path ends in exactly one LogBuildStatus or
                                                        // LogBuildError call. A file that declares no paths
                                                        // gets one error record.
                                                        if ((astrDpbDirectories != null) && (astrDpbDirectories.Length > 0))
                                                        {
                                                            foreach (string strTmpDpbDirectory in astrDpbDirectories)
                                                            {
                                                                // Step 3  Calculate a vaild source directory Drive:\\<Input Directory>\\<SoftPaq>\\<DpbDirectrory>\\<Osbitness> and ensure directory exists
                                                                string strSourceRootDirectory;

                                                                // For example, with the .cva in C:\in\pkg1 and the
                                                                // DPB path drv\x64, the source is C:\in\pkg1\drv\x64
                                                                // if that exists, and otherwise one of the src
                                                                // variants tried by CalculateSourceDirectory.
                                                                if (CalculateSourceDirectory(strSourceDirectory, cf, strTmpDpbDirectory, out strSourceRootDirectory))
                                                                {
                                                                    m_Log.LogStatus(string.Format("Source Directory [{0:s}]...", strSourceRootDirectory));

                                                                    // Step 4  Ensure directory structure exists in target with a valid filename
                                                                    string strTargetRootDirectory;
                                                                    string strTargetDirectory;

                                                                    // Targets are built under Level2 as
                                                                    // category\vendor\package ID\DPB path, for example
                                                                    // Level2\network\examplec\pkg1\drv\x64.
                                                                    // strTargetRootDirectory is the package folder,
                                                                    // Level2\network\examplec\pkg1, where the .cva and
                                                                    // .dpb files go.
                                                                    if (CalculateTargetDirectory(strLevel2, cf, strTmpDpbDirectory, out strTargetRootDirectory, out strTargetDirectory))
                                                                    {
                                                                        m_Log.LogStatus(string.Format("Target Directory [{0:s}]...", strTargetDirectory));

                                                                        // Step 5  Copy source directory to target directory
                                                                        if (CopyDirectory(strSourceRootDirectory, strTargetDirectory))
                                                                        {
                                                                            // Step 6  Copy CVA file to target directory if necessary
                                                                            string strTargetFilename1;

                                                                            // The .cva and .dpb copies land in the package
                                                                            // folder and are skipped when already there, so a
                                                                            // package with several DPB paths copies them only
                                                                            // once. A missing .dpb file counts as success.
                                                                            if (CopyFileToDirectoryIfNecessary(strFilename, strTargetRootDirectory, out strTargetFilename1))
                                                                            {
                                                                                // Step 7 Copy DPB file to target directory if necessary
                                                                                string strTmpDpbFilename = Path.ChangeExtension(strFilename, ".dpb");
                                                                                string strTargetFilename2;

                                                                                if (CopyFileToDirectoryIfNecessary(strTmpDpbFilename, strTargetRootDirectory, out strTargetFilename2))
                                                                                {
                                                                                    // All have been copied successfully
                                                                                    LogBuildStatus(string.Format("Directory [{0:s}] copied successfully.", strTargetDirectory), strFilename, strTargetDirectory, ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length);
                                                                                }
                                                                                else
                                                                                {
                                                                                    LogBuildError(string.Format("DPB file [{0:s}] was not copied successfully.", strTmpDpbFilename), strFilename, strTargetDirectory, ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                LogBuildError(string.Format("CVA file [{0:s}] was not copied successfully.", strFilename), strFilename, strTargetDirectory, ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            LogBuildError(string.Format("Copying to directory [{0:s}] failed.", strTargetDirectory), strFilename, strTargetDirectory, ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        LogBuildError(string.Format("Building directory structure failed for directory [{0:s}]", strTargetDirectory), strFilename, strTargetDirectory, ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // strSourceRootDirectory holds the last path
                                                                    // CalculateSourceDirectory tried, so the message
                                                                    // shows where it looked. The record gets an empty
                                                                    // target folder.
                                                                    LogBuildError(string.Format("Could not find a valid DPB directory [{0:s}].", strSourceRootDirectory), strFilename, "", ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            LogBuildError(string.Format("Could not find a valid DPB directory for SoftPaq [{0:s}].", strFilename), strFilename, "", ref iNumberSoftPaqsProcessed, astrDpbCompliantSoftPaqs.Length, ref e);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A user stop sets e.Result to the cancellation
                                                        // text, replacing any earlier error message. The
                                                        // folders already copied stay in Level2.
                                                        string strMsg = string.Format("User cancellation detected.");
                                                        m_Log.LogWarning(strMsg);
                                                        e.Result = strMsg;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                string strError = string.Format("No DPB-Compliant SoftPaqs found in directory [{0:s}]", strInputDirectory);
                                                e.Result = strError;
                                                m_bBuildCancel = true;
                                            }
                                        }
                                        else
                                        {
                                            string strError = string.Format("Unable to create directory [{0:s}]", strLevel2);
                                            e.Result = strError;
                                            m_bBuildCancel = true;
                                        }
                                    }
                                    else
                                    {
                                        string strError = string.Format("Unable to create directory [{0:s}]", strLevel1);
                                        e.Result = strError;
                                        m_bBuildCancel = true;
                                    }
                                }
                                else
                                {
                                    string strMsg = string.Format("User cancellation detected.");
                                    m_Log.LogWarning(strMsg);
                                    e.Result = strMsg;
                                }
                            }
                            else
                            {
                                string strError = string.Format("Output directory [{0:s}] does not exists.", strOutputDirectory);
                                e.Result = strError;
                                m_bBuildCancel = true;
                            }
                        }
                        else
                        {
                            string strError = string.Format("Invalid output directory.");
                            e.Result = strError;
                            m_bBuildCancel = true;
                        }
                    }
                    else
                    {
                        string strError = string.Format("Input directory [{0:s}] does not exists.", strInputDirectory);
                        e.Result = strError;
                        m_bBuildCancel = true;
                    }
                }
                else
                {
                    string strError = string.Format("Invalid input directory.", strInputDirectory);
                    e.Result = strError;
                    m_bBuildCancel = true;
                }
            }
            catch (System.Exception ex)
            {
                e.Result = ex.Message;
                m_bBuildCancel = true;
            }

            m_Log.LogRoutineOut(strMethodName);
        }

        /// <summary>
        ///  Compress the directory structure in a zip file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorker_Compress_DoWork(object sender, DoWorkEventArgs e)
        {
            string strMethodName = "backgroundWorker_Compress_DoWork()";
            
            // Default result
            e.Result = null;

            // The argument must be a string array holding the zip path first and the folder to
            // compress second. The result is a three-element array of those two paths plus a
            // message that stays empty unless the user stopped the run. When an exception occurs,
            // e.Result stays null, which is how a caller can tell a failure.
            string[] astrFilenames = (string[])e.Argument;

            // ZIP path and file
            string strZipFilename = astrFilenames[0];

            // Directory path and file
            string strDirectory = astrFilenames[1];

            // Success or Failure 
            string[] strArrayCompressResults = { strZipFilename, strDirectory, "" };

            ZipOutputStream zipFile = null;

            m_Log.LogRoutineIn(strMethodName);

            try
            {
                m_Log.LogStatus(string.Format("Start adding files to zip [{0:s}]", strZipFilename));

                // Create output directory
                string strOutputDirectory = Path.GetDirectoryName(strZipFilename);
                // Creates the zip's folder and any missing parents. The result is not checked, so
                // a failure here shows up as the exception from File.Create.
                MakeDirectory(strOutputDirectory);

                // Create instance of output stream for zip file
                FileStream fileStream = File.Create(strZipFilename);
                zipFile = new ZipOutputStream(fileStream);

                // Set compression level
                zipFile.SetLevel(9);

                // Level 9, set just above, is SharpZipLib's strongest deflate setting, and a null
                // Password writes the entries without encryption.
                zipFile.Password = null;

                // The length of the folder path is cut off the front of each file path to get its
                // entry name. For folder C:\out\pack and file C:\out\pack\audio\a.inf the
                // remainder is \audio\a.inf, which ZipEntry.CleanName turns into audio/a.inf by
                // dropping the leading separator and using forward slashes.
                int basePathLength = strDirectory.Length;

                // Contains all the filenames to zip
                List<string> listFilenames = new List<string>();
                // The file list is taken once, before the loop, from every subfolder. Only files
                // are listed, so empty folders get no entry in the zip.
                listFilenames.AddRange(System.IO.Directory.GetFiles(strDirectory, "*", System.IO.SearchOption.AllDirectories));
                string[] astrFilenames2 = listFilenames.ToArray();

                int iNumberSoftPaqsProcessed = 0;

                foreach (string file in astrFilenames2)
                {
                    // Calculuate relative name/path for entry
                    FileInfo fi = new FileInfo(file);

                    string strRelativePath = file.Substring(basePathLength);
                    string strEntryName = ZipEntry.CleanName(strRelativePath);
                    m_Log.LogStatus(string.Format("Adding [{0:s}] to zipfile...", strEntryName));

                    ZipEntry ze = new ZipEntry(strEntryName);
                    ze.DateTime = fi.LastWriteTime;
                    // The entry's time and size come from the source file. The size is set before
                    // PutNextEntry, so it is known when the entry header is written.
                    ze.Size = fi.Length;

                    zipFile.PutNextEntry(ze);

                    // A 4096-byte buffer is allocated for each file, and StreamUtils.Copy moves
                    // the file through it into the current entry. The using block closes the
                    // source file before the entry is closed.
                    byte[] buffer = new byte[4096];

                    using (FileStream streamReader = File.OpenRead(file))
                    {
                        StreamUtils.Copy(streamReader, zipFile, buffer);
                    }

                    // Close entry in zip file
                    zipFile.CloseEntry();
                    buffer = null;

                    // The progress state is {files done, total files}, for example {3, 10} after
                    // the third of ten files. The percentage argument is the literal 0.
                    object[] oArray = { ++iNumberSoftPaqsProcessed, astrFilenames2.Length };

                    backgroundWorker_Compress.ReportProgress(0, oArray);

                    // The flag is checked after each file has been written, so a stop keeps every
                    // file written so far. The zip is still closed properly below, and the result
                    // message says it was cancelled.
                    if (m_bCompressCancel)
                        break;
                }

                // Complete stream
                zipFile.IsStreamOwner = true;
                // IsStreamOwner, set just above, makes Close also close the FileStream from
                // File.Create, which has no other reference that could close it.
                zipFile.Close();

                if (!m_bCompressCancel)
                {
                    e.Result = strArrayCompressResults;
                }
                else
                {
                    strArrayCompressResults[2] = "Compression cancelled by user";
                    e.Result = strArrayCompressResults;
                }
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            finally
            {
                // Closes the zip on the exception path and logs the end of the run whenever the
                // stream was created. On the normal path the stream was already closed above.
                if (zipFile != null)
                {
                    zipFile.Close();
                    m_Log.LogStatus(string.Format("End adding files to zip [{0:s}]", strZipFilename));
                }
            }

            m_Log.LogRoutineOut(strMethodName);
        }
        #endregion

        #region Core functions
        /// <summary>
        /// Determine if a SoftPaq is DPB compliant
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        public bool IsSoftPaqDpbCompliantFromCvaOrDpbFile(CvaFile cf)
        {
            string strMethodName = "IsSoftPaqDpbCompliantFromCvaOrDpbFile()";

            m_Log.LogRoutineIn(strMethodName);

            // True only when GetDpbPathsFromCvaOrDpbFile returns a non-empty array; a null result
            // or an exception counts as not compliant. Both the Analyze worker and the Build
            // worker reach the same path lookup.
            bool bDpbCompliant = false;

            try
            {
                //  Gets all available INF paths for all OS-Bitness  
                string[] astrDpbPaths = GetDpbPathsFromCvaOrDpbFile(cf);

                if ((astrDpbPaths != null) && (astrDpbPaths.Length > 0))
                {
                    m_Log.LogStatus(string.Format("SoftPaq [{0:s}] DPB-compliant", cf.Key_SoftwareTitle_US));
                    bDpbCompliant = true;
                }
                else
                {
                    m_Log.LogStatus(string.Format("SoftPaq [{0:s}] is NOT DPB-compliant", cf.Key_SoftwareTitle_US));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bDpbCompliant;
        }

        /// <summary>
        /// Gets all the DPB paths for all OS Bitness from a CVA file or a DPB file if it exists
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private string[] GetDpbPathsFromCvaOrDpbFile(CvaFile cf)
        {
            string strMethodName = "GetDpbPathsFromCvaOrDpbFile()";

            m_Log.LogRoutineIn(strMethodName);

            // The .cva file is read first, then a .dpb file of the same name (pkg1.cva and
            // pkg1.dpb) replaces that result whenever it exists, even when the .dpb lookup returns
            // nothing. The .cva paths are kept only when no .dpb file is present.
            string[] astrDpbPaths = null;
            
            try
            {
                //  Gets all available INF paths for all OS-Bitness from CVA file
                astrDpbPaths = GetDpbPaths(cf);

                if ((astrDpbPaths != null) && (astrDpbPaths.Length > 0))
                {
                    m_Log.LogStatus(string.Format("DPB Paths were found in CVA file [{0:s}]", cf.Filename));
                }

                // If DPB file exists, use it to get the INF paths
                string strDpbFile = Path.ChangeExtension(cf.Filename, ".dpb");

                if (!string.IsNullOrEmpty(strDpbFile))
                {
                    if (File.Exists(strDpbFile))
                    {
                        CvaFile cfDpb = new CvaFile(m_Log, strDpbFile);

                        //  Gets all available INF paths for all OS-Bitness
                        astrDpbPaths = GetDpbPaths(cfDpb);

                        if ((astrDpbPaths != null) && (astrDpbPaths.Length > 0))
                        {
                            m_Log.LogStatus(string.Format("DPB Paths were found in DPB file [{0:s}]", cfDpb.Filename));
                        }
                    }
                    else
                    {
                        m_Log.LogWarning(string.Format("DPB info file [{0:s}] does not exist", strDpbFile));
                    }
                }
                else
                {
                    m_Log.LogWarning(string.Format("Invalid DPB info file. This is an unexpected error."));
                }
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return astrDpbPaths;
        }

        /// <summary>
        /// Gets all the DPB paths for the selected OS Bitness
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        public string[] GetDpbPaths(CvaFile cf)
        {
            string strMethodName = "GetDpbPaths()";

            m_Log.LogRoutineIn(strMethodName);

            // Returns null when the file is not marked DPB-compliant through
            // Key_Private_DPBCompliant, or when an exception occurs. Otherwise it returns the
            // array from cf.GetDpbPaths for the key built from OsBitness.
            string[] astrDpbPaths = null;
            
            try
            {
                bool bCompliant = cf.Key_Private_DPBCompliant;

                if (bCompliant)
                {
                    m_Log.LogStatus(string.Format(""));

                    //  Gets all available INF paths for the selected OS-Bitness
                    astrDpbPaths = cf.GetDpbPaths(m_eOsBitness + "_INFPATH");

                    // Fall back to the WT32 INF paths
                    if ((astrDpbPaths.Length == 0) && m_eOsBitness.ToUpper().StartsWith("WT32"))
                    {
                        // The fall-backs matter when OsBitness has more text after WT32 or WT64.
                        // For example, "WT32_X" first looks up "WT32_X_INFPATH" and, finding
                        // nothing, then "WT32_INFPATH". The prefix test ignores case through
                        // ToUpper, and for a plain "WT32" the second lookup repeats the first key.
                        astrDpbPaths = cf.GetDpbPaths("WT32_INFPATH");
                    }

                    // Fall back to the WT64 INF paths
                    if ((astrDpbPaths.Length == 0) && m_eOsBitness.ToUpper().StartsWith("WT64"))
                    {
                        astrDpbPaths = cf.GetDpbPaths("WT64_INFPATH");
                    }

                    // Determine SoftPaq name
                    string strName = (!string.IsNullOrEmpty(cf.Key_SoftwareTitle_US) ? cf.Key_SoftwareTitle_US : cf.Filename);

                    // The name used in the log falls back to the file path when the title key is
                    // empty.
                    if (astrDpbPaths.Length > 0)
                    {
                        m_Log.LogStatus(string.Format("SoftPaq [{0:s}] paths for OS-Bitness [{1:s}] found", strName, m_eOsBitness.ToString()));
                    }
                    else
                    {
                        m_Log.LogWarning(string.Format("SoftPaq [{0:s}] has no OS-Bitness paths for [{1:s}]", strName, m_eOsBitness.ToString()));
                    }
                }
                else
                {
                    m_Log.LogWarning(string.Format("File [{0:s}] does not contain DPB information", cf.Filename));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
            
            return astrDpbPaths;
        }

        /// <summary>
        ///  Copy directory recursively
        /// </summary>
        /// <param name="strSourceDirectory"></param>
        /// <param name="strTargetDirectory"></param>
        /// <returns></returns>
        private bool CopyDirectory(string strSourceDirectory, string strTargetDirectory)
        {
            string strMethodName = "CopyDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            // Copies the source tree into the target depth-first. Each subfolder is copied by a
            // recursive call before the files of the current folder, and the first failure stops
            // the rest of that folder and returns false up the chain. Files pass through the
            // extension filter, and File.Copy is called without overwrite, so a file already in
            // the target makes the copy fail.
            bool bSuccess = true;

            try
            {
                if (strSourceDirectory.Length > 240)
                {
                    m_Log.LogWarning(string.Format("Length of directory [{0:s]}] is over 240 characters long.", strSourceDirectory));
                }
              
                if (strTargetDirectory.Length > 240)
                {
                    m_Log.LogWarning(string.Format("Length of directory [{0:s]}] is over 240 characters long.", strTargetDirectory));
                }

                // Directory.CreateDirectory also creates missing parents. Recursive calls
                // therefore build nested target folders one level at a time.
                if (!Directory.Exists(strTargetDirectory))
                {
                    // Create target directory
                    if (MakeDirectory(strTargetDirectory))
                    {
                        // Make sure it exists
                        if (Directory.Exists(strTargetDirectory))
                        {
                            m_Log.LogStatus(string.Format("Successfully created relative directory [{0:s}]", strTargetDirectory));
                        }
                        else
                        {
                            return bSuccess;
                        }
                    }
                }

                string[] astrDirectories = Directory.GetDirectories(strSourceDirectory, "*.*", SearchOption.TopDirectoryOnly);

                foreach (string str in astrDirectories)
                {
                    // A stop ends the loop but leaves bSuccess true, so a cancelled copy reports
                    // success to its caller.
                    if (m_bBuildCancel)
                        break;

                    string strNewSourceDirectory = str;                   
                    string strFilename = Path.GetFileName(str);
                    string strNewTargetDirectory = Path.Combine(strTargetDirectory, strFilename);

                    ///
                    try
                    {
                        if (CopyDirectory(strNewSourceDirectory, strNewTargetDirectory))
                        {
                            m_Log.LogStatus(string.Format("Source Directory [{0:s}] copied successfully to Target Directory [{1:s}]", strNewSourceDirectory, strNewTargetDirectory));
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Error copying Source Directory [{0:s}] to Target Directory [{1:s}]", strNewSourceDirectory, strNewTargetDirectory));
                            bSuccess = false;
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                        bSuccess = false;
                        break;
                    }
                }

                if (bSuccess)
                {
                    string[] astrFilenames = Directory.GetFiles(strSourceDirectory, "*.*", SearchOption.TopDirectoryOnly);

                    foreach (string strSourceFilename in astrFilenames)
                    {
                        if (m_bBuildCancel)
                            break;

                        // Files whose extension is filtered out are skipped with a warning and do
                        // not count as failures.
                        if (!FileExtensionsIsInList(strSourceFilename))
                        {
                            m_Log.LogWarning(string.Format("Source File [{0:s}] not copied because extension is not in list.", strSourceFilename));
                            continue;
                        }

                        string strFilename = Path.GetFileName(strSourceFilename);
                        string strTargetFilename = Path.Combine(strTargetDirectory, strFilename);

                        ///
                        try
                        {
                            File.Copy(strSourceFilename, strTargetFilename);
                            m_Log.LogStatus(string.Format("Source File [{0:s}] copied successfully to Target File [{1:s}].", strSourceFilename, strTargetFilename));
                        }
                        catch (System.Exception ex)
                        {
                            m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                            bSuccess = false;
                            break;
                        }
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Target Directory [{0:s}] already exists. This is an unexpected error.", strTargetDirectory));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
                bSuccess = false;
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
        }

        /// <summary>
        ///  Determine if filename's extension is in list
        /// </summary>
        /// <param name="strFilename"></param>
        /// <returns></returns>
        private bool FileExtensionsIsInList(string strFilename)
        {
            string strMethodName = "FileExtensionsIsInList()";

            m_Log.LogRoutineIn(strMethodName);

            bool bIsInList = false;

            try
            {
                // An empty list, or a first entry of "*", accepts every file. Otherwise the
                // extension, lowercased and without its period, must equal one entry compared in
                // lower case, so with Extensions {"inf", "SYS"} the file Driver.Sys is accepted. A
                // "*" counts only in the first slot, and entries are compared literally, so "??_"
                // is no wildcard. For a file without an extension, Substring(1) throws and the
                // catch returns false.
                if (m_arrayExtensions.Length > 0)
                {
                    if (m_arrayExtensions[0] != "*")
                    {
                        // Get extension and convert to lower case
                        string strExtension = Path.GetExtension(strFilename).ToLower();

                        // Strip off period from extension
                        strExtension = strExtension.Substring(1);

                        // Loop through all the extensions in list
                        foreach (string str in m_arrayExtensions)
                        {
                            // Convert to lower case
                            if (str.ToLower() == strExtension)
                            {
                                bIsInList = true;
                                break;
                            }
                        }
                    }
                    else
                        bIsInList = true;
                }
                else
                {
                    bIsInList = true;
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bIsInList;
        }

        /// <summary>
        /// Build directory (with support for long directory names)
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <returns></returns>
        private bool MakeDirectory(string strDirectory)
        {
            string strMethodName = "MakeDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            // Directory.CreateDirectory succeeds when the folder already exists and creates
            // missing parents, so repeated calls for one path all return true. A bad path, a path
            // that is too long or denied access gives an exception, which is logged and returns
            // false.
            try
            {
                // Create directory
                DirectoryInfo di = Directory.CreateDirectory(strDirectory);

                if (di.Exists)
                {
                    m_Log.LogStatus(string.Format("Directory [{0:s}] created successfully.", strDirectory));
                    bSuccess = true;
                }
                else
                {
                    m_Log.LogError(string.Format("Could not create directory [{0:s}]", strDirectory));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
        }

        /// <summary>
        /// Clears the contents of a directory
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <returns></returns>
        private bool ClearDirectory(string strDirectory)
        {
            #region Method implementation
            string strMethodName = "ClearDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            try
            {
                // Removes the folder itself, not just its contents: subfolders and files are
                // deleted first, then the now-empty folder. Success means the folder is gone
                // afterwards. The result of DeleteAllSubDirectoriesInThisDirectory is not checked;
                // if something inside was not deleted, the final Directory.Delete throws because
                // the folder is not empty, and the method returns false.
                if (Directory.Exists(strDirectory))
                {
                    DeleteAllSubDirectoriesInThisDirectory(strDirectory);
                    Directory.Delete(strDirectory);

                    if (!Directory.Exists(strDirectory))
                    {
                        bSuccess = true;
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDirectory));
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }


            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
            #endregion
        }

        /// <summary>
        /// Deletes all subdirectories in this directory
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <returns></returns>
        private bool DeleteAllSubDirectoriesInThisDirectory(string strDirectory)
        {
            #region Method implementation
            string strMethodName = "DeleteAllSubDirectoriesInThisDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            try
            {
                if (Directory.Exists(strDirectory))
                {
                    m_Log.LogStatus(string.Format("Deleting all subdirectories in [{0:s}]", strDirectory));

                    // Works depth-first: each subfolder is emptied by the recursive call before it
                    // is deleted, because Directory.Delete without the recursive flag only removes
                    // empty folders. Setting the attributes to Directory alone clears flags such
                    // as read-only that would block the delete. A failure inside a subfolder is
                    // logged there, then deleting that subfolder throws, which also ends this
                    // level's loop.
                    string[] cDirectoryNames = Directory.GetDirectories(strDirectory);

                    // Loop through all sub-directories
                    foreach (string cDirectoryName in cDirectoryNames)
                    {
                        // Call function recursively
                        DeleteAllSubDirectoriesInThisDirectory(cDirectoryName);

                        File.SetAttributes(cDirectoryName, FileAttributes.Directory);
                        Directory.Delete(cDirectoryName);
                        m_Log.LogStatus(string.Format("Directory [{0:s}] deleted successfully", cDirectoryName));
                    }

                    // Delete files
                    if (DeleteAllFilesInThisDirectory(strDirectory))
                    {
                        // Success depends only on deleting this folder's files. The subfolder
                        // calls' results are not combined into it.
                        bSuccess = true;
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strDirectory));
                }
            }
            catch (FileNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }


            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
            #endregion
        }

        /// <summary>
        /// Deletes all files in this directory
        /// </summary>
        /// <param name="strDirectory"></param>
        /// <returns></returns>
        private bool DeleteAllFilesInThisDirectory(string strDirectory)
        {
            #region Method implementation
            string strMethodName = "DeleteAllFilesInThisDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            try
            {
                if (Directory.Exists(strDirectory))
                {
                    m_Log.LogStatus(string.Format("Deleting all files in [{0:s}]", strDirectory));

                    // Files are set to Normal first because File.Delete refuses read-only files.
                    // Only this folder's files are listed; subfolders are handled by the caller.
                    // The first failure stops the loop and returns false.
                    string[] cFilenames = Directory.GetFiles(strDirectory, "*.*");

                    // Loop through all files
                    foreach (string cFilename in cFilenames)
                    {
                        File.SetAttributes(cFilename, FileAttributes.Normal);
                        File.Delete(cFilename);
                        m_Log.LogStatus(string.Format("File [{0:s}] deleted successfully", cFilename));
                    }

                    bSuccess = true;
                }
            }
            catch (FileNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
            #endregion
        }

       /// <summary>
       /// Replaces a string with another using the given comparison
       /// </summary>
       /// <param name="str"></param>
       /// <param name="oldValue"></param>
       /// <param name="newValue"></param>
       /// <param name="comparison"></param>
       /// <returns></returns>
        public static string ReplaceString(string str, string oldValue, string newValue, StringComparison comparison)
        {
            // Replaces every non-overlapping occurrence using the given comparison, scanning left
            // to right and resuming after each match. For example, replacing \src with "" in
            // C:\in\SRC\drv under InvariantCultureIgnoreCase gives C:\in\drv. Because the scan
            // resumes after a match, "aaa" with old value "aa" is replaced once.
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Calculate source target directory
        /// </summary>
        /// <param name="strSourceDirectory"></param>
        /// <param name="cf"></param>
        /// <param name="strDpbDirectory"></param>
        /// <param name="strNewSourceDirectory"></param>
        /// <returns></returns>
        private bool CalculateSourceDirectory(string strSourceDirectory, CvaFile cf, string strDpbDirectory, out string strNewSourceDirectory)
        {
            string strMethodName = "CalculateSourceDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            strNewSourceDirectory = "";

            try
            {
                ////
                //  we need to massage the DPB directory into the source directory
                //  DPB directory now = <DRIVE LETTER>\<HPSOFTPAQNUMBER>\<DIRECTORIES>\<OSBIT>\
                //  change to \DRIVE LETTER\HPSOFTPAQNUMBER\src\<DIRECTORIES>\<OSBIT>\
                if (Directory.Exists(strSourceDirectory))
                {
                    m_Log.LogStatus(string.Format("Starting SoftPaq Root Directory [{0:s}]...", strSourceDirectory));

                    ////
                    if (!string.IsNullOrEmpty(strDpbDirectory))
                    {
                        m_Log.LogStatus(string.Format("DPB Directory found: [{0:s}]", strDpbDirectory));

                        // Try without 'src' path and then try with just 'src' path
                        string[] astrTrySourcePaths = { "", "src" };

                        // Two bases are tried in turn: the .cva folder itself, then its src
                        // subfolder, each combined with the DPB path. When a combination is
                        // missing, every \src is removed from it and that path is tried too. With
                        // the .cva in C:\in\pkg1 and the DPB path src\drv, the tries are
                        // C:\in\pkg1\src\drv, C:\in\pkg1\drv, C:\in\pkg1\src\src\drv and then
                        // C:\in\pkg1\drv again.
                        foreach(string strTrySourcePath in astrTrySourcePaths)
                        {
                            // Path.Combine with an empty second part returns the first part
                            // unchanged. A DPB path that starts with a backslash or a drive is
                            // rooted, so Combine returns that path alone and the .cva folder is
                            // dropped.
                            string strTmpSourceDirectory = Path.Combine(strSourceDirectory, strTrySourcePath);

                            strTmpSourceDirectory = Path.Combine(strTmpSourceDirectory, strDpbDirectory);

                            if (!string.IsNullOrEmpty(strTmpSourceDirectory))
                            {
                                if (Directory.Exists(strTmpSourceDirectory))
                                {
                                    m_Log.LogStatus(string.Format("Calculated source directory [{0:s}] found.", strTmpSourceDirectory));

                                    strNewSourceDirectory = strTmpSourceDirectory;
                                    bSuccess = true;
                                    break;
                                }
                                else
                                {
                                    // Try another method for directory
                                    strTmpSourceDirectory = ReplaceString(strTmpSourceDirectory, "\\src", "", StringComparison.InvariantCultureIgnoreCase);

                                    // The removal matches \src anywhere in the path, including the
                                    // part that comes from the input folder and names that only
                                    // begin with src. For example, \Src2 becomes \2 in the path
                                    // tried.
                                    if (Directory.Exists(strTmpSourceDirectory))
                                    {
                                        m_Log.LogStatus(string.Format("Calculated source directory [{0:s}] found.", strTmpSourceDirectory));

                                        strNewSourceDirectory = strTmpSourceDirectory;
                                        bSuccess = true;
                                        break;
                                    }
                                    else
                                    {
                                        m_Log.LogError(string.Format("Calculated source directory [{0:s}] does not exist.", strTmpSourceDirectory));
                                        // On failure the output keeps the last path tried, which
                                        // the Build worker puts into its error message.
                                        strNewSourceDirectory = strTmpSourceDirectory;
                                    }
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Invalid calculated DPB directory. This is an unexpected error."));
                            }
                        }
                    }
                    else
                    {
                        m_Log.LogError(string.Format("No DPB directory found. This is an unexpected error."));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strSourceDirectory));
                }
            }
            catch (FileNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
        }

        /// <summary>
        ///  Calculate directory that we will write on (target/output directory)
        /// Output -> Category Directory -> Vendor Directory -> SoftPaqID -> DPB Directory Structure
        /// </summary>
        /// <param name="strTargetDirectory"></param>
        /// <param name="cf"></param>
        /// <param name="strDpbDirectory"></param>
        /// <param name="strTargetRootDirectory"></param>
        /// <param name="strNewTargetDirectory"></param>
        /// <returns></returns>
        private bool CalculateTargetDirectory(string strTargetDirectory, CvaFile cf, string strDpbDirectory, out string strTargetRootDirectory, out string strNewTargetDirectory)
        {
            string strMethodName = "CalculateTargetDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            strTargetRootDirectory = "";
            strNewTargetDirectory = "";

            ////

            try
            {
                // Builds Level2\category\vendor\package ID\DPB path one level at a time, creating
                // each folder as it goes. With the category text "Network Driver", the vendor
                // "Examplecorp", the file pkg1.cva and the DPB path drv\x64, the result is
                // Level2\network\examplec\pkg1\drv\x64. The root output is
                // Level2\network\examplec\pkg1.
                if (Directory.Exists(strTargetDirectory))
                {
                    // Category Directory
                    string strCategoryDirectory = GetCategoryDirectory(cf);
                    if (!string.IsNullOrEmpty(strCategoryDirectory))
                    {
                        // Ensure no invalid characters are within category filename
                        strCategoryDirectory = ReplaceInvalidCharacters(strCategoryDirectory);

                        // Validate / OutPut / Category
                        string strNewDirectory = Path.Combine(strTargetDirectory, strCategoryDirectory);

                        #region Category Directory

                        // Validate / Output / Category
                        if (MakeDirectory(strNewDirectory))
                        {
                            m_Log.LogStatus(string.Format("Directory [{0:s} created successfully", strNewDirectory));

                            // Vendor Directory
                            string strVendorDirectory = GetVendorName(cf);
                            // GetVendorName never returns an empty string, falling back to
                            // "Other", so the vendor level is always present. The MakeDirectory
                            // result is not checked here, because creating the next level also
                            // creates this folder.
                            if (!string.IsNullOrEmpty(strVendorDirectory))
                            {
                                // Prune to 8 characters
                                if (strVendorDirectory.Length > constMaxVendorNameDirectory)
                                    strVendorDirectory = strVendorDirectory.Substring(0, constMaxVendorNameDirectory);

                                // Ensure no invalid characters are within vendor filename
                                strVendorDirectory = ReplaceInvalidCharacters(strVendorDirectory);

                                // Truncation happens before the character replacement, and every
                                // replacement is one character for one except the carriage return,
                                // which is dropped. The name therefore stays at most eight
                                // characters long.
                                strVendorDirectory = strVendorDirectory.ToLower();

                                // Validate / Output / Category / Vendor
                                strNewDirectory = Path.Combine(strNewDirectory, strVendorDirectory);
                                MakeDirectory(strNewDirectory);
                            }

                            #region Vendor Directory
                            // SoftPaqID Directory
                            string strSoftPaqIDDirectory = GetSoftPaqID(cf);
                            // GetSoftPaqID returns the .cva file name without its extension, so
                            // the package folder is named after the file.
                            if (!string.IsNullOrEmpty(strSoftPaqIDDirectory))
                            {
                                // Validate / Output / Category / Vendor / SoftPaq
                                strNewDirectory = Path.Combine(strNewDirectory, strSoftPaqIDDirectory);

                                // Create directory if needed
                                if (MakeDirectory(strNewDirectory))
                                {
                                    // Store strNewDirectory
                                    strTargetRootDirectory = strNewDirectory;

                                    #region Begin building directory structure
                                    // No DPB directory found, stop process
                                    if (!string.IsNullOrEmpty(strDpbDirectory))
                                    {
                                        m_Log.LogStatus(string.Format("DPB Directory found: [{0:s}]", strDpbDirectory));
                                        
                                        // DPB directories to be made
                                        string[] astrDirectoriesToBeMade =strDpbDirectory.Split('\\');

                                        // The DPB path is split on backslashes, and each part is
                                        // appended and created in turn. Empty parts from a
                                        // leading, trailing or doubled backslash leave the path
                                        // unchanged, since Path.Combine ignores an empty second
                                        // part. A failed creation stops the loop, and the
                                        // existence test below then decides the result from the
                                        // deepest path reached.
                                        foreach (string strDirectoryToBeMade in astrDirectoriesToBeMade)
                                        {
                                            ////

                                            // Validate / Output / Category / HPSoftPaqIDDirectory / SoftPaqWithInf
                                            strNewDirectory = Path.Combine(strNewDirectory, strDirectoryToBeMade);

                                            if (!string.IsNullOrEmpty(strNewDirectory))
                                            {
                                                // Create directory if needed
                                                if (!MakeDirectory(strNewDirectory))
                                                {
                                                    // Exit, this shouldn't happen
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                m_Log.LogError(string.Format("Invalid directory found. This is an unexpected error."));

                                                // Exit, this shouldn't happen
                                                break;
                                            }
                                         
                                        }

                                        if (Directory.Exists(strNewDirectory))
                                        {
                                            m_Log.LogStatus(string.Format("Calculated target directory [{0:s}] created.", strNewDirectory));
                                            strNewTargetDirectory = strNewDirectory;
                                            bSuccess = true;                                        
                                        }
                                        else
                                        {
                                            m_Log.LogError(string.Format("Directory [{0:s}] could not be created. This is an unexpected error.", strNewDirectory));
                                        }
                                    }
                                    else
                                    {
                                        m_Log.LogError(string.Format("No DPB directory found. This is an unexpected error."));
                                    }

                                    #endregion Begin building directory structure
                                }
                                else
                                {
                                    m_Log.LogError(string.Format("Could not create directory [{0:s}]", strNewDirectory));
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Invalid SoftPaq ID directory calculated"));
                            }
                            #endregion Vendor Directory
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Could not create directory [{0:s}]", strNewDirectory));
                        }
                        #endregion Category Directory
                    }
                    else
                    {
                        m_Log.LogError(string.Format("Invalid category directory calculated"));
                    }
                }
                else
                {
                    m_Log.LogError(string.Format("Directory [{0:s}] does not exist", strTargetDirectory));
                }
            }
            catch (FileNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (DirectoryNotFoundException ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
        }

        /// <summary>
        /// Copy File to directory if necessary
        /// </summary>
        /// <param name="strSourceFilename"></param>
        /// <param name="strTargetDirectory"></param>
        /// <param name="strTargetFilename"></param>
        /// <returns></returns>
        private bool CopyFileToDirectoryIfNecessary(string strSourceFilename, string strTargetDirectory, out string strTargetFilename)
        {
            string strMethodName = "CopyFileToDirectoryIfNecessary()";

            m_Log.LogRoutineIn(strMethodName);

            bool bSuccess = false;

            strTargetFilename = "";

            // Copies a file into a folder under its own name unless a file of that name is already
            // there, which counts as success without comparing contents. A missing source also
            // counts as success, which lets the Build worker ask for a .dpb file that may not
            // exist. Only an empty source name, a copy that leaves no target file or an exception
            // gives false.
            try
            {
                if(!string.IsNullOrEmpty(strSourceFilename))
                {
                    if(File.Exists(strSourceFilename))
                    {
                        // Get filename
                        string strFilename = Path.GetFileName(strSourceFilename);

                        if(!string.IsNullOrEmpty(strFilename))
                        {
                            // Target filename
                            strTargetFilename = Path.Combine(strTargetDirectory, strFilename);

                            if(!string.IsNullOrEmpty(strTargetFilename))
                            {
                                // Target file doesn't exist, copy it
                                if(!File.Exists(strTargetFilename))
                                {
                                    // File operation
                                    File.Copy(strSourceFilename, strTargetFilename);

                                    if(File.Exists(strTargetFilename))
                                    {
                                        m_Log.LogStatus(string.Format("File [{0:s}] copied successfully to [{1:s}]", strSourceFilename, strTargetFilename));
                                        bSuccess = true;
                                    }
                                    else
                                    {
                                        m_Log.LogError(string.Format("Error copying file [{0:s}] to [{1:s}]", strSourceFilename, strTargetFilename));
                                    }
                                }
                                else
                                {
                                    m_Log.LogWarning(string.Format("Target file [{0:s}] already exists", strTargetFilename));
                                    bSuccess = true;
                                }
                            }
                            else
                            {
                                m_Log.LogError(string.Format("Invalid target filename calculated"));
                            }
                        }
                        else
                        {
                            m_Log.LogError(string.Format("Invalid filename calculated from source filename [{0:s}]", strSourceFilename));
                        }
                    }
                    else
                    {
                        // Missing source file is not treated as a failure
                        m_Log.LogWarning(string.Format("Source filename [{0:s}] does not exist", strSourceFilename));
                        bSuccess = true;
                    }    
                }
                else
                {
                    m_Log.LogError(string.Format("Invalid source filename "));
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return bSuccess;
        }

        /// <summary>
        /// Get Vendor name 
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private string GetVendorName(CvaFile cf)
        {
            string strMethodName = "GetVendorName()";

            m_Log.LogRoutineIn(strMethodName);

            string strVendorName = "Other";

            try
            {
                // The .cva value takes priority, and the .dpb file of the same name is read only
                // when that value is empty. Without any value the vendor is "Other". An exception
                // while reading the .dpb file is logged and also leaves "Other".
                string strFilter = cf.Key_General_VendorName;

                // if its not there, try to Get it from the DPB file
                if (string.IsNullOrEmpty(strFilter))
                {
                    string strDpbFile = Path.ChangeExtension(cf.Filename, ".dpb");
                    CvaFile cfDpb = new CvaFile(m_Log, strDpbFile);
                    
                    strFilter = cfDpb.Key_General_VendorName;
                }

                if (!string.IsNullOrEmpty(strFilter))
                {
                    strVendorName = strFilter;
                }
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return strVendorName;
        }

        /// <summary>
        /// Get Category Directory
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private string GetCategoryDirectory(CvaFile cf)
        {
            string strMethodName = "GetCategoryDirectory()";

            m_Log.LogRoutineIn(strMethodName);

            string strCategory = "";

            try
            {
                // Once the category text has been read, strCategory is "other" before the loop, so
                // a null text, whose ToLower throws inside the loop, still yields "other" through
                // the catch. Matching is by substring, so "Driver-Keyboard, Mouse" gives
                // "keyboard".
                string strFilter = cf.Key_General_Category;
                strCategory = "other";

                foreach (string str in m_arrayCategories)
                {
                    // Subset IndexOf
                    if (strFilter.ToLower().Contains(str.ToLower()))
                    {
                        strCategory = str.ToLower();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return strCategory;
        }

        /// <summary>
        /// Get SoftPaq ID 
        /// </summary>
        /// <param name="cf"></param>
        /// <returns></returns>
        private string GetSoftPaqID(CvaFile cf)
        {
            string strMethodName = "GetSoftPaqID()";

            m_Log.LogRoutineIn(strMethodName);

            string strSoftPaqID = "";

            try
            {
                // Uses the file name only, so C:\in\pkg1\pkg1.cva gives "pkg1", the same value the
                // Analyze worker stores as SoftPaqID.
                string strFilename = cf.Filename;
                
                // Get softpaq id from filename
                strSoftPaqID = Path.GetFileNameWithoutExtension(strFilename);
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return strSoftPaqID;
        }

        /// <summary>
        /// Log a build status
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="strCvaFilename"></param>
        /// <param name="strTargetDirectory"></param>
        /// <param name="iNumberSoftPaqsProcessed"></param>
        /// <param name="iMax"></param>
        private void LogBuildStatus(string strMessage, string strCvaFilename, string strTargetDirectory, ref int iNumberSoftPaqsProcessed, int iMax)
        {
            // See if entry already exists
            DriverPackRecord rec = m_listDirectoriesInDriverPack.Find(d => d.CvaFilename == strCvaFilename);

            // The processed count rises only when this .cva path is in neither list yet. The
            // lookup runs before the new record is added, so the first folder of a file counts it
            // and later folders do not. For a file with folders d1 and d2, the first call moves
            // the count from 0 to 1 and the second keeps it at 1, while the record total becomes
            // 2.
            if (rec == null)
            {
                rec = m_listDirectoriesNotInDriverPack.Find(d => d.CvaFilename == strCvaFilename);

                if (rec == null)
                {
                    // Avoid duplicates
                    iNumberSoftPaqsProcessed++;
                }
            }

            DriverPackRecord driverpack = new DriverPackRecord();
            driverpack.CvaFilename = strCvaFilename;
            driverpack.DpbDirectory = strTargetDirectory;
            driverpack.Message = strMessage;

            m_listDirectoriesInDriverPack.Add(driverpack);

            // The progress state is {files counted, files in the build, folder records in both
            // lists}, for example {1, 5, 2}. A ProgressChanged handler receives it as UserState,
            // with the percentage fixed at 0.
            object[] oArray = { iNumberSoftPaqsProcessed, iMax, (m_listDirectoriesInDriverPack.Count + m_listDirectoriesNotInDriverPack.Count) };

            backgroundWorker_Build.ReportProgress(0, oArray);
        }

        /// <summary>
        /// Log a build error
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="strCvaFilename"></param>
        /// <param name="strTargetDirectory"></param>
        /// <param name="iNumberSoftPaqsProcessed"></param>
        /// <param name="iMax"></param>
        /// <param name="e"></param>
        private void LogBuildError(string strMessage, string strCvaFilename, string strTargetDirectory, ref int iNumberSoftPaqsProcessed, int iMax, ref DoWorkEventArgs e)
        {
            m_Log.LogError(strMessage);
            
            // See if entry already exists
            DriverPackRecord rec = m_listDirectoriesInDriverPack.Find(d => d.CvaFilename == strCvaFilename);

            if (rec == null)
            {
                rec = m_listDirectoriesNotInDriverPack.Find(d => d.CvaFilename == strCvaFilename);

                if (rec == null)
                {
                    // Avoid duplicates
                    iNumberSoftPaqsProcessed++;
                }
            }

            DriverPackRecord driverpack = new DriverPackRecord();
            driverpack.CvaFilename = strCvaFilename;
            driverpack.DpbDirectory = strTargetDirectory;
            driverpack.Message = strMessage;

            m_listDirectoriesNotInDriverPack.Add(driverpack);

            object[] oArray = { iNumberSoftPaqsProcessed, iMax, (m_listDirectoriesInDriverPack.Count + m_listDirectoriesNotInDriverPack.Count) };

            backgroundWorker_Build.ReportProgress(0, oArray);

            // Any error marks the whole run. e.Result gets this generic text, which stays unless a
            // later user stop or exception replaces it, so a build that finishes with errors
            // reports this single line. The details are in the not-in-pack list and the log.
            e.Result = string.Format("At least one SoftPaq or DPB directory was not processed");
        }

        /// <summary>
        /// Replace invalid characters in filename or directory
        /// </summary>
        /// <param name="strFilename"></param>
        public static string ReplaceInvalidCharacters(string strFilename)
        {
            string strFilteredString = strFilename;

            try
            {
                // The two arrays pair up by index: / \ " * < > ? : | become underscores, a newline
                // becomes a space and a carriage return is dropped. The newline is handled before
                // the carriage return, so "a:b\r\n" turns into "a_b ". A null input makes Replace
                // throw, and the empty catch then returns null.
                string[] strArray1 = { "/", "\\", "\"", "*", "<", ">", "?", ":", "|", "\n", "\r" };
                string[] strArray2 = { "_", "_", "_", "_", "_", "_", "_", "_", "_", " ", "" };

                ////
                for (int i = 0; i < strArray1.Length; i++)
                {
                    strFilteredString = strFilteredString.Replace(strArray1[i], strArray2[i]);
                }
            }
            catch (System.Exception)
            {
            }

            return strFilteredString;
        }

        /// <summary>
        ///  Goes thru list of directories and calculates unique SoftPaqs
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private int SoftPaqCount(List<DriverPackRecord> list)
        {
            string strMethodName = "SoftPaqCount()";

            int iCount = 0;

            m_Log.LogRoutineIn(strMethodName);

            try
            {
                string strSoftPaqID = "";

                // Counts runs of records rather than distinct files: the count rises whenever a
                // record's .cva path differs from the previous non-empty one. The Build worker
                // appends all records of one .cva file before moving to the next, so each run is
                // one file. For paths A, A, B the count is 2, but A, B, A would give 3. Records
                // with an empty path are skipped and do not break a run.
                foreach (DriverPackRecord rec in list)
                {
                    ////
                    if (!string.IsNullOrEmpty(rec.CvaFilename))
                    {
                        if (rec.CvaFilename != strSoftPaqID)
                        {
                            iCount++;
                            strSoftPaqID = rec.CvaFilename;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);

            return iCount;
        }

        /// <summary>
        /// Convert to CSV field
        /// </summary>
        /// <param name="strField"></param>
        /// <returns></returns>
        private string ConvertToCSVField(string strField)
        {
            string strConvertedField = strField ?? "";

            // Only fields containing a comma are quoted, and embedded quotes are not doubled. A
            // null field, a key missing from the CVA file, is written empty.
            if (strConvertedField.IndexOf(",") >= 0)
            {
                // Enclose field in quotes
                strConvertedField = string.Format("\"{0:s}\"", strConvertedField);
            }

            // For example, Foo, Inc is returned as "Foo, Inc" with the quotes added, while Foo Inc
            // is returned as it is.
            return strConvertedField;
        }

        /// <summary>
        /// Create log files to report analyzation process
        /// </summary>
        public void LogAnalyzeSummary()
        {
            string strMethodName = "LogAnalyzeSummary()";

            string strPreamble = "";

            m_Log.LogRoutineIn(strMethodName);

            // Writes two blocks to the log, candidates and then rejected packages. Each block is a
            // START line carrying the header and one comma-separated row per record, followed by
            // an END line. The header is the build column names joined with ", ", with the
            // trailing separator cut off, so it begins "Name, Version, Category".
            try
            {
                // Log Candidates in INFO
                string strColumnNames = "";

                /// Create column names
                foreach (string str in m_arrayBuildColumnNames)
                {
                    strColumnNames += string.Format("{0:s}, ", str);
                }

                // Strip off last ", "
                strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 2);

                foreach (BuildRecord rec in m_listCandidateSoftPaqs)
                {
                    strPreamble += string.Format("{0:s}, {1:s}, {2:s}, {3:s}, {4:s}, {5:s}, {6:s}\n", rec.Name, rec.Version, rec.Category, rec.Type, rec.SoftPaqID, rec.CvaFilename, rec.DpbCompliant);
                }

                m_Log.LogStatus(string.Format("** START ** Candidate SoftPaqs for Driver Pack\n{0:s}\n{1:s}", strColumnNames, strPreamble));
                m_Log.LogStatus(string.Format("**  END  ** Candidate SoftPaqs for Driver Pack"));

                strPreamble = "";

                foreach (BuildRecord rec in m_listRejectedSoftPaqs)
                {
                    strPreamble += string.Format("{0:s}, {1:s}, {2:s}, {3:s}, {4:s}, {5:s}, {6:s}\n", rec.Name, rec.Version, rec.Category, rec.Type, rec.SoftPaqID, rec.CvaFilename, rec.DpbCompliant);
                }

                m_Log.LogStatus(string.Format("** START ** Rejected SoftPaqs\n{0:s}\n{1:s}", strColumnNames, strPreamble));
                m_Log.LogStatus(string.Format("**  END  ** Rejected SoftPaqs"));
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
         }

        /// <summary>
        /// Create log files to report build process
        /// </summary>
        public void LogBuildSummary()
        {
            string strMethodName = "LogBuildSummary()";

            string strPreamble = "";

            m_Log.LogRoutineIn(strMethodName);

            // Uses the same layout as the analyze summary, for the successful and failed summary
            // lists. Both blocks share one header made from the nine summary column names, and the
            // rows come from lists filled only through the list properties.
            try
            {
                // Log Successful SoftPaqs, Directories in Data
                string strColumnNames = "";

                /// Create column names
                foreach (string str in m_arraySummaryColumnNames)
                {
                    strColumnNames += string.Format("{0:s}, ", str);
                }

                foreach (SummaryRecord rec in m_listSuccessfulDirectories)
                {
                    strPreamble += string.Format("{0:s}, {1:s}, {2:s}, {3:s}, {4:s}, {5:s}, {6:s}\n", rec.Status, rec.Name, rec.Version, rec.Category, rec.Type, rec.SoftPaqID, rec.CvaFilename);
                }

                // Strip off last ", "
                strColumnNames = strColumnNames.Substring(0, strColumnNames.Length - 2);

                m_Log.LogStatus(string.Format("** START ** Successful SoftPaqs in Driver Pack\n{0:s}\n{1:s}", strColumnNames, strPreamble));
                m_Log.LogStatus(string.Format("**  END  ** Successful SoftPaqs in Driver Pack"));

                strPreamble = "";

                foreach (SummaryRecord rec in m_listFailedDirectories)
                {
                    strPreamble += string.Format("{0:s}, {1:s}, {2:s}, {3:s}, {4:s}, {5:s}, {6:s}\n", rec.Status, rec.Name, rec.Version, rec.Category, rec.Type, rec.SoftPaqID, rec.CvaFilename);
                }

                m_Log.LogStatus(string.Format("** START ** Failed SoftPaqs in Driver Pack\n{0:s}\n{1:s}", strColumnNames, strPreamble));
                m_Log.LogStatus(string.Format("**  END  ** Failed SoftPaqs in Driver Pack"));
            }
            catch (Exception ex)
            {
                m_Log.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_Log.LogRoutineOut(strMethodName);
        }
        #endregion
    }
}
