/*
 * Parses a line-based text map into a grid of per-cell chip stacks plus lot, lane, course and grid
 * data, then keeps that grid and its derived state consistent as models are built and removed.
 * Placement goes through PlaceChips and Attach, removal through Destruct, and these update the
 * stacks, the BSP index, the per-model tables and the building lists together; on a factory map
 * UpdateLinkGate then recomputes which walkable cells are reached from city road chips and which
 * buildings touch them. Route searches, save and restore, and the race-course builder Setup all
 * read that same grid. Load has to run first, since it allocates the per-cell arrays.
 */
using System;
using System.Collections.Generic;
using data;
using java.io;
using java.util;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.bsp;
using main;

namespace game.map
{
	/// <summary>
	/// A map read from a .mab file (text, one keyword per line; see LoadText): a grid of chip stacks
	/// (index 0 = top), the factory lot and its facilities, or a race course built from its corner cells.
	/// </summary>
	public class Map
	{
		/// <summary>
		/// One wall segment on the ground plane (y = 0) with a 2D normal. The BSP map sees it as a
		/// circle centred on the segment's midpoint with half the segment length as radius, so the
		/// circle covers the whole segment: for (0,0)-(6,8) the centre is (3,4) and the radius is
		/// 5.
		/// </summary>
		public class WallObject : IBspObject
		{
			public Vector3D p1_, p2_, normal_;
			private BspKey bspKey_;
			public WallObject(float x1, float z1, float x2, float z2, float nx, float nz)
			{
				p1_ = new Vector3D(x1, 0, z1);
				p2_ = new Vector3D(x2, 0, z2);
				normal_ = new Vector3D(nx, 0, nz);
			}

			public void SetBspKey(BspKey key)
			{
				bspKey_ = key;
			}

			public BspKey GetBspKey()
			{
				return bspKey_;
			}

			public float GetBoundingCircleX()
			{
				return (p1_.GetX() + p2_.GetX()) / 2;
			}

			public float GetBoundingCircleY()
			{
				return (p1_.GetZ() + p2_.GetZ()) / 2;
			}

			public float GetHitRadius()
			{
				float dx = p2_.GetX() - p1_.GetX(), dz = p2_.GetZ() - p1_.GetZ();
				return (float)Math.Sqrt(dx * dx + dz * dz) / 2;
			}
		}

		/// <summary>
		/// Model ids compared against GetModelId: grass is turned into floor by SetLot, floor costs
		/// more in weighted routes, city road chips seed UpdateLinkGate, and the factory always
		/// gets a Building.
		/// </summary>
		public const int CHIP_GRASS = 1, CHIP_FLOOR = 2, CHIP_CITY_ROAD = 51, CHIP_FACTORY = 210;
		/// <summary>Geology of each road type (-1: take the chip model's own).</summary>
		public static readonly int[] ROAD_GEOLOGY = { 0, 1, 2, -1, 3, 4, -1, -1 };

		private AppData apdat_;
		private string file_;
		private bool factory_;
		private bool loading_;
		/// <summary>
		/// Map size in cells; set only by the "size" line, which also reallocates every per-cell
		/// array.
		/// </summary>
		private int w_, h_;
		/// <summary>
		/// Indexed [y][x][layer] with layer 0 on top; an empty cell holds a one-element array
		/// containing null, so s[0] == null is the test for empty.
		/// </summary>
		public MapChip[][][] mapchips_;
		/// <summary>
		/// Lot rectangle as x, y, w, h in cells.
		/// </summary>
		public int[] lot_ = new int[4];
		/// <summary>
		/// Filled from lot_ at the end of Load; afterwards SetLot only adds cells to it.
		/// </summary>
		public bool[][] lotMap_;
		/// <summary>
		/// True for walkable cells reached from a city road chip; recomputed from scratch by
		/// UpdateLinkGate.
		/// </summary>
		public bool[][] linkGateMap_;
		public Vector buildings_ = new Vector();
		/// <summary>
		/// Buildings whose surrounding influence must be recomputed; Attach adds every newly
		/// attached building here.
		/// </summary>
		public Vector invalidBuildings_ = new Vector();
		/// <summary>
		/// Both tables are indexed by model id and sized to the chip model count in Load;
		/// modelTable_ holds anchor chips (one per placed footprint), not every chip of a
		/// footprint.
		/// </summary>
		public List<Building>[] modelBuildings_;
		public List<MapChip>[] modelTable_;
		public BspMap<MapChip> bspMap_;
		/// <summary>
		/// Pixel rectangle that bounds the view cells in screen space; written by UpdateViewRange.
		/// </summary>
		public int viewX_, viewY_, viewW_, viewH_;
		public UnityEngine.Color[][] lightMap_;
		public int[][] onMapTime_;
		public int[][][] rippleMap_;
		public bool update_ = true;
		public int[][][] trafficLanes_ = new int[0][][];
		/// <summary>
		/// Road types listed on the "roads" line; GetRoad answers 0 for any index outside it.
		/// </summary>
		public int[] roads_ = { 0 };
		public int[] tire_ = { 0, 1 };
		// レース
		public EntryData entry_;
		/// <summary>
		/// Course sections alternate: even indices are straights, odd ones corners, and
		/// checkPoints_ follows the same indexing.
		/// </summary>
		public CourseNode[] course_ = new CourseNode[0];
		public CheckPoint[] checkPoints_ = new CheckPoint[0];
		/// <summary>
		/// Two closed wall polylines in pixels: [0] is offset against the course edge normals, [1]
		/// along them.
		/// </summary>
		public int[][][] courseLines_ = new int[0][][];
		public WallObject[][] wallObjects_ = new WallObject[0][];
		public BspMap<WallObject> wallBspMap_;
		/// <summary>
		/// Starting cells as (x, y); one slot is kept out of the NPC count.
		/// </summary>
		public int[][] grids_ = new int[0][];
		public int[] controlTower_ = { 0, 0 };
		public int courseDirection_;
		public Vector3D startLinePoint_ = new Vector3D();
		public float startLineDist_;
		public float totalDistance_;
		public int laps_ = 3;
		public int[] speckRatio_ = new int[10];
		public List<Human> racers_ = new List<Human>();
		public Human topRacer_;
		public int weather_, temperature_ = 20, timezone_;
		public bool alwaysLamp_;
		/// <summary>
		/// Corner cells of the course loop from the "course" line, in driving order.
		/// </summary>
		private int[][] route_ = new int[0][];
		/// <summary>
		/// Road width in pixels ("width" line); Setup derives the arc radius and the wall offset
		/// from it.
		/// </summary>
		private int roadWidth_ = 80;
		// 画面とカーソルの範囲 (x, y, w, h のマス): 外周の草地は建設枠の描画が読む余白
		private int[] view_;
		private bool reverse_;

