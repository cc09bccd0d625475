/*
 * Checks DialingRules.ApplyDialingRules against the shared Settings.Default object. The
 * constructor resets every dialling setting before each test, and each test then changes one
 * setting and compares the dialled string. The Collection attribute groups these tests with any
 * others in the same named collection so xUnit does not run them in parallel over the same
 * settings.
 */
namespace Clients.Tests.TeldaLor
{
    using System;
    using global::TeldaLor;
    using global::TeldaLor.Properties;
    using Xunit;

    /// <summary>
    /// DialingRules as the call-log window applies it before dialling, with the custom rules the
    /// Dialing Rules page saves: outside line 9, country 44, area 20, long distance 0,
    /// international 00, extensions of 4 digits, national numbers of 10 digits.
    /// </summary>
    [Collection("TeldaLor settings")]
    public class DialingRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact and each theory row, so these values are
        /// restored before every case.
        /// </summary>
        public DialingRulesTests()
        {
            Settings s = Settings.Default;
            s.DialingRules = 2;
            s.DialingRulesNumberForOutsideLine = "9";
            s.DialingRulesCountryCode = "44";
            s.DialingRulesAreaCityCode = "20";
            s.DialingRulesPBXMainPrefix = "";
            s.DialingRulesNumberForLongDistance = "0";
            s.DialingRulesNumberForInternational = "00";
            s.DialingRulesInternalExtensionsLength = "4";
            s.DialingRulesNationalPhoneNumbersLength = "10";
            s.DialingRulesRemoveAreaCityCode = false;
        }

        #region Jobs

        [Fact]
        public void CustomRulesPrefixTheOutsideLineToALocalNumber()
        {
            Assert.Equal("92071234567", DialingRules.ApplyDialingRules("207 123-4567"));
        }

        #endregion

        #region Rules

        [Fact]
        public void NoRulesOrSystemRulesOnlyCleanTheNumber()
        {
            Settings.Default.DialingRules = 0;
            // Under rule 0 the plus sign and all digits stay, including the bracketed 0, while
            // brackets, dots and spaces are dropped.
            Assert.Equal("+4402071234567", DialingRules.ApplyDialingRules("+44 (0)20.7123 4567"));
            Settings.Default.DialingRules = 1;
            Assert.Equal("5551234", DialingRules.ApplyDialingRules("555-1234"));
        }

        [Fact]
        public void BracketsAndHyphensOfAFormattedNumberAreCleanedAway()
        {
            // Cleaned to 02071234567; the expected result shows the leading long-distance 0 is
            // dropped before 9 is added.
            Assert.Equal("92071234567", DialingRules.ApplyDialingRules("(020) 7123-4567"));
        }

        [Fact]
        public void ANameBesideTheNumberIsLeftOut()
        {
            // Letters, spaces and dashes of the name are dropped, leaving the same ten digits.
            Assert.Equal("92071234567", DialingRules.ApplyDialingRules("Bob Baker (207 123 4567)"));
            Assert.Equal("92071234567", DialingRules.ApplyDialingRules("Bob Baker - 2071234567"));
        }

        /// <summary>
        /// Worked rows: +44 is removed and 9 added; with removal on, area 20 also goes (971234567);
        /// area 30 gets 9 and 0; +1 gets 9 and 00.
        /// </summary>
        [Theory]
        [InlineData("+442071234567", false, "92071234567")]
        [InlineData("+442071234567", true, "971234567")]
        [InlineData("+443001234567", false, "903001234567")]
        [InlineData("+12125551234", false, "90012125551234")]
        [InlineData("2071234567", true, "971234567")]
        [InlineData("442071234567", false, "92071234567")]
        [InlineData("442071234567", true, "971234567")]
        [InlineData("18005551234", false, "918005551234")]
        public void NumbersAreDialledLocalLongDistanceOrInternational(string number, bool removeAreaCode, string dialled)
        {
            Settings.Default.DialingRulesRemoveAreaCityCode = removeAreaCode;
            Assert.Equal(dialled, DialingRules.ApplyDialingRules(number));
        }

        [Fact]
        public void ExtensionsOfAnyListedLengthAreDialledAsTheyAre()
        {
            // The extension length setting takes a comma-separated list.
            Settings.Default.DialingRulesInternalExtensionsLength = "4,5";
            Assert.Equal("1234", DialingRules.ApplyDialingRules("1234"));
            Assert.Equal("12345", DialingRules.ApplyDialingRules("12345"));
        }

        #endregion

        #region Error paths

        [Fact]
        public void ABlankNationalLengthCannotBeRead()
        {
            Settings.Default.DialingRulesNationalPhoneNumbersLength = "";
            // A blank national length cannot be parsed, and the FormatException reaches the
            // caller.
            Assert.Throws<FormatException>(() => DialingRules.ApplyDialingRules("3001234567"));
        }

        #endregion
    }
}
