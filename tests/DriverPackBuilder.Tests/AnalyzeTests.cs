/*
 * Checks that analysis sorts packages into the candidate and rejected lists, and that a bad setup
 * returns a message as the worker result and sets AnalyzeCancel.
 */
namespace DriverPackBuilder.Tests
{
    public class AnalyzeTests
    {
        [Fact]
        public void Analyze_SortsCompliantSoftPaqIntoCandidatesAndOtherIntoRejected()
        {
            using var pack = new TestPack();
            // The INF path is written with backslashes, as in a .cva file, and resolves to the
            // folder holding audio.inf.
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\Drivers\x64"), "src/Drivers/x64/audio.inf");
            pack.SoftPaq("sp200", TestPack.Cva(strCompliant: "NO"), "setup.exe");

            // A null result means the analyze worker returned no error message.
            Assert.Null(pack.Analyze());

            Assert.Equal(new[] { "sp100" }, pack.Dpb.ListCandidateSoftPaqs.Select(r => r.SoftPaqID));
            // Compliance is recorded as the string "Yes", not as a bool.
            Assert.Equal("Yes", pack.Dpb.ListCandidateSoftPaqs[0].DpbCompliant);
            Assert.Equal(new[] { "sp200" }, pack.Dpb.ListRejectedSoftPaqs.Select(r => r.SoftPaqID));
        }

        [Fact]
        public void Analyze_RejectsCompliantSoftPaqWithoutInfFile()
        {
            using var pack = new TestPack();
            // The package is marked compliant, but its INF path holds only a .sys file, so it is
            // expected among the rejected.
            pack.SoftPaq("sp300", TestPack.Cva(astrInfPaths: @"src\x64"), "src/x64/driver.sys");

            pack.Analyze();

            Assert.Empty(pack.Dpb.ListCandidateSoftPaqs);
            Assert.Equal("sp300", Assert.Single(pack.Dpb.ListRejectedSoftPaqs).SoftPaqID);
        }

        /// <summary>
        /// The cases cover an empty input path, a missing input folder, a missing build folder
        /// (reported as the output directory), and an existing input folder with no .cva files.
        /// </summary>
        [Theory]
        [InlineData("", "build", "Invalid input directory")]
        [InlineData("missing", "build", "Input directory [")]
        [InlineData("in", "missing", "Output directory [")]
        [InlineData("in", "build", "No CVA files found in directory [")]
        public void Analyze_ReportsSetupErrorAsResultAndCancel(string strInput, string strBuild, string strMessage)
        {
            using var pack = new TestPack();
            // The empty case is kept as "", since Path.Combine(Root, "") would give the existing
            // Root.
            pack.Dpb.InputDirectory = (strInput == "") ? "" : Path.Combine(pack.Root, strInput);
            pack.Dpb.BuildDirectory = Path.Combine(pack.Root, strBuild);

            Assert.StartsWith(strMessage, (string)pack.Analyze());
            Assert.True(pack.Dpb.AnalyzeCancel);
        }
    }
}
