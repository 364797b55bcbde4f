/*
 * Tests the plugin installer with fake host installs made from registry keys. The program runs as
 * a child process with the folder holding the plugins as its argument, and its dialog is worked by
 * xdotool key presses; the test then checks where the files landed.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Suite.Tests
{
	public class PluginInstallerTests
	{
		/// <summary>
		/// Clears both vendors' key trees and then registers only the hosts given; null means that
		/// host is not installed. The first host's key holds the plugin folder as its default
		/// value, and the second holds its install location.
		/// </summary>
		static void Hosts(string photoshop, string maya)
		{
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Adobe", false);
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Alias", false);
			if (photoshop != null)
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Adobe\\Photoshop\\8.0\\PluginPath"))
					key.SetValue("", photoshop);
			if (maya != null)
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Alias\\Maya\\6.0\\Setup\\InstallPath"))
					key.SetValue("MAYA_INSTALL_LOCATION", maya);
		}

		[Fact]
		public void OkCopiesThePluginsIntoBothHosts()
		{
			string evolution = Suite.Folder("evolution"), photoshop = Suite.Folder("photoshop"), maya = Suite.Folder("maya");
			// The second host's plugins go into bin/Plug-Ins under its install location, so the
			// test creates that folder.
			Directory.CreateDirectory(Path.Combine(maya, "bin", "Plug-Ins"));
			File.WriteAllText(Path.Combine(evolution, "pelleVio Evolution for Photoshop.8li"), "ps");
			File.WriteAllText(Path.Combine(evolution, "evolution.mll"), "maya");
			Hosts(photoshop, maya);
			// The path is quoted because it may hold spaces; space presses the focused control and
			// Tab moves focus on through the dialog.
			Suite.Run("PluginInstaller", "\"" + evolution + "\"", "Plugin Installer", "space", "Tab", "space", "Tab", "Tab", "space");
			Assert.Equal("ps", File.ReadAllText(Path.Combine(photoshop, "pelleVio Evolution for Photoshop.8li")));
			Assert.Equal("maya", File.ReadAllText(Path.Combine(maya, "bin", "Plug-Ins", "evolution.mll")));
		}
	
		[Fact]
		public void WarnsWithoutAFolderAndEndsQuietlyWithoutAHost()
		{
			Hosts(Suite.Folder("photoshop"), null);
			// Without a folder argument, a warning box shows and Return closes it.
			Suite.Run("PluginInstaller", "", "No path passed in", "Return");
			Assert.True(Suite.Shown);
			Hosts(null, null);
			// No title is given, so no window is waited for; Run still requires the program to
			// exit within 60 seconds.
			Suite.Run("PluginInstaller", "\"" + Suite.Folder("evolution") + "\"");
		}
	}
}
