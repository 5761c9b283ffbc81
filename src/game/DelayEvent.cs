/*
 * Holds one scheduled script call (delay id, start line, wait, optional hour, ride character,
 * string and int arguments, interval) and saves or restores it as a fixed sequence of stream
 * values. Deserialize reads fields in exactly the order Serialize writes them, so a field added to
 * one must be added at the same position in the other.
 */
using System;
using java.io;
using kairo.unity.util;

namespace game
{
	// 後で実行するスクリプト: wait_フレーム後(hour_があればそこから)にline_から引数付きで実行、
	// 一つ実行したら他は最低interval_フレーム待つ
	public class DelayEvent
	{
		/// <summary>
		/// -1 is the default when the parameterless constructor is used before Deserialize.
		/// </summary>
		public int delayId_ = -1;
		public int line_;
		public int wait_;
		public int hour_ = -1;
		public int rideChara_ = -1;
		public string args_;
		public int[] argi_;
		public int interval_;

		public DelayEvent()
		{
		}

		public DelayEvent(int delayId, int line, int wait, int hour, int rideChara, string args, int[] argi, int interval)
		{
			delayId_ = delayId;
			line_ = line;
			wait_ = wait;
			hour_ = hour;
			rideChara_ = rideChara;
			args_ = args;
			argi_ = argi;
			interval_ = interval;
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, delayId_);
			StreamUtil.WriteInt(os, line_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, hour_);
			StreamUtil.WriteInt(os, rideChara_);
			// A presence flag comes first so that a null args_ is restored as null, not as a
			// string.
			StreamUtil.WriteBoolean(os, args_ != null);
			if (args_ != null)
			{
				StreamUtil.WriteString(os, args_);
			}
			// The length doubles as a null marker: -1 means no array, so null and an empty array
			// ({} writes 0) survive a round trip as different values.
			StreamUtil.WriteInt(os, argi_ == null ? -1 : argi_.Length);
			if (argi_ != null)
			{
				foreach (int v in argi_)
				{
					StreamUtil.WriteInt(os, v);
				}
			}
			StreamUtil.WriteInt(os, interval_);
		}

		public void Deserialize(InputStream s)
		{
			delayId_ = StreamUtil.ReadInt(s);
			line_ = StreamUtil.ReadInt(s);
			wait_ = StreamUtil.ReadInt(s);
			hour_ = StreamUtil.ReadInt(s);
			rideChara_ = StreamUtil.ReadInt(s);
			args_ = StreamUtil.ReadBoolean(s) ? StreamUtil.ReadString(s) : null;
			int n = StreamUtil.ReadInt(s);
			// Cleared first so a negative stored length leaves argi_ null rather than keeping the
			// previous array.
			argi_ = null;
			if (n >= 0) {
				argi_ = new int[n];
				for (int i = 0; i < n; i++)
				{
					argi_[i] = StreamUtil.ReadInt(s);
				}
			}
			interval_ = StreamUtil.ReadInt(s);
		}
	}
}
