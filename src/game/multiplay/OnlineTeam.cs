// 対戦リーグのライバルチーム: リーグに出る他プレイヤーのチーム
using java.io;
using kairo.unity.util;

namespace game.multiplay
{
	public class OnlineTeam
	{
		/** Row of the online team table this team was made from, -1 for none; car_ and driver_ come back from it. */
		public int dataId_ = -1;
		public int friendId_ = -1;
		public string name_ = string.Empty;
		public int leaguePoint_;
		public Owner owner_;
		public Car car_;
		public data.Character driver_;
		public int[] simulator_ = new int[0];
		public int[] carSpeck_ = new int[0];

		/** Writes the team without car_ and driver_ (they are rebuilt from dataId_). */
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, dataId_);
			StreamUtil.WriteInt(os, friendId_);
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, leaguePoint_);
			StreamUtil.WriteBoolean(os, owner_ != null);
			if (owner_ != null)
			{
				owner_.Serialize(os);
			}
			StreamUtil.WriteArray(os, simulator_, 4);
			StreamUtil.WriteArray(os, carSpeck_, 4);
		}

		public void Deserialize(InputStream s)
		{
			dataId_ = StreamUtil.ReadInt(s);
			friendId_ = StreamUtil.ReadInt(s);
			name_ = StreamUtil.ReadString(s);
			leaguePoint_ = StreamUtil.ReadInt(s);
			owner_ = null;
			if (StreamUtil.ReadBoolean(s))
			{
				owner_ = new Owner();
				owner_.Deserialize(s);
			}
			simulator_ = StreamUtil.ReadArray<int>(s, 4) ?? new int[0];
			carSpeck_ = StreamUtil.ReadArray<int>(s, 4) ?? new int[0];
		}
	}
}
