/*
 * Caches friend profiles fetched from the game-data service, keyed by friend id, together with the
 * rank each friend had when last checked. It uses that stored rank to compute coin rewards when
 * friends climb. GetInstance lazily creates one shared instance. Write and Read round-trip both
 * dictionaries as count-prefixed streams. RefreshFriend walks MyFriend's friend list and hands new
 * ids, or all ids, to Refresh, which queries the service and overwrites cache entries.
 * UpdateFriendRank prunes stored ranks of ids that are no longer friends, seeds ranks for
 * newcomers, and pays per ten-rank band gained, skipping friends with no cached profile.
 */
using java.io;
using kairo.common.cfg;
using kairo.unity.system;
using kairo.unity.util;
using main;
using System;
using System.Collections.Generic;
using system;
using system.friend;
using system.friend.ui;

/// <summary>
/// ゲーム内ソーシャル機能のマネージャークラス
/// </summary>

namespace game.friend
{
    public class GameFriendManager
    {
        /// <summary>分配対象となる上限ランク</summary>
        public const int DISTRIBUTE_RANK_MAX = 60;

        /// <summary>ランク差1あたりの分配コイン</summary>
        public const int DISTRIBUTE_COIN = 0;

        /// <summary>AppDataクラスのインスタンス</summary>
        private static AppData apdat_;

        /// <summary>ゲームフレンドマネージャーのインスタンス</summary>
        private static GameFriendManager instance_;

        /// <summary>ゲームフレンド</summary>
        private Dictionary<int, GameFriend> friends_ = new Dictionary<int, GameFriend>();

        /// <summary>ゲームフレンドのランキング</summary>
        private Dictionary<int, int> friendRank_ = new Dictionary<int, int>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GameFriendManager()
        {
            // apdat_ is static, so only the first construction fetches the AppData instance and
            // later instances share it.
            if (apdat_ == null)
            {
                apdat_ = AppData.GetInstance();
            }
        }

        /// <summary>ゲームフレンドマネージャーのインスタンスを返します</summary>
        public static GameFriendManager GetInstance()
        {
            // The instance is created on the first call and the same object is returned
            // afterwards.
            if (instance_ == null)
            {
                instance_ = new GameFriendManager();
            }

            return instance_;
        }

        /// <summary>シリアライズ化して出力</summary>
        public byte[] Write()
        {
            // Layout is the friend count, each friend's own serialized form, then the rank count
            // and one id/rank int pair per entry; Read must consume fields in exactly this order.
            ByteArrayOutputStream ms = new ByteArrayOutputStream();

            // ゲームフレンド
            StreamUtil.WriteInt(ms, friends_.Count);
            foreach (GameFriend friend in friends_.Values)
            {
                friend.Serialize(ms);
            }

            // ゲームフレンドのランキング
            StreamUtil.WriteInt(ms, friendRank_.Count);
            foreach (KeyValuePair<int, int> kv in friendRank_)
            {
                StreamUtil.WriteInt(ms, kv.Key);
                StreamUtil.WriteInt(ms, kv.Value);
            }

            return ms.ToByteArray();
        }

        /// <summary>逆シリアライズ化して読み込む</summary>
        public void Read(byte[] data)
        {
            // Both dictionaries are replaced before the length check, so empty input leaves the
            // manager empty rather than keeping earlier data.
            this.friends_ = new Dictionary<int, GameFriend>();
            this.friendRank_ = new Dictionary<int, int>();

            if (data.Length <= 0)
            {
                return;
            }

            try
            {
                ByteArrayInputStream ms = new ByteArrayInputStream(data);

                // ゲームフレンド
                int ct = StreamUtil.ReadInt(ms);
                for (int n = 0; n < ct; ++n)
                {
                    GameFriend friend = new GameFriend();
                    friend.Deserialize(ms);
                    // Entries are keyed by the deserialized id, so a repeated id keeps the last
                    // one read.
                    this.friends_[friend.friendId_] = friend;
                }

                // ゲームフレンドのランキング
                ct = StreamUtil.ReadInt(ms);
                for (int n = 0; n < ct; ++n)
                {
                    int friendId = StreamUtil.ReadInt(ms);
                    int rank     = StreamUtil.ReadInt(ms);
                    this.friendRank_[friendId] = rank;
                }

                ms.Close();
            }
            catch (Exception e)
            {
                // Only friends_ is cleared on failure; rank pairs read before the exception stay
                // in friendRank_.
                if (Config.PRINT) { Log.Info(e); }
                this.friends_.Clear();
            }
        }