		public Map(string file, bool factory)
		{
			apdat_ = AppData.GetInstance();
			file_ = file;
			factory_ = factory;
		}

		public int GetWidthNum()
		{
			return w_;
		}

		public int GetHeightNum()
		{
			return h_;
		}

		public bool CheckDataRange(int x, int y)
		{
			return 0 <= x && x < w_ && 0 <= y && y < h_;
		}

		public bool CheckLot(int x, int y)
		{
			return CheckDataRange(x, y) && lotMap_[y][x];
		}

		/// <summary>The top row the lot may grow to (the view's top row).</summary>
		public int GetLotTop()
		{
			return view_ == null ? 0 : view_[1];
		}

		public int GetRoad(int i)
		{
			return 0 <= i && i < roads_.Length ? roads_[i] : 0;
		}

		public int GetNPCEntries()
		{
			// One grid slot is held back, and the result never drops below zero, so an empty grid
			// gives 0.
			return Math.Max(0, grids_.Length - 1);
		}

		public bool CheckReverseCourse()
		{
			return reverse_;
		}

		public float GetTotalLapsDistance()
		{
			return totalDistance_ * laps_;
		}

		public void SetTimeZone(int tz)
		{
			timezone_ = tz;
			// Timezone 2 dims to 0.75, 3 to 0.5, anything else is full brightness; the same colour
			// is written to every cell, so lightMap_ must already be allocated by a "size" line.
			float l = tz == 2 ? 0.75f : tz == 3 ? 0.5f : 1f;
			for (int y = 0; y < h_; y++) {
				for (int x = 0; x < w_; x++) {
					lightMap_[y][x] = new UnityEngine.Color(l, l, l, 1f);
				}
			}
		}

		public void ResetRipple(int x, int y)
		{
			rippleMap_[y][x] = null;
		}

		/// <summary>
		/// Inverts the cell-centre mapping used by Setup and FreeCell, px = (x-y)*30+30 and py =
		/// (x+y)*15+15, rounding to the nearest cell. Example: (60, 60) gives u = 30/60 + 45/30 = 2
		/// and v = 1.5 - 0.5 = 1, which is cell (2, 1).
		/// </summary>
		public int[] GetCellLocation(int px, int py)
		{
			float u = (px - 30) / 60f + (py - 15) / 30f, v = (py - 15) / 30f - (px - 30) / 60f;
			return new int[] { (int)Math.Floor(u + 0.5f), (int)Math.Floor(v + 0.5f) };
		}

		public int[] GetCellLocation(float px, float py)
		{
			// The float overload truncates toward zero before converting.
			return GetCellLocation((int)px, (int)py);
		}

		/// <summary>
		/// Returns a copy, so changing the result cannot alter the grid; off-map and empty cells
		/// both yield an empty array.
		/// </summary>
		public MapChip[] GetMapChips(float px, float py)
		{
			int[] c = GetCellLocation((int)px, (int)py);
			if (!CheckDataRange(c[0], c[1])) {
				return new MapChip[0];
			}
			MapChip[] s = mapchips_[c[1]][c[0]];
			return s[0] == null ? new MapChip[0] : (MapChip[])s.Clone();
		}
		/// <summary>
		/// With parent set, a footprint chip is replaced by its anchor, which is where the Building
		/// is kept.
		/// </summary>
		public MapChip GetMapChip(float px, float py, bool parent)
		{
			MapChip[] s = GetMapChips(px, py);
			MapChip c = s.Length > 0 ? s[0] : null;
			if (parent && c is MapChipF) {
				c = ((MapChipF)c).GetParent();
			}
			return c;
		}
		public Building GetBuilding(float px, float py)
		{
			MapChipF c = GetMapChip(px, py, true) as MapChipF;
			return c == null ? null : c.GetBuilding();
		}
		public Building GetFactoryChip()
		{
			// The first factory building registered, or null; needs the tables built by Load.
			return modelBuildings_[CHIP_FACTORY].Count > 0 ? modelBuildings_[CHIP_FACTORY][0] : null;
		}
		/// <summary>True when the cell may be built on at all (inside the lot); what stands there is judged by the caller.</summary>
		public bool CheckSpace(int x, int y)
		{
			return CheckLot(x, y) && mapchips_[y][x][0] != null;
		}

		// ---------------------------------------------------------------- 読み込み

		public void Init(byte[] data, EntryData entry)
		{
			// Init keeps facility chips from the file, while LoadMap skips every model flagged as
			// a facility.
			Load(data, entry, true);
		}

		public void LoadMap(byte[] data, EntryData entry)
		{
			Load(data, entry, false);
		}

		/// <summary>
		/// Keyword lines may come in any order, but "size" must precede the "row" lines because
		/// Allocate creates the grid; rows fill y from 0 upward. Parse errors from int.Parse or
		/// missing tokens throw.
		/// </summary>
		private void Load(byte[] data, EntryData entry, bool facilities)
		{
			entry_ = entry;
			int n = apdat_.chipModels_.Length;
			modelBuildings_ = new List<Building>[n];
			modelTable_ = new List<MapChip>[n];
			for (int i = 0; i < n; i++) {
				modelBuildings_[i] = new List<Building>();
				modelTable_[i] = new List<MapChip>();
			}
			// While loading_ is set, Build neither marks chips as constructed nor starts
			// construction or link-gate updates.
			loading_ = true;
			List<int[][]> laneList = new List<int[][]>();
			int row = 0;
			string text = System.Text.Encoding.UTF8.GetString(data);
			foreach (string raw in text.Split('\n')) {
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == '#') {
					continue;
				}
				// Splits on any whitespace and drops empty tokens, so runs of spaces or tabs
				// separate fields.
				string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				switch (t[0]) {
				case "size":
					w_ = int.Parse(t[1]);
					h_ = int.Parse(t[2]);
					Allocate();
					break;
				case "lot":
					// Expects four numbers: x, y, w, h.
					for (int i = 0; i < 4; i++) {
						lot_[i] = int.Parse(t[i + 1]);
					}
					break;
				case "view": view_ = Ints(t); break;
				case "roads": roads_ = Ints(t); break;
				case "tire": tire_ = Ints(t); break;
				case "width": roadWidth_ = int.Parse(t[1]); break;
				case "laps": laps_ = int.Parse(t[1]); break;
				case "tower": controlTower_ = Ints(t); break;
				case "weather": weather_ = int.Parse(t[1]); temperature_ = int.Parse(t[2]); break;
				case "course": route_ = Points(t); break;
				case "grid": grids_ = Points(t); break;
				case "lane": laneList.Add(Points(t)); break;
				case "row":
					// Each token after the keyword is one cell: layers joined by '/', each "id" or
					// "id:frame". Layers are pushed last to first and Push prepends, so the first
					// listed ends on top: "2/1:3" pushes 1 (frame 3), then 2. Id 0 leaves a layer
					// empty; tokens beyond w_ are ignored.
					for (int x = 0; x < w_ && x + 1 < t.Length; x++) {
						string[] layers = t[x + 1].Split('/');
						for (int l = layers.Length - 1; l >= 0; l--) {
							string[] p = layers[l].Split(':');
							int id = int.Parse(p[0]);
							int frame = p.Length > 1 ? int.Parse(p[1]) : 0;
							if (id == 0) {
								continue;
							}
							if (!facilities && apdat_.chipModels_[id].Check(ChipModel.FLAG_FACILITY)) {
								continue;
							}
							Build(id, x, row, null, true, frame);
						}
					}
					row++;
					break;
				}
			}
			trafficLanes_ = laneList.ToArray();
			for (int y = 0; y < h_; y++) {
				for (int x = 0; x < w_; x++) {
					// Example: lot {2, 3, 4, 5} marks x = 2..5 and y = 3..7.
					lotMap_[y][x] = lot_[0] <= x && x < lot_[0] + lot_[2] && lot_[1] <= y && y < lot_[1] + lot_[3];
				}
			}
			// Cleared before the view, light and link-gate passes so they see a finished map.
			loading_ = false;
			UpdateViewRange();
			SetTimeZone(0);
			if (factory_) {
				UpdateLinkGate();
			}
		}

