/*
 * Runs one check against the FileSystemImageList of both programs, loading each type by its
 * assembly-qualified name and reaching its members through reflection.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace Suite.Tests
{
	public class FileSystemImageListTests
	{
		/// <summary>Both programs' lists: folders 0 and 1, generic 2, then one index per extension.</summary>
		[Theory]
		[InlineData("SecurityManager.FileSystemImageList, SecurityManager")]
		[InlineData("TriggerManager.FileSystemImageList, TriggerManager2")]
		public void KeepsOneIconPerExtensionAfterTheFolderAndGenericIcons(string type)
		{
			// GetType with true throws if the type or assembly cannot be loaded, and
			// CreateInstance with true also accepts a non-public constructor.
			object icons = Activator.CreateInstance(Type.GetType(type, true), true);
			// Calls the FileIconIndex getter through its accessor name.
			Func<string, int> index = name => (int)icons.GetType().GetMethod("get_FileIconIndex").Invoke(icons, new object[] { name });
			// The first extension gets 3 and the next gets 4; a repeated extension reuses its
			// index; matching is case-sensitive, so .DWG gets a new 5; a name with no extension
			// gets the generic 2.
			Assert.Equal(3, index("plan.dwg"));
			Assert.Equal(4, index("notes.txt"));
			Assert.Equal(3, index("wheel.dwg"));
			Assert.Equal(5, index("WHEEL.DWG"));
			Assert.Equal(2, index("README"));
			ImageList small = (ImageList)icons.GetType().GetProperty("SmallImageList").GetValue(icons);
			ImageList large = (ImageList)icons.GetType().GetProperty("LargeImageList").GetValue(icons);
			// Six images: two folder icons, the generic one, and one per extension seen, at 16 and
			// 32 pixels wide.
			Assert.Equal(6, small.Images.Count);
			Assert.Equal(6, large.Images.Count);
			Assert.Equal(16, small.Images[5].Width);
			Assert.Equal(32, large.Images[5].Width);
		}
	}
}
