// Stand-in for the maker's framework: the text-entry panel. The answer is the next string the host queued in
// kairo.unity.HostBridge.texts_; with none left the default text is kept.
namespace kfw.panel
{
	public class MainPanel
	{
		public delegate void OnFinishMethod(string text);

		protected string label_;
		protected string defaultText_;
		protected int maxLength_;
		protected int inputMode_;
		protected string itemName_;

		public MainPanel() : this(string.Empty, string.Empty) { }

		public MainPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
		{
			label_ = label;
			defaultText_ = defaultText ?? string.Empty;
			maxLength_ = maxLength;
			inputMode_ = inputMode;
			itemName_ = itemName;
		}

		/** The answer, at once. */
		public virtual string Show(kairo.unity.ui.Canvas canvas)
		{
			string text = defaultText_;
			if (kairo.unity.HostBridge.texts_.Count > 0)
			{
				text = kairo.unity.HostBridge.texts_.Dequeue() ?? string.Empty;
				if (maxLength_ > 0 && text.Length > maxLength_) text = text.Substring(0, maxLength_);
			}
			if (canvas != null) canvas.DecideKeyState();
			System.Console.Error.WriteLine("[panel] " + label_ + ": " + text);
			return text;
		}

		/** Gives the answer to onFinishMethod. */
		public virtual void Show(kairo.unity.ui.Canvas canvas, OnFinishMethod onFinishMethod)
		{
			string text = Show(canvas);
			if (onFinishMethod != null) onFinishMethod(text);
		}
	}
}
