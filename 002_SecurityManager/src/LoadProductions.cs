using System;
using System.Windows.Forms;
using System.Threading;

namespace SecurityManager
{
	internal class LoadProductions
	{
		public LoadProductions(ObjectTree tObjectTree)
		{
			_ObjectTree = tObjectTree;
		}

		private ObjectTree _ObjectTree;

		public void ThreadProc()
		{
			//Ensure the handle is created before the thread
			//proceeds. This is to make sure the logic
			//of attempting to invoke won't fail 
			//the very first time.
			while (_ObjectTree.IsHandleCreated == false) 
			{
				Thread.Sleep(1);
			}

			//Disable the form the thread is associated with
			//so the user cannot close it before the thread
			//completes
			// The form may still be creating its handle, so it is disabled on its own thread once that
			// is done; a form disabled meanwhile stays disabled to the mouse under Mono. Its layout is
			// suspended there too, as the form belongs to that thread.
			_ObjectTree.EndInvoke(_ObjectTree.BeginInvoke(new MethodInvoker(delegate { _ObjectTree.Enabled = false; _ObjectTree.SuspendLayout(); })));

			Progress progDialog = new Progress();
			progDialog.CreateControl();
			progDialog.Show();
			progDialog.Activate();
			
			// Queues the load onto the tree's own thread; this thread only polls for completion.
			IAsyncResult ret = _ObjectTree.BeginInvoke(_ObjectTree.CallAddProductionsNode);

			int inc = 1;
			int prog = 1;
			while (ret.IsCompleted == false) 
			{
				Application.DoEvents();		//to help animation a bit better

				//fake progress bar
				progDialog.progressBar.Value = prog;
				prog = prog + inc;
				// The bar sweeps 1 to 100 and back down; reaching 0 restarts at 1, so Value is
				// never set to 0.
				if (prog==0) 
				{
					inc=1;
					prog=1;
				} 
				else if (prog==100) 
				{
					inc=-1;
				} 
				Thread.Sleep(10);
			}

			//Close the form
			progDialog.Hide();
			progDialog.Dispose();

			//Enable form so the user can interact with it
			// The form is changed on its own thread; Mono fails when this thread does it.
			_ObjectTree.Invoke(new MethodInvoker(delegate {
			_ObjectTree.Enabled = true;
			// Pairs with SuspendLayout above and applies the deferred layout.
			_ObjectTree.ResumeLayout(true);
			_ObjectTree.Activate();
			}));
		}
	}
}
