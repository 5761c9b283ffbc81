/* A racing team. Row: id, name, colour, driver, type (0 local rival team), flag. Team 0 is the player's. */
using game.multiplay;

namespace data
{
	public class TeamData : BaseData
	{
		public string name_;
		public int color_;
		public int driver_ = -1;
		public int type_;
		public OnlineTeam onlineTeam_;

		public TeamData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			color_ = t.Int();
			driver_ = t.Int(-1);
			type_ = t.Int();
			flag_ = t.Long();
		}

		/** A team of another player met in a match race. */
		public TeamData(int id, OnlineTeam team)
		{
			id_ = id;
			onlineTeam_ = team;
			name_ = team == null ? string.Empty : team.name_;
			type_ = 1;
			if (team != null && team.driver_ != null)
			{
				driver_ = team.driver_.id_;
				color_ = team.driver_.GetColor();
			}
		}

		public string GetName()
		{
			if (id_ == 0 && main.AppData.GetInstance().save_ != null)
			{
				return main.AppData.GetInstance().save_.strs[0];
			}
			return name_;
		}

		public int GetFriendId()
		{
			return onlineTeam_ == null ? -1 : onlineTeam_.friendId_;
		}
	}
}