		private void Allocate()
		{
			mapchips_ = new MapChip[h_][][];
			lotMap_ = new bool[h_][];
			linkGateMap_ = new bool[h_][];
			lightMap_ = new UnityEngine.Color[h_][];
			onMapTime_ = new int[h_][];
			rippleMap_ = new int[h_][][];
			for (int y = 0; y < h_; y++) {
				mapchips_[y] = new MapChip[w_][];
				for (int x = 0; x < w_; x++) {
					mapchips_[y][x] = new MapChip[1];
				}
				lotMap_[y] = new bool[w_];
				linkGateMap_[y] = new bool[w_];
				lightMap_[y] = new UnityEngine.Color[w_];
				onMapTime_[y] = new int[w_];
				rippleMap_[y] = new int[w_][];
			}
			bspMap_ = new BspMap<MapChip>(120, 120);
		}

		/// <summary>
		/// Every token after the keyword, as integers.
		/// </summary>
		private static int[] Ints(string[] t)
		{
			int[] r = new int[t.Length - 1];
			for (int i = 1; i < t.Length; i++) {
				r[i - 1] = int.Parse(t[i]);
			}
			return r;
		}
		/// <summary>
		/// Every token after the keyword as an "x,y" pair; a token without a comma throws.
		/// </summary>
		private static int[][] Points(string[] t)
		{
			int[][] r = new int[t.Length - 1][];
			for (int i = 1; i < t.Length; i++) {
				string[] p = t[i].Split(',');
				r[i - 1] = new int[] { int.Parse(p[0]), int.Parse(p[1]) };
			}
			return r;
		}

		public void UpdateViewRange()
		{
			// Without a "view" line the whole map is used. Example: view {0, 0, 10, 10} gives
			// viewX = (0-0-10+1)*30 = -270, which is the left edge of cell (0, 9), then viewY = 0,
			// viewW = 600 and viewH = 330.
			int[] v = view_ ?? new int[] { 0, 0, w_, h_ };
			viewX_ = (v[0] - v[1] - v[3] + 1) * 30;
			viewY_ = (v[0] + v[1]) * 15;
			viewW_ = (v[2] + v[3]) * 30;
			viewH_ = (v[2] + v[3]) * 15 + 30;
		}

		public void CreateImageAtras(int size, bool night)
		{
		}

		public void DrawViewFactorBegin(Graphics g, int x, int y, int w, int h, int scroll, int px, int py)
		{
		}

		public void DrawViewFactorEnd(Graphics g)
		{
		}

		public void Dispose()
		{
			// Only racers and the building list are cleared; the chip grid and the tables stay as
			// they are.
			racers_.Clear();
			topRacer_ = null;
			buildings_.RemoveAllElements();
		}

		// ---------------------------------------------------------------- 建設

		// セルのスタックはチップの数と同じ長さ(上が先頭)、空のセルはnullを1つ持つ
		private void Push(MapChip chip)
		{
			// Builds a new array with the chip at index 0; an empty stack counts as length zero,
			// so the null placeholder is dropped and not kept under the chip.
			MapChip[] s = mapchips_[chip.GetYi()][chip.GetXi()];
			int n = s[0] == null ? 0 : s.Length;
			MapChip[] r = new MapChip[n + 1];
			r[0] = chip;
			Array.Copy(s, 0, r, 1, n);
			mapchips_[chip.GetYi()][chip.GetXi()] = r;
			bspMap_.Add(chip);
		}

		private void Pop(MapChip chip)
		{
			if (!CheckDataRange(chip.GetXi(), chip.GetYi())) {
				return;
			}
			MapChip[] s = mapchips_[chip.GetYi()][chip.GetXi()];
			int i = Array.IndexOf(s, chip);
			if (i < 0) {
				return;
			}
			// Max(1, ...) keeps a one-element array, so removing the last chip leaves [null], the
			// empty-cell form Push expects. Chips that are off the map or absent from the stack
			// are ignored.
			MapChip[] r = new MapChip[Math.Max(1, s.Length - 1)];
			Array.Copy(s, 0, r, 0, i);
			Array.Copy(s, i + 1, r, i, s.Length - 1 - i);
			mapchips_[chip.GetYi()][chip.GetXi()] = r;
			bspMap_.Remove(chip);
		}

