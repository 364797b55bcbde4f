using System;
using System.Threading;
using System.Windows.Forms;

namespace TriggerManager
{
	/// <summary>
	/// Shows a progress window while AddProductionsNode runs on the form's thread, and keeps the
	/// form disabled until the call completes.
	/// </summary>
	class LoadProductions
	{
		ObjectTree	_ObjectTree;

		public LoadProductions(ObjectTree tObjectTree)
		{
			_ObjectTree	= tObjectTree;
		}

		#region Thread Procedure
		public void ThreadProc()
		{
			// BeginInvoke needs the form's window handle.
			while (!_ObjectTree.IsHandleCreated)
			{
				Thread.Sleep(1);
			}

			// The form may still be creating its handle, so it is disabled on its own thread once that
			// is done; a form disabled meanwhile stays disabled to the mouse under Mono. Its layout is
			// suspended there too, as the form belongs to that thread.
			_ObjectTree.EndInvoke(_ObjectTree.BeginInvoke(new MethodInvoker(delegate { _ObjectTree.Enabled = false; _ObjectTree.SuspendLayout(); })));

			Progress ProgressForm = new Progress();
			ProgressForm.CreateControl();
			ProgressForm.Show();
			ProgressForm.Activate();

			IAsyncResult RetVal = _ObjectTree.BeginInvoke(_ObjectTree.CallAddProductionsNode);

			// Moves the bar up and down between 1 and 100 until the invoked call finishes.
			int pos=1, step=1;
                
			while (!RetVal.IsCompleted)
			{
				Application.DoEvents();

				ProgressForm.progressBar.Value=pos;

				pos = pos + step;
            
				if (pos == 0)
				{
					step=1;
					pos=1;
				}
				else if (pos == 100)
				{
					step = -1;
				}

				Thread.Sleep(10);
			}
			ProgressForm.Hide();
			ProgressForm.Dispose();

			// The form is changed on its own thread; Mono fails when this thread does it.
			_ObjectTree.Invoke(new MethodInvoker(delegate {
			_ObjectTree.Enabled=true;
			_ObjectTree.ResumeLayout(true);
            _ObjectTree.Activate();
			}));
		}
		#endregion
	}
}
