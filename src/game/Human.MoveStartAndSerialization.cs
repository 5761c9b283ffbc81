/*
 * Plans grid routes for one character or car and turns them into queued move commands. It also
 * saves and restores the object's state, reports its speed, height and speech bubbles, and chooses
 * racing lines whenever a new course section is targeted. MoveStart maps the current and target
 * positions to grid cells and takes or builds a route map. It follows parent links back from the
 * target node, converts the cells to pixel waypoints, smooths them and queues them. Serialize and
 * Deserialize must write and read the same fields in the same order. SetTargetSection reads and
 * updates the drift, lane and last-spurt fields that the route remaking and movement code share.
 */
using kairo.unity.util;
using kairo.unity.math;
using kfw.bsp;
using kairo.unity.graph;

using java.lang;
using java.io;
using java.util;

using main;
using data;

using kairo.common.cfg;

using UnityEngine;
namespace game
{

    /// <summary>
    /// プレイヤーのクラス。
    /// </summary>
    public partial class Human : IBspObject
    {
        /// <summary>
        /// Builds a fresh route map, because a null route map is passed on, and uses no extra
        /// queued waypoint.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset)
        {
            return this.MoveStart(x, y, rapid, justStop, offset, null);
        }

        /// <summary>
        /// Uses the given route map, or builds one when it is null, and adds no queued waypoint.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, game.map.RouteMap nodeMap)
        {
            return this.MoveStart(x, y, rapid, justStop, offset, nodeMap, null);
        }

