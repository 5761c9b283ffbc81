// Stand-in for the maker's Java layer: java.lang.Thread, on a real background thread.
namespace java.lang
{
	public class JThread
	{
		private readonly System.Action run_;
		private System.Threading.Thread thread_;
		private volatile bool interrupted_;

		public JThread(JRunnable runnable) { run_ = runnable.Run; }
		public JThread(System.Action run) { run_ = run; }

		public void Start()
		{
			thread_ = new System.Threading.Thread(Body) { IsBackground = true };
			thread_.Start();
		}

		private void Body()
		{
			try { run_(); }
			catch (System.Threading.ThreadInterruptedException) { }
			catch (System.Exception e) { System.Console.Error.WriteLine("[log] uncaught in thread: " + e); }
		}

		public void Interrupt()
		{
			interrupted_ = true;
			if (thread_ != null && thread_.IsAlive) thread_.Interrupt();
		}

		public bool IsInterrupted() { return interrupted_; }
		public bool IsAlive() { return thread_ != null && thread_.IsAlive; }
		public void Join() { if (thread_ != null) thread_.Join(); }

		public static void Sleep(long millis) { System.Threading.Thread.Sleep((int)millis); }
	}
}
