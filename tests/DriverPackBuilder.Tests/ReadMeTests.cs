/*
 * Checks the readme text and that every report neither writes without Level2 nor replaces an
 * existing file.
 */
using IXVEVO.Libraries.DriverPackBuilder;

namespace DriverPackBuilder.Tests
{
    public class ReadMeTests
    {
        [Fact]
        public void ReadMe_ListsPackCandidatesRejectedAndSummary()
        {
            using var pack = TestPack.Built();

            pack.Dpb.GenerateReadMeFile();

            string strText = File.ReadAllText(pack.Dpb.ReadMeFilename);
            Assert.Contains("Driver Pack Name: [Test Pack]", strText);
            Assert.Contains("[sp100] [Contoso Driver] [1.0] [Driver - Audio]", strText);
            // A rejected package's line ends with its reason, here one beginning "No INF Path".
            Assert.Contains("[sp200] [Contoso Driver] [1.0] [Driver - Audio] [No INF Path", strText);
            // Success lines come from the summary list filled by TestPack.Built.
            Assert.Contains("[Success] - [sp100] - [Contoso Driver] - [" + pack.InLevel2("audio/contoso /sp100/src/x86") + "]", strText);
        }

        /// <summary>
        /// Pairs each report's file name with the call that generates it.
        /// </summary>
        public static TheoryData<string, Action<DpbClass>> Reports => new()
        {
            { "readme.txt", d => d.GenerateReadMeFile() },
            { "Driver_Pack_Contents.csv", d => d.GenerateCommaSeparatedValuesFile() },
            { "HPDriverPackManifest.xml", d => d.GenerateManifestXmlFile() },
            { "HPDriverPackManifest.xsd", d => d.GenerateManifestXsdFile() },
        };

        [Theory]
        [MemberData(nameof(Reports))]
        public void Report_LeavesExistingFileAndNeedsLevel2(string strFilename, Action<DpbClass> generate)
        {
            using var pack = new TestPack();
            // Without a Level2 folder the call must not create it.
            generate(pack.Dpb);
            Assert.False(Directory.Exists(pack.Dpb.Level2));

            Directory.CreateDirectory(pack.Dpb.Level2);
            File.WriteAllText(pack.InLevel2(strFilename), "kept");
            // With the file already there, a second call leaves its text as "kept".
            generate(pack.Dpb);

            Assert.Equal("kept", File.ReadAllText(pack.InLevel2(strFilename)));
        }
    }
}
