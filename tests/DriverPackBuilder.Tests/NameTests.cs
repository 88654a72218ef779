/*
 * Checks the static string helpers of DpbClass.
 */
using IXVEVO.Libraries.DriverPackBuilder;

namespace DriverPackBuilder.Tests
{
    public class NameTests
    {
        [Fact]
        public void ReplaceInvalidCharacters_ReplacesEachCharacterOfItsTable()
        {
            // Each of / \ " * < > ? : | becomes '_', a line feed becomes a space and a carriage
            // return is removed, so "j\nk\rl" gives "j kl".
            Assert.Equal("a_b_c_d_e_f_g_h_i_j kl", DpbClass.ReplaceInvalidCharacters("a/b\\c\"d*e<f>g?h:i|j\nk\rl"));
        }

        [Fact]
        public void ReplaceString_IgnoresCaseWithoutOverlappingMatches()
        {
            // Matching ignores case and resumes after each match: "aA" gives "x", then in "aaa"
            // the first "aa" gives "x", leaving "a".
            Assert.Equal("x-xa", DpbClass.ReplaceString("aA-aaa", "AA", "x", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
