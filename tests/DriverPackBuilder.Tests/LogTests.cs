/*
 * Checks that the engine writes its analyze and build summaries to the log and copies the log into
 * Level2.
 */
namespace DriverPackBuilder.Tests
{
    public class LogTests
    {
        [Fact]
        public void Log_WritesSummariesAndIsCopiedIntoLevel2()
        {
            using var pack = TestPack.Built();
            // Analysis logs the input folder it scans.
            Assert.Contains("Analyzing directory: [" + pack.Input + "]", File.ReadAllText(pack.Log.LogFilename));

            pack.Dpb.LogAnalyzeSummary();
            pack.Dpb.LogBuildSummary();
            // SaveLogFile writes a copy of the log file into Level2, which is read below.
            pack.Dpb.SaveLogFile();
            pack.Log.LogStatus("after the copy");

            string strCopy = File.ReadAllText(pack.InLevel2("DriverPackBuilder.log"));
            Assert.Contains("** START ** Candidate SoftPaqs for Driver Pack", strCopy);
            Assert.Contains("** START ** Rejected SoftPaqs", strCopy);
            Assert.Contains("** START ** Successful SoftPaqs in Driver Pack", strCopy);
            Assert.Contains("Success, Contoso Driver, 1.0", strCopy);
            Assert.DoesNotContain("after the copy", File.ReadAllText(pack.Log.LogFilename));
        }
    }
}
