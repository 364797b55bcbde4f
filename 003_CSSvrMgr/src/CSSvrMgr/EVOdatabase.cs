/*
 * Looks up display names for 36-character IDs over an ODBC connection the caller owns: a
 * production name, a document name or a user's full name. Each method runs one parameterized query
 * and reads the first row. A short ID or any failure comes back as the text "<None>", which
 * callers compare against.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

namespace CSSvrMgr
{
	/// <summary>
	/// Summary description for EVOdatabase.
	/// </summary>
	public class EVOdatabase
	{
		public EVOdatabase()
		{
		}

		public static string GetProductionName(OdbcConnection toOdbc, string tsID)
		{
			// IDs shorter than 36 characters skip the query. Longer ones are still sent as they
			// are.
			if (tsID.Length < 36)
			{
				return "<None>";
			}
			try
			{
				string lsCommand = "SELECT Name FROM Productions WHERE ProdID=?";
				DataSet ldsID = new DataSet();
				OdbcCommand cmdID = new OdbcCommand(lsCommand, toOdbc);
				cmdID.Parameters.Add(new OdbcParameter("ProdID", tsID));
				OdbcDataAdapter daID = new OdbcDataAdapter(cmdID);
				daID.Fill(ldsID, "Data");
				// With no matching row, Rows[0] throws and the catch returns "<None>". It does the
				// same for a closed connection or a missing table.
				DataRow drow = ldsID.Tables["Data"].Rows[0];
				string lsName = drow["Name"].ToString();
				return lsName;
			}
			catch
			{
				return "<None>";
			}
		}

		public static string GetFileName(OdbcConnection toOdbc, string tsID)
		{
			if (tsID.Length < 36)
			{
				return "<None>";
			}
			try
			{
				string lsCommand = "SELECT Name FROM Documents WHERE ID=?";
				DataSet ldsID = new DataSet();
				OdbcCommand cmdID = new OdbcCommand(lsCommand, toOdbc);
				cmdID.Parameters.Add(new OdbcParameter("ID", tsID));
				OdbcDataAdapter daID = new OdbcDataAdapter(cmdID);
				daID.Fill(ldsID, "Data");
				DataRow drow = ldsID.Tables["Data"].Rows[0];
				string lsName = drow["Name"].ToString();
				return lsName;
			}
			catch
			{
				return "<None>";
			}
		}

		public static string GetUserName(OdbcConnection toOdbc, string tsSID)
		{
			if (tsSID.Length < 36)
			{
				return "<None>";
			}
			try
			{
				// Keyed by SID rather than an ID column, and reads FullName instead of Name.
				string lsCommand = "SELECT FullName FROM users WHERE SID=?";
				DataSet ldsID = new DataSet();
				OdbcCommand cmdID = new OdbcCommand(lsCommand, toOdbc);
				cmdID.Parameters.Add(new OdbcParameter("SID", tsSID));
				OdbcDataAdapter daID = new OdbcDataAdapter(cmdID);
				daID.Fill(ldsID, "Data");
				DataRow drow = ldsID.Tables["Data"].Rows[0];
				string lsName = drow["FullName"].ToString();
				return lsName;
			}
			catch
			{
				return "<None>";
			}
		}

	}
}
