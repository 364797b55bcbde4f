using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace CSSvrMgr
{
	/// <summary>
	/// No argument opens the server log; "start SERVICE" and "stop SERVICE MINUTES" open the
	/// start and stop dialogs for that service, and end when the dialog hides.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length >= 2 && args[0] == "start")
			{
				StartService form = new StartService();
				form.ServiceController = new ServiceController(args[1]);
				form.ShowDialog();
			}
			else if (args.Length >= 3 && args[0] == "stop")
			{
				StopService form = new StopService();
				form.ServiceController = new ServiceController(args[1]);
				form.ShutdownDelay = Convert.ToDecimal(args[2]);
				form.ShowDialog();
			}
			else
			{
				Log log = new Log();
				// Mono's DataGrid fails when it takes the focus while empty, so then the first
				// focus goes to the buttons.
				foreach (Control control in log.Controls)
					if (control is DataGrid && ((System.Data.DataTable)((DataGrid)control).DataSource).Rows.Count == 0)
						control.TabStop = false;
				Application.Run(log);
			}
		}
	}
}
