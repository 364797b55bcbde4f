/*
 * Tests the CVS exporter against a real repository built with the cvs command line. The form is
 * filled through its private text boxes and started with its GO! button, which runs the export on
 * the thread held in workerThread. The tests pump the message loop until that thread ends and then
 * inspect the finished folder, where every revision goes to its own subfolder, along with the
 * progress controls and the output text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Suite.Tests
{
	public class Cvs2evoTests
	{
		/// <summary>
		/// Every call uses the same repository path, suite-repo in the temporary folder, which is
		/// also the folder Suite.Folder("repo") empties, so the two must agree.
		/// </summary>
		static void Cvs(string folder, string args)
		{
			ProcessStartInfo start = new ProcessStartInfo("cvs", "-Q -d " + Path.Combine(Path.GetTempPath(), "suite-repo") + " " + args);
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			Process.Start(start).WaitForExit();
		}

		/// <summary>
		/// A repository with three revisions of a.txt, a binary file and a file in a subfolder,
		/// each imported as 1.1 and 1.1.1.1: eight revisions.
		/// </summary>
		static string Repository()
		{
			// Folder deletes and recreates each folder, so init always starts on an empty
			// repository and the checkout holds nothing from an earlier run.
			string repository = Suite.Folder("repo"), source = Suite.Folder("source"), work = Suite.Folder("work");
			Cvs(source, "init");
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "a.txt"), "one\n");
			File.WriteAllBytes(Path.Combine(source, "b.bin"), new byte[] { 0, 1, 2, 255 });
			File.WriteAllText(Path.Combine(source, "sub", "c.txt"), "deep\n");
			// An import gives each of the three files revision 1.1 plus vendor-branch revision
			// 1.1.1.1.
			Cvs(source, "import -m init proj vendor start");
			Cvs(work, "checkout proj");
			// A message that reads like a field of the log is still only a message.
			foreach (string text in new[] { "two\n", "three\n" })
			{
				File.WriteAllText(Path.Combine(work, "proj", "a.txt"), text);
				// Two commits add revisions 1.2 and 1.3 of a.txt: three files times two plus two
				// makes the eight revisions.
				Cvs(Path.Combine(work, "proj"), "commit -m \"revision of the wording\" a.txt");
			}
			return repository;
		}

		/// <summary>
		/// Fills the root, checkout and finished fields and presses GO!, which starts the worker
		/// and returns at once.
		/// </summary>
		static cvs2evo.cvs2evo Go(string root, string checkout, string finished)
		{
			cvs2evo.cvs2evo form = new cvs2evo.cvs2evo();
			form.Show();
			Suite.Get<TextBox>(form, "cvsRootTextbox").Text = root;
			Suite.Get<TextBox>(form, "checkoutLocationTextbox").Text = checkout;
			Suite.Get<TextBox>(form, "finishedLocationTextbox").Text = finished;
			Suite.Click(form, "GO!");
			return form;
		}

		[Fact]
		public void ExportsEveryRevisionOfEveryFileAndReportsProgress()
		{
			string finished = Suite.Folder("finished");
			cvs2evo.cvs2evo form = Go(Repository(), Suite.Folder("checkout"), finished);
			Thread worker = Suite.Get<Thread>(form, "workerThread");
			// Pumping keeps the form's message loop running while the worker reports, and the
			// extra Pump lets its last updates land before the asserts.
			Suite.PumpUntil(() => !worker.IsAlive);
			Suite.Pump();
			// Each export goes to finished/<revision>/proj/<path>; {0} takes the revision.
			string proj = Path.Combine(finished, "{0}", "proj");
			Assert.Equal("one\n", File.ReadAllText(Path.Combine(string.Format(proj, "1.1"), "a.txt")));
			Assert.Equal("two\n", File.ReadAllText(Path.Combine(string.Format(proj, "1.2"), "a.txt")));
			Assert.Equal("three\n", File.ReadAllText(Path.Combine(string.Format(proj, "1.3"), "a.txt")));
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(string.Format(proj, "1.1"), "b.bin")));
			Assert.Equal("deep\n", File.ReadAllText(Path.Combine(string.Format(proj, "1.1.1.1"), "sub", "c.txt")));
			// Exactly one file per revision of each file, and nothing else.
			Assert.Equal(8, Directory.GetFiles(finished, "*", SearchOption.AllDirectories).Length);
			Assert.Equal(100, Suite.Get<ProgressBar>(form, "progressBar1").Value);
			Assert.Equal("100%", Suite.Get<Label>(form, "percentLabel").Text);
			string output = Suite.Get<TextBox>(form, "outputTextField").Text;
			Assert.Contains("Export took", output);
			Assert.Contains("Job Finished Successfully.", output);
			form.Close();
		}

		[Fact]
		public void GoOnAFolderThatIsNoRepositoryReportsItAndWritesNothing()
		{
			string finished = Suite.Folder("finished");
			// A fresh empty folder given as the root is not a repository.
			cvs2evo.cvs2evo form = Go(Suite.Folder("norepo"), Suite.Folder("checkout"), finished);
			Thread worker = Suite.Get<Thread>(form, "workerThread");
			Suite.PumpUntil(() => !worker.IsAlive);
			Suite.Pump();
			string output = Suite.Get<TextBox>(form, "outputTextField").Text;
			Assert.Contains("is not a CVS repository.", output);
			Assert.DoesNotContain("Job Finished", output);
			// The failure is reported before anything is written to the finished folder.
			Assert.Empty(Directory.GetFileSystemEntries(finished));
			form.Close();
		}

		[Fact]
		public void CancelStopsTheWorkerAndClosesTheWindow()
		{
			string finished = Suite.Folder("finished");
			cvs2evo.cvs2evo form = Go(Repository(), Suite.Folder("checkout"), finished);
			Thread worker = Suite.Get<Thread>(form, "workerThread");
			// GO during the export starts no second worker that Cancel would not reach.
			Suite.Click(form, "GO!");
			Assert.Same(worker, Suite.Get<Thread>(form, "workerThread"));
			// Waits until at least one revision has been exported, so Cancel interrupts a running
			// export.
			Suite.PumpUntil(() => Suite.Get<TextBox>(form, "outputTextField").Text.Contains("Exported"));
			Suite.Click(form, "Cancel");
			// Cancel does not return until the worker has stopped and the form is disposed.
			Assert.False(worker.IsAlive);
			Assert.True(form.IsDisposed);
			// The stop event is left set once the worker has ended.
			Assert.True(Suite.Get<ManualResetEvent>(form, "eventThreadStopped").WaitOne(0));
			// Some of the eight files are written, but not all.
			Assert.InRange(Directory.GetFiles(finished, "*", SearchOption.AllDirectories).Length, 1, 7);
		}
	}
}
