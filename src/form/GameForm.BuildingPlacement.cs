/*
 * Runs the play screen's placement layer: it keeps a list of room objects, switches between build,
 * demolish and move modes, checks whether a model fits at a map cell, and applies a build or move.
 * Each mode entry resets the cursor, drag and selection fields and then refills buildPermissions_
 * from GetBuildPossible, which the overlay reads. BuildRun takes the cursor cell from save ints 4
 * and 5, changes the map, and then calls BuildAfter to refresh gates and influence and to
 * autosave. The road helpers turn a drag from buildRoadStartX_/Y_ to the cursor into one straight
 * row or column of cells for pricing. UpdateArrivalItem restocks shop items at 6:00 and 18:00, and
 * UpdateGroupWork advances each group's work timer by one tick.
 */
namespace form
{
	using System;
	using System.Collections.Generic;
	using data;
	using game;
	using main;
	using game.map;
	using kairo.unity.math;
	using java.util;

	using Object = System.Object;

	public partial class GameForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Removes the human from the app data and also drops every type 7 room object that wraps
		/// this same human reference.
		/// </summary>
		public void RemoveHuman(Human human)
		{
			this.apdat_.RemoveHuman(human);
			// The loop runs backwards so that RemoveAt does not shift later entries into an index
			// that has already been checked.
			for (int i = this.gameObjects_.Count - 1; 0 <= i; i--)
			{
				GameObject gameObject = this.gameObjects_[i];
				if (gameObject.type_ == 7 && gameObject.data_.Get<Human>() == human)
				{
					this.gameObjects_.RemoveAt(i);
				}
			}
		}

		public MapChipF GetSelectMapChip()
		{
			// The type test is enough on its own, because an "is" check on null is false; any
			// other kind of selection gives null.
			if (this.selectTouchObject_ != null && this.selectTouchObject_ is MapChipF)
			{
				return (MapChipF)this.selectTouchObject_;
			}
			return null;
		}

		public GameObject GetSelectObject()
		{
			if (this.selectTouchObject_ != null && this.selectTouchObject_ is GameObject)
			{
				return (GameObject)this.selectTouchObject_;
			}
			return null;
		}

		public List<GameObject> GetRoomObjects()
		{
			// Returns the live list itself, so a caller that adds or removes entries changes the
			// room objects directly.
			return this.gameObjects_;
		}

		public bool ExistRoomObject(int type)
		{
			return GetRoomObject(type) != null;
		}

