/*
 * Checks VSSFileCollection as a set of files keyed by name: AddVSSFile reports duplicates,
 * GetVSSFile looks entries up by name, enumeration keeps insertion order, and Clear empties the
 * set.
 */
using System;
using System.Collections.Generic;
using dbconv;
using Xunit;

namespace Suite.Tests
{
	public class DbconvTests
	{
		[Fact]
		public void KeepsTheSetOfFilesAndReportsADuplicate()
		{
			VSSFileCollection files = new VSSFileCollection();
			// AddVSSFile returns false for a new name and true for a duplicate, and a duplicate is
			// not added again, so the count stays 2.
			Assert.False(files.AddVSSFile("a.txt", false, false));
			Assert.False(files.AddVSSFile("b.bmp", true, true));
			Assert.True(files.AddVSSFile("a.txt", true, true));
			Assert.Equal(2, files.Count);
			Assert.True(files.GetVSSFile("b.bmp").Binary);
			// In a set that is not empty, an unknown name gives null.
			Assert.Null(files.GetVSSFile("c.txt"));
		}

		[Fact]
		public void GrowsPastSixteenAndEnumeratesInOrder()
		{
			VSSFileCollection files = new VSSFileCollection();
			// Forty entries go well past the first sixteen; order and lookup must still hold.
			for (int i = 0; i < 40; i++)
				files.AddVSSFile("f" + i, false, false);
			List<string> names = new List<string>();
			foreach (VSSFile file in files)
				names.Add(file.Name);
			Assert.Equal(40, names.Count);
			Assert.Equal("f0", names[0]);
			Assert.Equal("f39", names[39]);
			Assert.Equal("f17", files.GetVSSFile("f17").Name);
		}

		[Fact]
		public void AnEmptySetThrowsOnLookUpAndClearEmptiesIt()
		{
			VSSFileCollection files = new VSSFileCollection();
			// On an empty set a lookup throws instead of returning null.
			Assert.Throws<InvalidOperationException>(() => files.GetVSSFile("a"));
			for (int i = 0; i < 16; i++)
				files.AddVSSFile("f" + i, false, false);
			files.Clear();
			Assert.Empty(files);
			Assert.False(files.GetEnumerator().MoveNext());
			// After Clear, a name added before counts as new again.
			Assert.False(files.AddVSSFile("f3", false, false));
		}
	}
}