        /// <summary>
        /// Returns moveStart_tmp, which holds the last waypoint queued; the same array is
        /// overwritten on every call, so copy it if it must be kept. offset pushes the final target
        /// away from the chosen node by the cell gap between that node and the target cell.
        /// </summary>
        public int[] MoveStart(int x, int y, int rapid, bool justStop, int offset, game.map.RouteMap nodeMap, int[] queue)
        {
            game.map.Map map = apdat_.mapFactory_;
            Vector gotList = new Vector();
            // Both ends are clamped to the grid, so a position outside the map snaps to the
            // nearest edge cell instead of indexing out of range.
            int[] iloc = map.GetCellLocation((int)this.x_, (int)this.y_);
            int fromX = AppData.Clamp(iloc[0], 0, map.GetWidthNum() - 1);
            int fromY = AppData.Clamp(iloc[1], 0, map.GetHeightNum() - 1);
            iloc = map.GetCellLocation(x, y);
            int toX = AppData.Clamp(iloc[0], 0, map.GetWidthNum() - 1);
            int toY = AppData.Clamp(iloc[1], 0, map.GetHeightNum() - 1);

            // For type 1 the direction handed to the route map is halved.
            int angle = this.dir_;
            if (this.type_ == 1)
            {
                angle /= 2;
            }

            if (nodeMap == null)
            {
                nodeMap = map.GetRouteMap((this.type_ == 1), fromX, fromY, toX, toY, angle, true, null);
            }

            game.map.RouteNode mcl = nodeMap.Route[toY][toX];

            // When the target node has bit 1 clear, the path is built to its nearest usable
            // neighbour instead. The target node itself is appended after the walk further down.
            bool existsJust = (mcl.flag_ & 1) == 0;
            if (existsJust)
            {
                mcl = apdat_.GetNearNeighborNode(nodeMap, toX, toY, -1);
            }
            if (mcl != null)
            {
                // Shifts the pixel target by the cell gap in a 2:1 pattern; for example xls=1,
                // yls=0, offset=3 gives x+=6, y+=3. When mcl is the target node itself both gaps
                // are 0 and nothing moves.
                int xls = toX - mcl.x_;
                int yls = toY - mcl.y_;
                x += (xls - yls) * 2 * offset;
                y += (xls + yls) * 1 * offset;
            }

            // With no neighbour either, falls back to the chip chosen by GetLowestMapChip, or to
            // its neighbour when that node also has bit 1 clear. No offset shift is applied on
            // this path.
            if (mcl == null)
            {
                game.map.MapChip nearest = apdat_.GetLowestMapChip(nodeMap, toX, toY);
                if (nearest != null)
                {
                    mcl = nodeMap.Route[nearest.GetYi()][nearest.GetXi()];
                    if ((mcl.flag_ & 1) == 0)
                    {
                        mcl = apdat_.GetNearNeighborNode(nodeMap, nearest.GetXi(), nearest.GetYi(), -1);
                    }
                }
            }

            // Walks the fromX_/fromY_ parent links back to the origin node, which is marked by
            // fromX_ == -1, inserting at the front so the list runs start to end. If mcl is null
            // the list stays empty.
            while (mcl != null)
            {
                gotList.InsertElementAt(mcl, 0);
                if (mcl.fromX_ == -1) break;

                mcl = nodeMap.Route[mcl.fromY_][mcl.fromX_];
            }
            // Appends the target node even though bit 1 is clear on it, so the path still ends on
            // the requested cell.
            if (existsJust)
            {
                gotList.AddElement(nodeMap.Route[toY][toX]);
            }

            Vector moveEc = new Vector();

            // Turns nodes into cell-centre pixels, then replaces the first with the exact current
            // position and the last with the exact (offset) target. With only one node, the target
            // assignment wins.
            for (int i = 0; i < gotList.Size(); i++)
            {
                mcl = (game.map.RouteNode)gotList.ElementAt(i);
                iloc = apdat_.GetCellCenter((int)mcl.x_, (int)mcl.y_);
                int[] ecs = new int[2];
                System.Array.Copy(iloc, 0, ecs, 0, 2);
                if (i == 0)
                {
                    ecs[0] = (int)this.x_;
                    ecs[1] = (int)this.y_;
                }
                if (i == gotList.Size() - 1)
                {
                    ecs[0] = (int)x;
                    ecs[1] = (int)y;
                }
                moveEc.AddElement(ecs);
            }

            // The last waypoint is always overwritten with x,y, so this adds the target only when
            // no route node was found at all.
            bool needCenter = true;
            if (moveEc.Size() > 0)
            {
                iloc = (int[])moveEc.LastElement();
                if (iloc[0] == x && iloc[1] == y)
                {
                    needCenter = false;
                }
            }

            if (needCenter)
            {
                moveEc.AddElement(new int[] { x, y });
            }

            // The extra queued point is appended only when KairoMath.DotProduct over the last
            // segment and that point is not negative. With a single waypoint, the segment starts
            // at the current position.
            if (moveEc.Size() > 0 && queue != null)
            {
                int x1 = (int)this.x_;
                int y1 = (int)this.y_;
                int x2 = x1;
                int y2 = y1;
                if (moveEc.Size() == 1)
                {
                    int[] rake = (int[])moveEc.ElementAt(0);
                    x2 = rake[0];
                    y2 = rake[1];
                } else {
                    int[] rake = (int[])moveEc.ElementAt(moveEc.Size() - 2);
                    x1 = rake[0];
                    y1 = rake[1];
                    rake = (int[])moveEc.ElementAt(moveEc.Size() - 1);
                    x2 = rake[0];
                    y2 = rake[1];
                }

                int dp = KairoMath.DotProduct(x2, y2, x1, y1, queue[0], queue[1]);
                if (dp >= 0)
                {
                    moveEc.AddElement(queue);
                }
            }

            // Smooth rewrites the waypoint list before any command is queued, so the commands
            // follow the smoothed points.
            this.Smooth(moveEc);

            int lx = (int)this.x_;
            int ly = (int)this.y_;
            for (int i = 0; i < moveEc.Size(); i++)
            {
                int[] ecs = (int[])moveEc.ElementAt(i);

                int wx = ecs[0] - lx;
                int wy = ecs[1] - ly;

                // Measures how far the step is from the 2:1 diagonal: wx=40, wy=20 gives 0 and
                // uses AddCommandMove, while wx=40, wy=0 gives 20 and uses AddCommandMoveStep.
                // Integer division truncates wx/2.
                int all = JMath.Abs(JMath.Abs(wx / 2) - JMath.Abs(wy));
                if (all <= 4)
                {
                    this.AddCommandMove(ecs[0], ecs[1], rapid);
                }
                else
                {
                    this.AddCommandMoveStep(ecs[0], ecs[1], rapid);
                }
                // Each step is measured from the previous waypoint, not from the current position.
                lx = this.moveStart_tmp[0] = ecs[0];
                ly = this.moveStart_tmp[1] = ecs[1];
            }
            return this.moveStart_tmp;
        }