		/// <summary>
		/// Returns the first object of this type in list order, or null when there is none.
		/// </summary>
		public GameObject GetRoomObject(int type)
		{
			foreach (GameObject gameObject in this.gameObjects_)
			{
				if (gameObject.type_ == type)
				{
					return gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Collects every object of this type; when nothing matches, the result is an empty array
		/// and not null.
		/// </summary>
		public GameObject[] GetRoomObjects(int type)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject gameObject in this.gameObjects_)
			{
				if (gameObject.type_ == type)
				{
					list.Add(gameObject);
				}
			}
			return list.ToArray();
		}

		public bool ExistRoomObject(int type, Object data)
		{
			return GetRoomObject(type, data) != null;
		}

		public void RemoveRoomObject(int type)
		{
			for (int i = this.gameObjects_.Count - 1; 0 <= i; i--)
			{
				if (this.gameObjects_[i].type_ == type)
				{
					this.gameObjects_.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// A type of -1 matches any type. A data match is one of three cases: both sides are null,
		/// the wrapped object is the same reference, or the wrapper has type 6 and its int equals
		/// the unboxed data. The third case is needed because a boxed int is never reference-equal
		/// to a different box, so comparing ints through the second case would fail.
		/// </summary>
		public GameObject GetRoomObject(int type, Object data)
		{
			foreach (GameObject gameObject in this.gameObjects_)
			{
				if (type == -1 || gameObject.type_ == type)
				{
					if (gameObject.data_ == null && data == null)
					{
						return gameObject;
					}
					else if (gameObject.data_ != null && data == gameObject.data_.data_)
					{
						return gameObject;
					}
					else if (gameObject.data_ != null && gameObject.data_.type_ == 6 && gameObject.data_.Get<int>() == (int)data)
					{
						return gameObject;
					}
				}
			}
			return null;
		}

		public bool ExistRoomObject(Object data)
		{
			return GetRoomObject(data) != null;
		}

		/// <summary>
		/// Gives false when no object of this type exists; otherwise it gives that object's own
		/// touch flag.
		/// </summary>
		public bool CheckTouchableRoomObject(int type)
		{
			GameObject roomObject = this.GetRoomObject(type);
			if (roomObject == null)
			{
				return false;
			}
			return roomObject.IsTouchEnable();
		}

		public bool CheckTouchableRoomObject(Object data)
		{
			GameObject roomObject = this.GetRoomObject(data);
			if (roomObject == null)
			{
				return false;
			}
			return roomObject.IsTouchEnable();
		}

		public GameObject GetRoomObject(Object data)
		{
			return this.GetRoomObject(-1, data);
		}

		public bool BuildMode(int no, bool focusCamera = true)
		{
			return this.BuildMode(no, false, null, focusCamera);
		}

		public bool BuildMode(int no, bool init, bool focusCamera)
		{
			return this.BuildMode(no, init, null, focusCamera);
		}

		public bool BuildMode(int no, bool init, MapChip replace, bool focusCamera = true)
		{
			return this.BuildMode(no, init, null, apdat_.chipModels_[no].frame_, focusCamera);
		}

		/// <summary>
		/// Sets the model and frame to place, clears any road drag (-1 means that no drag start is
		/// set), and keeps the current rotation unless init is true. Models with flag 2097152 enter
		/// state 7 and all others enter state 6. It always returns true.
		/// </summary>
		public bool BuildMode(int no, bool init, MapChip replace, int frame, bool focusCamera = true)
		{
			ChipModel chipModel_ = apdat_.chipModels_[no];
			this.buildNo_ = no;

			// Stops a negative frame from reaching the permission and rotation code.
			this.buildFrame_ = main.AppData.ClampMin(frame, 0);
			this.buildRoadStartX_ = -1;
			this.buildRoadStartY_ = -1;
			if (init)
			{
				this.buildRotate_ = false;
			}
			if (kairo.unity.util.BitUtil.Check(chipModel_.flag_, 2097152L))
			{
				this.ChangeState(7);
			}
			else
			{
				this.ChangeState(6);
			}
			// The permission grid is filled only after buildNo_ and buildFrame_ are set, because
			// the way-map check reads the frame.
			this.AutoRotateBuilde();
			this.constructBlinkWait_ = 0;
			this.selectTouchObject_ = null;
			this.buildTouchFrame_ = 0;
			this.isBuildTrack_ = false;
			this.UpdateBuildPermissions(replace);
			if (focusCamera)
			{
				this.SetBuildCamera();
			}
			return true;
		}

		/// <summary>
		/// Enters state 8 and clears the road drag, camera focus tracking and selection, so that a
		/// touch from the previous mode cannot carry over. It always returns true.
		/// </summary>
		public bool DestructMode(bool focusCamera = true)
		{
			this.ChangeState(8);
			this.buildRoadStartX_ = -1;
			this.buildRoadStartY_ = -1;
			Map mapFactory_ = this.apdat_.mapFactory_;
			int widthNum = mapFactory_.GetWidthNum();
			int heightNum = mapFactory_.GetHeightNum();
			this.focus_ = null;
			this.trackingFocus_ = false;
			this.selectTouchObject_ = null;
			this.buildTouchFrame_ = 0;
			this.isBuildTrack_ = false;
			if (focusCamera)
			{
				this.SetBuildCamera();
			}
			return true;
		}

		/// <summary>
		/// When from is null, the move source is cleared (coordinates and buildNo_ all become -1);
		/// BuildRun relies on this to leave move mode.
		/// </summary>
		public bool ReplaceMode(MapChipF from)
		{
			Map mapFactory_ = this.apdat_.mapFactory_;
			int widthNum = mapFactory_.GetWidthNum();
			int heightNum = mapFactory_.GetHeightNum();
			if (from == null)
			{
				this.replaceFromX_ = -1;
				this.replaceFromY_ = -1;
				this.buildNo_ = -1;
			}
			else
			{
				// The parent chip is used so that the stored coordinates are the building's anchor
				// cell rather than whichever tile was touched.
				from = from.GetParent();
				this.replaceFromX_ = from.GetXi();
				this.replaceFromY_ = from.GetYi();
				this.buildNo_ = from.GetModelId();
				this.BuildMode(this.buildNo_, false, from, from.GetBuilding().GetBaseFrame());
			}
			// This must come after BuildMode, which sets state 6 or 7 itself; setting state 9 last
			// leaves the screen in move mode.
			this.ChangeState(9);
			this.buildRoadStartX_ = -1;
			this.buildRoadStartY_ = -1;
			this.focus_ = null;
			this.trackingFocus_ = false;
			this.selectTouchObject_ = null;
			this.buildTouchFrame_ = 0;
			this.isBuildTrack_ = false;
			this.SetBuildCamera();
			return true;
		}

		/// <summary>
		/// Brings the cursor, and the camera with it, to the build spot: the facility being moved, else the
		/// cursor's own cell, or the middle of the lot when the cursor is off it.
		/// </summary>
		public void SetBuildCamera()
		{
			Map map = this.apdat_.mapFactory_;
			MapChipF cursorChip = this.GetCursorChip();
			int[] spot = null;
			if (this.replaceFromX_ != -1)
			{
				spot = map.mapchips_[this.replaceFromY_][this.replaceFromX_][0].GetCenter();
			}
			else if (cursorChip == null || !map.CheckLot(cursorChip.GetXi(), cursorChip.GetYi()))
			{
				spot = map.mapchips_[map.lot_[1] + map.lot_[3] / 2][map.lot_[0] + map.lot_[2] / 2][0].GetCenter();
			}
			else
			{
				spot = cursorChip.GetCenter();
			}
			this.SetCursor(spot[0], spot[1]);
		}

		public bool IsBuildPossible(int id, int xi, int yi)
		{
			return this.IsBuildPossible(id, xi, yi, null);
		}

		public bool IsBuildPossible(int id, int xi, int yi, MapChip replace)
		{
			return this.GetBuildPossible(id, xi, yi, replace) == 0;
		}

		public int GetBuildPossible(int id, int xi, int yi)
		{
			return this.GetBuildPossible(id, xi, yi, null);
		}

		public int GetBuildPossible(int id, int xi, int yi, bool once)
		{
			return this.GetBuildPossible(id, xi, yi, null, once);
		}

		public int GetBuildPossible(int id, int xi, int yi, MapChip replace)
		{
			return this.GetBuildPossible(id, xi, yi, replace, false);
		}

		/// <summary>
		/// Returns 0 when the model can be placed, 1 when it cannot, and 3 when it overlaps a
		/// facility. The first failing cell decides the result. For id -1, only the single cell's
		/// flags 128 (set) and 2097152 (clear) are checked.
		/// </summary>
		public int GetBuildPossible(int id, int xi, int yi, MapChip replace, bool once)
		{
			Map mapFactory_ = this.apdat_.mapFactory_;
			MapChip[][][] mapchips_ = mapFactory_.mapchips_;
			if (id == -1)
			{
				if (mapchips_[yi][xi][0].Check(128) && !mapchips_[yi][xi][0].Check(2097152))
				{
					return 0;
				}
				return 1;
			}
			else
			{
				ChipModel chipModel_ = this.apdat_.chipModels_[id];
				int width = chipModel_.GetWidthNum();
				int height = chipModel_.GetHeightNum();
				int factoryYi = this.apdat_.mapFactory_.GetFactoryChip().mapchips_[0][0].GetYi();
				if (once)
				{
					width = (height = 1);
				}
				// (xi, yi) is the bottom-right cell of the footprint, and the footprint extends
				// left and up. For example, a model 2 wide and 3 high at (10,8) covers x 9..10 and
				// y 6..8.
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						int x = xi - j;
						int y = yi - i;
						if (!mapFactory_.CheckSpace(x, y))
						{
							return 1;
						}
						// Rows from one row above the factory's top row downward are always
						// refused. For example, with factoryYi 20, every y of 19 or more returns
						// 1.
						if (factoryYi - 1 <= y)
						{
							return 1;
						}
						// Cells inside the footprint of the building being moved are skipped, so
						// it can be placed over its own old position.
						if (replace != null)
						{
							ChipModel model = replace.GetModel();
							int widthNum = model.GetWidthNum();
							int heightNum = model.GetHeightNum();
							if (replace.GetXi() - (widthNum - 1) <= x && x <= replace.GetXi() && replace.GetYi() - (heightNum - 1) <= y && y <= replace.GetYi())
							{
								continue;
							}
						}
						MapChip mapChip = mapchips_[y][x][0];
						if (mapChip == null)
						{
							return 1;
						}
						ChipModel model2 = mapChip.GetModel();
						int id2 = model2.id_;
						// Model id 0 may only go on empty chips.
						if (chipModel_.id_ == 0 && !mapChip.IsEmptyChip())
						{
							return 1;
						}
						// The same-model test comes before the pass-through checks, so a model
						// always collides with a copy of itself even if that copy has edit_ 8 or
						// flag 4.
						if (id2 == chipModel_.id_)
						{
							return 3;
						}
						else if (this.apdat_.chipModels_[id2].edit_ == 8)
						{
							continue;
						}
						else if (model2.Check(4L))
						{
							continue;
						}
						else if (model2.Check(128L))
						{
							return 3;
						}
						else
						{
							return 1;
						}
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Turns a GetBuildPossible code into a localized message, and gives an empty string for 0
		/// or an unknown code. GetBuildPossible in this class produces only 0, 1 and 3.
		/// </summary>
		public string GetBuildImpossibleExplain(int info)
		{
			if (info == 1)
			{
				return LT("そこには建てられません");
			}
			if (info == 2)
			{
				return LT("そこにはまだ建てられません");
			}
			if (info == 3)
			{
				return LT("施設と重なっています");
			}
			if (info == 4)
			{
				return LT("壁と重なっています");
			}
			if (info == 5)
			{
				return LT("同じ場所に配置替えは出来ません");
			}
			return string.Empty;
		}

		public void BuildBefore()
		{
		}

		/// <summary>
		/// Expects the cursor to be inside the map, because GetCursorChip returns null outside it
		/// and the coordinates are read right away.
		/// </summary>
		public void BuildRun()
		{
			MapChipF cursorChip = this.GetCursorChip();
			int xi = cursorChip.GetXi();
			int yi = cursorChip.GetYi();
			ChipModel chipModel_ = this.apdat_.chipModels_[this.buildNo_];
			this.apdat_.RemovePopupMessages(100);
			// In move mode no cost is charged; the old chip is removed and the same Building
			// object is built again at the cursor.
			if (this.state_ == 9)
			{
				this.apdat_.PlaySe(49);
				this.BuildBefore();
				MapChipF mapchipf = (MapChipF)this.apdat_.mapFactory_.mapchips_[this.replaceFromY_][this.replaceFromX_][0];
				Building building = mapchipf.GetBuilding();
				this.apdat_.mapFactory_.Destruct(mapchipf, true, false, true);
				if (this.buildRotate_)
				{
					// The building keeps its frame offset from its base frame. For example, with
					// base 4, current frame 5 and a chosen frame 6, the new frame is 7.
					building.SetFrame(this.buildFrame_ + (building.frame_ - building.GetBaseFrame()));
				}
				this.apdat_.mapFactory_.Build(building, xi, yi);
				if (building != null)
				{
					building.fukidashiNo_ = (building.drawFukidashiNo_ = -1);
				}
				this.BuildAfter();
				this.ResetOffscreen();
				// Leaves move mode so the next touch does not move the same building again.
				this.ReplaceMode(null);
				return;
			}
			this.apdat_.SubMoney(chipModel_.buildCost_, true);
			this.apdat_.PlaySe(49);
			this.BuildBefore();
			ChipModel.Stock stock = null;
			// A stocked model (flag 64) uses a stored item while any remain; the stock count is
			// then read again after the build.
			if (chipModel_.Check(64L) && this.apdat_.chipModels_[this.buildNo_].GetStockNum() > 0)
			{
				stock = this.apdat_.chipModels_[this.buildNo_].PopStock();
			}
			MapChip mapChip = this.apdat_.mapFactory_.Build(this.buildNo_, cursorChip.GetXi(), cursorChip.GetYi(), stock, false, this.buildFrame_);
			// When the stock has run out, the screen returns to state 1. Otherwise BuildMode is
			// entered again with the same frame and without moving the camera, so the player can
			// keep placing.
			if (this.apdat_.chipModels_[this.buildNo_].Check(64L) && this.apdat_.chipModels_[this.buildNo_].GetStockNum() <= 0)
			{
				this.apdat_.RemovePopupMessages(100);
				this.ChangeState(1);
			}
			else
			{
				this.BuildMode(this.buildNo_, false, null, this.buildFrame_, false);
			}
			this.buildEffectX_ = cursorChip.GetXi();
			this.buildEffectY_ = cursorChip.GetYi();
			// The build effect plays at the placed cell for 40 updates.
			this.buildEffectWait_ = 40;
			this.BuildAfter();
			// Placing model 216 runs event 328 only once and unlocks shop sales of item 52.
			if (chipModel_.id_ == 216)
			{
				this.apdat_.ClearTouchGuide(10);
				if (!this.apdat_.CheckAlreadyEvent(328))
				{
					this.apdat_.ExecEvent(328);
					this.apdat_.RemovePopupMessages(100);
					this.ChangeState(1);
				}
				ItemData itemData = this.apdat_.itemData_[52];
				if (itemData.saleLock_)
				{
					itemData.saleLock_ = false;
					if (0 < itemData.saleNum_)
					{
						int itemNum = itemData.saleNum_;
						// saleNum_ is set to zero before the pending count is handed to
						// AddShopSale, so the same units are not counted twice.
						itemData.saleNum_ = 0;
						itemData.AddShopSale(true, itemNum);
					}
				}
			}
			Building building2 = ((MapChipF)mapChip).GetBuilding();
			if (building2 != null)
			{
				if (building2.IsConstructing())
				{
					this.apdat_.StartConstruction(building2);
				}
			}
			// Build mode ends when the model needs build time and no carpenter is idle to take the
			// next job.
			if (0L < chipModel_.GetBuildTime() && this.apdat_.GetIdleCarpenters() <= 0)
			{
				this.ChangeState(1);
			}
		}

		public void BuildAfter()
		{
			this.apdat_.mapFactory_.UpdateLinkGate();
			// The model's new_ mark is cleared after a real build, but not in demolish state 8 and
			// not when no model is selected.
			if (this.state_ != 8 && this.buildNo_ != -1 && this.apdat_.chipModels_[this.buildNo_].new_)
			{
				this.apdat_.chipModels_[this.buildNo_].new_ = false;
			}
			try
			{
				// Recomputes surrounding influence for buildings marked invalid, going backwards
				// through the list.
				for (int i = this.apdat_.mapFactory_.invalidBuildings_.Size() - 1; 0 <= i; i--)
				{
					Building building = (Building)this.apdat_.mapFactory_.invalidBuildings_.ElementAt(i);
					if (building.invalidAroundInfluence_)
					{
						building.UpdateAroundInfluence(true);
					}
				}
			}
			catch (Exception e)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					kairo.unity.util.Log.Info(e);
				}
			}
			if (0 < this.apdat_.mapFactory_.invalidBuildings_.Size())
			{
				this.apdat_.mapFactory_.invalidBuildings_.RemoveAllElements();
			}
			this.apdat_.AutoSave();
		}

		/// <summary>
		/// Maps the cursor position in save ints 4 and 5 to a cell, and returns null when that cell
		/// is outside the map.
		/// </summary>
		private MapChipF GetCursorChip()
		{
			int[] curCellLocation = this.GetCurCellLocation();
			if (!this.apdat_.mapFactory_.CheckDataRange(curCellLocation[0], curCellLocation[1]))
			{
				return null;
			}
			return (MapChipF)this.apdat_.mapFactory_.mapchips_[curCellLocation[1]][curCellLocation[0]][0];
		}

		/// <summary>
		/// Returns the shared getCurCellLocation_tmp array, so the next call overwrites it; copy
		/// the values if they must be kept.
		/// </summary>
		private int[] GetCurCellLocation()
		{
			int[] cellLocation = this.apdat_.mapFactory_.GetCellLocation(this.apdat_.save_.ints[4], this.apdat_.save_.ints[5]);
			this.getCurCellLocation_tmp[0] = cellLocation[0];
			this.getCurCellLocation_tmp[1] = cellLocation[1];
			return this.getCurCellLocation_tmp;
		}

		public bool CheckTouchEnable()
		{
			// Touches are accepted only in states 1, 6, 8 and 9; state 7 and the other states
			// ignore them.
			return this.state_ == 1 || this.state_ == 6 || this.state_ == 8 || this.state_ == 9;
		}

		/// <summary>
		/// Starts dragging a chip: it records the chip and the cursor position at the start of the
		/// drag, and stops camera focus tracking. A null chip is ignored.
		/// </summary>
		public void StartCatch2(MapChip mc)
		{
			if (mc == null)
			{
				return;
			}
			this.focus_ = null;
			this.catchMapChip_ = mc;
			this.catchFrame_ = 0;
			this.catchStartCursorX_ = this.apdat_.save_.ints[4];
			this.catchStartCursorY_ = this.apdat_.save_.ints[5];
			this.trackingFocus_ = false;
			this.isBuildTrack_ = true;
		}

		/// <summary>
		/// Hit-tests a touch against a cell in top-view space. The rectangle runs from the cell's
		/// isometric point, shifted 30 to the right, from sub_h above it to 30 plus sub_h below it.
		/// For example, with scale_ 100, sub_h is 20, which gives a band 70 units tall before the
		/// transform. scale_ must not be zero.
		/// </summary>
		private bool CheckTouchCell(int xi, int yi, int tx, int ty)
		{
			int[] array = this.apdat_.TransormTopView(tx, ty);
			tx = array[0];
			ty = array[1];
			int sub_h = 2000 / this.scale_;
			array = this.apdat_.GetIsometric(xi, yi);
			array[0] += 30;
			int[] topView = this.apdat_.TransormTopView(array[0], array[1] - sub_h);
			int left = topView[0];
			int top = topView[1];
			topView = this.apdat_.TransormTopView(array[0], array[1] + 30 + sub_h);
			int right = topView[0];
			int bottom = topView[1];
			return KairoMath.CheckHitPointRect(tx, ty, left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Makes sure the factory room objects exist and places them at the factory chip's draw
		/// position plus offsets from tables indexed by factory type (save int 16). Existing
		/// objects are reused, so calling this again only moves them.
		/// </summary>
		public void UpdateFactoryObjects()
		{
			MapChip mapChip = this.apdat_.mapFactory_.GetFactoryChip().mapchip_;
			int factoryType = this.apdat_.save_.ints[16];
			GameObject gameObject = this.GetRoomObject(4);
			if (gameObject == null)
			{
				gameObject = new GameObject();
				gameObject.Init(4, null, 0, 0, 0, 68, 0, 0, null);
				this.gameObjects_.Add(gameObject);
			}
			gameObject.X = mapChip.GetDrawX() + main.AppData.FACTORY_GARBAGE[factoryType][0];
			gameObject.Y = mapChip.GetDrawY() + main.AppData.FACTORY_GARBAGE[factoryType][1];
			gameObject = this.GetRoomObject(0);
			if (gameObject == null)
			{
				gameObject = new GameObject();
				gameObject.Init(0, null, 0, 0, 0, 26, 0, 0, null);
				this.gameObjects_.Add(gameObject);
			}
			// The desk position adds two offset pairs from its table: [0]+[2] for X and [1]+[3]
			// for Y.
			gameObject.X = mapChip.GetDrawX() + main.AppData.FACTORY_DESK[factoryType][0] + main.AppData.FACTORY_DESK[factoryType][2];
			gameObject.Y = mapChip.GetDrawY() + main.AppData.FACTORY_DESK[factoryType][1] + main.AppData.FACTORY_DESK[factoryType][3];
			// Object 8 exists only while audience gifts are waiting and app flag 128 is set;
			// otherwise it is removed.
			if (0 < this.apdat_.audienceGifts_.Count && this.apdat_.Check(128))
			{
				gameObject = this.GetRoomObject(8);
				if (gameObject == null)
				{
					this.gameObjects_.Add(gameObject = new GameObject(8, null, 0, 0, 0, -1, 0, 0, null));
				}
				gameObject.X = mapChip.GetDrawX() + main.AppData.FACTORY_TRANSPORTER[factoryType][0];
				gameObject.Y = mapChip.GetDrawY() + main.AppData.FACTORY_TRANSPORTER[factoryType][1];
			}
			else
			{
				this.RemoveRoomObject(8);
			}
			// Object 10 exists only while save int 23 is not -1.
			if (this.apdat_.save_.ints[23] != -1)
			{
				gameObject = this.GetRoomObject(10);
				if (gameObject == null)
				{
					this.gameObjects_.Add(gameObject = new GameObject(10, null, 0, 0, 0, -1, 0, 0, null));
				}
				gameObject.X = mapChip.GetDrawX() + main.AppData.FACTORY_RQ[factoryType][0];
				gameObject.Y = mapChip.GetDrawY() + main.AppData.FACTORY_RQ[factoryType][1];
			}
			else
			{
				this.RemoveRoomObject(10);
			}
		}

		// 最後の工事座標
		public MapChip GetBuildRoadLast()
		{
			int[] buildRoadLastLocation = this.GetBuildRoadLastLocation();
			return this.apdat_.mapFactory_.mapchips_[buildRoadLastLocation[1]][buildRoadLastLocation[0]][0];
		}

		/// <summary>
		/// With no drag, this is the cursor cell. The road list always runs from the lower
		/// coordinate to the higher one, so when its last cell is the start cell, the drag went
		/// backwards and the first cell is the far end. For example, with start (5,3) and cursor
		/// (2,3), the list is x 2..5 and the method returns (2,3).
		/// </summary>
		public int[] GetBuildRoadLastLocation()
		{
			int[] array;
			Vector buildRoadList = this.GetBuildRoadList();
			if (buildRoadList.Size() == 0)
			{
				array = this.GetCurCellLocation();
			}
			else
			{
				array = (int[])buildRoadList.LastElement();
				if (array[0] == this.buildRoadStartX_ && array[1] == this.buildRoadStartY_)
				{
					array = (int[])buildRoadList.FirstElement();
				}
			}
			return array;
		}

		/// <summary>
		/// Limits the drag to one axis: the axis with the larger span wins, and a tie goes to the
		/// vertical column. For example, start (5,3) and cursor (9,5) give spans 4 and 2, so the
		/// result is row y=3 for x 5..9 with direction 4. Cells off the map or with a null model
		/// are left out.
		/// </summary>
		public Vector GetBuildRoadList()
		{
			int[] curCellLocation = this.GetCurCellLocation();
			Vector vector = new Vector();
			if (this.buildRoadStartX_ != -1)
			{
				int minX = main.AppData.Min(this.buildRoadStartX_, curCellLocation[0]);
				int minY = main.AppData.Min(this.buildRoadStartY_, curCellLocation[1]);
				int maxX = main.AppData.Max(this.buildRoadStartX_, curCellLocation[0]);
				int maxY = main.AppData.Max(this.buildRoadStartY_, curCellLocation[1]);
				int direction = 0;
				if (maxX - minX > maxY - minY)
				{
					maxY = (minY = this.buildRoadStartY_);
					direction = 4;
				}
				else
				{
					maxX = (minX = this.buildRoadStartX_);
					direction = 0;
				}
				for (int i = minY; i <= maxY; i++)
				{
					for (int j = minX; j <= maxX; j++)
					{
						if (0 <= j && j < this.apdat_.mapFactory_.GetWidthNum() && 0 <= i && i < this.apdat_.mapFactory_.GetHeightNum())
						{
							MapChip mapChip = this.apdat_.mapFactory_.mapchips_[i][j][0];
							ChipModel model = mapChip.GetModel();
							if (model != null)
							{
								vector.AddElement(new int[]
								{
									mapChip.GetXi(),
									mapChip.GetYi(),
									direction
								});
							}
						}
					}
				}
			}
			return vector;
		}

		/// <summary>
		/// Charges the model's cost only for cells where it can be built, so occupied cells are
		/// free. For example, 5 cells with 2 blocked at a cost of 100 give 300.
		/// </summary>
		public int GetBuildRoadPrice(int modelNo)
		{
			Vector buildRoadList = this.GetBuildRoadList();
			int price = 0;
			for (int i = 0; i < buildRoadList.Size(); i++)
			{
				int[] array = (int[])buildRoadList.ElementAt(i);
				MapChip mapChip = this.apdat_.mapFactory_.mapchips_[array[1]][array[0]][0];
				if (this.IsBuildPossible(this.apdat_.chipModels_[modelNo].id_, mapChip.GetXi(), mapChip.GetYi()))
				{
					price += this.apdat_.chipModels_[modelNo].buildCost_;
				}
			}
			return price;
		}

		/// <summary>
		/// Adds up removal costs only for cells that currently hold this model id.
		/// </summary>
		public int GetDestructRoadPrice(int modelNo)
		{
			Vector buildRoadList = this.GetBuildRoadList();
			int price = 0;
			for (int i = 0; i < buildRoadList.Size(); i++)
			{
				int[] array = (int[])buildRoadList.ElementAt(i);
				MapChip mapChip = this.apdat_.mapFactory_.mapchips_[array[1]][array[0]][0];
				if (mapChip.GetModelId() == modelNo)
				{
					price += mapChip.GetModel().removalCost_;
				}
			}
			return price;
		}

		/// <summary>
		/// Column 1 of each rotate_ row holds a frame, and rotation moves to the next row's frame,
		/// wrapping around. For example, with frames 0, 2, 4 and 6, frame 6 becomes 0. A frame that
		/// is not in the table stays the same.
		/// </summary>
		private void RotateBuildModel()
		{
			ChipModel chipModel_ = this.apdat_.chipModels_[this.buildNo_];
			for (int i = 0; i < chipModel_.rotate_.Length; i++)
			{
				if (chipModel_.rotate_[i][1] == this.buildFrame_)
				{
					this.buildFrame_ = chipModel_.rotate_[(i + 1) % chipModel_.rotate_.Length][1];
					break;
				}
			}
			this.AutoRotateBuilde();
			// In move mode the moving building is passed as replace, so its own old cells do not
			// block the new orientation.
			if (this.state_ == 9 && this.buildNo_ != -1)
			{
				this.UpdateBuildPermissions(this.apdat_.mapFactory_.mapchips_[this.replaceFromY_][this.replaceFromX_][0]);
			}
			else
			{
				this.UpdateBuildPermissions();
			}
			this.constructBlinkWait_ = 0;
		}

		public void AutoRotateBuilde()
		{
		}

		public void UpdateBuildPermissions()
		{
			this.UpdateBuildPermissions(null);
		}

		/// <summary>
		/// The grid is indexed [y][x] and reallocated only when the map size changes. Cells hold 0
		/// when the model cannot be built there, 1 when it can, and 2 when a flag 8388608 model can
		/// be built and its way map touches a linked gate.
		/// </summary>
		public void UpdateBuildPermissions(MapChip replace)
		{
			Map mapFactory_ = this.apdat_.mapFactory_;
			int widthNum = mapFactory_.GetWidthNum();
			int heightNum = mapFactory_.GetHeightNum();
			ChipModel chipModel_ = this.apdat_.chipModels_[this.buildNo_];
			if (this.buildPermissions_ == null || this.buildPermissions_.Length != heightNum || this.buildPermissions_[0].Length != widthNum)
			{
				this.buildPermissions_ = java.util.JTool.MakeArray<int[][]>(new int[]
				{
					heightNum,
					widthNum
				});
			}
			for (int i = 0; i < this.buildPermissions_.Length; i++)
			{
				for (int j = 0; j < this.buildPermissions_[i].Length; j++)
				{
					this.buildPermissions_[i][j] = 0;
					if (this.GetBuildPossible(this.buildNo_, j, i, replace) == 0)
					{
						if (!chipModel_.Check(8388608L))
						{
							this.buildPermissions_[i][j] = 1;
						}
						else
						{
							this.buildPermissions_[i][j] = 1;
							bool flag = false;
							bool[][] wayMap = chipModel_.GetWayMap(this.buildFrame_);
							for (int k = 0; k < wayMap.Length; k++)
							{
								for (int l = 0; l < wayMap[k].Length; l++)
								{
									if (wayMap[k][l])
									{
										// The way map has a one-cell margin around the footprint.
										// For example, for a 2x2 model at (10,10), the footprint
										// starts at (9,9) and way cell (0,0) is map cell (8,8).
										int wayX = j - (chipModel_.GetWidthNum() - 1) - 1 + l;
										int wayY = i - (chipModel_.GetHeightNum() - 1) - 1 + k;
										if (mapFactory_.linkGateMap_[wayY][wayX])
										{
											flag = true;
										}
									}
								}
							}
							if (flag)
							{
								this.buildPermissions_[i][j] = 2;
							}
						}
					}
				}
			}
		}

		public void UpdateArrivalItem()
		{
			// Save long 5 holds the time of the last restock; 0 means there has been none, so the
			// restock happens at once.
			long timeMillis = AppData.GetTimeMillis();
			if (this.apdat_.save_.lngs[5] != 0L)
			{
				int[] array = new int[]
				{
					6,
					18
				};
				int[] calendar = this.apdat_.GetCalendar(new int[8], this.apdat_.save_.lngs[5], false);
				int hour = calendar[4];
				// Finds the next slot after the last restock. For example, a restock at 14:30
				// waits for 18:00 that day, and one at 20:00 waits for 6:00 the next day.
				if (hour < array[0])
				{
					calendar[4] = array[0];
				}
				else if (hour < array[1])
				{
					calendar[4] = array[1];
				}
				else
				{
					calendar[2]++;
					calendar[4] = array[0];
				}
				long calendarTime = this.apdat_.GetCalendarTime(calendar[0], calendar[1], calendar[2], calendar[4], 0, 0, 0, false);
				if (AppData.GetTimeMillis() < calendarTime)
				{
					return;
				}
			}
			// Candidates are items with flag 128 that are on shop sale, and every candidate's
			// stock is reset before new units are handed out.
			List<ItemData> list = new List<ItemData>();
			foreach (ItemData itemData in this.apdat_.itemData_)
			{
				if (itemData != null && itemData.Check(128L) && itemData.shopSale_)
				{
					list.Add(itemData);
				}
			}
			foreach (ItemData itemData2 in list)
			{
				itemData2.saleNum_ = 0;
			}
			// The cap starts at 1 and gains one for each threshold that save int 53 reaches (3, 6,
			// 10, 20, 30 and 40), so it ranges from 1 to 7.
			int maxArrival = 1;
			if (3 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			if (6 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			if (10 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			if (20 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			if (30 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			if (40 <= this.apdat_.save_.ints[53])
			{
				maxArrival++;
			}
			int arrivalNum = 0;
			if (0 < maxArrival)
			{
				// The count is half the cap, at least 1, plus a random extra up to the rest of the
				// cap. For example, with save int 53 at 12, the cap is 4, the base is 2, and
				// Random(3) is added. An empty candidate list caps the count at 0, so Random(0) is
				// never reached.
				arrivalNum = main.AppData.ClampMin(maxArrival / 2, 1);
				int extra = maxArrival - arrivalNum;
				if (0 < extra)
				{
					arrivalNum += main.Util.Random(extra + 1);
				}
				arrivalNum = main.AppData.ClampMax(arrivalNum, list.Count);
				for (int k = 0; k < arrivalNum; k++)
				{
					// Each unit goes to a random item, so one item can receive several units.
					int index = main.Util.Random(list.Count);
					list[index].saleNum_++;
				}
			}
			// The time is saved even when nothing arrived, so the next slot is counted from now.
			this.apdat_.save_.lngs[5] = timeMillis;
			if (this.apdat_.Check(512) && 0 < arrivalNum)
			{
				// The previous arrival popup is removed first, so only one such message is shown.
				this.apdat_.RemovePopupMessages(10005);
				this.apdat_.AddPopupScriptBuffer(null, 0, MyFormBase.LT("商品を入荷しました"), this.apdat_.characters_[7], 10005, 44);
			}
		}

		/// <summary>
		/// Advances every group by one tick. With timeOnly, only groups whose mecWork_ is 2, 3, 4,
		/// 6 or 7 are processed.
		/// </summary>
		public void UpdateGroupWork(bool timeOnly = false)
		{
			for (int i = 0; i < this.apdat_.groups_.Length; i++)
			{
				Group group = this.apdat_.groups_[i];
				int mecWork_ = group.mecWork_;
				if (timeOnly && 
                    mecWork_ != 3 &&
                    mecWork_ != 2 && 
                    mecWork_ != 4 && 
                    mecWork_ != 6 && 
                    mecWork_ != 7)
				{
					continue;
				}
				group.carFrame_ = main.AppData.ClampMax(group.carFrame_ + 1, 100);
				// The loop count wraps to 0 instead of overflowing.
				group.mecLoopCount_ = (group.mecLoopCount_ + 1) % int.MaxValue;
				// Work 1 is car development; it is skipped while the group has no members.
				if (mecWork_ == 1)
				{
					if (group.GetMemberNum() == 0)
					{
						continue;
					}
					Car car = group.car_;
					group.mecTime_ = main.AppData.ClampMax(group.mecTime_ + 1, group.mecMaxTime_);
					// Once the timer is full, mecFrame_ counts through the finishing animation,
					// and the work completes after it passes the frame count of seb[15].
					if (group.mecTime_ >= group.mecMaxTime_)
					{
						group.mecFrame_++;
						if (this.apdat_.resBody_.seb[15].GetMaxFrame() < group.mecFrame_ && !group.CheckStepForm())
						{
							group.CompleteWork();
						}
					}
					else
					{
						SubForm subForm = null;
						int halfTime = (group.mecMaxTime_ * 50) / 100;
						// This fires on the single tick when the timer crosses half its length.
						// For example, with a maximum of 120, it fires when mecTime_ becomes 60.
						// The popup appears only when some model 226 building is not under
						// construction or upgrade.
						if (group.mecTime_ - 1 < halfTime && halfTime <= group.mecTime_)
						{
							bool flag = false;
							foreach (Building building in this.apdat_.mapFactory_.modelBuildings_[226])
							{
								if (!building.isConstruct_ && !building.isUpgrade_)
								{
									flag = true;
								}
							}
							if (flag)
							{
								subForm = new SubForm(101);
							}
						}
						if (subForm != null)
						{
							subForm.carData_ = car.GetData();
							subForm.drive_ = car.GetDrive();
							subForm.car_ = car;
							subForm.group_ = group;
							base.Push(subForm);
						}
						Human human = null;
						if (group.driver_ != -1)
						{
							human = this.apdat_.SearchHuman(group.driver_);
						}
						else if (0 < group.mechanic_.Size())
						{
							human = this.apdat_.SearchHuman(((java.lang.JInteger)group.mechanic_.FirstElement()).IntValue());
						}
						// Each develop task is [countdown, spec index, amount, bonus]. The loop
						// runs backwards so that removing a task does not skip the next one.
						for (int j = group.developTask_.Size() - 1; 0 <= j; j--)
						{
							int[] array = (int[])group.developTask_.ElementAt(j);
							array[0]--;
							if (array[0] <= 0)
							{
								int interval = AppData.BODY_PARAMS[14][1];
								// A task whose countdown has expired applies in the last 10 ticks,
								// when the group has no human, or when the human's frame is a
								// multiple of the interval and frame/interval is odd. Otherwise it
								// retries on later ticks.
								if (group.mecTime_ >= group.mecMaxTime_ - 10 || human == null || (human.frame_ / interval % 2 != 0 && human.frame_ % interval == 0))
								{
									car.speck_[array[1]] += array[2];
									group.developTask_.RemoveElementAt(j);
									int statusIndex = 0;
									// Spec index 2 is shown in status slot 1, index 3 in slot 2,
									// and any other index in slot 0.
									if (array[1] == 2)
									{
										statusIndex = 1;
									}
									else if (array[1] == 3)
									{
										statusIndex = 2;
									}
									this.showCarStatusAdd_[i][statusIndex] = array[2];
									this.showCarStatusFrame_[i][statusIndex] = 0;
									if (array[3] != 0)
									{
										this.DevelopBonus(group, array[3]);
									}
								}
							}
						}
						// The driver's aura of type 1 is cleared once the group has looped 45
						// times.
						if (group.driver_ != -1 && this.apdat_.characters_[group.driver_].useAuraType_ == 1 && 45 <= group.mecLoopCount_)
						{
							this.apdat_.characters_[group.driver_].useAuraType_ = -1;
						}
						if (group.mecTime_ == group.mecMaxTime_ - 10)
						{
							car.ChangeState(3);
						}
						// On the last tick before full, model 227 buildings that are not busy
						// trigger the result sub form.
						if (group.mecTime_ == group.mecMaxTime_ - 1)
						{
							bool flag2 = false;
							foreach (Building building2 in this.apdat_.mapFactory_.modelBuildings_[227])
							{
								if (!building2.isConstruct_ && !building2.isUpgrade_)
								{
									flag2 = true;
								}
							}
							if (flag2)
							{
								car.ChangeState(3);
								subForm = new SubForm(103);
								subForm.carData_ = car.GetData();
								subForm.drive_ = car.GetDrive();
								subForm.car_ = car;
								subForm.group_ = group;
								base.Push(subForm);
							}
						}
						if (group.mecMaxTime_ <= group.mecTime_)
						{
							group.mecFrame_ = 0;
						}
					}
				}
				else
				{
					// Any work other than type 1 is handed to ProgressGroupWork.
					this.ProgressGroupWork(group, true);
				}
			}
		}
	}
}
