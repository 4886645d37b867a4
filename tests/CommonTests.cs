/*
 * Tests shared helpers: the password rating, enum parsing with a fallback and attribute-based
 * names, and opening a file that another handle may hold.
 */
using System.IO;
using de.welvavia.config_lib.Core;
using de.welvavia.config_lib.Core.Attribute;
using Selsatia.Common.Core;
using Selsatia.Common.Core.Extension;
using Selsatia.Common.IO;
using Xunit;

namespace Quad.Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData(null, null, PasswordStrength.Invalid)]
        [InlineData("aB3$xyz", null, PasswordStrength.Invalid)]
        [InlineData("xxAdminxx1A!", "admin", PasswordStrength.Invalid)]
        [InlineData("abcdefg1", null, PasswordStrength.Weak)]
        [InlineData("abcdefG1", "admin", PasswordStrength.Fair)]
        [InlineData("abcdeG1!", null, PasswordStrength.Strong)]
        public void PasswordValidatorRatesByLengthAccountAndMix(string password, string account, PasswordStrength expected)
        {
            // Seven characters and null are invalid, and so is any password containing the account
            // name regardless of case; lower plus digit is weak, adding upper is fair, and adding
            // a symbol is strong.
            Assert.Equal(expected, new PasswordValidator().Validate(password, account));
        }

        private enum Sample
        {
            First,
            Second,
        }

        [Fact]
        public void ParseFallsBackAndAsStringReadsTheAttribute()
        {
            Assert.Equal(Sample.Second, EnumExtensions.Parse(Sample.First, "Second", false));
            Assert.Equal(Sample.Second, EnumExtensions.Parse(Sample.First, "second", true));
            // With case matching on, "second" misses and the fallback is returned; unknown names
            // and null do likewise.
            Assert.Equal(Sample.First, EnumExtensions.Parse(Sample.First, "second", false));
            Assert.Equal(Sample.Second, EnumExtensions.Parse(Sample.Second, "Third", true));
            Assert.Equal(Sample.Second, EnumExtensions.Parse(Sample.Second, null, true));
            Assert.Equal("denote", AddonType.Template.AsString<Localization>());
            // A member without the attribute yields its own name.
            Assert.Equal("None", AddonType.None.AsString<Localization>());
        }

        [Fact]
        public void TryOpenGivesNullWhileTheFileIsHeldExclusively()
        {
            string file = Path.GetTempFileName();
            // While this handle shares nothing, TryOpen gives up and returns null; once it is
            // disposed, the same call succeeds.
            using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.Null(FileUtils.TryOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read, 2, 10));
            using (FileStream stream = FileUtils.TryOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read, 2, 10))
                Assert.NotNull(stream);
            File.Delete(file);
        }
    }
}
