using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Win32;

namespace cvs2evo
{
	/// <summary>
	/// Exports the whole history of a CVS repository through the cvs program: every revision of
	/// every file is checked out into the checkout folder and copied to
	/// FinishedLocation\revision\path, so that no revision overwrites another. Progress goes to the
	/// bar, the percent label and the output box, through the window's thread; the stop event ends
	/// the export between revisions.
	/// </summary>
	public class CVSBridge
	{
		private ProgressBar progressBar;
		private ManualResetEvent eventStop;
		private ManualResetEvent eventStopped;
		private TextBox output;
		private Label percentLabel;

		private string cvsRoot;
		private string finishedLocation;
		private string checkoutLocation;

		public CVSBridge(ProgressBar tProgressBar, ManualResetEvent tStop, ManualResetEvent tStopped, TextBox tOutput, Label tPercent)
		{
			progressBar = tProgressBar;
			eventStop = tStop;
			eventStopped = tStopped;
			output = tOutput;
			percentLabel = tPercent;
		}

		public string CVSRoot
		{
			get { return cvsRoot; }
			set { cvsRoot = value; }
		}

		public string FinishedLocation
		{
			get { return finishedLocation; }
			set { finishedLocation = value; }
		}

		public string CVSCheckoutLocation
		{
			get { return checkoutLocation; }
			set { checkoutLocation = value; }
		}

		/// <summary>
		/// True when every revision was exported; false when CVSRoot is no repository, a cvs call
		/// fails, or the stop event ends the export (which then sets the stopped event).
		/// </summary>
		public bool getRepositoryHistory()
		{
			HiPerfTimer timer = new HiPerfTimer();
			timer.Start();
			if (!Directory.Exists(Path.Combine(cvsRoot, "CVSROOT")))
			{
				Report(cvsRoot + " is not a CVS repository.");
				return false;
			}

			// Each entry is { path in the repository, revision }.
			ArrayList revisions = new ArrayList();
			foreach (string module in Directory.GetDirectories(cvsRoot))
			{
				if (Path.GetFileName(module) == "CVSROOT")
					continue;
				string log;
				if (!Cvs(cvsRoot, out log, "rlog", Path.GetFileName(module)))
					return false;
				// Read by the log's layout, so that a commit message is never taken for its fields:
				// "RCS file: " opens a file's block at the start or after the line of 77 "=", and a
				// revision is the "revision " line after the line of 28 "-", with its state on the
				// "date: " line that follows.
				string file = null;
				bool header = true;
				string[] lines = log.Split('\n');
				for (int n = 0; n < lines.Length; n++)
				{
					string line = lines[n];
					if (line.TrimEnd() == new string('=', 77))
						header = true;
					else if (header && line.StartsWith("RCS file: "))
					{
						header = false;
						file = line.Substring(10).Trim();
						file = file.Substring(cvsRoot.TrimEnd('/').Length + 1, file.Length - cvsRoot.TrimEnd('/').Length - 3).Replace("/Attic/", "/");
					}
					else if (!header && line.TrimEnd() == "----------------------------" && n + 2 < lines.Length
						&& lines[n + 1].StartsWith("revision ") && lines[n + 2].StartsWith("date: "))
					{
						if (!lines[n + 2].Contains("state: dead;"))
							revisions.Add(new string[] { file, lines[n + 1].Substring(9).Trim() });
						n += 2;
					}
				}
			}
			Report("Found " + revisions.Count + " revisions.");

			for (int i = 0; i < revisions.Count; i++)
			{
				if (eventStop.WaitOne(0, false))
				{
					Report("Export cancelled.");
					eventStopped.Set();
					return false;
				}
				string[] revision = (string[])revisions[i];
				string log;
				if (!Cvs(checkoutLocation, out log, "checkout", "-r", revision[1], revision[0]))
					return false;
				string target = Path.Combine(Path.Combine(finishedLocation, revision[1]), revision[0]);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(Path.Combine(checkoutLocation, revision[0]), target, true);
				int percent = (i + 1) * 100 / revisions.Count;
				output.Invoke(new MethodInvoker(delegate
				{
					progressBar.Value = percent;
					percentLabel.Text = percent + "%";
				}));
				Report("Exported " + revision[0] + " " + revision[1]);
			}

			timer.Stop();
			Report(string.Format("Export took {0:0.000} seconds.", timer.Duration));
			return true;
		}

		/// <summary>Adds a line to the output box, on the window's thread.</summary>
		private void Report(string text)
		{
			output.Invoke(new MethodInvoker(delegate { output.Text += text + "\r\n"; }));
		}

		/// <summary>Runs cvs on the repository in folder; a failure is reported with cvs's own message.</summary>
		private bool Cvs(string folder, out string log, params string[] args)
		{
			ProcessStartInfo start = new ProcessStartInfo("cvs", "-Q -d \"" + cvsRoot + "\" " + string.Join(" ", Array.ConvertAll(args, delegate(string a) { return "\"" + a + "\""; })));
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			Process cvs = Process.Start(start);
			string errors = null;
			cvs.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { if (e.Data != null) errors += e.Data + "\r\n"; };
			cvs.BeginErrorReadLine();
			log = cvs.StandardOutput.ReadToEnd();
			cvs.WaitForExit();
			if (cvs.ExitCode != 0)
				Report("cvs " + args[0] + " failed: " + errors);
			return cvs.ExitCode == 0;
		}
	}
}