        /// <summary>指定したフレンドの情報を返します（無い場合はnull）</summary>
        public GameFriend Get(int friendId)
        {
            GameFriend d;
            // When the id is absent, TryGetValue leaves d at its default, so null is returned.
            this.friends_.TryGetValue(friendId, out d);
            return d;
        }

        /// <summary>指定したフレンドIDの情報があるかどうかを返します</summary>
        public bool Contains(int friendId)
        {
            return this.friends_.ContainsKey(friendId);
        }

        /// <summary>フレンドリストにあるフレンド情報を更新</summary>
        public void RefreshFriend(bool all = false)
        {
            List<int> updateFriendIds = new List<int>();
            MyFriend myFriend = MyFriend.GetInstance();
            for (int n = 0; n < myFriend.friendList_.Size(); ++n)
            {
                Friend fnd = (Friend)myFriend.friendList_.ElementAt(n);
                // Ids are held as secure strings; null or empty ones are skipped, and int.Parse
                // throws on any non-numeric id.
                string friendId = SecureString.ToString(fnd.friendId_);
                if (friendId == null || friendId.Length <= 0) { continue; }
                int id = int.Parse(friendId);
                // Unless all is set, ids already cached are not fetched again, so their data stays
                // as first stored.
                if (all || !this.Contains(id))
                {
                    updateFriendIds.Add(id);
                }
            }
            // Avoids a service call when nothing needs updating.
            if (updateFriendIds.Count <= 0) { return; }

            this.Refresh(updateFriendIds.ToArray());
        }

        /// <summary>指定したフレンドIDのフレンド情報を更新する</summary>
        public void Refresh(params int [] friendIds)
        {
            KairoService service = KairoService.GetInstance();

            List<GameDataRecord> reqs = new List<GameDataRecord>();
            foreach (int id in friendIds)
            {
                // An id of -1 is skipped and sends no request.
                if (id == -1) { continue; }
                // The comma-separated column list names the fields that are read back from each
                // result below.
                GameDataRecord req =
                    new GameDataRecord(
                        id, 0,
                        "t_user.name,v0,rank,playpoint,owner_gender,owner_head,owner_career,owner_car", false);
                reqs.Add(req);
            }

            GameDataRecord[] result = service.ConnectGameData(reqs.ToArray());

            foreach (GameDataRecord r in result)
            {
                // Records that don't exist are skipped, leaving any earlier cache entry for that
                // id in place.
                if (!r.Exist()) { continue; }
                int ownerCar = r.GetInteger("owner_car");
                GameFriend gFriend = new GameFriend();
                gFriend.friendId_ = r.GetFriendId();
                gFriend.name_     = r.GetString("t_user.name");
                gFriend.owner_    = new Owner(r.GetInteger("owner_gender"), r.GetInteger("owner_head"), r.GetInteger("owner_career"));
                gFriend.rank_        = r.GetInteger("rank");
                gFriend.leaguePoint_ = r.GetInteger("v0");
                gFriend.playPoint_   = r.GetValue("playpoint");
                gFriend.wappen_      = r.GetInteger("wappen");
                // owner_car packs three values by decimal digit: for 2317, carId is 17, color is
                // 23 % 10 = 3, and grade is 2317 / 1000 % 10 = 2.
                gFriend.carId_       = ownerCar % 100;
                gFriend.carColor_    = (ownerCar / 100) % 10;
                gFriend.carGrade_    = (ownerCar / 1000) % 10;
                // Stamps when this profile was fetched.
                gFriend.timestamp_   = AppData.GetTimeMillis();
                gFriend.ResetAub();
                this.friends_[gFriend.friendId_] = gFriend;
            }
        }

