using System;
using System.Data;
using System.Data.Odbc;
using Microsoft.Win32;

namespace ModifyDatabaseNS
{
	/// <summary>
	/// Code that was used to modify a Microsoft Access/PelleVio 4.0 database to make it in synch with the database schemas in 
	/// PelleVio 4.1.
	/// </summary>
	class ModifyDatabase
	{
		public const string DATASOURCE_NAME = "pelleVioDS";

		public const string DSN_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources\";
		public const string DB_LOC_IN_REGISTRY = @"SOFTWARE\ODBC\ODBC.INI\pelleVioDS";
		private static string dsString;
		private static DataTable LogHistoryTEMP = new DataTable("LogHistoryTEMP");
		private static DataTable ProductionVersionInfoTEMP = new DataTable("ProductionVersionInfoTEMP");
       
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				if(isAccess())
				{
					// dsString is built here, so this must run before isUpdated and the modify
					// methods, which all connect with it.
					setDbqPath();
                    
					// Each table is checked on its own, so an update that stopped after LogHistory
					// goes on with ProductionVersionInfo.
					bool bLogHistoryUpdated = isUpdated("LogHistory");
					bool bVersionInfoUpdated = isUpdated("ProductionVersionInfo");
					if(!bLogHistoryUpdated || !bVersionInfoUpdated)
					{
						Console.WriteLine("Updating database format...\n\n");

						if(!bLogHistoryUpdated)
							LH_modifyTable();
						if(!bVersionInfoUpdated)
							PVI_modifyTable();

						Console.WriteLine("Updating is successful. Database is now current.\n\n");
					}
					else
					{
						Console.WriteLine("Updating is not necessary. Database is current.\n\n");
					}
				}
				else
				{
					Console.WriteLine("Updating is not necessary.  Database is current.\n\n\n");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("ERROR:  \n" + e.ToString()
					+ "\n\n\nPlease contact support for help at http://www.vendor-support.example/support/.\n\n");
			}
		}

		/// <summary>
		/// Column names come from the reader's schema, so this also works on an empty table.
		/// </summary>
		private static bool isUpdated(string table)
		{
			// tests for the presence of the UserID column in the table.
			string queryString = "SELECT * FROM " + table;
			OdbcConnection myConnection = new OdbcConnection(dsString);
			myConnection.Open();
			try
			{
				OdbcCommand cmdSelect = new OdbcCommand(queryString, myConnection);
				OdbcDataReader reader = cmdSelect.ExecuteReader();
				reader.Read();
				for(int i = 1; i < reader.FieldCount; i++) // ignore the first column, LogID or ProdID
				{
					if(reader.GetName(i).Equals("UserID"))
					{
						return true;
					}
				}

				return false;
			}
			finally
			{
				// Closing the connection closes its command and reader too.
				myConnection.Close();
			}
		}

		private static void setDbqPath()
		{
			dsString = "Driver={Microsoft Access Driver (*.mdb)};DBQ="
				+ getDBQPath() + ";UID=;PWD=;";
		}

		private static void LH_modifyTable()
		{
			OdbcConnection myConnection = new OdbcConnection(dsString);

			string createUserCol = "ALTER TABLE LogHistory ADD COLUMN UserID TEXT(50);";
			string fillColFromOldCol = "UPDATE LogHistory SET UserID = User;";
			string dropUserCol = "ALTER TABLE LogHistory DROP COLUMN User;";

			myConnection.Open();

			// Order matters: the copy needs UserID to exist, and User can only be dropped after
			// its values are copied, or they are lost.
			try
			{
				executeNonQueryCommand(createUserCol, myConnection);
				executeNonQueryCommand(fillColFromOldCol, myConnection);
				executeNonQueryCommand(dropUserCol, myConnection);
			}
			finally
			{
				myConnection.Close();
			}
		}

		private static void PVI_modifyTable()
		{
			OdbcConnection myConnection = new OdbcConnection(dsString);

			string createUserCol = "ALTER TABLE ProductionVersionInfo ADD COLUMN UserID TEXT(36);";
			string fillColFromOldCol = "UPDATE ProductionVersionInfo SET UserID = User;";
			string dropUserCol = "ALTER TABLE ProductionVersionInfo DROP COLUMN User;";

			myConnection.Open();

			// Same add, copy, drop order as in LH_modifyTable.
			try
			{
				executeNonQueryCommand(createUserCol, myConnection);
				executeNonQueryCommand(fillColFromOldCol, myConnection);
				executeNonQueryCommand(dropUserCol, myConnection);
			}
			finally
			{
				myConnection.Close();
			}
		}


		private static void executeNonQueryCommand(string queryString, OdbcConnection connection)
		{
			OdbcCommand command = new OdbcCommand( queryString, connection );
			command.ExecuteNonQuery();
		}

		private static bool isAccess()
		{
			string desiredVal = "Microsoft Access Driver (*.mdb)";
			string val = getRegData(Registry.LocalMachine,
				DSN_LOC_IN_REGISTRY, DATASOURCE_NAME);

			// Exact, case-sensitive match on the driver name registered for the data source; any
			// other driver, or none, leaves the database untouched.
			return desiredVal.Equals(val);
		}
		public static string getDBQPath()
		{
			return getRegData(Registry.LocalMachine,
				DB_LOC_IN_REGISTRY, "DBQ");
		}


		public static string getRegData(RegistryKey baseKey, string regLoc, string dataName)
		{
			string retVal = null;

			// Null if the key path cannot be opened; null is then returned.
			RegistryKey key = openComplexSubKey(baseKey, regLoc, false);
			if(key != null)
			{
				try
				{
					// A missing value makes GetValue return null and ToString throw, so the
					// process exits with code 0 and prints nothing.
					retVal = key.GetValue(dataName).ToString();
					key.Close();
				}
				catch(Exception)
				{
					// avoid this program being stuck with a dialog box...
					Environment.Exit(0);
				}
			}
			return retVal;
		}



		private static RegistryKey openComplexSubKey(RegistryKey baseKey, string
			complexKeyStr, bool writable)
		{
			int keyStart = 0;
			int index = 0;
			string subKeyStr = complexKeyStr;
			RegistryKey locus = baseKey;


			if(baseKey == null)
			{
				return null;
			}
			// A null path returns the base key itself.
			if(complexKeyStr == null)
			{
				return locus;
			}

			// Walks the path one backslash-separated segment at a time; empty segments are
			// skipped, so the trailing backslash in DSN_LOC_IN_REGISTRY adds no extra level. A
			// missing key ends the walk with null, and each key passed on the way is closed.
			do
			{
				index = complexKeyStr.IndexOf("\\", keyStart);
				if(index != -1)
				{
					subKeyStr = complexKeyStr.Substring(keyStart, index - keyStart);
					keyStart = index + 1;
				}
				else
				{
					subKeyStr = complexKeyStr.Substring(keyStart);
				}
				if(!subKeyStr.Equals(String.Empty) && locus != null)
				{
					RegistryKey parent = locus;
					locus = locus.OpenSubKey(subKeyStr, writable);
					if(parent != baseKey)
						parent.Close();
				}
			}while(index != -1);

			return locus;
		}
	}
}
