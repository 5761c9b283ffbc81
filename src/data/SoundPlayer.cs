/*
 * Tracks which SoundBase objects count as playing through one lazily made shared instance: Play
 * lists a sound and sets state 2, while Stop and StopAll unlist it and set state 0.
 */
using System.Collections.Generic;

namespace data
{
	/** Plays nothing; only keeps which sounds are "playing" so Stop/StopAll behave. */
	public class SoundPlayer
	{
		private static SoundPlayer instance_;
		private readonly List<SoundBase> playing_ = new List<SoundBase>();

		public static SoundPlayer GetInstance()
		{
			return instance_ ?? (instance_ = new SoundPlayer());
		}

		public void Play(SoundBase sound)
		{
			if (sound == null)
			{
				return;
			}
			// The Contains check keeps a sound from being listed twice when Play is called again.
			if (!playing_.Contains(sound))
			{
				playing_.Add(sound);
			}
			sound.state_ = 2;
		}

		public void Stop(SoundBase sound)
		{
			if (sound == null)
			{
				return;
			}
			playing_.Remove(sound);
			sound.state_ = 0;
		}

		public void StopAll()
		{
			foreach (SoundBase s in playing_)
			{
				s.state_ = 0;
			}
			playing_.Clear();
		}
	}
}