        public data.Character GetCharacter()
        {
            // Returns null for cars (type 1) and when no character index is set.
            if (characterIndex_ == -1 || type_ == 1) return null;
            return apdat_.characters_[characterIndex_];
        }

        public CarData GetCarData()
        {
            // Prefers the attached car object's data. Otherwise a type 1 object reads carData_
            // with the index taken modulo 1000, so index 1003 reads entry 3.
            if (car_ != null) {
                return car_.GetData();
            } else {
                if (characterIndex_ == -1 || type_ != 1) return null;
                return apdat_.carData_[characterIndex_ % 1000];
            }
        }

        #region シリアライズ

        /// <summary>
        /// ストリームにシリアライズする。
        /// </summary>
        /// <param name="os">オブジェクトをシリアライズするストリーム</param>
        public void Serialize(OutputStream os)
        {
            // Field order must match Deserialize exactly. characterIndex_ must fit in a short, and
            // type_, h_, dir_ and state_ in a signed byte, to survive the round trip.
            StreamUtil.WriteInt(os, this.id_);
            StreamUtil.WriteShort(os, (short)this.characterIndex_);
            StreamUtil.WriteByte(os, (sbyte)this.type_);

            // The position block is wrapped in the IGNRBGN and IGNREND byte sequences. Deserialize
            // skips them by length without checking their content.
            StreamUtil.Write(os, IGNRBGN, false);
            StreamUtil.WriteFloat(os, this.x_);
            StreamUtil.WriteFloat(os, this.y_);
            StreamUtil.WriteByte(os, (sbyte)this.h_);

            StreamUtil.WriteFloat(os, this.vx_);
            StreamUtil.WriteFloat(os, this.vy_);

            StreamUtil.WriteByte(os, (sbyte)this.dir_);

            StreamUtil.WriteInt(os, this.frame_);
            StreamUtil.Write(os, IGNREND, false);

            StreamUtil.WriteInt(os, this.flag_);

            StreamUtil.WriteInt(os, this.headDir_);

            StreamUtil.WriteByte(os, (sbyte)state_);

            apdat_.SerializeScripts(os, this.script_);

            // Only type 4 writes this extra block. A null footprint list is written as count -1 so
            // it can be told apart from an empty list, and each entry is written as three ints.
            if (this.type_ == 4) {
                if (this.chindonFootPrint_ ==  null) {
                    StreamUtil.WriteInt(os, -1);
                } else {
                    StreamUtil.WriteInt(os, this.chindonFootPrint_.Count);
                    for (int i = 0; i < this.chindonFootPrint_.Count; i++) {
                        StreamUtil.WriteInt(os, this.chindonFootPrint_[i][0]);
                        StreamUtil.WriteInt(os, this.chindonFootPrint_[i][1]);
                        StreamUtil.WriteInt(os, this.chindonFootPrint_[i][2]);
                    }
                }
                StreamUtil.WriteInt(os, this.trackOffset_);
                StreamUtil.WriteInt(os, this.chindonNumber_);
                StreamUtil.WriteInt(os, this.chindonReadCnt_);
                StreamUtil.WriteInt(os, this.chindonPlayCnt_);
                StreamUtil.WriteInt(os, this.chindonTalkCnt_);
                StreamUtil.WriteBoolean(os, this.chindonCmEnd_);
                StreamUtil.WriteBoolean(os, this.chindonEnter_);
            }
        }