		/// <summary>Places a model with its anchor (bottom-right cell of the footprint) at (x, y); returns the anchor chip.</summary>
		public MapChipF Build(int modelId, int x, int y, ChipModel.Stock stock, bool auto, int frame = 0)
		{
			// The footprint extends up and left from (x, y). Facilities and the factory get a
			// Building with a level of at least 1 when restored from stock; it is under
			// construction only when placed by hand, outside loading, with a positive build time.
			ChipModel model = apdat_.chipModels_[modelId];
			MapChipF anchor = PlaceChips(modelId, x, y, frame);
			if (model.Check(ChipModel.FLAG_FACILITY) || modelId == CHIP_FACTORY) {
				Building b = new Building(this, model, frame);
				if (stock != null) {
					b.level_ = Math.Max(1, stock.Level);
				}
				b.isConstruct_ = !auto && !loading_ && model.GetBuildTime() > 0;
				Attach(b, anchor);
			} else if (!loading_) {
				// Marks chips built in play; Serialize saves only chips carrying this flag, so
				// chips that come from the map file are never written.
				anchor.flag_ |= MapChip.CONSTRUCTED;
				if (auto && modelId == Building.TEMPORARY_WORK_SITE) {
					anchor.flag_ |= MapChip.AUTO_BUILDING;
				}
			}
			if (!loading_ && factory_) {
				UpdateLinkGate();
			}
			return anchor;
		}

		/// <summary>Places an existing building (moved, or carried to a new room) with its anchor at (x, y).</summary>
		public MapChipF Build(Building b, int x, int y)
		{
			// Reattaches an existing Building to new chips, for moves and for rooms that carry
			// buildings over.
			if (b == null) {
				return null;
			}
			// 部屋ごとに工場がある: 古い工場は持ち越さない
			if (b.model_.id_ == CHIP_FACTORY && GetFactoryChip() != null) {
				return GetFactoryChip().mapchip_;
			}
			MapChipF anchor = PlaceChips(b.model_.id_, x, y, b.frame_);
			b.map_ = this;
			Attach(b, anchor);
			if (factory_) {
				UpdateLinkGate();
			}
			return anchor;
		}

		private MapChipF PlaceChips(int modelId, int x, int y, int frame)
		{
			// Example: a 2x2 model anchored at (5, 5) covers cells (4..5, 4..5); cells off the map
			// are skipped. Every chip points to the anchor through parent_, and only the anchor
			// enters modelTable_.
			ChipModel model = apdat_.chipModels_[modelId];
			int w = model.GetWidthNum(), h = model.GetHeightNum();
			MapChipF anchor = new MapChipF(this, modelId, x, y, frame);
			for (int i = 0; i < h; i++) {
				for (int j = 0; j < w; j++) {
					int cx = x - j, cy = y - i;
					if (!CheckDataRange(cx, cy)) {
						continue;
					}
					MapChipF c = (i == 0 && j == 0) ? anchor : new MapChipF(this, modelId, cx, cy, frame);
					c.parent_ = anchor;
					Push(c);
				}
			}
			modelTable_[modelId].Add(anchor);
			return anchor;
		}

		private void Attach(Building b, MapChipF anchor)
		{
			// Fills b.mapchips_ row-major from the footprint's top-left: for a 2x2 anchor at (5,
			// 5), [0][0] is cell (4, 4). Cells off the map, or whose top chip belongs to another
			// footprint, fall back to the anchor.
			int w = b.model_.GetWidthNum(), h = b.model_.GetHeightNum();
			b.mapchip_ = anchor;
			b.mapchips_ = new MapChipF[h][];
			for (int i = 0; i < h; i++) {
				b.mapchips_[i] = new MapChipF[w];
				for (int j = 0; j < w; j++) {
					int cx = anchor.GetXi() - (w - 1) + j, cy = anchor.GetYi() - (h - 1) + i;
					MapChipF c = CheckDataRange(cx, cy) ? mapchips_[cy][cx][0] as MapChipF : null;
					b.mapchips_[i][j] = c != null && c.GetParent() == anchor ? c : anchor;
				}
			}
			anchor.building_ = b;
			buildings_.AddElement(b);
			modelBuildings_[b.model_.id_].Add(b);
			b.invalidAroundInfluence_ = true;
			invalidBuildings_.AddElement(b);
		}

		/// <summary>Removes a chip (with the rest of its footprint) from the map; a facility leaves the building lists.</summary>
		public void Destruct(MapChip chip, bool move, bool effect, bool update = true)
		{
			// A footprint chip resolves to its anchor and pops one chip of that anchor from each
			// footprint cell; other chips are popped alone. With move set, the carpenter and
			// anchor.building_ stay so the Building can be placed again; update false lets batch
			// callers run UpdateLinkGate once at the end.
			if (chip == null) {
				return;
			}
			MapChipF f = chip as MapChipF;
			MapChipF anchor = f != null ? f.GetParent() : null;
			if (anchor != null) {
				ChipModel model = anchor.GetModel();
				for (int i = 0; i < model.GetHeightNum(); i++) {
					for (int j = 0; j < model.GetWidthNum(); j++) {
						int cx = anchor.GetXi() - j, cy = anchor.GetYi() - i;
						if (!CheckDataRange(cx, cy)) {
							continue;
						}
						foreach (MapChip c in mapchips_[cy][cx]) {
							if (c is MapChipF && ((MapChipF)c).GetParent() == anchor) {
								Pop(c);
								break;
							}
						}
					}
				}
				modelTable_[anchor.GetModelId()].Remove(anchor);
				Building b = anchor.building_;
				if (b != null) {
					RemoveFrom(buildings_, b);
					RemoveFrom(invalidBuildings_, b);
					modelBuildings_[b.model_.id_].Remove(b);
					if (!move) {
						// 移動では大工はそのまま
						b.ReleaseCarpenter();
						anchor.building_ = null;
					}
				}
			} else {
				Pop(chip);
				modelTable_[chip.GetModelId()].Remove(chip);
			}
			if (update && factory_) {
				UpdateLinkGate();
			}
		}

		/// <summary>Facilities connected to the gate and finished (visitable by people).</summary>
		public List<Building> GetLinkedBuildings(Human human)
		{
			// Relies on linkedGate_ as set by the last UpdateLinkGate.
			List<Building> list = new List<Building>();
			foreach (Building b in buildings_) {
				if (b.linkedGate_ && !b.IsConstructing() && b.model_.Check(ChipModel.FLAG_FACILITY)) {
					list.Add(b);
				}
			}
			return list;
		}

		/// <summary>
		/// Grows the lot upward by rows (the factory stays at its bottom, as RoomLevelUp aligns the old lot):
		/// step -1 adds n rows at once; the extension animation (GameForm state 11) calls it per row with
		/// step 0 (the row joins the lot), 1 and 2 (the row is done) and, at the end, 3 (routes renewed).
		/// </summary>
		public void Extention(int n, int step)
		{
			// Steps 1 and 2 need no work here. Otherwise the top edge moves up by at most n rows
			// and never above GetLotTop: lot {2, 5, 4, 3} with top 3 and n = 4 becomes {2, 3, 4,
			// 5}.
			if (step == 1 || step == 2) {
				return;
			}
			if (step == 3) {
				UpdateLinkGate();
				return;
			}
			int[] lot = (int[])lot_.Clone();
			for (int k = 0; k < n && lot[1] > GetLotTop(); k++) {
				lot[1]--;
				lot[3]++;
			}
			SetLot(lot);
		}