        /// <summary>フレンドのランク更新時にコイン分配</summary>
        /// <param name="friends">分配対象となったフレンドIDのリスト</param>
        /// <returns>増加したコインの数値</returns>
        public int UpdateFriendRank(out List<int> friends)
        {
            MyFriend myFriend = MyFriend.GetInstance();

            // friends stays null unless at least one friend earns coins.
            friends = null;
            List<int> noFriends = null;
            // Ids to drop are collected first, because removing from friendRank_ while enumerating
            // its Keys would throw.
            foreach (int friendId in this.friendRank_.Keys)
            {
                bool isNoFriend = true;
                for (int n = 0; n < myFriend.friendList_.Size(); ++n)
                {
                    Friend fnd = (Friend)myFriend.friendList_.ElementAt(n);
                    // Unlike RefreshFriend, this parses without a null or empty check, so a blank
                    // id throws here.
                    if (int.Parse(fnd.friendId_.Get()) == friendId)
                    {
                        isNoFriend = false;
                    }
                }

                if (!isNoFriend) { continue; }
                if (noFriends == null)
                {
                    noFriends = new List<int>();
                }
                noFriends.Add(friendId);
            }

            if (noFriends != null)
            {
                for (int n = 0; n < noFriends.Count; ++n)
                {
                    this.friendRank_.Remove(noFriends[n]);
                }
            }

            for (int n = 0; n < myFriend.friendList_.Size(); ++n)
            {
                Friend fnd = (Friend)myFriend.friendList_.ElementAt(n);
                int id = int.Parse(fnd.friendId_.Get());
                GameFriend gFriend = this.Get(id);
                if (gFriend == null) { continue; }
                // ランクが記録されていない場合は新規と判定してランキング報酬は払わない
                if (!this.friendRank_.ContainsKey(id))
                {
                    // Seeding with the current rank makes the difference zero in the payout loop
                    // below, so a newcomer earns nothing on this pass.
                    this.friendRank_[id] = gFriend.rank_;
                }
            }

            int tcoin = 0;
            for (int n = 0; n < myFriend.friendList_.Size(); ++n)
            {
                Friend fnd = (Friend)myFriend.friendList_.ElementAt(n);
                int friendId = int.Parse(fnd.friendId_.Get());
                GameFriend gFriend = this.Get(friendId);
                if (gFriend == null) { continue; }

                int nowRank = gFriend.rank_;

                int lastRank;
                // Falls back to rank 1 when no stored rank exists for this id.
                if (!this.friendRank_.TryGetValue(friendId, out lastRank)) { lastRank = 1; }

                // Ranks are capped at 60 and reduced to bands of ten: last 34 and now 72 give 3
                // and 6, a gain of three bands.
                lastRank = AppData.ClampMax(lastRank, DISTRIBUTE_RANK_MAX) / 10;
                nowRank = AppData.ClampMax(nowRank, DISTRIBUTE_RANK_MAX) / 10;
                // Rank drops are clamped to zero, so they never subtract coins.
                int diffRank = AppData.ClampMin(nowRank - lastRank, 0);
                // With DISTRIBUTE_COIN at 0, add is always 0, so tcoin stays 0 and friends stays
                // null.
                int add = diffRank * DISTRIBUTE_COIN;
                if (add > 0)
                {
                    if (friends == null)
                    {
                        friends = new List<int>();
                    }
                    friends.Add(friendId);
                }
                tcoin += add;

                // The raw, unclamped rank is stored so the next call measures gains from this
                // point.
                this.friendRank_[friendId] = gFriend.rank_;
            }

            // Returns the coin total summed across all friends.
            return tcoin;
        }
    }
}
