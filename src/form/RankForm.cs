// プレイポイントのネットランキング(ローカルのゲームサーバーが答える)
using kairo.unity.system;

namespace form
{
	/// <summary>
	/// Builds its text lines once, in Init, from a ranking request.
	/// </summary>
	public class RankForm : system.form.InfoForm
	{
		public const int SHOW_MAX = 10;
		/** arg_[0]: JInteger ranking type (1 = play points). */
		public object[] arg_;

		public override bool Init()
		{
			base.Init();
			title_ = LT("ランキング");
			// Requests at most SHOW_MAX (10) records for "playpoint", and asks for the
			// "t_user.name" field that the loop reads.
			GameDataRecord[] ranking = system.KairoService.GetInstance().ConnectRanking("playpoint", SHOW_MAX, "t_user.name");
			int me = system.KairoService.GetInstance().GetFriendIdInt();
			for (int i = 0; i < ranking.Length; i++)
			{
				string name = ranking[i].GetString("t_user.name") ?? string.Empty;
				// The rank is the array position plus one; the star marks the record whose friend
				// id equals the player's own.
				lines_.Add((i + 1) + ". " + name + " " + Comma(ranking[i].GetValue("playpoint")) + "P" + (ranking[i].GetFriendId() == me ? " ★" : ""));
			}
			// With no records, a single notice line is shown.
			if (ranking.Length == 0)
			{
				lines_.Add(LT("登録されたスコアはありません"));
			}
			return true;
		}
	}
}
