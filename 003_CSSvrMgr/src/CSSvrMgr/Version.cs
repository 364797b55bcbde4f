/*
 * Declares P/Invoke entry points in version.dll for reading a file's version resource.
 * VerQueryValue has two overloads: one returns a string, the other an unsafe short pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace CSSvrMgr
{
	/// <summary>
	/// Summary description for Version.
	/// </summary>
	public class Version
	{
		public Version()
		{
		}

		[DllImport("version.dll")]
		private static extern bool GetFileVersionInfo(string sFileName, int handle, int size, byte[] infoBuffer);
		[DllImport("version.dll")]
		private static extern int GetFileVersionInfoSize(string sFileName, out int handle);
		[DllImport("version.dll")]
		private static extern int VerQueryValue(byte[] pBlock, string pSubBlock, out string pValue, out uint len);
		[DllImport("version.dll")]
		private static extern unsafe int VerQueryValue(byte[] pBlock, string pSubBlock, out short* pValue, out uint len);
	}
}
