// ゲームサーバー上のこのプレイヤーの記録: まだ送っていないもの
using kairo.unity.system;

namespace game
{
	public class ServerData
	{
		private static ServerData instance_;

		/** The play point total to register; sent when it differs from the last one sent. */
		public long playPoint_;
		private long sentPlayPoint_ = -1;

		public static ServerData GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new ServerData();
			}
			return instance_;
		}

		public bool IsSendRequired()
		{
			return playPoint_ != sentPlayPoint_ || main.AppData.GetInstance().IsSendMatch();
		}

		/**
		 * Sends this player's record (team name, league point, rank, play point, owner and car code
		 * carId + colour * 100 + grade * 1000) and the pending match results.
		 */
		public void Send(int rank, int ownerCar)
		{
			main.AppData app = main.AppData.GetInstance();
			system.KairoService service = system.KairoService.GetInstance();
			GameDataRecord r = Team(rank);
			r.Add("playpoint", playPoint_.ToString());
			r.Add("owner_car", ownerCar.ToString());
			service.ConnectGameData(r);
			sentPlayPoint_ = playPoint_;
			if (app.IsSendMatch())
			{
				app.SendMatch();
			}
		}

		/** This player's record with its team name, rank and owner. */
		public static GameDataRecord Team(int rank)
		{
			main.AppData app = main.AppData.GetInstance();
			GameDataRecord r = new GameDataRecord(system.KairoService.GetInstance().GetFriendIdInt(), 0, true);
			r.Add("t_user.name", app.teamData_[0].GetName());
			r.Add("rank", rank.ToString());
			if (app.owner_ != null)
			{
				r.Add("owner_gender", app.owner_.gender_.ToString());
				r.Add("owner_head", app.owner_.head_.ToString());
				r.Add("owner_career", app.owner_.career_.ToString());
			}
			return r;
		}
	}
}
