using System;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Data;


namespace UserManager
{
    /// <summary>
    /// Static wrappers over EVOpropertyManager and the users table; the constructor holds no state.
    /// </summary>
    public class EVOlicense
    {

// ------------------------------ Constructor ----------------------------

        public EVOlicense()
        {

        }
        //End of Constructor

// ------------------------------- Methods -------------------------------

        public static bool IsLicenseFileValid()
        {

            char bIsValid = 'X';
            bIsValid = CSSvrMgr.EVOpropertyManager.IsLicenseFileValid();
            // Any non-null char counts as valid; only '\0' from the property manager means the
            // licence file is invalid.
            if (bIsValid != '\0')
            {
                return true;
            }
            else 
            {
                return false;
            }

        }
        //End of IsLicenseFileValid()


// -------------------------------

        public static bool HasLicenseFileExpired()
        {

            char bIsValid = 'X';
            bIsValid = CSSvrMgr.EVOpropertyManager.HasLicenseFileExpired();
            // Same rule as IsLicenseFileValid: any char other than '\0' means the licence has
            // expired.
            if (bIsValid != '\0')
            {
                return true;
            }
            else {
                return false;
            }

        }
        //End of HasLicenseFileExpired()


// -------------------------------

        public static int GetMaxAllowedUsers() {

            string svrPath	 = Application.StartupPath;
            string suffix	 = "\\LICENSE.EVO";
            // The licence file is expected beside the executable, e.g. C:\App plus \LICENSE.EVO
            // gives C:\App\LICENSE.EVO.
            string licPath	 = svrPath + suffix;
            string numUsers = "0";
            // The "0" default makes a missing Users/Allowed entry read as zero users; a
            // non-numeric value makes Convert.ToInt32 throw here.
            numUsers = CSSvrMgr.EVOpropertyManager.GetProperty(licPath, "Secure/Users/Allowed", "0", true);
            return Convert.ToInt32(numUsers);

        }
        //End of GetMaxAllowedUsers() 

// -------------------------------

        public static int GetNumActiveUsers(OdbcConnection toOdbc)
        {

       		try
			{
		        OdbcDataAdapter	odbcDA	= new OdbcDataAdapter("SELECT COUNT(Disabled) as numUsers FROM users WHERE Disabled='0'", toOdbc);
				System.Data.DataSet			odbcDS	= new System.Data.DataSet();
				odbcDA.Fill(odbcDS,"Data");

				System.Data.DataTable		odbcDT	= odbcDS.Tables["Data"];
				System.Data.DataRow			thisRow	= odbcDT.Rows[0];
				// COUNT(Disabled) over only enabled rows gives a single row even when no user
				// matches, so Rows[0] holds 0 rather than being missing.
				string nu = thisRow["numUsers"].ToString();
				return Convert.ToInt32(nu);	

			}
			catch
			{
				//this code is run if the number of users could not be read.
				//in that case allow the max number of users
				//minus one; that way you can still add a few users.
				return GetMaxAllowedUsers() - 1;
			}

        }
        //End of GetNumActiveUsers() 



    }
    //End of class EVOlicense

}
// End of namespace