        /// <summary>
        /// ストリームからオブジェクトを復元する。
        /// </summary>
        /// <param name="stream">オブジェクトを復元するストリーム</param>
        public void Deserialize(InputStream stream)
        {
            // Reads in the same order Serialize writes; any change to one side must be mirrored in
            // the other.
            this.id_ = StreamUtil.ReadInt(stream);
            this.characterIndex_ = StreamUtil.ReadShort(stream);
            this.type_ = StreamUtil.ReadByte(stream);

            // Skips the marker bytes by their length, so both marker arrays must keep the length
            // that was written.
            stream.Skip(IGNRBGN.Length);
            this.x_ = StreamUtil.ReadFloat(stream);
            this.y_ = StreamUtil.ReadFloat(stream);
            this.h_ = StreamUtil.ReadByte(stream);

            this.vx_ = StreamUtil.ReadFloat(stream);
            this.vy_ = StreamUtil.ReadFloat(stream);

            this.dir_ = StreamUtil.ReadByte(stream);

            this.frame_ = StreamUtil.ReadInt(stream);
            stream.Skip(IGNREND.Length);

            this.flag_ = StreamUtil.ReadInt(stream);

            this.headDir_ = StreamUtil.ReadInt(stream);

            this.state_ = StreamUtil.ReadByte(stream);

            this.script_ = apdat_.DeserializeScripts(stream);

            if (this.type_ == 4) {
                int len = StreamUtil.ReadInt(stream);
                // Cleared first so a count of -1 restores null rather than keeping an earlier
                // list.
                this.chindonFootPrint_ = null;
                if (len != -1) {
                    this.chindonFootPrint_ = new System.Collections.Generic.List<int[]>();
                    for (int i = 0; i < len; i++) {
                        int[] bts = new int[3];
                        bts[0] = StreamUtil.ReadInt(stream);
                        bts[1] = StreamUtil.ReadInt(stream);
                        bts[2] = StreamUtil.ReadInt(stream);
                        this.chindonFootPrint_.Add(bts);
                    }
                }
                this.trackOffset_ = StreamUtil.ReadInt(stream);
                this.chindonNumber_ = StreamUtil.ReadInt(stream);
                this.chindonReadCnt_ = StreamUtil.ReadInt(stream);
                this.chindonPlayCnt_ = StreamUtil.ReadInt(stream);
                this.chindonTalkCnt_ = StreamUtil.ReadInt(stream);
                this.chindonCmEnd_ = StreamUtil.ReadBoolean(stream);
                this.chindonEnter_ = StreamUtil.ReadBoolean(stream);
            }

            // Must run after every field is read, so setup and positioning work from the restored
            // coordinates and direction.
            this._setup();
            this.SetPosition(this.x_, this.y_, this.dir_);
        }
        #endregion

        /// <summary>
        /// 現在のスピードを取得
        /// </summary>
        /// <returns>現在のスピード</returns>
        public float GetMoveSpeed()
        {
            // Speeds are multiples of the 2.23 base: cars get triple, type 2 gets double only
            // while GetConstructionSite returns a site, and type 4 always gets the base. A type 2
            // without a site falls through to the character checks.
            if (this.type_ == 1)
            {
                return 6.69f;
            }
            else if (this.type_ == 2)
            {
                if (this.GetConstructionSite() != null)
                {
                    return 4.46f;
                }
            }
            else if (this.type_ == 4)
            {
                return 2.23f;
            }

            data.Character chara = this.GetCharacter();
            // A character with flag 2048 moves at half speed (1.115) only while its chip lies
            // inside the lot_ rectangle. With no chip under it, it gets the base speed.
            if (chara != null && chara.Check(2048L))
            {
                game.map.MapChip mapChip = Human.apdat_.mapFactory_.GetMapChip(this.x_, this.y_, true);
                if (mapChip == null)
                {
                    return 2.23f;
                }

                int minX = Human.apdat_.mapFactory_.lot_[0];
                int minY = Human.apdat_.mapFactory_.lot_[1];
                int maxX = Human.apdat_.mapFactory_.lot_[2];
                int maxY = Human.apdat_.mapFactory_.lot_[3];
                if (KairoMath.CheckHitPointRect(mapChip.GetXi(), mapChip.GetYi(), minX, minY, maxX, maxY))
                {
                    return 1.115f;
                }
            }

            return 2.23f;
        }