		/// <summary>Makes the lot the given rectangle (x, y, w, h); new lot cells turn from grass into floor.</summary>
		public void SetLot(int[] lot)
		{
			// loading_ is raised for the duration so the new floor chips are not marked as
			// constructed and Build skips per-cell link updates; the earlier value is restored
			// afterward. Only cells new to the lot with grass on top are turned into floor.
			Array.Copy(lot, lot_, 4);
			bool was = loading_;
			loading_ = true;
			for (int y = Math.Max(0, lot_[1]); y < Math.Min(h_, lot_[1] + lot_[3]); y++) {
				for (int x = Math.Max(0, lot_[0]); x < Math.Min(w_, lot_[0] + lot_[2]); x++) {
					if (lotMap_[y][x]) {
						continue;
					}
					lotMap_[y][x] = true;
					MapChip top = mapchips_[y][x][0];
					if (top != null && top.GetModelId() == CHIP_GRASS) {
						Destruct(top, false, false, false);
						Build(CHIP_FLOOR, x, y, null, true);
					}
				}
			}
			loading_ = was;
			UpdateLinkGate();
		}

		// ---------------------------------------------------------------- 経路

		private bool Walkable(int x, int y)
		{
			// A cell is walkable when its top chip is floor and not a facility.
			if (!CheckDataRange(x, y)) {
				return false;
			}
			MapChip top = mapchips_[y][x][0];
			return top != null && top.Check(ChipModel.FLAG_FLOOR) && !top.Check(ChipModel.FLAG_FACILITY);
		}

		/// <summary>The four neighbour steps of the route search (neighborRouteCost_[type][k] follows AppData.DIRECT1 instead).</summary>
		public static readonly int[][] DIRECT = { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };

		private static int[][] Dirs()
		{
			return DIRECT;
		}

		/// <summary>Marks the walkable cells reached from the city road, the facilities next to them, and every chip's step costs.</summary>
		public void UpdateLinkGate()
		{
			// Runs in three passes. First, each top MapChipF gets per-step costs over
			// AppData.DIRECT1: steps that are not axis-aligned, or that lead to non-walkable
			// cells, cost -1; row 0 costs 1, and row 1 costs 2 into floor and 1 elsewhere. Second,
			// a breadth-first flood from walkable city road chips fills linkGateMap_. Third, each
			// building is linked when a way-map cell lands on a linked cell.
			if (modelTable_ == null) {
				return;
			}
			int[][] dirs = Dirs();
			int[][] steps = AppData.DIRECT1;
			for (int y = 0; y < h_; y++) {
				for (int x = 0; x < w_; x++) {
					linkGateMap_[y][x] = false;
					MapChipF c = mapchips_[y][x][0] as MapChipF;
					if (c == null) {
						continue;
					}
					// Cost arrays are reallocated when their length does not match the step table.
					if (c.neighborRouteCost_[0].Length != steps.Length) {
						c.neighborRouteCost_ = new int[][] { new int[steps.Length], new int[steps.Length] };
					}
					for (int k = 0; k < steps.Length; k++) {
						int nx = x + steps[k][0], ny = y + steps[k][1];
						bool open = (steps[k][0] == 0 || steps[k][1] == 0) && Walkable(nx, ny);
						c.neighborRouteCost_[0][k] = open ? 1 : -1;
						c.neighborRouteCost_[1][k] = open ? (mapchips_[ny][nx][0].GetModelId() == CHIP_FLOOR ? 2 : 1) : -1;
					}
				}
			}
			Queue<int[]> q = new Queue<int[]>();
			foreach (MapChip gate in modelTable_[CHIP_CITY_ROAD]) {
				if (!linkGateMap_[gate.GetYi()][gate.GetXi()] && Walkable(gate.GetXi(), gate.GetYi())) {
					linkGateMap_[gate.GetYi()][gate.GetXi()] = true;
					q.Enqueue(new int[] { gate.GetXi(), gate.GetYi() });
				}
			}
			while (q.Count > 0) {
				int[] p = q.Dequeue();
				foreach (int[] d in dirs) {
					int nx = p[0] + d[0], ny = p[1] + d[1];
					if (Walkable(nx, ny) && !linkGateMap_[ny][nx]) {
						linkGateMap_[ny][nx] = true;
						q.Enqueue(new int[] { nx, ny });
					}
				}
			}
			foreach (Building b in buildings_) {
				bool linked = false;
				bool[][] way = b.model_.GetWayMap(b.frame_);
				// The way map's origin is one cell up and left of the footprint's top-left, so it
				// also covers the ring around it: a 2x2 anchor at (5, 5) has its origin at (3, 3),
				// and way[i][j] is cell (3+j, 3+i).
				int ox = b.mapchip_.GetXi() - (b.model_.GetWidthNum() - 1) - 1, oy = b.mapchip_.GetYi() - (b.model_.GetHeightNum() - 1) - 1;
				for (int i = 0; i < way.Length && !linked; i++) {
					for (int j = 0; j < way[i].Length; j++) {
						if (way[i][j] && CheckDataRange(ox + j, oy + i) && linkGateMap_[oy + i][ox + j]) {
							linked = true;
							break;
						}
					}
				}
				b.linkedGate_ = linked;
			}
		}

		/// <summary>Costs of every cell reached from (x, y) over walkable cells (breadth first).</summary>
		public RouteMap GetRouteMapDFS(bool car, int x, int y)
		{
			// Every step costs 1 and there is no target, so the search runs until every reachable
			// cell is settled.
			return Search(car, x, y, -1, -1, false);
		}

		/// <summary>Shortest routes from (fromX, fromY); stops early once (toX, toY) is settled when stop is set.</summary>
		public RouteMap GetRouteMap(bool car, int fromX, int fromY, int toX, int toY, int angle, bool stop, RouteMap reuse)
		{
			// Weighted search: entering a floor cell costs 2 and any other walkable cell 1.
			return Search(car, fromX, fromY, toX, toY, true);
		}

