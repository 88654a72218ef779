/*
 * Checks the compress worker's zip contents and result array, and the name given by
 * GetNewZipFilename.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace DriverPackBuilder.Tests
{
    public class CompressTests
    {
        /// <summary>
        /// Builds Root/pack with a.txt and sub/b.inf and zips it to Build/out/pack.zip; the test
        /// does not create the out folder itself.
        /// </summary>
        private static string[] Compress(TestPack pack)
        {
            string strFolder = Directory.CreateDirectory(Path.Combine(pack.Root, "pack", "sub")).Parent.FullName;
            File.WriteAllText(Path.Combine(strFolder, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(strFolder, "sub", "b.inf"), "beta");
            return (string[])TestPack.Run(pack.Dpb.backgroundWorker_Compress, new[] { Path.Combine(pack.Build, "out", "pack.zip"), strFolder });
        }

        [Fact]
        public void Compress_ZipsFilesUnderPathsRelativeToFolder()
        {
            using var pack = new TestPack();

            string[] astrResults = Compress(pack);

            // Index 2 of the result holds the message, empty on success, and index 0 holds the zip
            // path.
            Assert.Equal("", astrResults[2]);
            using var zip = ZipFile.OpenRead(astrResults[0]);
            // Entries are relative to the packed folder and use "/", and they are sorted so their
            // order in the zip does not matter.
            Assert.Equal(new[] { "a.txt", "sub/b.inf" }, zip.Entries.Select(z => z.FullName).OrderBy(n => n));
            using var reader = new StreamReader(zip.GetEntry("sub/b.inf").Open());
            Assert.Equal("beta", reader.ReadToEnd());
        }

        [Fact]
        public void Compress_ReportsCancel()
        {
            using var pack = new TestPack();
            pack.Dpb.CompressCancel = true;

            Assert.Equal("Compression cancelled by user", Compress(pack)[2]);
        }

        [Fact]
        public void GetNewZipFilename_JoinsCleanNameOsKeyAndTime()
        {
            using var pack = new TestPack();
            pack.Dpb.Name = " My Pack: a/b ";

            // " My Pack: a/b " is trimmed, and each space, ':' and '/' becomes '_', giving
            // "My_Pack__a_b"; then come the OS key and a yyyy-MM-dd_HH-mm-ss time.
            Assert.Matches(new Regex(@"^My_Pack__a_b_W764_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.zip$"), pack.Dpb.GetNewZipFilename());
        }
    }
}