        /// <summary>
        /// The inner call resets fukidashiDelay_ to 0, so the delay can only be stored after it
        /// succeeds.
        /// </summary>
        public bool SetFukidashi(int id, int time, int delay = 0, int fukiArg = 0)
        {
            bool set = this.SetFukidashi(id, time, false, fukiArg);
            if (set)
            {
                this.fukidashiDelay_ = delay;
            }
            return set;
        }

        /// <summary>
        /// Keeps two independent bubble slots, drawn and normal. An expired slot is freed to -1
        /// first, and then CheckFukidashiPriority decides whether the new id replaces the current
        /// one.
        /// </summary>
        public bool SetFukidashi(int id, int time, bool draw, int fukiArg = 0)
        {
            // 時間切れた吹き出しを捨てる
            if (this.drawFukidashiTime_ >= this.drawFukidashiTimeMax_)
            {
                this.drawFukidashiNo_ = -1;
            }
            if (this.fukidashiTime_ >= this.fukidashiTimeMax_)
            {
                this.fukidashiNo_ = -1;
            }

            if (draw)
            {
                if(apdat_.CheckFukidashiPriority(id, this.drawFukidashiNo_))
                {
                    this.drawFukidashiNo_ = id;
                    this.drawFukidashiTimeMax_ = time;
                    this.drawFukidashiTime_ = 0;
                    this.drawFukidashiArg_ = fukiArg;
                    return true;
                }
            }
            else
            {
                if (apdat_.CheckFukidashiPriority(id, this.fukidashiNo_))
                {
                    this.fukidashiNo_ = id;
                    this.fukidashiTimeMax_ = time;
                    this.fukidashiTime_ = 0;
                    this.fukidashiDelay_ = 0;
                    this.fukidashiArg_ = fukiArg;

                    return true;
                }
            }
            return false;
        }

        public int GetFukidashi()
        {
            // For character index 26, while save entry 137 equals 1, bubble 39 is reported
            // whatever the slot holds.
            if (this.characterIndex_ == 26 && Human.apdat_.save_.ints[137] == 1)
            {
                return 39;
            }
            return this.fukidashiNo_;
        }

        public int GetGender()
        {
            // Callers must only use this on non-car objects that have a character set, because
            // GetCharacter returns null otherwise.
            data.Character chara = this.GetCharacter();
            int gender = chara.gender_;
            return gender;
        }

        public bool Check(int bit)
        {
            // Tests a bit of flag_ through BitUtil.
            return BitUtil.Check(this.flag_, bit);
        }

        /// <summary>
        /// 高さを得る
        /// </summary>
        public int GetHeight()
        {
            // Returns 0 when there is no race map. Otherwise it takes the tallest chip model
            // height under the position, ignoring null chips.
            int height = 0;
            if (Human.apdat_.mapRace_ == null) return height;
            game.map.MapChip[] chips = Human.apdat_.mapRace_.GetMapChips(this.x_, this.y_);
            foreach (game.map.MapChip chip in chips)
            {
                if (chip == null) continue;
                data.ChipModel model = chip.GetModel();
                if (height < model.height_)
                {
                    height = model.height_;
                }
            }
            // Standing on a chip with that flag lowers the height by a third of the chip's
            // onMapTime_ entry; for example 9 lowers it by 3.
            if (this.CheckOnMapchip(67108864, false))
            {
                game.map.MapChip chip = Human.apdat_.mapRace_.GetMapChip(this.x_, this.y_, true);
                height -= Human.apdat_.mapRace_.onMapTime_[chip.GetYi()][chip.GetXi()] / 3;
            }
            return height;
        }

        public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value)
        {
            // Only value is used; the map, deck and position arguments are ignored.
            this.AddEffect(0, new int[] { value });
        }

