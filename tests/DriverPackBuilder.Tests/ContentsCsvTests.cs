/*
 * Checks the contents CSV for the built test pack: name quoting, candidate, rejected and success
 * rows, and a null type.
 */
namespace DriverPackBuilder.Tests
{
    public class ContentsCsvTests
    {
        [Fact]
        public void ContentsCsv_ListsPackCandidatesRejectedAndSummaryQuotingCommas()
        {
            using var pack = TestPack.Built();
            pack.Dpb.Name = "Pack, Audio";
            // A null Type must not stop its row from being written.
            pack.Dpb.ListRejectedSoftPaqs[0].Type = null; // as Analyze reads a CVA file without a Type line

            pack.Dpb.GenerateCommaSeparatedValuesFile();

            string strText = File.ReadAllText(pack.InLevel2("Driver_Pack_Contents.csv"));
            // A name holding a comma is written in double quotes.
            Assert.Contains("Driver Pack Name:,\"Pack, Audio\"", strText);
            // Each row starts with two empty fields, and the version is written with a leading
            // apostrophe.
            Assert.Contains(",,Candidate,sp100,Contoso Driver,'1.0,Driver - Audio", strText);
            Assert.Contains(",,Rejected,sp200,Contoso Driver,'1.0,Driver - Audio", strText);
            Assert.Contains(",,Success,sp100,Contoso Driver,'1.0," + pack.InLevel2("audio/contoso /sp100/src/x64"), strText);
        }
    }
}
