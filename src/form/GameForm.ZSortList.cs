/*
 * Builds the per-frame depth-sorted draw lists for the map view. MakeZObjects is the entry point.
 * It first calls MakeZMapChips, which gathers map chips and queues their sprite layers and the
 * extra sprites around buildings. It then queues group work popups and, for each human, its paint
 * entries, speech popups and car-development sprites, before rendering gameObjects_ and the 3D
 * effects. A null frontClips switches both methods into a second mode that only queues
 * back-flagged chips and the factory desk. Depth values are mostly y multiplied by 500, so larger
 * numbers sort later.
 */
using kairo.unity.ui;
using kairo.unity.util;
using main;
using java.lang;
using kairo.unity.graph;
using game.map;
using java.util;
using data;
namespace form
{
    public partial class GameForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Compared with 1 to gate the persistent popups of buildings and humans and the
        /// touch-guide arrows in MakeZObjects.
        /// </summary>
        public int state_;
        private int frame_;
        public int loopCounter_;
        /// <summary>
        /// Set to 13 just before MakeZMapChips runs in MakeZObjects; it is not read anywhere in the
        /// code shown here.
        /// </summary>
        private int errLine_;
        private int drawMapChipCount_;
        /// <summary>
        /// Camera origin; together with VIEW_W and VIEW_H it forms the rectangle that MakeZMapChips
        /// asks the BSP map for.
        /// </summary>
        public int camX_;
        public int camY_;
        /// <summary>
        /// Reusable chip buffer that only grows and never shrinks; drawMapChipCount_ marks how many
        /// leading entries are valid this frame, and later slots may hold stale chips from an
        /// earlier frame.
        /// </summary>
        private System.Collections.Generic.List<MapChip> drawMapChips_;
        /// <summary>
        /// Objects rendered, each with the current frontClips, after all humans have been queued in
        /// MakeZObjects.
        /// </summary>
        public System.Collections.Generic.List<game.GameObject> gameObjects_;
        /// <summary>
        /// View rectangle handed to DrawEffect3D as {VIEW_X, VIEW_Y, VIEW_W, VIEW_H}; only VIEW_W
        /// and VIEW_H are used for the chip range query.
        /// </summary>
        public static int VIEW_X;
        public static int VIEW_Y;
        public static int VIEW_W;
        public static int VIEW_H;
        /// <summary>
        /// Collects the chips to draw, queues each one's depth layers, and then, only when
        /// frontClips is present, walks every building to queue its overlays. With frontClips
        /// present it takes the chips in the camera range and leaves out child and 32768-flagged
        /// chips unless they are under construction. With null it scans the whole map and keeps
        /// only non-child chips that carry the 32768 flag. Those chips get back-list bits, while
        /// the rest get front bits only when they overlap frontClips.
        /// </summary>
        public void MakeZMapChips(Map map, int[] frontClips)
        {
            // Night time with the time effect enabled turns on the flag argument of every chip
            // layer queued below.
            bool timeEffect = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
            bool newFortoress2Flag = apdat_.save_.ints[9] == 1;
            if (frontClips != null)
            {
                int recstCount;
                MapChip[] mapChips;
                // The BSP lookup returns how many chips lie in the camera rectangle and fills
                // mapChips; only the first recstCount entries are read.
                recstCount = map.bspMap_.GetRange(camX_, camY_, VIEW_W, VIEW_H, out mapChips);
                while (drawMapChips_.Count < recstCount) drawMapChips_.Add((MapChip)null);
                drawMapChipCount_ = 0;
                for (int i = 0; i < recstCount; i++)
                {
                    MapChip c;
                    c = mapChips[i];
                    // Child chips are left out unless they are still being constructed, so a
                    // constructing chip is always kept here.
                    if (!c.IsConstructing() && ((MapChipF)c).CheckChild()) continue;
                    // Chips carrying the 32768 flag are left out of this pass unless under
                    // construction; the null-frontClips branch is the only one that collects them.
                    if (!c.IsConstructing() && c.Check(32768)) continue;
                    drawMapChips_[drawMapChipCount_] = c;
                    drawMapChipCount_++;
                }
            }
            else
            {
                drawMapChipCount_ = 0;
                for (int j = 0; j < map.mapchips_.Length; j++)
                {
                    for (int k = 0; k < map.mapchips_[j].Length; k++)
                    {
                        for (int l = 0; l < map.mapchips_[j][k].Length; l++)
                        {
                            // Empty cells in the jagged map array are skipped without ending the
                            // row.
                            if (map.mapchips_[j][k][l] == null) continue;
                            MapChipF mapChip = (MapChipF)map.mapchips_[j][k][l];
                            // Keeps only non-child chips that carry the 32768 flag, which is the
                            // inverse of the filter used in the frontClips branch.
                            if (!mapChip.CheckChild() && mapChip.Check(32768))
                            {
                                // Grows the buffer one slot at a time because the total is not
                                // known in advance here.
                                if (drawMapChips_.Count <= drawMapChipCount_) drawMapChips_.Add((MapChip)null);
                                drawMapChips_[drawMapChipCount_] = (MapChip)mapChip;
                                drawMapChipCount_++;
                            }
                            // Stops scanning the rest of this innermost row at the first chip that
                            // fails CheckSpace, whether or not that chip was kept.
                            if (!mapChip.CheckSpace()) break;
                        }
                    }
                }
            }
            int layerOffsetX;
            int layerOffsetY;
            layerOffsetX = 0;
            layerOffsetY = 0;
            // num snapshots the count so that the loop covers exactly the chips gathered above.
            for (int i = 0, num = drawMapChipCount_; i < num; i++)
            {
                MapChipF chipF;
                chipF = (MapChipF)drawMapChips_[i];
                int x;
                x = chipF.GetDrawX() + layerOffsetX;
                int y;
                y = chipF.GetDrawY() + layerOffsetY;
                int depth;
                // Base sort key for the chip; each depth layer below adds its own offset to it.
                depth = chipF.GetDepth(layerOffsetY);
                int bitsFront;
                bitsFront = 0;
                if (timeEffect) bitsFront = 1;
                ChipModel model;
                model = chipF.GetModel();
                Seb seb;
                seb = GetChipSeb(chipF);
                int frame;
                frame = chipF.GetFrame();
                // A chip under construction is drawn with the fixed chip model 213 at its build
                // frame instead of its own model and animation.
                if (chipF.IsConstructing())
                {
                    model = apdat_.chipModels_[213];
                    frame = chipF.GetBuildFrame();
                    seb = model.GetSeb();
                }
                else
                {
                    Building b;
                    b = chipF.GetBuilding();
                    // A production animation plays only when the stock is below GetValue(true,
                    // -1), the building is linked to a gate, it is not upgrading and its model
                    // defines animation steps.
                    if (b != null && b.stock_ < b.GetValue(true, -1) && b.linkedGate_ && !b.isUpgrade_ && b.model_.productAnimation_.Length > 0)
                    {
                        // Steps through productAnimation_ every 5 counts. For example, count_ 23
                        // with 3 steps gives 23/5 = 4, and 4 % 3 = 1, so step 1 is added to the
                        // frame.
                        frame += b.model_.productAnimation_[(b.count_ / 5) % b.model_.productAnimation_.Length];
                    }
                    // An active labo task moves to the next frame.
                    if (b != null && b.laboTask_ != null && b.laboTask_.type_ != -1)
                    {
                        frame++;
                    }
                }
                int sx;
                int sy;
                sx = chipF.GetXi();
                sy = chipF.GetYi();
                // Chips without a model queue nothing.
                if (model != null)
                {
                    // Models with the 1024 flag are skipped entirely.
                    if (model.Check(1024)) continue;
                    int[] clip;
                    int zlist;
                    clip = null;
                    zlist = 0;
                    bool building;
                    building = model.Check(2);
                    // Models with flag 2 are pulled 500000 earlier, which is 1000 rows on the
                    // y*500 scale, so they sort behind ordinary objects.
                    if (building) depth -= 500000;
                    // Screen bounds of the chosen sprite frame; they are used for the front-clip
                    // overlap test.
                    clip = apdat_.GetBRectSeb(seb, x, y, frame);
                    if (model.Check(32768))
                    {
                        // Back-flagged models are passed a null clip on purpose, so they always
                        // get bit 2 (list 1) whatever frontClips holds.
                        zlist = GetZListBitsBack(null, clip);
                    }
                    else
                    {
                        // Other models get bit 1 (list 0) only when their bounds touch frontClips;
                        // with a null frontClips they get 0 and are not queued.
                        zlist = GetZListBitsFront(frontClips, clip);
                    }
                    Building b;
                    b = chipF.GetBuilding();
                    // Queues one entry per depth layer of this frame; each layer entry gives [0]
                    // the layer index and [1] the depth offset.
                    for (int l = 0; l < model.depthLayers_[frame].Length; l++)
                    {
                        int buildingY;
                        buildingY = depth + model.depthLayers_[frame][l][1];
                        if (b != null)
                        {
                            // Scaffolding cases: a constructing or upgrading building is pushed
                            // earlier so that the overlays drawn at later depths stay in front of
                            // it.
                            if (b.IsConstructing() || b.isUpgrade_)
                            {
                                // On a 2x2 footprint the shift is 7500 while constructing and 6000
                                // while upgrading; any other footprint is shifted by 1000.
                                if (model.sizeWidth_ == 2 && model.sizeHeight_ == 2)
                                {
                                    if (b.IsConstructing())
                                    {
                                        buildingY -= 7500;
                                    }
                                    else
                                    {
                                        buildingY -= 6000;
                                    }
                                }
                                else
                                {
                                    buildingY -= 1000;
                                }
                            }
                        }
                        // The id packs the model id times 10000, and the chip is passed so that
                        // its coordinates get stamped on each queued entry.
                        if (zlist > 0) InsertGameObjectLayer(zlist, 3, model.id_ * 10000, buildingY, model.GetSebId(1), frame, x, y, bitsFront, model.depthLayers_[frame][l][0], (MapChip)chipF);
                    }
                }
            }
            // Building overlays are only produced in the frontClips mode; the null mode stops
            // after the chip layers.
            if (frontClips != null)
            {
                foreach (Building building2 in map.buildings_)
                {
                    ChipModel mod;
                    mod = building2.model_;
                    int frame;
                    frame = building2.frame_;
                    int depth;
                    depth = 0;
                    // The building depth is the largest layer offset of the current frame,
                    // starting from 0, so it is never negative before the base is added.
                    for (int i = 0; i < mod.depthLayers_[frame].Length; i++)
                    {
                        if (depth < mod.depthLayers_[frame][i][1]) depth = mod.depthLayers_[frame][i][1];
                    }
                    MapChip chip;
                    chip = building2.mapchip_;
                    int x;
                    x = chip.GetDrawX() + layerOffsetX;
                    int y;
                    y = chip.GetDrawY() + layerOffsetY;
                    int z;
                    z = chip.GetDepth(layerOffsetY);
                    // Places overlays 500 (one row) past the deepest layer of the building, on top
                    // of its chip depth.
                    depth = depth + 500 + z;
                    bool fukidashi;
                    fukidashi = false;
                    if (building2 != null)
                    {
                        fukidashi = building2.drawFukidashiNo_ != -1 || (building2.fukidashiNo_ != -1);
                    }
                    int[] labo;
                    labo = null;
                    if (building2 != null)
                    {
                        // The power-up effect shows when a flag-33554432 building is toggled on or
                        // when speedUp_ is set; its position comes from POWERUPLABO_EFFECT indexed
                        // by rotation.
                        if (((building2.Check(33554432) && building2.isToggle_) || building2.speedUp_))
                        {
                            labo = ChipModel.POWERUPLABO_EFFECT[building2.GetRotateDirect()];
                            int offsetX;
                            offsetX = 0;
                            int offsetY;
                            offsetY = 0;
                            int ob;
                            ob = 0;
                            // Footprints at least two wide and one high shift the effect by (-15,
                            // -7) and lower its back-half depth from 14 to 4 rows past z.
                            if (building2.model_.sizeWidth_ >= 2 && building2.model_.sizeHeight_ == 1)
                            {
                                offsetX = -15;
                                offsetY = -7;
                                ob = -10;
                            }
                            // Back half of the effect (Join(0,1)) sits at a fixed number of rows
                            // past the chip depth; its frame advances once every two loop counts
                            // and wraps at the seb's frame count.
                            InsertGameObjectLayer(1, 5, mod.id_ * 10000, z + (14 + ob) * 500, 102, formMan_.loopCounter_ / 2 % apdat_.resGame_.seb[102].GetMaxFrame(), x + labo[0] + offsetX, y + labo[1] + offsetY, 0, BitUtil.Join((short)0, (short)1), chip);
                            // Front half (Join(1,1)) uses the building depth, so it draws over the
                            // building itself.
                            InsertGameObjectLayer(1, 5, mod.id_ * 10000, depth, 102, formMan_.loopCounter_ / 2 % apdat_.resGame_.seb[102].GetMaxFrame(), x + labo[0] + offsetX, y + labo[1] + offsetY, 0, BitUtil.Join((short)1, (short)1), chip);
                        }
                    }
                    if (building2 != null)
                    {
                        // Model 221 shows a sponsor TV icon only when a sponsor is set and the
                        // building is linked to a gate.
                        if (building2.model_.id_ == 221 && building2.sponsor_ != -1)
                        {
                            if (building2.linkedGate_)
                            {
                                SponsorData sponsor;
                                sponsor = building2.GetSponsor();
                                int[] offet;
                                offet = ChipModel.TVICON_POS[building2.GetRotateDirect()];
                                int seed;
                                // The last argument is 230 plus the value returned by
                                // Util.Random(20).
                                seed = 230 + Util.Random(20);
                                apdat_.InsertGameObject(0, 5, mod.id_ * 10000, depth, 104, offet[2] + sponsor.tvIcon_, x + offet[0], y + offet[1], 0, -1, seed);
                            }
                        }
                    }
                    if (building2 != null)
                    {
                        // Model 249 draws its hen_ sprite unless the building is still
                        // constructing; the depth follows the hen's own y plus 2 rows rather than
                        // the building depth.
                        if (building2.model_.id_ == 249 && !building2.IsConstructing())
                        {
                            int[] offset;
                            offset = Building.GetHenOffset();
                            int dx;
                            dx = x + offset[0];
                            int dy;
                            dy = y + offset[1];
                            int depthSort;
                            depthSort = (y + offset[1] + 2) * 500;
                            int henFrame;
                            henFrame = building2.hen_.frame_;
                            int henKind;
                            henKind = 0;
                            // Idle state alternates between two frames every 10 hen frames. Five
                            // or more eggs add 2; otherwise being unlinked or upgrading adds 4, so
                            // the idle kind ranges from 0 to 5.
                            if ((int)building2.hen_.state_ == 0)
                            {
                                henKind = henFrame / 10 % 2;
                                if (building2.hen_.eggs_.Count >= 5)
                                {
                                    henKind += 2;
                                }
                                else if (!building2.linkedGate_ || building2.isUpgrade_)
                                {
                                    henKind += 4;
                                }
                            }
                            else if (building2.hen_.state_ == Building.HenParam.State.Spawn)
                            {
                                // Spawn uses cumulative thresholds on the hen frame: below 2 gives
                                // 0, below 6 gives 6, below 8 gives 7, below 10 gives 8, and
                                // anything later gives 9. For example, frame 7 falls in the third
                                // band and yields 7.
                                henKind = building2.hen_.frame_;
                                int cnt;
                                cnt = 0;
                                if (henKind < (cnt += 2))
                                {
                                    henKind = 0;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 6;
                                }
                                else if (henKind < (cnt += 2))
                                {
                                    henKind = 7;
                                }
                                else if (henKind < (cnt += 2))
                                {
                                    henKind = 8;
                                }
                                else
                                {
                                    henKind = 9;
                                }
                            }
                            else if (building2.hen_.state_ == Building.HenParam.State.Eat)
                            {
                                // Eat cycles every 99 frames. Below 2 gives 10, then 4-frame bands
                                // alternate 11 and 12 up to frame 30, frames 30 to 35 give 12, and
                                // frames 36 to 38 give 10.
                                henKind = building2.hen_.frame_ % 99;
                                int cnt;
                                cnt = 0;
                                if (henKind < (cnt += 2))
                                {
                                    henKind = 10;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 11;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 12;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 11;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 12;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 11;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 12;
                                }
                                else if (henKind < (cnt += 4))
                                {
                                    henKind = 11;
                                }
                                else if (henKind < (cnt += 6))
                                {
                                    henKind = 12;
                                }
                                else if (henKind < (cnt += 3))
                                {
                                    henKind = 10;
                                }
                                else
                                {
                                    // From frame 39 on, the hen alternates between 1 and 0 every
                                    // 10 frames. For example, 45 gives (6/10 + 1) % 2 = 1, and 49
                                    // gives (10/10 + 1) % 2 = 0.
                                    henKind = ((henKind - 39) / 10 + 1) % 2;
                                }
                            }
                            apdat_.InsertGameObject(0, 5, mod.id_ * 10000, depthSort, 142, henKind, dx, dy, 0, -1, -1);
                        }
                    }
                    if (building2.model_.id_ == 211)
                    {
                        // Model 211 gets one stand sprite per FACTORY_STAND entry, each sorted by
                        // its own y offset on top of the chip depth.
                        for (int i = 0; i < AppData.FACTORY_STAND.Length; i++)
                        {
                            int sx;
                            sx = x + AppData.FACTORY_STAND[i][0];
                            int sy;
                            sy = y + AppData.FACTORY_STAND[i][1];
                            int sd;
                            sd = z + AppData.FACTORY_STAND[i][1] * 500;
                            InsertGameObject(1, 5, 0, sd, 107, 0, sx, sy, 0, null);
                        }
                    }
                    if (building2.model_.id_ == 241 || building2.model_.id_ == 286 || building2.model_.id_ == 287)
                    {
                        // Rotation 1 mirrors the attachment, using frame 4 at x+54; the other
                        // direction uses frame 2 at x+6. Both sit 21 pixels above the chip.
                        if (building2.model_.GetRotateDirect(building2.frame_) == 1)
                        {
                            InsertGameObject(1, 40, 0, z + 500, building2.model_.id_, 4, x + (60 - 6), y + (-21), 0);
                        }
                        else
                        {
                            InsertGameObject(1, 40, 0, z + 500, building2.model_.id_, 2, x + 6, y + (-21), 0);
                        }
                    }

                    if (building2.model_.id_ == 273)
                    {
                        // The frame is driven by FormManager.GetInstance().loopCounter_ at half
                        // speed, and the sprite is drawn 200 pixels above the chip.
                        InsertGameObject(1, 5, 0, z + 8000, 151, form.FormManager.GetInstance().loopCounter_ / 2 % apdat_.resGame_.seb[151].GetMaxFrame(), x, y - 200, 0);
                    }
                    if (building2 != null)
                    {
                        // Construction and upgrade both draw the model's build seb, bounded by the
                        // seb's last frame.
                        if (building2.isConstruct_ || building2.isUpgrade_)
                        {
                            int sebId;
                            sebId = mod.GetBuildSebId();
                            Seb seb;
                            seb = apdat_.resGame_.seb[sebId];
                            int[] rect;
                            rect = apdat_.GetBRectSeb(seb, x, y, seb.GetMaxFrame() - 1);
                            // Raises the top of the bounds by 15 and grows the height by 15, so
                            // the bottom edge stays put and only the upward reach widens for the
                            // clip test.
                            rect[1] = rect[1] - 15;
                            rect[3] = rect[3] + 15;
                            long time;
                            long timeMax;
                            time = 0;
                            timeMax = 0;
                            if (building2.isConstruct_)
                            {
                                time = building2.progressConstructTime_;
                                timeMax = building2.model_.GetBuildTime();
                            }
                            else
                            {
                                time = building2.progressUpgradeTime_;
                                timeMax = building2.GetUpgradeTime(-1);
                            }
                            int buildFrame;
                            int buildFrameMax;
                            // Progress is turned into build frames at 50 time units per frame. For
                            // example, time 1230 gives buildFrame 24 and seb frame 12, which is
                            // then clamped to the last frame.
                            buildFrame = (int)(time / 50L);
                            buildFrameMax = (int)(timeMax / 50L);
                            int i;
                            i = buildFrame / 2;
                            if (i >= seb.GetMaxFrame())
                            {
                                i = seb.GetMaxFrame() - 1;
                            }
                            int zlist;
                            // Every construction overlay uses this single front-list test; when it
                            // is 0, nothing below is queued.
                            zlist = GetZListBitsFront(frontClips, rect);
                            if (zlist != 0)
                            {
                                // The build sprite is left out until some progress exists.
                                if (time > 0L)
                                {
                                    InsertGameObject(zlist, 5, 0, z, sebId, i, x, y, 0);
                                }
                                bool human;
                                human = false;
                                // Workers are drawn only if some human in humans_[2] has this
                                // building as its construction site and its first script id is 13.
                                for (int h = 0; h < apdat_.humans_[2].Size(); h++)
                                {
                                    game.Human hu;
                                    hu = (game.Human)apdat_.humans_[2].ElementAt(h);
                                    if (hu.GetConstructionSite() == building2 && hu.GetFirstScriptId() == 13)
                                    {
                                        human = true;
                                    }
                                }
                                if (human)
                                {
                                    // Seb 66 loops until the last seb-67-length stretch of the
                                    // build, and then seb 67 plays once. For example, with
                                    // buildFrameMax 100 and 8 frames, buildFrame 91 still loops
                                    // 66, while 95 shows 67 frame 3.
                                    if (buildFrame < buildFrameMax - apdat_.resGame_.seb[67].GetMaxFrame())
                                    {
                                        int moveFrame;
                                        moveFrame = (buildFrame / 2) % apdat_.resGame_.seb[66].GetMaxFrame();
                                        InsertGameObject(zlist, 5, 0, z + 7000, 66, moveFrame, x, y, 0);
                                    }
                                    else
                                    {
                                        int moveFrame;
                                        moveFrame = buildFrame - (buildFrameMax - apdat_.resGame_.seb[67].GetMaxFrame());
                                        moveFrame = AppData.Clamp(moveFrame, 0, apdat_.resGame_.seb[67].GetMaxFrame() - 1);
                                        InsertGameObject(zlist, 5, 0, z + 7000, 67, moveFrame, x, y, 0);
                                    }
                                    if (building2.IsConstructing())
                                    {
                                        // The crane appears only on footprints larger than one
                                        // tile and only during construction, anchored at the
                                        // building's first chip.
                                        if (mod.GetWidthNum() > 1 || mod.GetHeightNum() > 1)
                                        {
                                            MapChipF centerChip;
                                            centerChip = building2.mapchips_[0][0];
                                            int centerDepth;
                                            centerDepth = centerChip.GetDepth(0) + 7000;
                                            int timeBuf;
                                            timeBuf = 0;
                                            // The total crane cycle length is the sum of every
                                            // entry's duration, column 1.
                                            foreach (int[] craneAnimation in ChipModel.CRANE_ANIMATION)
                                            {
                                                timeBuf += craneAnimation[1];
                                            }
                                            int time2;
                                            // Walks the cumulative durations to find the active
                                            // entry. For example, durations 4 and 6 give a cycle
                                            // of 10, buildFrame 23 gives 3, and so the first entry
                                            // is chosen; a column-2 value of 1 adds 10 to its
                                            // frame.
                                            time2 = buildFrame % timeBuf;
                                            timeBuf = 0;
                                            foreach (int[] craneAnimation2 in ChipModel.CRANE_ANIMATION)
                                            {
                                                timeBuf += craneAnimation2[1];
                                                if (time2 < timeBuf)
                                                {
                                                    time2 = craneAnimation2[0];
                                                    if (craneAnimation2[2] == 1)
                                                    {
                                                        time2 += 10;
                                                    }
                                                    InsertGameObject(zlist, 5, 0, centerDepth, 65, time2, centerChip.GetDrawX() + 30, centerChip.GetDrawY() + 20, 0);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // Type 17 carries the chip position packed with BitUtil.Join and
                                // is queued whenever the clip test passes, even before any
                                // progress.
                                InsertGameObject(zlist, 17, BitUtil.Join((short)chip.GetXi(), (short)chip.GetYi()), z + 500 * 25, 0, 0, x + 30, y - 15, 0);
                            }
                        }
                    }
                    if (mod.id_ == 204 && !building2.IsConstructing())
                    {
                        int fieldFrame;
                        // Model 204 animates every 5 counts; its x offset grows from 22 to 42 when
                        // the building frame is 2 or more.
                        fieldFrame = building2.count_ / 5 % apdat_.resGame_.seb[96].GetMaxFrame();
                        int ofy;
                        ofy = 22;
                        if (building2.frame_ >= 2)
                        {
                            ofy = 42;
                        }
                        InsertGameObject(1, 5, mod.id_ * 10000, depth, 96, fieldFrame, x + ofy, y - 43, 0);
                    }
                    if (mod.IsProduct() && building2.CheckCrop())
                    {
                        int sebId;
                        sebId = mod.GetCropSebId();
                        if (sebId != -1)
                        {
                            int cropFrame;
                            // The crop frame is taken from Graph.Easing between 0 and the crop
                            // seb's last frame, using GetValue(true, -1) and stock_.
                            cropFrame = Graph.Easing(0, apdat_.resGame_.seb[sebId].GetMaxFrame() - 1, building2.GetValue(true, -1), building2.stock_, 0);
                            int erodeOffsetY;
                            erodeOffsetY = 10;
                            if (mod.id_ == 204)
                            {
                                erodeOffsetY += 35;
                            }
                            // The loopCounter_/10 % 2 term bobs the icon by one pixel, switching
                            // every 10 loops; model 204 lifts it an extra 35 pixels.
                            InsertGameObject(1, 5, 0, depth + 1, sebId, cropFrame, x + (30), y - erodeOffsetY - loopCounter_ / 10 % 2, 0);
                        }
                    }
                    if (mod.id_ == 249 && !building2.IsConstructing() && !building2.isUpgrade_)
                    {
                        int erodeOffsetY;
                        erodeOffsetY = 10;
                        // The egg count is passed in the seb slot of the type 38 object. With no
                        // eggs, a linked building shows count 0 only when grain has run out.
                        if (building2.hen_.eggs_.Count > 0)
                        {
                            InsertGameObject(1, 38, 0, depth + 1, building2.hen_.eggs_.Count, 0, x + 30, y - erodeOffsetY - loopCounter_ / 10 % 2, 0);
                        }
                        else if (building2.linkedGate_)
                        {
                            if (apdat_.GetGrain() <= 0)
                            {
                                InsertGameObject(1, 38, 0, depth + 1, 0, 0, x + 30, y - erodeOffsetY - loopCounter_ / 10 % 2, 0);
                            }
                        }
                    }
                    if ((mod.id_ == 206 || mod.id_ == 207) || mod.id_ == 250)
                    {
                        int depth2;
                        // This lands 490 before the building depth, and a further 1000 earlier
                        // while constructing or upgrading, so it stays behind the scaffolding.
                        depth2 = depth - 500 + 10;
                        if (building2.IsConstructing() || building2.isUpgrade_)
                        {
                            depth2 -= 1000;
                        }
                        InsertGameObject(1, 15, BitUtil.Join((short)chip.GetXi(), (short)chip.GetYi()), depth2, 0, 0, x, y, 0);
                    }
                    if (building2.laboTask_ != null && building2.laboTask_.type_ != -1)
                    {
                        InsertGameObject(1, 19, 0, depth + 1, 0, 0, x, y, 0, chip);
                    }
                    if (mod.id_ == 254)
                    {
                        if (building2.car_ != null)
                        {
                            int direct;
                            direct = building2.GetRotateDirect();
                            // The car is positioned by PARKING_OFFSET for the rotation, and the
                            // seb slot carries twice the direction.
                            InsertGameObject(1, 41, building2.car_.id_, depth + 1, direct * 2, 0, x + 30 + ChipModel.PARKING_OFFSET[direct][0], y + 15 + ChipModel.PARKING_OFFSET[direct][1], 0, chip);
                        }
                    }
                    if (fukidashi)
                    {
                        MapChip chip2;
                        chip2 = building2.mapchip_;
                        int size;
                        int height;
                        size = mod.GetWidthNum();
                        height = mod.GetHeightNum();
                        int fukidashiX;
                        int fukidashiY;
                        int fukidashiZ;
                        int heightOffset;
                        // Centres the popup over the footprint. For example, width 2 and height 1
                        // give x +30 -15 +0 = +15 and y +15 -7 -0 = +8 from the chip's draw
                        // position, using integer halves.
                        fukidashiX = chip2.GetDrawX() + 30 - ((size - 1) * 30 / 2) + ((height - 1) * 30 / 2);
                        fukidashiY = chip2.GetDrawY() + 15 - ((size - 1) * 15 / 2) - ((height - 1) * 15 / 2);
                        fukidashiZ = depth + 500;
                        // The popup is lifted 30 pixels plus the building height, or a flat 15 for
                        // models with flag 2.
                        heightOffset = -30 - building2.GetHeight();
                        if (mod.Check(2))
                        {
                            heightOffset = -15;
                        }
                        fukidashiX += layerOffsetX;
                        fukidashiY += layerOffsetY + heightOffset;
                        // The one-shot popup drawFukidashiNo_ wins over the persistent
                        // fukidashiNo_; numbers 57 and 58 use type 39 with the chip position
                        // packed in.
                        if (building2.drawFukidashiNo_ != -1)
                        {
                            if (building2.drawFukidashiNo_ == 57 || building2.drawFukidashiNo_ == 58)
                            {
                                apdat_.InsertGameObject(0, 39, -1, fukidashiZ, BitUtil.Join((short)building2.mapchip_.GetXi(), (short)building2.mapchip_.GetYi()), building2.drawFukidashiNo_, fukidashiX, fukidashiY, 0, building2.drawFukidashiTime_, -1);
                            }
                            else
                            {
                                apdat_.InsertGameObject(0, 0, -1, fukidashiZ, 30, building2.drawFukidashiNo_, fukidashiX, fukidashiY, 0, building2.drawFukidashiTime_, -1);
                            }
                            // Advances the one-shot timer once per build of the list and clears
                            // the popup when it reaches its maximum, so building the list twice in
                            // one frame would shorten it.
                            if (++building2.drawFukidashiTime_ >= building2.drawFukidashiTimeMax_)
                            {
                                building2.drawFukidashiNo_ = -1;
                            }
                        }
                        else if (building2.fukidashiNo_ != -1 && state_ == 1)
                        {
                            // The persistent popup is only drawn while state_ is 1.
                            apdat_.InsertGameObject(0, 0, -1, fukidashiZ, 30, building2.fukidashiNo_, fukidashiX, fukidashiY, 0, building2.fukidashiTime_, -1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Inclusive rectangle-overlap test between frontClips and rect, both given as {x, y, w,
        /// h}; a null frontClips counts as a hit and returns 1.
        /// </summary>
        public int GetZListBits(int[] frontClips, int[] rect)
        {
            if (frontClips == null) return 1;
            int z;
            z = 0;
            // Edges that only touch still count. For example, clip {0,0,100,100} and rect
            // {100,50,10,10} give 0<=110, 0<=60, 100>=100 and 100>=50, so the result is 1.
            if (((((frontClips[0] <= rect[0] + rect[2]) && (frontClips[1] <= rect[1] + rect[3])) && (frontClips[0] + frontClips[2] >= rect[0])) && (frontClips[1] + frontClips[3] >= rect[1])))
            {
                z = 1;
            }
            return z;
        }
        /// <summary>
        /// Same overlap test, but a null frontClips returns 0, so nothing is queued to the front
        /// list in the null mode.
        /// </summary>
        public int GetZListBitsFront(int[] frontClips, int[] rect)
        {
            if (frontClips == null) return 0;
            int z;
            z = 0;
            if (((((frontClips[0] <= rect[0] + rect[2]) && (frontClips[1] <= rect[1] + rect[3])) && (frontClips[0] + frontClips[2] >= rect[0])) && (frontClips[1] + frontClips[3] >= rect[1])))
            {
                z = 1;
            }
            return z;
        }
        /// <summary>
        /// Variant taking the rectangle as separate x, y, width and height values instead of an
        /// array.
        /// </summary>
        public int GetZListBitsFront(int[] frontClips, int x, int y, int width, int height)
        {
            if (frontClips == null) return 0;
            int z;
            z = 0;
            if (((((frontClips[0] <= x + width) && (frontClips[1] <= y + height)) && (frontClips[0] + frontClips[2] >= x)) && (frontClips[1] + frontClips[3] >= y)))
            {
                z = 1;
            }
            return z;
        }
        /// <summary>
        /// Back-list bit: 2 (list 1) when frontClips is null, otherwise 0; rect is not read.
        /// </summary>
        public int GetZListBitsBack(int[] frontClips, int[] rect)
        {
            if (frontClips == null) return 2;
            return 0;
        }
        /// <summary>
        /// Rebuilds the draw lists for a frame: the map chips first, then group popups, then humans
        /// and gameObjects_, or the factory desk in the null-frontClips mode. humansNum limits how
        /// much of the humans array is read.
        /// </summary>
        public void MakeZObjects(Map map, game.Human[] humans, int humansNum, int[] frontClips)
        {
            bool timeEffect = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
            bool newFortoress2Flag = apdat_.save_.ints[9] == 1;
            int frontOffsetX;
            int frontOffsetY;
            frontOffsetX = 0;
            frontOffsetY = 0;
            errLine_ = 13;
            // Chip and building entries are queued before any human or popup entry.
            MakeZMapChips(map, frontClips);
            for (int i = 0; i < apdat_.groups_.Length; i++)
            {
                game.Group gr = apdat_.groups_[i];
                // Only groups with non-zero mecWork_ get a progress popup.
                if (gr.mecWork_ != 0)
                {
                    game.Human driverHuman;
                    driverHuman = null;
                    // The popup anchors on the driver when one is set; otherwise it uses the
                    // mechanic with the smallest y, the topmost one on screen.
                    if (gr.driver_ != -1)
                    {
                        driverHuman = apdat_.SearchHuman(gr.driver_);
                    }
                    else if (gr.mechanic_.Size() > 0) for (int mechanicIndex = 0; mechanicIndex < gr.mechanic_.Size(); mechanicIndex++)
                        {
                            game.Human hu;
                            hu = apdat_.SearchHuman((gr.mechanic_.ElementAt(mechanicIndex) as JInteger).IntValue());
                            // The first mechanic found always becomes the candidate, and later
                            // ones replace it only when they are higher up.
                            if (driverHuman == null || hu.y_ < driverHuman.y_)
                            {
                                driverHuman = hu;
                            }
                        }
                    int popupX;
                    int popupY;
                    popupX = 0;
                    popupY = 0;
                    if (driverHuman != null)
                    {
                        popupX = (int)driverHuman.x_ + frontOffsetX;
                        popupY = (int)driverHuman.y_ + frontOffsetY + driverHuman.GetPopHeadOffset();
                    }
                    else
                    {
                        // Without any human, the popup falls back to the group position, shifted 1
                        // left and 18 down.
                        int[] groupPosition;
                        groupPosition = apdat_.GetGroupPosition(i);
                        popupX = groupPosition[0] + frontOffsetX - 1;
                        popupY = groupPosition[1] + frontOffsetY + 18;
                    }

                    popupY += 2;
                    int worldY;
                    // Sorts the popup 20 rows below its anchor, and its three parts take +1, +2
                    // and +3 so that they keep their order.
                    worldY = (popupY + 20) * 500;
                    int durability;
                    int time;
                    int strY;
                    durability = 0;
                    time = 0;
                    strY = popupY - 39;
                    if (gr.mecWork_ == 3)
                    {
                        game.Car car;
                        car = gr.car_;
                        // Progress is expressed per mille (0 to 1000); for repair it is current
                        // durability over the speck value minus 1, and the remaining time is
                        // divided by 1000.
                        durability = car.durability_ * 1000 / (car.GetSpeck(0, true, true) - 1);
                        time = (int)gr.GetRepairTime(car, car.GetSpeck(0, true, true) - car.durability_ - car.repair_) / 1000;
                    }
                    else if (gr.mecWork_ == 4)
                    {
                        data.CarData cd;
                        cd = apdat_.carData_[gr.mecCar_];
                        // Tune, research, analysis and evolution all use mecProgress_ over their
                        // own maximum in float, then truncate to an integer.
                        durability = (int)(((float)gr.mecProgress_) * 1000f / cd.GetTuneProgressMax(gr.mecCarTune_));
                        time = (int)(gr.GetTuneTime(cd, gr.mecCarTune_, (long)(cd.GetTuneProgressMax(gr.mecCarTune_) - gr.mecProgress_)) / 1000L);
                    }
                    else if (gr.mecWork_ == 2)
                    {
                        data.ItemData item;
                        item = apdat_.itemData_[gr.mecResearchItem_];
                        durability = (int)(((float)gr.mecProgress_) * 1000f / item.GetResearchProgressMax());
                        time = (int)(gr.GetResearchTime(item, (long)(item.GetResearchProgressMax() - gr.mecProgress_)) / 1000L);
                    }
                    else if (gr.mecWork_ == 6)
                    {
                        game.Car car;
                        car = gr.car_;
                        durability = (int)(((float)gr.mecProgress_) * 1000f / car.GetAnalysisProgressMax());
                        time = (int)(gr.GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - gr.mecProgress_)) / 1000L);
                    }
                    else if (gr.mecWork_ == 7)
                    {
                        durability = (int)(((float)gr.mecProgress_) * 1000f / apdat_.GetEvolutionTime(gr.mecData_));
                        time = (int)(gr.GetEvolutionTime(gr.mecData_, (long)(apdat_.GetEvolutionTime(gr.mecData_) - gr.mecProgress_)) / 1000L);
                    }
                    else
                    {
                        // Generic work uses mecTime_ over mecMaxTime_ - 1, clamped to at least 1.
                        // For example, 30 and 61 give 30*1000/60 = 500, and the clamp keeps a
                        // maximum of 0 or 1 from dividing by zero.
                        durability = gr.mecTime_ * 1000 / AppData.ClampMin(gr.mecMaxTime_ - 1, 1);
                    }
                    int strFrame;
                    strFrame = gr.GetWorkStrFrame();
                    // A work label frame of -1 suppresses the whole popup, gauge included.
                    if (strFrame != -1)
                    {
                        apdat_.InsertGameObject(0, 10, durability, worldY + 1, 120, 1, popupX - 25, popupY - 42, 0);
                        apdat_.InsertGameObject(0, 5, 0, worldY + 2, 35, strFrame, popupX + 25, strY, 0);
                        // The remaining-time text is added only for the work types that computed a
                        // time above (2, 3, 4, 6 and 7).
                        if (gr.mecWork_ == 2 || gr.mecWork_ == 4 || gr.mecWork_ == 6 || gr.mecWork_ == 3 || gr.mecWork_ == 7)
                        {
                            apdat_.InsertGameObject(0, 27, 0, worldY + 3, time, 0, popupX, popupY - 41 + 2, 0);
                        }
                    }
                }
            }
            // Humans, gameObjects_ and effects are only queued in the frontClips mode.
            if (frontClips != null)
            {
                for (int i = 0; i < humansNum; i++)
                {
                    game.Human hu;
                    hu = humans[i];
                    // Hidden humans queue nothing at all, not even popups.
                    if (!hu.draw_) continue;
                    int humanBelongId;
                    // The human's position in allHumans_ serves as its id in the entries queued
                    // below.
                    humanBelongId = apdat_.allHumans_.IndexOf(hu);
                    int zlist;
                    int timeEffectFlags;
                    zlist = 0;
                    timeEffectFlags = 0;
                    if (apdat_.IsTimeEffectEnable() && apdat_.CheckNightTime())
                    {
                        timeEffectFlags = 1;
                    }
                    int select;
                    select = -1;
                    game.GameObject s;
                    s = GetSelectObject();
                    // When the selected object is a type 7 object holding a human, every human
                    // that shares its character or its car gets the 0xC38 select value.
                    if (s != null && s.type_ == 7)
                    {
                        game.Human selectHuman;
                        selectHuman = s.data_.Get<game.Human>();
                        data.Character selectCharacter;
                        data.Character targetCharacter;
                        game.Car targetCar;
                        selectCharacter = selectHuman.GetCharacter();
                        targetCharacter = hu.GetCharacter();
                        targetCar = hu.car_;
                        if (targetCharacter != null && selectCharacter != null && targetCharacter == selectCharacter)
                        {
                            select = 0xC38;
                        }
                        if (targetCar != null && selectHuman.car_ == targetCar)
                        {
                            select = 0xC38;
                        }
                    }
                    // Replays the human's prepared paint entries, whose columns follow the
                    // InsertGameObject argument order.
                    for (int paintIndex = 0; paintIndex < hu.paintNum_; paintIndex++)
                    {
                        int[] paint;
                        paint = hu.paintInfo_[paintIndex];
                        // Fills a -1 id with the human's index by writing it into paintInfo_
                        // itself, so the value stays there for later frames.
                        if (paint[1] == -1)
                        {
                            paint[1] = humanBelongId;
                        }
                        int paintSelect;
                        paintSelect = select;
                        // A paint entry whose column 9 is not 255 uses its own select value
                        // instead of the highlight.
                        if (paint[9] != 255)
                        {
                            paintSelect = paint[9];
                        }
                        apdat_.InsertGameObject(zlist, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], timeEffectFlags, paint[8], paintSelect);
                    }
                    // The one-shot popup takes priority and is placed 500000 past the first paint
                    // entry's depth so that it draws over everything near it.
                    if (hu.drawFukidashiNo_ != -1)
                    {
                        int drawPopupX;
                        int drawPopupY;
                        drawPopupX = hu.headCenterX_ + frontOffsetX;
                        drawPopupY = hu.headTopY_ + frontOffsetY - 2 + hu.GetPopHeadOffset();
                        apdat_.InsertGameObject(0, 0, -1, hu.paintInfo_[0][2] + 500000, 30, hu.drawFukidashiNo_, drawPopupX, drawPopupY, 0, hu.drawFukidashiTime_, -1);
                        // Advances and expires the one-shot popup in the same way as for
                        // buildings.
                        if (++hu.drawFukidashiTime_ >= hu.drawFukidashiTimeMax_)
                        {
                            hu.drawFukidashiNo_ = -1;
                        }
                    }
                    else if (hu.GetFukidashi() != -1 && hu.fukidashiDelay_ <= 0 && state_ == 1)
                    {
                        int drawPopupX;
                        int drawPopupY;
                        int drawPopupNo;
                        drawPopupX = hu.headCenterX_ + frontOffsetX;
                        drawPopupY = hu.headTopY_ + frontOffsetY - 2 + hu.GetPopHeadOffset();
                        drawPopupNo = hu.GetFukidashi();
                        // Popup numbers 6, 14 to 19 and 31 become object types 11, 12 and 21 at
                        // the human's feet, 4000 past its depth; the others are drawn above the
                        // head.
                        if (drawPopupNo == 6)
                        {
                            apdat_.InsertGameObject(0, 11, humanBelongId, hu.paintInfo_[0][2] + 4000, 30, hu.fukidashiTime_, (int)hu.x_ + frontOffsetX, (int)hu.y_ + frontOffsetY, 0, -1, -1);
                        }
                        else if (drawPopupNo == 14 || drawPopupNo == 15 || drawPopupNo == 16 || drawPopupNo == 17 || drawPopupNo == 18 || drawPopupNo == 19)
                        {
                            apdat_.InsertGameObject(0, 12, humanBelongId, hu.paintInfo_[0][2] + 4000, 30, hu.fukidashiTime_, (int)hu.x_ + frontOffsetX, (int)hu.y_ + frontOffsetY, 0, -1, -1);
                        }
                        else if (drawPopupNo == 31)
                        {
                            apdat_.InsertGameObject(0, 21, humanBelongId, hu.paintInfo_[0][2] + 4000, 30, hu.fukidashiTime_, (int)hu.x_ + frontOffsetX, (int)hu.y_ + frontOffsetY, 0, -1, -1);
                        }
                        else
                        {
                            apdat_.InsertGameObject(0, 0, -1, hu.paintInfo_[0][2] + 500000, 30, hu.GetFukidashi(), drawPopupX, drawPopupY, 0, hu.fukidashiTime_, -1);
                        }
                    }
                    if (hu.type_ == 0)
                    {
                    }
                    else if (hu.type_ == 1 && hu.belong_ != -1)
                    {
                        game.Group gr;
                        gr = apdat_.groups_[hu.belong_];
                        game.Car car;
                        car = gr.car_;
                        // Type 1 humans that belong to a group show the car being developed while
                        // the car is developing or in state 2.
                        if (car.IsDevelop() || car.state_ == 2)
                        {
                            // The base car sprite appears only while mecTime_ is still below
                            // mecMaxTime_.
                            if (gr.mecTime_ < gr.mecMaxTime_)
                            {
                                int carPosX;
                                int carPosY;
                                int carPosZ;
                                carPosX = (int)hu.x_ - 2 + frontOffsetX;
                                carPosY = (int)hu.y_ - 1 + frontOffsetY;
                                carPosZ = carPosY * 500;
                                apdat_.InsertGameObject(0, 5, -1, carPosZ, 20, 0, carPosX, carPosY, 0, -1, -1);
                                carPosZ += 500;
                                if (car.state_ != 3)
                                {
                                    for (int partsIndex = 0; partsIndex < gr.devCarParts_.Length; partsIndex++)
                                    {
                                        int carPartsId;
                                        carPartsId = gr.devCarParts_[partsIndex];
                                        // The parts list ends at the first 0 entry.
                                        if (carPartsId == 0) break;
                                        int carPartsOffsetY;
                                        carPartsOffsetY = 0;
                                        // The y offset depends on the part id: 7 and above gives
                                        // 0, 5 to 6 gives -2, 3 to 4 gives -4, and 1 to 2 gives
                                        // -3.
                                        if (carPartsId >= 7)
                                        {
                                            carPartsOffsetY = 0;
                                        }
                                        else if (carPartsId >= 5)
                                        {
                                            carPartsOffsetY = -2;
                                        }
                                        else if (carPartsId >= 3)
                                        {
                                            carPartsOffsetY = -4;
                                        }
                                        else if (carPartsId >= 1)
                                        {
                                            carPartsOffsetY = -3;
                                        }
                                        // Each part sorts 10 past the one before it, starting 500
                                        // past the car, so parts stack in list order.
                                        apdat_.InsertGameObject(0, 5, -1, carPosZ + (partsIndex + 1) * 10, 21, partsIndex, carPosX, carPosY + carPartsOffsetY, 0, -1, -1);
                                    }
                                }
                            }
                        }
                        bool develop;
                        // Checked again outside the mecTime_ condition, so the type 9 object
                        // carrying the group id shows for the whole development.
                        develop = car.IsDevelop() || car.state_ == 2;
                        if (develop)
                        {
                            int carPosX;
                            int carPosY;
                            int carPosZ;
                            carPosX = (int)hu.x_ - 2 + frontOffsetX - 10;
                            carPosY = (int)hu.y_ - 1 + frontOffsetY;
                            carPosZ = (carPosY + 1) * 500;
                            apdat_.InsertGameObject(0, 9, gr.id_, carPosZ, 0, 0, carPosX, carPosY - 44, 0, -1, -1);
                        }
                    }
                    // Guide 11 marks the driver of group 0 with an arrow 30 pixels above the
                    // human.
                    if (state_ == 1 && apdat_.IsTouchGuideVisible(11))
                    {
                        if (hu.GetCharacter() == apdat_.groups_[0].GetDriver())
                        {
                            apdat_.InsertGameObject(0, 29, 0, (int)((hu.y_ + 10f)) * 500, 0, 2, (int)hu.x_, (int)hu.y_ - 30, 0, -1, -1);
                        }
                    }
                    // Because && binds tighter than ||, the car-id check against save_.ints[90]
                    // applies only to guide 18; guides 15 and 16 mark every group member.
                    if ((state_ == 1 && hu.type_ == 1 && hu.belong_ != -1) && (apdat_.IsTouchGuideVisible(15) || apdat_.IsTouchGuideVisible(16) || apdat_.IsTouchGuideVisible(18) && apdat_.save_.ints[90] == hu.car_.id_))
                    {
                        apdat_.InsertGameObject(0, 29, 0, (int)((hu.y_ + 10f)) * 500, 0, 2, (int)hu.x_, (int)hu.y_ - 30, 0, -1, -1);
                    }
                }
                // Rendering follows all insertions, so every entry queued above is already present
                // when each object renders.
                for (int i = 0; i < gameObjects_.Count; i++)
                {
                    game.GameObject go;
                    go = gameObjects_[i];
                    go.Render(frontClips);
                }
                // 3D effects are drawn with the camera origin and the view rectangle.
                apdat_.DrawEffect3D(camX_, camY_, new int[]{
                    VIEW_X,
                    VIEW_Y,
                    VIEW_W,
                    VIEW_H
                });
                }
            else
            {
                int deskIndex;
                MapChip factoryChip;
                int[] offset;
                deskIndex = apdat_.save_.ints[16];
                factoryChip = apdat_.mapFactory_.GetFactoryChip().mapchip_;
                // The desk entry selected by save_.ints[16] gives [x, y, w, h] relative to the
                // factory chip.
                offset = AppData.FACTORY_DESK[deskIndex];

                // The first desk half sorts by its top y; the second sits at the far corner offset
                // by 2, sorting 1 row before its own y.
                apdat_.InsertGameObject(1, 5, 0, (factoryChip.GetDrawY() + offset[1]) * 500, 41, deskIndex * 2, factoryChip.GetDrawX() + offset[0], factoryChip.GetDrawY() + offset[1], 0);
                apdat_.InsertGameObject(1, 5, 0, (factoryChip.GetDrawY() + offset[1] + offset[3] + 2 - 3) * 500, 41, deskIndex * 2 + 1, factoryChip.GetDrawX() + offset[0] + offset[2] + 2, factoryChip.GetDrawY() + offset[1] + offset[3] + 2, 0);
            }
        }
        /// <summary>
        /// Overload that passes a flag of 0.
        /// </summary>
        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer, MapChip chip = null)
        {
            InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, chip);
        }
        /// <summary>
        /// Queues the same entry into list 0 when bit 1 is set and into list 1 when bit 2 is set,
        /// so bits 3 put it in both lists.
        /// </summary>
        public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, MapChip chip = null)
        {
            for (int zIndex = 0; zIndex < 2; zIndex++)
            {
                if (BitUtil.Check(zlistBits, 1 << zIndex))
                {
                    int[] gameObject;
                    gameObject = apdat_.InsertGameObject(zIndex, type, id, depth, seb, frame, x, y, flag, layer);
                    if (chip != null)
                    {
                        // Stamps the chip into slot 11 as x<<20 | y<<10 | layer. For example, x 3,
                        // y 5 and layer 1 give 3145728 + 5120 + 1 = 3150849; y and layer must stay
                        // below 1024 to avoid overlapping.
                        gameObject[11] = (chip.GetXi() << 20) | (chip.GetYi() << 10) | chip.GetLayer();
                    }
                }
            }
        }
    }


}
