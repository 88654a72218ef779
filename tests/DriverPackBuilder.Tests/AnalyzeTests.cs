namespace DriverPackBuilder.Tests
{
    public class AnalyzeTests
    {
        [Fact]
        public void Analyze_SortsCompliantSoftPaqIntoCandidatesAndOtherIntoRejected()
        {
            using var pack = new TestPack();
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\Drivers\x64"), "src/Drivers/x64/audio.inf");
            pack.SoftPaq("sp200", TestPack.Cva(strCompliant: "NO"), "setup.exe");

            Assert.Null(pack.Analyze());

            Assert.Equal(new[] { "sp100" }, pack.Dpb.ListCandidateSoftPaqs.Select(r => r.SoftPaqID));
            Assert.Equal("Yes", pack.Dpb.ListCandidateSoftPaqs[0].DpbCompliant);
            Assert.Equal(new[] { "sp200" }, pack.Dpb.ListRejectedSoftPaqs.Select(r => r.SoftPaqID));
        }
    }
}
