using System.Diagnostics;
using System.IO;
using Xunit;

namespace Suite.Tests
{
	public class PropertyStoreTests
	{
		/// <summary>A store that can't be opened is reported, and the window opens empty and exits.</summary>
		[Theory]
		[InlineData("SecurityManager", "pelleVio Security Manager")]
		[InlineData("TriggerManager2", "pelleVio Trigger Manager")]
		[InlineData("TriggerManager", "pelleVio Trigger Manager")]
		public void AStoreThatCannotOpenIsReported(string program, string title)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Suite.Bin, program + ".exe") + "\"");
			start.UseShellExecute = false;
			start.EnvironmentVariables["CSPM_GLOBAL_STORE"] = "/nonexistent/global.xml";
			Process process = Process.Start(start);
			Assert.True(Suite.Keys("Critical Error", "Return"));
			Assert.True(Suite.Keys(title, "ctrl+x"));
			Assert.True(process.WaitForExit(30000));
		}
	}
}
