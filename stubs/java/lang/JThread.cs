// Stand-in for the maker's Java layer: java.lang.Thread, on a real background thread.
namespace java.lang
{
	public class JThread
	{
		private readonly System.Action run_;
		private System.Threading.Thread thread_;
		private volatile bool interrupted_;
		private static int running_;
		private static readonly object lock_ = new object();

		public JThread(JRunnable runnable) { run_ = runnable.Run; }
		public JThread(System.Action run) { run_ = run; }

		public void Start()
		{
			thread_ = new System.Threading.Thread(Body) { IsBackground = true };
			lock (lock_) running_++;
			thread_.Start();
		}

		private void Body()
		{
			try { run_(); }
			catch (System.Threading.ThreadInterruptedException) { }
			catch (System.Exception e) { System.Console.Error.WriteLine("[log] uncaught in thread: " + e); }
			finally
			{
				lock (lock_)
				{
					running_--;
					System.Threading.Monitor.PulseAll(lock_);
				}
			}
		}

		/** For the host's player loop: waits up to millis for the running threads to end, so a frame sees their results. */
		public static void WaitIdle(int millis)
		{
			System.DateTime end = System.DateTime.Now.AddMilliseconds(millis);
			lock (lock_)
			{
				while (running_ > 0 && System.DateTime.Now < end) System.Threading.Monitor.Wait(lock_, 10);
			}
		}

		public void Interrupt()
		{
			interrupted_ = true;
			if (thread_ != null && thread_.IsAlive) thread_.Interrupt();
		}

		public bool IsAlive() { return thread_ != null && thread_.IsAlive; }
		public void Join() { if (thread_ != null) thread_.Join(); }

		public static void Sleep(long millis) { System.Threading.Thread.Sleep((int)millis); }
	}
}
