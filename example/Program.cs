/*
 * Runs the engine end to end from the command line, taking an input folder, a build folder, an OS
 * key and an optional pack name. It points a DpbClass and its log at these folders, then runs the
 * analyze, build and compress background workers one after another, blocking on each through
 * RunWorker. Between workers it prints the analyze lists and turns the build's directory records
 * into the summary lists that the log summary and the reports read. It then writes the reports and
 * a copy of the log into the pack folder. The exit code is 2 for too few arguments, 1 when
 * analysis finds no candidates, and 0 otherwise.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXVEVO.Libraries.DriverPackBuilder;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Examples.DriverPackBuilder
{
    /// <summary>
    /// Drives the whole flow of the engine as a front end does: analyze, build, reports, compress.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Three arguments are required; a fourth, the pack name, falls back to "Driver Pack".
            if (args.Length < 3)
            {
                Console.WriteLine("usage: dotnet run --project example -- <input folder> <build folder> <OS key> [<pack name>]");
                return 2;
            }

            string strBuildDirectory = Path.GetFullPath(args[1]);
            string strOsKey = args[2];
            string strPackName = (args.Length > 3) ? args[3] : "Driver Pack";

            // 1. Log and engine
            Directory.CreateDirectory(strBuildDirectory);
            // The log file lives inside the build folder, so that folder is created first or
            // File.CreateText would fail.
            LogClass log = new LogClass(Path.Combine(strBuildDirectory, "DriverPackBuilder.log"));
            DpbClass dpb = new DpbClass(log);
            dpb.InputDirectory = Path.GetFullPath(args[0]);
            dpb.BuildDirectory = strBuildDirectory;
            dpb.OutputDirectory = strBuildDirectory;
            // Level1 is the build folder plus the OS key, and Level2, the pack folder, sits under
            // it; for example build "out", key "W764" and no name give out/W764/Driver Pack.
            dpb.Level1 = Path.Combine(strBuildDirectory, strOsKey);
            dpb.Level2 = Path.Combine(dpb.Level1, strPackName);
            dpb.OsBitness = strOsKey;
            dpb.OsBitnessText = strOsKey;
            dpb.Name = strPackName;
            dpb.Author = Environment.UserName;
            // BackgroundWorker throws on ReportProgress unless WorkerReportsProgress is true, so
            // it is set on all three workers before they run.
            dpb.backgroundWorker_Analyze.WorkerReportsProgress = true;
            dpb.backgroundWorker_Build.WorkerReportsProgress = true;
            dpb.backgroundWorker_Compress.WorkerReportsProgress = true;

            // 2. Analyze
            PrintResult("Analyze", RunWorker(dpb.backgroundWorker_Analyze, null));
            PrintBuildRecords("Candidates", dpb.ListCandidateSoftPaqs);
            PrintBuildRecords("Rejected", dpb.ListRejectedSoftPaqs);
            dpb.LogAnalyzeSummary();

            // With no candidates there is nothing to build, so the log is closed and the run ends
            // with exit code 1.
            if (dpb.ListCandidateSoftPaqs.Count == 0)
            {
                log.LogClose();
                return 1;
            }

            // 3. Build
            string[] astrCvaFilenames = dpb.ListCandidateSoftPaqs.ConvertAll(rec => rec.CvaFilename).ToArray();
            PrintResult("Build", RunWorker(dpb.backgroundWorker_Build, astrCvaFilenames));

            // 4. Summary lists, filled by the caller
            AddSummaryRecords(dpb, dpb.ListDirectoriesInDriverPack, "Success", dpb.ListSuccessfulDirectories);
            AddSummaryRecords(dpb, dpb.ListDirectoriesNotInDriverPack, "Failed", dpb.ListFailedDirectories);
            // The summary lists must be filled before LogBuildSummary and the reports, which read
            // them.
            dpb.LogBuildSummary();
            Console.WriteLine("SoftPaqs in driver pack: {0}, not in driver pack: {1}", dpb.SoftPaqsInDriverPack, dpb.SoftPaqsNotInDriverPack);

            // 5. Reports and the log copy
            dpb.GenerateReadMeFile();
            dpb.GenerateCommaSeparatedValuesFile();
            dpb.GenerateManifestXmlFile();
            dpb.GenerateManifestXsdFile();
            // SaveLogFile runs after the summaries are logged, so the copy in the pack folder
            // holds them.
            dpb.SaveLogFile();
            Console.WriteLine("Driver pack folder: {0}", dpb.Level2);

            // 6. Compress
            string[] astrCompress = { Path.Combine(dpb.OutputDirectory, dpb.GetNewZipFilename()), dpb.Level2 };
            // The compress worker takes the zip path and the folder to pack. Its result array
            // holds a message at index 2, empty on success. If the worker throws, RunWorker
            // returns a string, which "as string[]" turns into null.
            string[] astrResults = RunWorker(dpb.backgroundWorker_Compress, astrCompress) as string[];
            Console.WriteLine("Zip file: {0}", astrCompress[0]);
            if ((astrResults != null) && !string.IsNullOrEmpty(astrResults[2]))
            {
                Console.WriteLine("Compress: {0}", astrResults[2]);
            }

            return 0;
        }

        /// <summary>
        /// Runs a worker and waits for its RunWorkerCompleted; returns its result, or its error
        /// message
        /// </summary>
        private static object RunWorker(BackgroundWorker worker, object oArgument)
        {
            object oResult = null;
            ManualResetEventSlim evtDone = new ManualResetEventSlim(false);
            // With no synchronization context, BackgroundWorker raises RunWorkerCompleted on a
            // thread-pool thread, so the Wait below does not block it. An exception from the work
            // comes back as its message instead of the result.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                oResult = (e.Error != null) ? e.Error.Message : e.Result;
                evtDone.Set();
            };
            worker.RunWorkerAsync(oArgument);
            evtDone.Wait();
            return oResult;
        }

        private static void PrintResult(string strStep, object oResult)
        {
            if (oResult != null)
            {
                Console.WriteLine("{0}: {1}", strStep, oResult);
            }
        }

        /// <summary>
        /// Prints the SoftPaqs of an analyze list
        /// </summary>
        private static void PrintBuildRecords(string strTitle, List<DpbClass.BuildRecord> listRecords)
        {
            Console.WriteLine("{0}: {1}", strTitle, listRecords.Count);

            foreach (DpbClass.BuildRecord rec in listRecords)
            {
                Console.WriteLine("  {0}  {1}  DPB-compliant: {2}", rec.SoftPaqID, rec.Name, rec.DpbCompliant);
            }
        }

        /// <summary>
        /// Prints the build's directory records and turns them into summary records
        /// </summary>
        private static void AddSummaryRecords(DpbClass dpb, List<DpbClass.DriverPackRecord> listRecords, string strStatus, List<DpbClass.SummaryRecord> listSummary)
        {
            // Any status other than "Success" prints the "not in driver pack" heading.
            Console.WriteLine("Directories {0}: {1}", (strStatus == "Success") ? "in driver pack" : "not in driver pack", listRecords.Count);

            foreach (DpbClass.DriverPackRecord rec in listRecords)
            {
                Console.WriteLine("  {0}  {1}", rec.DpbDirectory, rec.Message);

                // The package ID is the .cva file name without extension, so ".../sp100/sp100.cva"
                // gives "sp100".
                string strSoftPaqID = Path.GetFileNameWithoutExtension(rec.CvaFilename);
                // When no candidate matches, an empty BuildRecord stands in, so the name, version,
                // category and type fields take its defaults.
                DpbClass.BuildRecord candidate = dpb.ListCandidateSoftPaqs.Find(c => c.SoftPaqID == strSoftPaqID) ?? new DpbClass.BuildRecord();

                DpbClass.SummaryRecord summary = new DpbClass.SummaryRecord();
                summary.Status = strStatus;
                summary.SoftPaqID = strSoftPaqID;
                summary.Name = candidate.Name;
                summary.Version = candidate.Version;
                summary.Category = candidate.Category;
                summary.Type = candidate.Type;
                summary.CvaFilename = rec.CvaFilename;
                summary.DpbDirectory = rec.DpbDirectory;
                summary.Message = rec.Message;
                listSummary.Add(summary);
            }
        }
    }
}
