// フレンド一人についてゲームが知ること: ゲームサーバーから取った記録
using java.io;
using kairo.unity.util;

namespace game.friend
{
	public class GameFriend
	{
		public int friendId_;
		public string name_ = string.Empty;
		public Owner owner_;
		public int rank_;
		public int leaguePoint_;
		public long playPoint_;
		public int wappen_;
		public int carId_;
		public int carColor_;
		public int carGrade_;
		public long timestamp_;
		/** The aura bonus chosen from this friend, -1 for none. */
		public int aub_ = -1;

		public void ResetAub()
		{
			aub_ = -1;
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, friendId_);
			StreamUtil.WriteString(os, name_);
			// A flag precedes the owner so that a friend without one reads back as null;
			// Owner.Serialize writes the full form, gauge included.
			StreamUtil.WriteBoolean(os, owner_ != null);
			if (owner_ != null)
			{
				owner_.Serialize(os);
			}
			StreamUtil.WriteInt(os, rank_);
			StreamUtil.WriteInt(os, leaguePoint_);
			StreamUtil.WriteLong(os, playPoint_);
			StreamUtil.WriteInt(os, wappen_);
			StreamUtil.WriteInt(os, carId_);
			StreamUtil.WriteInt(os, carColor_);
			StreamUtil.WriteInt(os, carGrade_);
			StreamUtil.WriteLong(os, timestamp_);
		}

		public void Deserialize(InputStream s)
		{
			friendId_ = StreamUtil.ReadInt(s);
			name_ = StreamUtil.ReadString(s);
			// Cleared first so that a record without an owner does not keep an owner from earlier
			// data.
			owner_ = null;
			if (StreamUtil.ReadBoolean(s))
			{
				owner_ = new Owner();
				owner_.Deserialize(s);
			}
			rank_ = StreamUtil.ReadInt(s);
			leaguePoint_ = StreamUtil.ReadInt(s);
			playPoint_ = StreamUtil.ReadLong(s);
			wappen_ = StreamUtil.ReadInt(s);
			carId_ = StreamUtil.ReadInt(s);
			carColor_ = StreamUtil.ReadInt(s);
			carGrade_ = StreamUtil.ReadInt(s);
			timestamp_ = StreamUtil.ReadLong(s);
			// aub_ is not part of the stream and is reset to -1 on every load.
			ResetAub();
		}
	}
}
