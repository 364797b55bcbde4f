/*
 * Checks EVOlicense's licence answers and its active-user count over an ODBC connection from
 * Suite.Db.
 */
using System.Data.Odbc;
using UserManager;
using Xunit;

namespace Suite.Tests
{
	public class UserManagerTests
	{
		[Fact]
		public void TheLicenceIsRefusedAndCountsAsExpired()
		{
			Assert.False(EVOlicense.IsLicenseFileValid());
			Assert.True(EVOlicense.HasLicenseFileExpired());
			Assert.Equal(0, EVOlicense.GetMaxAllowedUsers());
		}

		[Fact]
		public void CountsTheEnabledUsersAndFallsBackWhenTheQueryFails()
		{
			// Two of the three rows have "0" in the third column, and the count is 2. A connection
			// to an unknown DSN makes the count -1 rather than throwing.
			OdbcConnection odbc = Suite.Db(new object[] { "INSERT INTO users VALUES (?, ?, ?)", "a", "A", "0" },
				new object[] { "INSERT INTO users VALUES (?, ?, ?)", "b", "B", "1" },
				new object[] { "INSERT INTO users VALUES (?, ?, ?)", "c", "C", "0" });
			Assert.Equal(2, EVOlicense.GetNumActiveUsers(odbc));
			Assert.Equal(-1, EVOlicense.GetNumActiveUsers(new OdbcConnection("DSN=NoSuchSource")));
		}
	}
}
