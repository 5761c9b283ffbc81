// Stand-in for the maker's framework: the key state (pulse, repeat, held) read from kairo.unity.HostBridge.keys_,
// clicks made by touches, and the soft-key labels. OpenBrowser and Vibrator only log.
namespace kairo.unity.ui
{
	public class Canvas
	{
		public const int KEY_DEBUG = 0x1, KEY_BACK = 0x4;
		public const int KEY_AROW_LEFT = 0x10000, KEY_AROW_UP = 0x20000, KEY_AROW_RIGHT = 0x40000, KEY_AROW_DOWN = 0x80000;
		public const int KEY_ENTER = 0x100000;
		public const int KEY_SOFT1 = 0x200000, KEY_SOFT2 = 0x400000, KEY_SOFT3 = 0x800000, KEY_SOFT4 = 0x1000000;
		// The page's extra key: the touches that click it give 1 << 25 (SubForm.OfferDraw, SubForm.MemberListAnalysisAndUpgradeDraw), the layoff page reads 0x02000000.
		public const int KEY_EXT2 = 0x2000000;
		public const int KEY_MENU = 0x10000000;
		public static readonly int[] SOFT_KEYS = { KEY_SOFT1, KEY_SOFT2, KEY_SOFT3, KEY_SOFT4 };
		public const int REPEAT_DELAY = 12, REPEAT_INTERVAL = 3;
		/** Soft keys are drawn on a bar this high at the bottom of the screen. */
		public const int SOFT_BAR_H = 20, SOFT_KEY_ID = 9100;

		private static Canvas instance_;
		// One keyboard and one soft-key bar, whichever canvas object reads them.
		private static int state_, prev_, pulse_, consumed_, clicked_;
		private static readonly int[] held_ = new int[32];
		private static readonly string[] softLabels_ = new string[4];

		public Canvas() { instance_ = this; }

		public static Canvas GetInstance() { return instance_ ?? (instance_ = new Canvas()); }

		/** Reads the host's keys for a new frame (keys clicked by touches last frame count as pressed). */
		public void UpdateKeys()
		{
			prev_ = state_;
			state_ = HostBridge.keys_;
			pulse_ = (state_ & ~prev_) | clicked_;
			clicked_ = 0;
			consumed_ &= state_;
			for (int i = 0; i < 32; i++) held_[i] = (state_ & (1 << i)) != 0 ? held_[i] + 1 : 0;
		}

		private int Live(int bits) { return bits & ~consumed_; }

		public bool CheckKeyPulse(int key) { return (Live(pulse_) & key) != 0; }
		public bool CheckKeyState(int key) { return (Live(state_ | pulse_) & key) != 0; }
		public bool CheckKeyRepeat(int key)
		{
			if (CheckKeyPulse(key)) return true;
			for (int i = 0; i < 32; i++)
			{
				if ((key & (1 << i)) == 0 || (consumed_ & (1 << i)) != 0) continue;
				int h = held_[i] - REPEAT_DELAY;
				if (h >= 0 && h % REPEAT_INTERVAL == 0) return true;
			}
			return false;
		}

		/** Presses and releases keys at once: they pulse in this frame. */
		public void KeyClick(int key) { pulse_ |= key; consumed_ &= ~key; }

		/** The keys pressed now are used up: they report nothing until released. */
		public void DecideKeyState() { consumed_ |= state_ | pulse_; pulse_ = 0; }

		public void SetSoftLabel(string left, string right, string soft3 = null, string soft4 = null)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = soft3;
			softLabels_[3] = soft4;
		}
		public string GetSoftLabel(int index) { return index >= 0 && index < 4 ? softLabels_[index] : null; }
		public void UpdateSoftLabel() { }

		/** Whether the soft key that shows label was pushed in this frame. */
		public bool IsPushSoftLabel(string label)
		{
			if (string.IsNullOrEmpty(label)) return false;
			for (int i = 0; i < 4; i++)
			{
				if (label == softLabels_[i] && CheckKeyPulse(SOFT_KEYS[i])) return true;
			}
			return false;
		}

		/** Soft labels: 0 bottom left, 1 bottom right, 2 and 3 beside them. */
		public int[] GetSoftLabelRect(int index, int width, int height)
		{
			int w = width / 4;
			int x = index == 0 ? 0 : index == 1 ? width - w : index == 2 ? w : width - 2 * w;
			return new int[] { x, height - SOFT_BAR_H, w, SOFT_BAR_H };
		}

		public static bool OpenBrowser(string url)
		{
			System.Console.Error.WriteLine("[browser] " + url);
			return true;
		}

		public static void Vibrator(long ms) { System.Console.Error.WriteLine("[vibrate] " + ms + " ms"); }
	}
}
