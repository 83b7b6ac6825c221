using System;
using System.Collections;
using App.Core;
using Lorvirix.Platform;
using Xunit;

namespace Security.Tests.App
{
    public class LicenseUserDataTests
    {
        /// <summary>
        /// Keys are looked up by id through ConfigBlob.GetString, so tests never spell a key name.
        /// Arguments come in id, value pairs, and an odd count throws IndexOutOfRangeException.
        /// </summary>
        private static Hashtable Data(params object[] idsAndValues)
        {
            var table = new Hashtable();
            for (int i = 0; i < idsAndValues.Length; i += 2)
                table[ConfigBlob.GetString((int)idsAndValues[i])] = idsAndValues[i + 1];

            return table;
        }

        private static (string, string) Names(LicenseUserData user) => (user.ContactFirstName, user.ContactLastName);

        [Fact]
        public void LicenseeDetailsAreReadFromTheirKeys()
        {
            // The expiry date with surrounding spaces still parses. Ids 894 and 919 both hold a
            // serial number, and 894 wins.
            ILicenseCodeUser user = new LicenseUserData(Data(720, "Graz", 801, "Acme", 824, "AT", 847, "a@b.c", 858, "Ann", 877, "Berg",
                894, "S-1", 919, "S-2", 924, "Ring", 945, "4", 970, "Shop", 995, " 2027-03-01 ", 1030, "True", 1057, "5", 1070, "8010"));

            Assert.Equal(("Graz", "Acme", "AT", "a@b.c", "Ring", "4", "Shop", "8010"),
                (user.CityName, user.CompanyName, user.CountryName, user.Email, user.StreetName, user.StreetNumber, user.RetailerName, user.ZipCode));
            Assert.Equal(("Ann", "Berg"), (user.ContactFirstName, user.ContactLastName));
            Assert.Equal("S-1", user.SerialNumber);
            Assert.Equal(new DateTime(2027, 3, 1), user.SupportExpiryDate);
            Assert.True(user.UseNoBranding);
            Assert.Equal(5, user.Volume);
        }

        [Fact]
        public void ContactNamesFallBackOnlyWhenAbsentOrEmpty()
        {
            // Names under 737 and 770 win over those under 858 and 877. An empty 737 falls back to
            // 858.
            Assert.Equal(("Cy", "Dow"), Names(new LicenseUserData(Data(737, "Cy", 770, "Dow", 858, "Ann", 877, "Berg"))));
            Assert.Equal(("Ann", "Berg"), Names(new LicenseUserData(Data(737, "", 858, "Ann", 877, "Berg"))));
        }

        [Fact]
        public void TheSerialNumberKeyWinsWheneverItIsPresent()
        {
            Assert.Equal("S-2", new LicenseUserData(Data(919, "S-2")).SerialNumber);
            // Key 894 wins even when its value is null, so the result is null, not the value of
            // 919.
            Assert.Null(new LicenseUserData(Data(894, null, 919, "S-2")).SerialNumber);
        }

        [Theory]
        [InlineData("not a date", "yes", "0")]
        [InlineData(null, null, "-3")]
        [InlineData("", "False", "many")]
        public void UnreadableValuesLeaveTheDefaults(string expiry, string branding, string volume)
        {
            var user = new LicenseUserData(Data(995, expiry, 1030, branding, 1057, volume));

            Assert.Null(user.SupportExpiryDate);
            Assert.False(user.UseNoBranding);
            Assert.Equal(1, user.Volume);
        }

        [Fact]
        public void MissingDataIsRefused()
        {
            // The parameter name is compared as this exact string.
            Assert.Equal("#703", Assert.Throws<ArgumentNullException>(() => new LicenseUserData(null)).ParamName);
        }

        [Fact]
        public void UserGoesThroughTheLibrarysUserDataParser()
        {
            var licence = new LicenseCodeObject(Licences.ValidationKey, Licences.Code());
            // ParseUserData reads "#id=value" lines into the table that LicenseUserData takes.
            Assert.Equal("Ann", new LicenseUserData(licence.ParseUserData("#858=Ann\n#1057=3")).FirstName);

            // The payload of Code() holds "#858=Ann", but the code is refused, so User gives no
            // first name and Volume keeps its default of 1.
            var user = Assert.IsType<LicenseUserData>(licence.User);
            Assert.Null(user.FirstName);
            Assert.Equal(1, user.Volume);
        }
    }
}
