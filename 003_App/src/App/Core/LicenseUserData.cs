using System;
using System.Collections;
using System.Globalization;
using Lorvirix.Platform;

namespace App.Core
{
	internal sealed class LicenseUserData : ILicenseCodeUser
	{
		private string cityName;
		private string companyName;
		private string contactFirstName;
		private string contactLastName;
		private string countryName;
		private string email;
		private string firstName;
		private string lastName;
		private string retailerName;
		private string serialNumber;
		private string streetName;
		private string streetNumber;
		private DateTime? supportExpiryDate;
		private bool useNoBranding;
		private int volume;
		private string zipCode;

		/// <summary>
		/// Every field is read through a key id passed to ConfigBlob.GetString; a missing key gives
		/// null, not an exception.
		/// </summary>
		internal LicenseUserData(Hashtable userData)
		{
			Guard.NotNull(userData, ConfigBlob.GetString(703), false);

			cityName = Lookup(userData, 720);
			contactFirstName = Lookup(userData, 737);
			contactLastName = Lookup(userData, 770);
			companyName = Lookup(userData, 801);
			countryName = Lookup(userData, 824);
			email = Lookup(userData, 847);
			firstName = Lookup(userData, 858);

			// Contact names fall back to the licensee's own first and last names when absent or
			// empty.
			if (string.IsNullOrEmpty(contactFirstName))
				contactFirstName = firstName;

			lastName = Lookup(userData, 877);

			if (string.IsNullOrEmpty(contactLastName))
				contactLastName = lastName;

			string serialKey = ConfigBlob.GetString(894);
			// The serial number is read from one key and only when that key is absent from a
			// second one.
			serialNumber = userData.ContainsKey(serialKey)
				? userData[serialKey] as string
				: Lookup(userData, 919);

			streetName = Lookup(userData, 924);
			streetNumber = Lookup(userData, 945);
			retailerName = Lookup(userData, 970);

			string expiryText = Lookup(userData, 995);
			DateTime expiryDate;

			// Support expiry is parsed with the invariant culture after trimming; text that won't
			// parse leaves the date null.
			if (!string.IsNullOrEmpty(expiryText)
				&& DateTime.TryParse(expiryText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out expiryDate))
			{
				supportExpiryDate = expiryDate;
			}

			string brandingText = Lookup(userData, 1030);
			bool noBranding;

			// Branding stays enabled (false) unless the value parses as a boolean.
			if (brandingText != null && bool.TryParse(brandingText, out noBranding))
				useNoBranding = noBranding;

			string volumeText = Lookup(userData, 1057);
			int parsedVolume;

			if (volumeText != null && int.TryParse(volumeText, out parsedVolume))
				volume = parsedVolume;

			// Volume is never below 1: missing, unparseable, zero or negative values all become 1.
			if (volume <= 0)
				volume = 1;

			zipCode = Lookup(userData, 1070);
		}

		public string CityName => cityName;

		public string ContactFirstName => contactFirstName;

		public string ContactLastName => contactLastName;

		public string CompanyName => companyName;

		public string CountryName => countryName;

		public string Email => email;

		public string FirstName => firstName;

		public string LastName => lastName;

		public string RetailerName => retailerName;

		public string SerialNumber => serialNumber;

		public string StreetName => streetName;

		public string StreetNumber => streetNumber;

		public DateTime? SupportExpiryDate => supportExpiryDate;

		public bool UseNoBranding => useNoBranding;

		public int Volume => volume;

		public string ZipCode => zipCode;

		private static string Lookup(Hashtable userData, int keyId)
		{
			string key = ConfigBlob.GetString(keyId);

			// Non-string values come back as null because of the as cast.
			return userData.ContainsKey(key) ? userData[key] as string : null;
		}
	}
}