        /// <summary>
        /// エフェクトを追加
        /// </summary>
        private void AddEffect(int type, int[] args)
        {
            int x = this.headCenterX_;
            int y = this.headTopY_ - Human.SCR_HEAP_UP;
            if ((this.GetFukidashi() != -1 && this.fukidashiDelay_ <= 0) || this.drawFukidashiNo_ != -1)
            {
                // 吹き出し表示時はもっと上に
                y -= Human.SCR_HEAP_UP;
            }
        }

        public void Dispose()
        {
            // The script vector is emptied before its reference is dropped, which clears it for
            // any other holder of the same vector.
            this.lastOnMapChip_ = null;
            if (this.script_ != null) this.script_.RemoveAllElements();
            this.script_ = null;
            this.positionList_ = null;
            this.paintInfo_ = null;
        }

        public void SetTargetSection(int section)
        {
            // The previous section is captured before targetSection_ changes, so the sections that
            // were passed can be walked below.
            int lastSection = this.GetThisSection();

            this.targetSection_ = section;

            // ドリフトセクションがあれば、チェック
            if (this.driftSection_ != -1)
            {
                // Steps forward from the previous section with wrap-around and clears the pending
                // drift section if it was passed. For example, on an 8-section course going from 6
                // to 1, it checks 6, 7 and 0.
                while (lastSection != this.GetThisSection())
                {
                    if (lastSection == this.driftSection_)
                    {
                        this.driftSection_ = -1;
                    }
                    lastSection = (lastSection + 1) % Human.apdat_.mapRace_.course_.Length;
                }
            }

            // The random lane spread is 1 in debug builds and SCR_HEAP_UP otherwise.
            int steps = 1;
            if (!Config.DEBUG)
            {
                steps = Human.SCR_HEAP_UP;
            }

            game.map.CornerNode cornerNode = null;
            // Node type 1 is read as a CornerNode. Reaching one ends any drift, and a drift delay
            // of 8 is set while GetH() is at most 1.
            if (Human.apdat_.mapRace_.course_[section].GetNodeType() == 1)
            {
                cornerNode = (game.map.CornerNode)Human.apdat_.mapRace_.course_[section];
                if (this.drift_)
                {
                    // ドリフト解除
                    this.drift_ = false;
                    if (this.GetH() <= 1.0f)
                    {
                        this.driftDelay_ = 8;
                    }
                }
            }
            else
            {
                // For other node types the lanes come from the preceding course node, wrapping so
                // that section 0 uses the last node.
                cornerNode = (game.map.CornerNode)Human.apdat_.mapRace_.course_[(section - 1 + Human.apdat_.mapRace_.course_.Length) % Human.apdat_.mapRace_.course_.Length];
                this.startStraight_ = false;
            }

            // 指定のコースにある、各レーンを適当に決定
            this.targetSectionInLine_ = AppData.Clamp(cornerNode.inLine_ - main.Util.Random(steps), Human.SCR_HEAP_UP, Human.SCR_HEAP_UP * 9 - 5);
            this.targetSectionClipLine_ = AppData.Clamp(cornerNode.clipLine_ + main.Util.Random(steps), Human.SCR_HEAP_UP, Human.SCR_HEAP_UP * 9 - 5);
            this.targetSectionOutLine_ = AppData.Clamp(cornerNode.outLine_ - main.Util.Random(steps), Human.SCR_HEAP_UP, Human.SCR_HEAP_UP * 9 - 5);

            // Sections 0 and 1 use a narrower band, SCR_HEAP_UP*2 to SCR_HEAP_UP*8.
            if (section == 0)
            {
                this.targetSectionInLine_ = AppData.Clamp(targetSectionInLine_, Human.SCR_HEAP_UP * 2, Human.SCR_HEAP_UP * 8);
            }
            if (section == 1)
            {
                this.targetSectionOutLine_ = AppData.Clamp(targetSectionOutLine_, Human.SCR_HEAP_UP * 2, Human.SCR_HEAP_UP * 8);
            }

            // The base copies keep the un-pulled lanes, so the drift pull below is computed from
            // them.
            this.targetSectionInLineBase_ = this.targetSectionInLine_;
            this.targetSectionClipLineBase_ = this.targetSectionClipLine_;
            this.targetSectionOutLineBase_ = this.targetSectionOutLine_;

            if (this.CheckDrift())
            {
                // ドリフト中は、CENTER中央に少し寄せる
                this.targetSectionInLine_ += ((50 - this.targetSectionInLine_) * 100) / 150;
                this.targetSectionOutLine_ += ((50 - this.targetSectionOutLine_) * 100) / 150;
            }

            this.MakeRoute();

            // ドリフト次項を抽選
            int percent = 0;

            // With nitro the chance is 100 only while thisCircle_[2] is under 200. Otherwise
            // Graph.Easing derives it from skill 118 and thisCircle_[2].
            if (CheckNitro())
            {
                //ニトロ
                if (this.thisCircle_[2] < 200f)
                {
                    percent = 100;
                }
            }
            else
            {
                //ドリフト抽選
                percent = Graph.Easing(this.driver_.GetSkillValue(Human.apdat_.skillData_[118], true), 0, 60, (int)this.thisCircle_[2] - 30, -80);
            }
            // A successful roll pulls the lanes towards 50 again using the base values, so with
            // CheckDrift also true a base of 20 ends at 60. A corner marks the current section for
            // drift, while a straight marks the next one.
            if (main.Util.Random(100) < percent)
            {
                //ここでドリフトのコールを行う
                this.targetSectionInLine_ += ((50 - this.targetSectionInLineBase_) * 100) / 150;
                this.targetSectionOutLine_ += ((50 - this.targetSectionOutLineBase_) * 100) / 150;
                if (Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 1)
                {
                    this.driftSection_ = this.GetThisSection();
                    this.drift_ = true;
                    this.RemakeRouteInStraight();
                }
                else
                {
                    this.driftSection_ = (this.GetThisSection() + 1) % Human.apdat_.mapRace_.course_.Length;
                    this.RemakeRouteInCorner();
                }
            }
            // On a straight, compares the squared lengths of the inside and outside edges and
            // keeps the shorter. Under 600 units it waits 3 plus random, under 1000 units 4 plus
            // random, and otherwise 6 plus random before changing line.
            if (Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 0)
            {
                game.map.StraightNode sn = (game.map.StraightNode)Human.apdat_.mapRace_.course_[this.GetThisSection()];
                float dx1 = sn.inside_[0].GetX() - sn.inside_[1].GetX();
                float dz1 = sn.inside_[0].GetZ() - sn.inside_[1].GetZ();
                float dx2 = sn.outside_[0].GetX() - sn.outside_[1].GetX();
                float dz2 = sn.outside_[0].GetZ() - sn.outside_[1].GetZ();
                float wd = dx1 * dx1 + dz1 * dz1;
                if (wd > dx2 * dx2 + dz2 * dz2)
                {
                    wd = dx2 * dx2 + dz2 * dz2;
                }
                if (wd < 360000f)
                {
                    this.changeLineWait_ = 3 + main.Util.Random(4);
                }
                else if (wd < 1000000f)
                {
                    this.changeLineWait_ = 4 + main.Util.Random(Human.SCR_HEAP_UP);
                }
                else
                {
                    this.changeLineWait_ = 6 + main.Util.Random(Human.BSMOKE_RATIO);
                }
            }
            // Fires once, when entering section 0 from another section on the final lap after some
            // movement. It starts the last spurt, shows bubble 45 if skill 131 is positive, holds
            // the rank display and awards experience.
            if (!this.lastSpurt_ && this.movingTotalPosition_ > 0f && lastSection != this.GetThisSection() && this.GetThisSection() == 0 && this.thisLap_ == this.lapTime_.Length - 1)
            {
                //ラストスパートを始める判定は、ラインを任意変更した時にしか行われない
                this.lastSpurt_ = true;
                if (this.GetSkillValue(Human.apdat_.skillData_[131]) > 0)
                {
                    this.SetFukidashi(45, 20, 0, 131);
                }
                this.showRankWait_ = Human.STARTDASH_LENGTH;
                this.AddAcquireExpValue(Human.AcquireExpType.LastSpurt, new int[0]);
            }
        }
    }
}
