/*
 * Checks that a cancel flag set before a worker starts stops its work at once.
 */
namespace DriverPackBuilder.Tests
{
    public class CancelTests
    {
        [Fact]
        public void AnalyzeCancel_StopsBeforeFirstSoftPaq()
        {
            using var pack = new TestPack();
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\x64"), "src/x64/a.inf");
            // With the flag set in advance, no package reaches either list.
            pack.Dpb.AnalyzeCancel = true;

            pack.Analyze();

            Assert.Empty(pack.Dpb.ListCandidateSoftPaqs);
            Assert.Empty(pack.Dpb.ListRejectedSoftPaqs);
        }

        [Fact]
        public void BuildCancel_StopsBeforeCopying()
        {
            using var pack = new TestPack();
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\x64"), "src/x64/a.inf");
            pack.Analyze();
            // Setting BuildCancel before the build makes it return the cancel message and create
            // no category folder.
            pack.Dpb.BuildCancel = true;

            Assert.Equal("User cancellation detected.", pack.BuildPack());
            Assert.False(Directory.Exists(pack.InLevel2("audio")));
        }
    }
}
