using System.ComponentModel;
using IXVEVO.Libraries.DriverPackBuilder;
using IXVEVO.Libraries.TextLog;

namespace DriverPackBuilder.Tests
{
    /// <summary>
    /// A temporary input and build folder with the engine joined to them as a front end joins it.
    /// </summary>
    internal sealed class TestPack : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "dpb-" + Guid.NewGuid().ToString("N"));
        public readonly string Input;
        public readonly string Build;
        public readonly LogClass Log;
        public readonly DpbClass Dpb;

        public TestPack(string strOsKey = "W764")
        {
            Input = Directory.CreateDirectory(Path.Combine(Root, "in")).FullName;
            Build = Directory.CreateDirectory(Path.Combine(Root, "build")).FullName;
            Log = new LogClass(Path.Combine(Build, "DriverPackBuilder.log"));
            Dpb = new DpbClass(Log)
            {
                InputDirectory = Input,
                BuildDirectory = Build,
                OutputDirectory = Build,
                Level1 = Path.Combine(Build, strOsKey),
                Level2 = Path.Combine(Build, strOsKey, "Test Pack"),
                OsBitness = strOsKey,
                OsBitnessText = strOsKey,
                Name = "Test Pack",
                Author = "Tester",
            };
            Dpb.backgroundWorker_Analyze.WorkerReportsProgress = true;
            Dpb.backgroundWorker_Build.WorkerReportsProgress = true;
            Dpb.backgroundWorker_Compress.WorkerReportsProgress = true;
        }

        /// <summary>
        /// CVA text; each INF path is written as a W764_INFPATH line unless it holds its own key.
        /// </summary>
        public static string Cva(string strVendor = "Contoso Audio", string strCategory = "Driver - Audio", string strCompliant = "YES", params string[] astrInfPaths)
        {
            string strText = "[Software Title]\nUS=Contoso Driver\n[General]\nVersion=1.0\nType=Driver\n";
            if (strCategory != null) strText += "Category=" + strCategory + "\n";
            if (strVendor != null) strText += "VendorName=" + strVendor + "\n";
            strText += "[Private]\nDPBCompliant=" + strCompliant + "\n";
            foreach (string strPath in astrInfPaths)
                strText += (strPath.Contains('=') ? strPath : "W764_INFPATH=" + strPath) + "\n";
            return strText;
        }

        /// <summary>
        /// Writes Input/ID/ID.cva and the given files (relative paths with "/"); returns the CVA path.
        /// </summary>
        public string SoftPaq(string strID, string strCva, params string[] astrFiles)
        {
            string strDirectory = Directory.CreateDirectory(Path.Combine(Input, strID)).FullName;
            foreach (string strFile in astrFiles)
            {
                string strPath = Path.Combine(strDirectory, strFile);
                Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                File.WriteAllText(strPath, "data of " + strFile);
            }
            string strCvaPath = Path.Combine(strDirectory, strID + ".cva");
            File.WriteAllText(strCvaPath, strCva);
            return strCvaPath;
        }

        /// <summary>
        /// Runs a worker and waits for its RunWorkerCompleted; returns its result.
        /// </summary>
        public static object Run(BackgroundWorker worker, object oArgument = null)
        {
            var tcs = new TaskCompletionSource<object>();
            RunWorkerCompletedEventHandler handler = (s, e) => tcs.SetResult(e.Error ?? e.Result);
            worker.RunWorkerCompleted += handler;
            worker.RunWorkerAsync(oArgument);
            Assert.True(tcs.Task.Wait(TimeSpan.FromSeconds(30)));
            worker.RunWorkerCompleted -= handler;
            return tcs.Task.Result;
        }

        public object Analyze() => Run(Dpb.backgroundWorker_Analyze);

        public object BuildPack() => Run(Dpb.backgroundWorker_Build, Dpb.ListCandidateSoftPaqs.Select(r => r.CvaFilename).ToArray());

        /// <summary>
        /// A pack with candidate sp100 (two INF paths) and rejected sp200, analyzed and built, with
        /// the summary lists filled from the build's records as the example fills them.
        /// </summary>
        public static TestPack Built()
        {
            var pack = new TestPack();
            pack.SoftPaq("sp100", Cva(astrInfPaths: new[] { @"src\x64", @"src\x86" }), "src/x64/a.inf", "src/x86/b.inf");
            pack.SoftPaq("sp200", Cva(strCompliant: "NO"), "setup.exe");
            pack.Analyze();
            pack.BuildPack();
            foreach (var rec in pack.Dpb.ListDirectoriesInDriverPack)
            {
                pack.Dpb.ListSuccessfulDirectories.Add(new DpbClass.SummaryRecord { Status = "Success", SoftPaqID = "sp100", Name = "Contoso Driver", Version = "1.0", CvaFilename = rec.CvaFilename, DpbDirectory = rec.DpbDirectory, Message = rec.Message });
            }
            return pack;
        }

        public string InLevel2(string strRelative) => Path.Combine(Dpb.Level2, strRelative.Replace('/', Path.DirectorySeparatorChar));

        public void Dispose()
        {
            Log.LogClose();
            Directory.Delete(Root, true);
        }
    }
}
