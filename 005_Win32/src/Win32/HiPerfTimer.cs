using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Win32 
{
    internal class HiPerfTimer 
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        private long startTime, stopTime;        
        private long freq;

        // Constructor
        public HiPerfTimer() 
        {
            startTime = 0;
            stopTime  = 0;

            // freq is counter ticks per second; Win32Exception takes the last Win32 error.
            if (QueryPerformanceFrequency(out freq) == false) 
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }
        }

		/// <summary>
		/// Start the timer.
		/// </summary>
        public void Start() 
        {
            // let the system settle down and every pending Timer.Tick Event has been called
            Thread.Sleep(0);

            // Counter values are raw ticks, not seconds.
            QueryPerformanceCounter(out startTime);
        }
        
		/// <summary>
		/// Stop the timer.
		/// </summary>
        public void Stop() 
        {
            QueryPerformanceCounter(out stopTime);
        }


		/// <summary>
		/// Get the time actually stamped
		/// </summary>
		public long query()
		{
			// Raw ticks; divide by the frequency to get seconds.
			long t;
			QueryPerformanceCounter(out t);
			return t;
		}

		/// <summary>
		/// Get the Start Value
		/// </summary>
		public long getStart ()
		{
			// Zero until Start is called.
			return startTime;
		}

		/// <summary>
		/// Get the end value
		/// </summary>
		public long getStop ()
		{
			return stopTime;
		}

		/// <summary>
		/// Return the duration of the timer (in seconds)
		/// </summary>
		public double Duration {
            get {
                // Example: 30,000,000 ticks elapsed at 10,000,000 ticks per second gives 3.0
                // seconds.
                return (double)(stopTime - startTime) / (double) freq;
            }
        }
	}
}
