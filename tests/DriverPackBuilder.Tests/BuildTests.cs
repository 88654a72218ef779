/*
 * Checks what the build worker copies into Level2, where it copies it, what it records and how it
 * reports paths it cannot process.
 */
namespace DriverPackBuilder.Tests
{
    public class BuildTests
    {
        [Fact]
        public void Build_CopiesDriverFolderIntoCategoryVendorIdTree()
        {
            using var pack = new TestPack();
            // skip.inf lies outside the declared INF path, so it must not be copied.
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\Drivers\x64"), "src/Drivers/x64/audio.inf", "src/Drivers/x64/audio.sys", "src/Other/skip.inf");
            pack.Analyze();

            Assert.Null(pack.BuildPack());

            // The destination is Level2/category/vendor/ID followed by the path inside the
            // package, and the .cva file lands in the ID folder.
            Assert.True(File.Exists(pack.InLevel2("audio/contoso /sp100/src/Drivers/x64/audio.inf")));
            Assert.True(File.Exists(pack.InLevel2("audio/contoso /sp100/src/Drivers/x64/audio.sys")));
            Assert.True(File.Exists(pack.InLevel2("audio/contoso /sp100/sp100.cva")));
            Assert.False(Directory.Exists(pack.InLevel2("audio/contoso /sp100/src/Other")));
            // The in-pack record holds the destination folder, not the source.
            Assert.Equal(pack.InLevel2("audio/contoso /sp100/src/Drivers/x64"), Assert.Single(pack.Dpb.ListDirectoriesInDriverPack).DpbDirectory);
            Assert.Equal(1, pack.Dpb.SoftPaqsInDriverPack);
        }

        [Fact]
        public void Build_NamesFoldersFindsSrcFiltersExtensionsAndRecordsMissingPaths()
        {
            using var pack = new TestPack();
            // The INF path lacks the leading "src", yet the folder under src is still found and
            // copied without that prefix.
            pack.SoftPaq("sp1", TestPack.Cva("Fabrikam Networks", "Driver-Network", "YES", @"Drivers\x64"), "src/Drivers/x64/net.inf", "src/Drivers/x64/net.sys");
            // A missing vendor and the category "Software" both lead to "other" folders.
            pack.SoftPaq("sp2", TestPack.Cva(null, "Software", "YES", @"src\x64"), "src/x64/a.inf");
            pack.SoftPaq("sp3", TestPack.Cva(astrInfPaths: @"src\Missing"), "src/Other/c.inf");
            // Extensions limits copying to .inf files, so net.sys stays out.
            pack.Dpb.Extensions = new[] { "inf" };
            pack.Analyze();

            // The missing path of sp3 makes the whole build return this message, while sp1 and sp2
            // are still copied.
            Assert.Equal("At least one SoftPaq or DPB directory was not processed", pack.BuildPack());

            Assert.True(File.Exists(pack.InLevel2("network/fabrikam/sp1/Drivers/x64/net.inf")));
            Assert.False(File.Exists(pack.InLevel2("network/fabrikam/sp1/Drivers/x64/net.sys")));
            Assert.True(File.Exists(pack.InLevel2("other/other/sp2/src/x64/a.inf")));
            Assert.EndsWith("sp3.cva", Assert.Single(pack.Dpb.ListDirectoriesNotInDriverPack).CvaFilename);
            Assert.Equal(2, pack.Dpb.SoftPaqsInDriverPack);
            Assert.Equal(1, pack.Dpb.SoftPaqsNotInDriverPack);
        }

        [Fact]
        public void Build_ClearsLevel2BeforeRebuild()
        {
            using var pack = new TestPack();
            pack.SoftPaq("sp100", TestPack.Cva(astrInfPaths: @"src\x64"), "src/x64/a.inf");
            pack.Analyze();
            pack.BuildPack();
            // A file left in Level2 before a rebuild must be gone afterwards.
            File.WriteAllText(pack.InLevel2("stale.txt"), "old");

            Assert.Null(pack.BuildPack());

            Assert.False(File.Exists(pack.InLevel2("stale.txt")));
            Assert.True(File.Exists(pack.InLevel2("audio/contoso /sp100/src/x64/a.inf")));
        }
    }
}