		private RouteMap Search(bool car, int fx, int fy, int tx, int ty, bool weighted)
		{
			// Dijkstra-style: a linear scan picks the cheapest open node, bit 1 of flag_ marks
			// nodes already queued, and costs of queued nodes are lowered in place. Only the start
			// may be non-walkable. The loop ends when the target is taken from the list; a target
			// of (-1, -1) never matches.
			RouteMap rm = new RouteMap(w_, h_);
			if (!CheckDataRange(fx, fy)) {
				return rm;
			}
			int[][] dirs = Dirs();
			RouteNode start = rm.Route[fy][fx];
			start.cost_ = 0;
			start.flag_ |= 1;
			List<RouteNode> open = new List<RouteNode> { start };
			while (open.Count > 0) {
				int bi = 0;
				for (int i = 1; i < open.Count; i++) {
					if (open[i].cost_ < open[bi].cost_) {
						bi = i;
					}
				}
				RouteNode n = open[bi];
				open.RemoveAt(bi);
				if (n.x_ == tx && n.y_ == ty) {
					break;
				}
				foreach (int[] d in dirs) {
					int nx = n.x_ + d[0], ny = n.y_ + d[1];
					if (!Walkable(nx, ny)) {
						continue;
					}
					int step = weighted && mapchips_[ny][nx][0].GetModelId() == CHIP_FLOOR ? 2 : 1;
					RouteNode m = rm.Route[ny][nx];
					if (n.cost_ + step < m.cost_) {
						m.cost_ = n.cost_ + step;
						m.fromX_ = n.x_;
						m.fromY_ = n.y_;
						if ((m.flag_ & 1) == 0) {
							m.flag_ |= 1;
							open.Add(m);
						}
					}
				}
			}
			return rm;
		}

		public void UpdateEnviroments(bool all)
		{
			foreach (Building b in buildings_) {
				b.UpdateAroundInfluence(all);
			}
		}

		// ---------------------------------------------------------------- セーブ

		public void Serialize(OutputStream os)
		{
			for (int i = 0; i < 4; i++) {
				StreamUtil.WriteInt(os, lot_[i]);
			}
			List<MapChip> chips = new List<MapChip>();
			for (int y = 0; y < h_; y++) {
				for (int x = 0; x < w_; x++) {
					// Walks each stack bottom to top, so rebuilding records in order restores the
					// layering.
					for (int l = mapchips_[y][x].Length - 1; l >= 0; l--) {
						MapChip c = mapchips_[y][x][l];
						if (c != null && c.Check(MapChip.CONSTRUCTED) && !(c is MapChipF && ((MapChipF)c).CheckChild())) {
							chips.Add(c);
						}
					}
				}
			}
			StreamUtil.WriteInt(os, chips.Count);
			foreach (MapChip c in chips) {
				StreamUtil.WriteInt(os, c.GetModelId());
				StreamUtil.WriteInt(os, c.GetXi());
				StreamUtil.WriteInt(os, c.GetYi());
				StreamUtil.WriteInt(os, c.GetFrame());
			}
			StreamUtil.WriteInt(os, buildings_.Size());
			foreach (Building b in buildings_) {
				b.Serialize(os);
			}
		}

