/*
 * Checks how the INF paths are chosen for the pack's OS key, including the fallback to a generic
 * key and a .dpb file beside the .cva file.
 */
using IXVEVO.Libraries.Cva;

namespace DriverPackBuilder.Tests
{
    public class ComplianceTests
    {
        [Fact]
        public void Compliance_GivesEveryInfPathOfTheChosenKey()
        {
            using var pack = new TestPack();
            // The third path carries its own key, W732_INFPATH, so a pack for the default key W764
            // must leave it out.
            var cf = new CvaFile(pack.Log, pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: new[] { @"src\x64", @"src\tools", "W732_INFPATH=src\\x86" })));

            Assert.True(pack.Dpb.IsSoftPaqDpbCompliantFromCvaOrDpbFile(cf));
            // Paths come back in file order with the platform's separator.
            Assert.Equal(new[] { Path.Combine("src", "x64"), Path.Combine("src", "tools") }, pack.Dpb.GetDpbPaths(cf));
        }

        [Theory]
        [InlineData("WT32_1703", "WT32_INFPATH")]
        [InlineData("WT64_1703", "WT64_INFPATH")]
        public void GetDpbPaths_FallsBackToGenericWindowsTenKey(string strOsKey, string strGenericKey)
        {
            // The pack's key here is a versioned one such as WT64_1703, while the .cva file only
            // has the generic key.
            using var pack = new TestPack(strOsKey);
            var cf = new CvaFile(pack.Log, pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: strGenericKey + "=src\\win10")));

            Assert.Equal(new[] { Path.Combine("src", "win10") }, pack.Dpb.GetDpbPaths(cf));
        }

        [Fact]
        public void DpbFile_ReplacesCvaPathsAndGivesMissingVendor()
        {
            using var pack = new TestPack();
            // The .cva file has no vendor and points at src\old; the .dpb file written next to it
            // supplies both.
            string strCva = pack.SoftPaq("sp100", TestPack.Cva(strVendor: null, astrInfPaths: @"src\old"), "src/old/a.inf", "src/new/b.inf");
            File.WriteAllText(Path.ChangeExtension(strCva, ".dpb"), "[General]\nVendorName=Fabrikam\n[Private]\nDPBCompliant=YES\nW764_INFPATH=src\\new\n");

            pack.Analyze();
            Assert.Null(pack.BuildPack());

            // The .dpb path replaces the .cva path, so only src/new is copied, and the .dpb file
            // itself is copied too.
            Assert.True(File.Exists(pack.InLevel2("audio/fabrikam/sp100/src/new/b.inf")));
            Assert.True(File.Exists(pack.InLevel2("audio/fabrikam/sp100/sp100.dpb")));
            Assert.False(Directory.Exists(pack.InLevel2("audio/fabrikam/sp100/src/old")));
        }
    }
}
