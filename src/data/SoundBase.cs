namespace data
{
	/** One loaded sound (no audio data: the port plays nothing). State: 0 stopped, 1 paused, 2 playing. */
	public class SoundBase
	{
		public int id_;
		public string name_;
		public bool loop_;
		public int state_;
		public int volume_ = 255;

		public SoundBase(int id, string name = null, bool loop = false)
		{
			id_ = id;
			name_ = name;
			loop_ = loop;
		}

		public int GetState()
		{
			return state_;
		}

		public void Stop()
		{
			SoundPlayer.GetInstance().Stop(this);
		}

		public void SetVolume(int volume, bool fade)
		{
			volume_ = volume;
		}
	}
}
