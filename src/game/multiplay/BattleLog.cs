// リーグの対戦1回: 自分の攻撃(Offence)か自分が受けた攻撃(Defence)
using java.io;
using kairo.unity.util;

namespace game.multiplay
{
	public class BattleLog
	{
		public enum LogType { Offence, Defence }

		/** How long the attacked player may answer with a revenge race. */
		public const long REVENGE_TIME = 24L * 60 * 60 * 1000;

		public LogType type_;
		public int key_;
		public int vsFriendid_ = -1;
		public long timestamp_;
		/** MakeInfo of this player's team and of the other team. */
		public byte[] myInfo_;
		public byte[] vsInfo_;
		/** This player's owner, car and driver as uploaded. */
		public byte[] data_;
		public int result_;
		public int myScore_;
		public int vsScore_;
		public int revengeScore_;
		public bool decision_;
		public bool isRevenge_;
		public bool sendScore_;
		public bool sendLog_;
		/** Not seen yet by the player (a newly received attack). */
		public bool new_;
		/** The other team, made from vsInfo_ by UnpackInfo. */
		public OnlineTeam team_;

		public BattleLog()
		{
		}

		public BattleLog(LogType type)
		{
			type_ = type;
		}

		/** A team's name, league point, owner and simulator powers, for the other side to show. */
		public static byte[] MakeInfo(data.TeamData team, int leaguePoint, Owner owner, Car car, data.Character driver, int[] simulator)
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteString(os, team != null ? team.GetName() : string.Empty);
			StreamUtil.WriteInt(os, leaguePoint);
			StreamUtil.WriteBoolean(os, owner != null);
			if (owner != null)
			{
				owner.Serialize(os);
			}
			StreamUtil.WriteArray(os, simulator, 4);
			return os.ToByteArray();
		}

		public void UnpackInfo()
		{
			team_ = new OnlineTeam();
			team_.friendId_ = vsFriendid_;
			if (vsInfo_ == null || vsInfo_.Length == 0)
			{
				return;
			}
			ByteArrayInputStream s = new ByteArrayInputStream(vsInfo_);
			team_.name_ = StreamUtil.ReadString(s);
			team_.leaguePoint_ = StreamUtil.ReadInt(s);
			if (StreamUtil.ReadBoolean(s))
			{
				team_.owner_ = new Owner();
				team_.owner_.Deserialize(s);
			}
			team_.simulator_ = StreamUtil.ReadArray<int>(s, 4) ?? new int[0];
		}

		/** Milliseconds left to answer an attack with a revenge race (0 once the time is over). */
		public long GetRevangeRemainTime()
		{
			long remain = timestamp_ + REVENGE_TIME - main.AppData.GetTimeMillis();
			return remain > 0 ? remain : 0;
		}

		/** The same race seen from the attacked player. */
		public BattleLog ToDefence(int attackerId)
		{
			BattleLog d = new BattleLog(LogType.Defence);
			d.key_ = key_;
			d.vsFriendid_ = attackerId;
			d.timestamp_ = timestamp_;
			d.myInfo_ = vsInfo_;
			d.vsInfo_ = myInfo_;
			d.data_ = data_;
			d.result_ = result_ == 1 ? 0 : 1;
			d.myScore_ = vsScore_;
			d.vsScore_ = myScore_;
			d.new_ = true;
			return d;
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, (int)type_);
			StreamUtil.WriteInt(os, key_);
			StreamUtil.WriteInt(os, vsFriendid_);
			StreamUtil.WriteLong(os, timestamp_);
			StreamUtil.Write(os, myInfo_, true);
			StreamUtil.Write(os, vsInfo_, true);
			StreamUtil.Write(os, data_, true);
			StreamUtil.WriteInt(os, result_);
			StreamUtil.WriteInt(os, myScore_);
			StreamUtil.WriteInt(os, vsScore_);
			StreamUtil.WriteInt(os, revengeScore_);
			StreamUtil.WriteBoolean(os, decision_);
			StreamUtil.WriteBoolean(os, isRevenge_);
			StreamUtil.WriteBoolean(os, sendScore_);
			StreamUtil.WriteBoolean(os, sendLog_);
			StreamUtil.WriteBoolean(os, new_);
		}

		public void Deserialize(InputStream s)
		{
			type_ = (LogType)StreamUtil.ReadInt(s);
			key_ = StreamUtil.ReadInt(s);
			vsFriendid_ = StreamUtil.ReadInt(s);
			timestamp_ = StreamUtil.ReadLong(s);
			myInfo_ = StreamUtil.ReadBytes(s);
			vsInfo_ = StreamUtil.ReadBytes(s);
			data_ = StreamUtil.ReadBytes(s);
			result_ = StreamUtil.ReadInt(s);
			myScore_ = StreamUtil.ReadInt(s);
			vsScore_ = StreamUtil.ReadInt(s);
			revengeScore_ = StreamUtil.ReadInt(s);
			decision_ = StreamUtil.ReadBoolean(s);
			isRevenge_ = StreamUtil.ReadBoolean(s);
			sendScore_ = StreamUtil.ReadBoolean(s);
			sendLog_ = StreamUtil.ReadBoolean(s);
			new_ = StreamUtil.ReadBoolean(s);
			UnpackInfo();
		}
	}
}
