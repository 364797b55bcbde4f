using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CSSvrMgr
{
	/// <summary>
	/// Reads the server's properties through the property manager client library CSPM.DLL.
	/// </summary>
	public class EVOpropertyManager
	{
		[DllImport("CSPM.DLL", EntryPoint = "#109", CharSet=CharSet.Ansi)]
		private static extern char PMGetProperty(string tsType, string tsPropertyPath, ref string tsPropertyValue, bool tbDecrypt);

		[DllImport("CSPM.DLL", EntryPoint = "PMIsLicenseFileValid")]
		private static extern char PMIsLicenseFileValid();

		[DllImport("CSPM.DLL", EntryPoint = "PMHasLicenseFileExpired")]
		private static extern char PMHasLicenseFileExpired();

		/// <summary>
		/// Reads a property of the global store; a missing or empty one gives the default.
		/// </summary>
		public static string GetProperty(string tsPath, string tsDefaultValue)
		{
			return GetProperty("GLOBAL", tsPath, tsDefaultValue, false);
		}

		/// <summary>
		/// Reads a property of the store tsFile; a missing or empty one gives the default.
		/// </summary>
		public static string GetProperty(string tsFile, string tsPath, string tsDefaultValue, bool tbDecrypt)
		{
			string sValue = new string('\0', 256);
			PMGetProperty(tsFile, tsPath, ref sValue, tbDecrypt);
			if (sValue == null || sValue.Length == 0 || sValue[0] == '\0')
				return tsDefaultValue;
			return sValue;
		}

		/// <summary>
		/// The server writes dates as yyyyMMddHHmmss in UTC; this gives the local display date.
		/// Text in another form is returned as it is.
		/// </summary>
		public static string EVOserverDateToDisplayDate(string tsServerDate)
		{
			DateTime dt;
			if (DateTime.TryParseExact(tsServerDate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt))
				return dt.ToLocalTime().ToString(CultureInfo.CurrentCulture);
			return tsServerDate;
		}

		public static char IsLicenseFileValid()
		{
			return PMIsLicenseFileValid();
		}

		public static char HasLicenseFileExpired()
		{
			return PMHasLicenseFileExpired();
		}
	}
}