		/// <summary>Restores what Serialize wrote onto a freshly loaded map of the same room level.</summary>
		public void Deserialize(InputStream s)
		{
			// Existing buildings are removed from last to first because Destruct takes them out of
			// buildings_. Chips are rebuilt outside loading, so they get their constructed flag
			// again. Each building record begins with id, x, y and frame; when Build yields no
			// Building, a temporary one still reads the record so the stream stays aligned.
			// Unfinished work without a carpenter is restarted at the end.
			int[] lot = new int[4];
			for (int i = 0; i < 4; i++) {
				lot[i] = StreamUtil.ReadInt(s);
			}
			for (int i = buildings_.Size() - 1; i >= 0; i--) {
				Destruct(((Building)buildings_.ElementAt(i)).mapchip_, false, false, false);
			}
			SetLot(lot);
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				int id = StreamUtil.ReadInt(s), x = StreamUtil.ReadInt(s), y = StreamUtil.ReadInt(s), f = StreamUtil.ReadInt(s);
				Build(id, x, y, null, true, f);
			}
			n = StreamUtil.ReadInt(s);
			loading_ = true;
			for (int i = 0; i < n; i++) {
				int id = StreamUtil.ReadInt(s), x = StreamUtil.ReadInt(s), y = StreamUtil.ReadInt(s), f = StreamUtil.ReadInt(s);
				MapChipF anchor = Build(id, x, y, null, true, f);
				Building b = anchor.GetBuilding();
				if (b != null) {
					b.Deserialize(s);
				}
				else {
					new Building(this, apdat_.chipModels_[id], f).Deserialize(s);
				}
			}
			loading_ = false;
			UpdateLinkGate();
			UpdateEnviroments(true);
			foreach (Building b in buildings_) {
				if ((b.IsConstructing() || b.isUpgrade_) && !b.HasCarpenter()) {
					apdat_.StartConstruction(b);
				}
			}
		}

		// ---------------------------------------------------------------- レースコース

		/// <summary>Builds the course (straights and corners, check points, walls, grid) from the corner cells.</summary>
		public void Setup(int stage, bool reverse)
		{
			// Leaves the course as it is when route_ has fewer than 3 cells.
			reverse_ = reverse;
			if (route_.Length < 3) {
				return;
			}
			int n = route_.Length;
			float[][] p = new float[n][];
			for (int i = 0; i < n; i++) {
				// Reverse order keeps route_[0] first: with n = 4 the cells are taken as 0, 3, 2,
				// 1.
				int[] c = route_[reverse ? (n - i) % n : i];
				p[i] = new float[] { (c[0] - c[1]) * 30 + 30, (c[0] + c[1]) * 15 + 15 };
			}
			// Example: width 80 gives arc radius 72 and a wall offset of 60 from the centre line.
			float W = roadWidth_, r = roadWidth_ * 0.9f, off = roadWidth_ * 0.75f;
			float[][] dir = new float[n][];
			float[] len = new float[n];
			for (int k = 0; k < n; k++) {
				float[] a = p[(k - 1 + n) % n], b = p[k];
				float dx = b[0] - a[0], dz = b[1] - a[1];
				len[k] = (float)Math.Sqrt(dx * dx + dz * dz);
				dir[k] = new float[] { dx / len[k], dz / len[k] };
			}
			float[] theta = new float[n], tan = new float[n];
			float total = 0;
			for (int k = 0; k < n; k++) {
				float[] di = dir[k], dout = dir[(k + 1) % n];
				float cross = di[0] * dout[1] - di[1] * dout[0], dot = di[0] * dout[0] + di[1] * dout[1];
				// dir[k] runs from p[k-1] to p[k]; theta[k] is the signed turn at p[k]. The sign
				// of the total turn gives the loop's orientation, which side uses to point every
				// edge normal the same way.
				theta[k] = (float)Math.Atan2(cross, dot);
				total += theta[k];
			}
			int side = total >= 0 ? 1 : -1;
			for (int k = 0; k < n; k++) {
				// Tangent length of the arc at each corner: with r = 72 and a 90-degree turn it is
				// 72. It is capped at 45% of the shorter adjacent leg so two arcs on one leg
				// cannot overlap.
				tan[k] = r * (float)Math.Tan(Math.Abs(theta[k]) / 2);
				float lim = Math.Min(len[k], len[(k + 1) % n]) * 0.45f;
				if (tan[k] > lim) {
					tan[k] = lim;
				}
			}
			course_ = new CourseNode[n * 2];
			checkPoints_ = new CheckPoint[n * 2];
			// 中心線の標本と外向きの法線: x, z, nx, nz
			List<float[]> edge = new List<float[]>();
			int until = 0;
			for (int k = 0; k < n; k++) {
				float[] d = dir[k];
				// Each straight runs from the tangent point after corner k-1 to the tangent point
				// before corner k.
				float[] s = { p[(k - 1 + n) % n][0] + d[0] * tan[(k - 1 + n) % n], p[(k - 1 + n) % n][1] + d[1] * tan[(k - 1 + n) % n] };
				float[] e = { p[k][0] - d[0] * tan[k], p[k][1] - d[1] * tan[k] };
				float nx = d[1] * side, nz = -d[0] * side;
				StraightNode sn = new StraightNode();
				sn.normal_ = new Vector3D(nx, 0, nz);
				sn.width_ = roadWidth_;
				sn.length_ = (int)Dist(s, e);
				sn.rotate_ = Nearest8(d[0], d[1]);
				sn.inside_ = new Vector3D[] { V(s[0] - nx * W / 2, s[1] - nz * W / 2), V(e[0] - nx * W / 2, e[1] - nz * W / 2) };
				sn.outside_ = new Vector3D[] { V(s[0] + nx * W / 2, s[1] + nz * W / 2), V(e[0] + nx * W / 2, e[1] + nz * W / 2) };
				course_[k * 2] = sn;
				CheckPoint cs = new CheckPoint();
				cs.section_ = k * 2;
				cs.targetPos_ = V(e[0], e[1]);
				cs.targetVec_ = V(d[0], d[1]);
				cs.dist_ = Math.Max(1, sn.length_);
				cs.untilDist_ = until;
				cs.rotate_ = sn.rotate_;
				// untilDist_ is cumulative: a 200-long straight followed by a 113-long arc gives
				// the next section an untilDist_ of 313.
				until += cs.dist_;
				checkPoints_[k * 2] = cs;
				edge.Add(new float[] { s[0], s[1], nx, nz });

				// 角kはp[k]、dir[k]からdir[k+1]へ曲がる
				float[] d2 = dir[(k + 1) % n];
				float turn = theta[k] >= 0 ? 1 : -1;
				float[] t1 = e;
				float[] t2 = { p[k][0] + d2[0] * tan[k], p[k][1] + d2[1] * tan[k] };
				// The radius is derived again from the possibly capped tangent so the arc still
				// meets both tangent points: a tangent capped to 36 at 90 degrees gives rr = 36.
				// Near-straight corners keep r.
				float rr = Math.Abs(theta[k]) < 0.01f ? r : tan[k] / (float)Math.Tan(Math.Abs(theta[k]) / 2);
				// Centre of the arc: perpendicular to the incoming heading, on the side the turn
				// goes.
				float[] c = { t1[0] - d[1] * turn * rr, t1[1] + d[0] * turn * rr };
				CornerNode cn = new CornerNode();
				cn.inAngle_ = Nearest8(d[0], d[1]);
				cn.outAngle_ = Nearest8(d2[0], d2[1]);
				// Difference of 8-way headings wrapped to -4..3: in 0, out 2 gives ((2 % 8 + 12) %
				// 8) - 4 = 2; in 7, out 1 gives 2 as well. A half turn with a positive theta
				// becomes +4, and a real turn that rounds to the same heading counts as one step.
				cn.rotate_ = ((cn.outAngle_ - cn.inAngle_) % 8 + 12) % 8 - 4;
				if (cn.rotate_ == -4 && theta[k] > 0) {
					cn.rotate_ = 4;
				}
				if (cn.rotate_ == 0 && Math.Abs(theta[k]) > 0.01f) {
					cn.rotate_ = (int)turn;
				}
				// Set when this corner turns against the loop's overall orientation.
				cn.reverse_ = (int)turn != side;
				float[] apex = Unit(p[k][0] - c[0], p[k][1] - c[1]);
				cn.innerPoint_ = V(c[0] + apex[0] * (rr - W / 2), c[1] + apex[1] * (rr - W / 2));
				cn.outerPoint_ = V(c[0] + apex[0] * (rr + W / 2), c[1] + apex[1] * (rr + W / 2));
				cn.bestCircleX_ = c[0];
				cn.bestCircleY_ = c[1];
				cn.bestCircleRad_ = rr;
				cn.clipVec_ = V(apex[0], apex[1]);
				cn.inLine_ = cn.reverse_ ? 20 : 80;
				cn.clipLine_ = cn.reverse_ ? 80 : 20;
				cn.outLine_ = cn.inLine_;
				course_[k * 2 + 1] = cn;
				CheckPoint cc = new CheckPoint();
				cc.corner_ = true;
				cc.section_ = k * 2 + 1;
				cc.targetPos_ = V(t2[0], t2[1]);
				cc.targetVec_ = V(d2[0], d2[1]);
				cc.rotate_ = Nearest8(d2[0], d2[1]);
				cc.arcPos_ = V(c[0], c[1]);
				float[] v1 = Unit(t1[0] - c[0], t1[1] - c[1]), v2 = Unit(t2[0] - c[0], t2[1] - c[1]);
				cc.arcVec1_ = V(v1[0], v1[1]);
				cc.arcVec2_ = V(v2[0], v2[1]);
				float a = KairoMath.VecToAngle(v1[0], v1[1], v2[0], v2[1]);
				// Angles above 180 are folded to negative values, so the sign follows the turn
				// direction.
				if (a > 180) {
					a -= 360;
				}
				cc.arcAngle_ = a;
				cc.arcNormal1_ = V(nx, nz);
				cc.arcNormal2_ = V(d2[1] * side, -d2[0] * side);
				// Arc length |theta| * rr, at least 1 so every section has some distance.
				cc.dist_ = Math.Max(1, (int)(Math.Abs(theta[k]) * rr));
				cc.untilDist_ = until;
				until += cc.dist_;
				checkPoints_[k * 2 + 1] = cc;
				// Four samples along the arc (q = 0..3): the start radius vector and the heading
				// are rotated by theta*q/3, and the normal comes from the rotated heading with the
				// same side sign as the straights.
				for (int q = 0; q <= 3; q++) {
					float ang = theta[k] * q / 3;
					float cs2 = (float)Math.Cos(ang), sn2 = (float)Math.Sin(ang);
					float ddx = d[0] * cs2 - d[1] * sn2, ddz = d[0] * sn2 + d[1] * cs2;
					edge.Add(new float[] { c[0] + (v1[0] * cs2 - v1[1] * sn2) * rr, c[1] + (v1[0] * sn2 + v1[1] * cs2) * rr, ddz * side, -ddx * side });
				}
			}
			totalDistance_ = until;
			StraightNode first = (StraightNode)course_[0];
			// The start line sits 60% of the way along the first straight, measured from its
			// centre line start.
			startLineDist_ = first.length_ * 0.6f;
			float[] d0 = dir[0];
			float sx = (first.inside_[0].GetX() + first.outside_[0].GetX()) / 2 + d0[0] * startLineDist_;
			float sz = (first.inside_[0].GetZ() + first.outside_[0].GetZ()) / 2 + d0[1] * startLineDist_;
			startLinePoint_ = V(sx, sz);
			// Halving the 8-way heading gives one of four directions.
			courseDirection_ = first.rotate_ / 2;
			if (grids_.Length == 0) {
				grids_ = new int[16][];
				for (int i = 0; i < grids_.Length; i++) {
					// Default grid of 16 slots in two staggered columns behind the start: back =
					// 30 + 30*(i/2) + 15*(i%2) and lateral = +/-W/4, so slot 3 is 75 back and 20
					// to one side.
					float back = 30 + (i / 2) * 30 + (i % 2) * 15, lat = (i % 2 == 0 ? -1 : 1) * W / 4;
					grids_[i] = FreeCell((int)(sx - d0[0] * back + first.normal_.GetX() * lat), (int)(sz - d0[1] * back + first.normal_.GetZ() * lat), i);
				}
			}
			// 壁: 中心線の内外off離れた閉じた線、法線はコース向き
			List<WallObject>[] walls = { new List<WallObject>(), new List<WallObject>() };
			courseLines_ = new int[2][][];
			for (int w = 0; w < 2; w++) {
				float sg = w == 0 ? -1 : 1;
				courseLines_[w] = new int[edge.Count][];
				for (int i = 0; i < edge.Count; i++) {
					float[] a = edge[i], b = edge[(i + 1) % edge.Count];
					// Each edge sample is pushed off along its normal (sg = 1) or against it (sg =
					// -1), and consecutive samples are joined, wrapping around to close the loop.
					float ax = a[0] + a[2] * off * sg, az = a[1] + a[3] * off * sg, bx = b[0] + b[2] * off * sg, bz = b[1] + b[3] * off * sg;
					courseLines_[w][i] = new int[] { (int)ax, (int)az };
					float[] u = Unit(bx - ax, bz - az);
					// Near-zero segments stay in courseLines_ but get no WallObject.
					if (Math.Abs(bx - ax) + Math.Abs(bz - az) < 0.5f) {
						continue;
					}
					float tnx = -u[1], tnz = u[0];
					// The wall normal is flipped to point away from the offset direction, back
					// toward the centre line.
					if (tnx * a[2] * sg + tnz * a[3] * sg > 0) {
						tnx = -tnx;
						tnz = -tnz;
					}
					walls[w].Add(new WallObject(ax, az, bx, bz, tnx, tnz));
				}
			}
			wallObjects_ = new WallObject[][] { walls[0].ToArray(), walls[1].ToArray() };
			wallBspMap_ = new BspMap<WallObject>(120, 120);
			foreach (WallObject[] ws in wallObjects_) {
				foreach (WallObject wo in ws) {
					wallBspMap_.Add(wo);
				}
			}
		}

		private static void RemoveFrom(Vector v, object o)
		{
			// Does nothing when the object is absent.
			int i = v.IndexOf(o);
			if (i >= 0) {
				v.RemoveElementAt(i);
			}
		}

		/// <summary>The cell nearest to the point that no earlier grid slot uses.</summary>
		private int[] FreeCell(int px, int pz, int used)
		{
			// Searches the 5x5 cells around the point's cell, skips cells used by grid slots
			// 0..used-1 and off-map cells, and keeps the centre nearest by squared pixel distance.
			// When no cell qualifies, the point's own cell is returned unchanged.
			int[] c = GetCellLocation(px, pz), best = c;
			float bestD = float.MaxValue;
			for (int dy = -2; dy <= 2; dy++) {
				for (int dx = -2; dx <= 2; dx++) {
					int x = c[0] + dx, y = c[1] + dy;
					bool taken = false;
					for (int i = 0; i < used; i++) {
						taken |= grids_[i][0] == x && grids_[i][1] == y;
					}
					if (taken || !CheckDataRange(x, y)) {
						continue;
					}
					float ex = (x - y) * 30 + 30 - px, ez = (x + y) * 15 + 15 - pz, d = ex * ex + ez * ez;
					if (d < bestD) {
						bestD = d;
						best = new int[] { x, y };
					}
				}
			}
			return best;
		}

		private static Vector3D V(float x, float z)
		{
			return new Vector3D(x, 0, z);
		}

		private static float Dist(float[] a, float[] b)
		{
			float dx = b[0] - a[0], dz = b[1] - a[1];
			return (float)Math.Sqrt(dx * dx + dz * dz);
		}

		private static float[] Unit(float x, float z)
		{
			float l = (float)Math.Sqrt(x * x + z * z);
			// A near-zero vector yields (1, 0) rather than a division by a tiny length.
			return l < 1e-4f ? new float[] { 1, 0 } : new float[] { x / l, z / l };
		}

		private static int Nearest8(float dx, float dz)
		{
			// Picks the entry of the 8-way table with the largest dot product against (dx, dz),
			// which is the closest heading for the unit vectors Setup passes in. Returns 0 when
			// the table is null.
			float[][] v = AppData.ROTATE8VECTOR;
			int best = 0;
			float bestDot = float.MinValue;
			for (int i = 0; v != null && i < v.Length; i++) {
				float[] u = Unit(v[i][0], v[i][1]);
				float dot = u[0] * dx + u[1] * dz;
				if (dot > bestDot) {
					bestDot = dot;
					best = i;
				}
			}
			return best;
		}

	}
}
