/*
 * Subclasses MainPanel, passing its constructors and both Show overloads through unchanged; the
 * full constructor defaults to a maximum length of 14 and input mode 2.
 */
using kfw.panel;
using kairo.unity.ui;
using kairo.unity.util;

namespace system.panel
{
	public class InputPanel : MainPanel
	{
		public InputPanel()
		{
		}

		public InputPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
			: base(label, defaultText, maxLength, inputMode, itemName)
		{
		}


		public override string Show(kairo.unity.ui.Canvas canvas)
		{
			return base.Show(canvas);
		}


		public override void Show(kairo.unity.ui.Canvas canvas, MainPanel.OnFinishMethod onFinishMethod)
		{
			base.Show(canvas, onFinishMethod);
		}
	}
}
