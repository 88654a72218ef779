/*
 * Checks how CvaFile parses text and how it behaves when its file is missing.
 */
using IXVEVO.Libraries.Cva;

namespace DriverPackBuilder.Tests
{
    public class CvaFileTests
    {
        [Fact]
        public void CvaFile_MatchesNamesIgnoringCaseAndConvertsSeparators()
        {
            using var pack = new TestPack();
            // The text mixes a comment line, padded and lowercase section and key names, and
            // spaces around '='.
            string strCva = pack.SoftPaq("sp100", "; comment\n [software title] \nus = Title \n[GENERAL]\nvendorname=Fabrikam\n[private]\ndpbcompliant=yes\nw764_infpath = src\\a\\b \n");

            var cf = new CvaFile(pack.Log, strCva);

            Assert.Equal("Title", cf.Key_SoftwareTitle_US);
            Assert.Equal("Fabrikam", cf.Key_General_VendorName);
            // A key absent from the file reads as null.
            Assert.Null(cf.Key_General_Category);
            Assert.True(cf.Key_Private_DPBCompliant);
            // The value is trimmed and its backslashes become the platform's separator.
            Assert.Equal(new[] { Path.Combine("src", "a", "b") }, cf.GetDpbPaths("W764_INFPATH"));
        }

        [Fact]
        public void CvaFile_MissingFileReadsAsEmptyAndLogsError()
        {
            using var pack = new TestPack();

            // Reading a missing file must throw nothing; it logs an ERROR entry and reads as
            // empty.
            var cf = new CvaFile(pack.Log, Path.Combine(pack.Input, "none.cva"));

            Assert.Null(cf.Key_SoftwareTitle_US);
            Assert.False(cf.Key_Private_DPBCompliant);
            Assert.Empty(cf.GetDpbPaths("W764_INFPATH"));
            Assert.Contains("ERROR", File.ReadAllText(pack.Log.LogFilename));
        }
    }
}
