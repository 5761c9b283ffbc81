/*
 * Runs the factory screen: the constructor and Init prepare the panels, the offscreen, the
 * per-group status arrays, the room objects and the human BSP. Init then restores the camera from
 * save ints 4 and 5, and either settles a returned race in state 4 or starts in state 0. Each
 * Update rebuilds the human BSP before and after one or two _update steps, moves states 0 and 5 on
 * to 1, may open or resolve a grand-prix round, and then reads keys. The placing states 6 to 9
 * share buildNo_, the road start fields and the move source, which DecideBuild and EndBuildMode
 * set and clear. The camera and cursor methods keep camX_, camY_ and the saved cursor inside the
 * factory map's view rectangle, measured at the zoom in scale_.
 */
using System;
using System.Collections.Generic;
using game;
using game.map;
using game.ui;
using java.lang;
using java.util;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.bsp;
using main;
using data;

namespace form
{
	/// <summary>The factory screen: construction, frame update, input and the mode switches.</summary>
	public partial class GameForm : MyFormBase, JRunnable
	{
		public const int BOTTOM_INFO_BAR_MAX = 40;
		public const int DLGID_BUILD = 105;
		/// <summary>
		/// Touch component ids compared with e.component.id in OnTouchEvent: 17 is handled in
		/// states 1 and 6 to 10.
		/// </summary>
		public const int TOUCH_CAMERA = 17;
		/// <summary>
		/// Handled only in state 2: the low 16 bits of the component value select the chart row.
		/// </summary>
		public const int TOUCH_CIRCUIT = 3;
		/// <summary>
		/// Handled only in state 1, where an Up event pushes SubForm 129.
		/// </summary>
		public const int TOUCH_LEAGUE = 43;

		// 状態ごとのソフトキー: {左, 右} AppData.softLabels_の添字(0なし 3戻る 8メニュー)
		public static readonly int[][] softLabels_ = {
			null,
			new int[] { 8, 0 },
			new int[] { 0, 3 },
			new int[] { 0, 0 },
			null,
			null,
			new int[] { 0, 3 },
			new int[] { 0, 3 },
			new int[] { 0, 3 },
			new int[] { 0, 3 },
			null,
			null,
		};

		/// <summary>
		/// Init reads this flag: when true, it clears it, settles the race result and enters state
		/// 4 instead of state 0.
		/// </summary>
		public bool backRace_;
		/// <summary>
		/// Update waits until the form is active, then autosaves once and clears the flag.
		/// </summary>
		public bool ReserveAutoSave;
		/// <summary>
		/// Wraps to 0 through the modulo in Update rather than overflowing.
		/// </summary>
		public int draw_;
		public Human focus_;
		public bool trackingFocus_;
		/// <summary>
		/// Zoom in percent: GetGameWidth and GetGameHeight divide the view by it, and SetScale
		/// clamps it.
		/// </summary>
		public int scale_ = 100;
		public int mainFrame_;
		public int startFrame_;
		public int shopSaleFrame_;
		public int bootDayCheckFrame_;
		public int eventWait_;
		/// <summary>
		/// Active() as seen on the previous Update, so the soft labels are set again on the first
		/// frame the form is back on top.
		/// </summary>
		private bool wasActive_;
		/// <summary>
		/// StartGrandPrixRound reads result_ the next time it runs; a result of 1 leads to
		/// TransportMode.
		/// </summary>
		private SubForm raceReady_;	// エントリーしたGPの開催待ちラウンド(RACE_READY 20)、閉じるまで

		public ShopPanel shopPanel_;
		public Offscreen offGameScreen_;
		public bool deactiveRenderGameScreen_;
		public BspMap<Human> bspHuman_;
		/// <summary>
		/// Filled lazily by the property below; because it tests Count == 0, a run that adds
		/// nothing, such as null carData_, is retried on every access.
		/// </summary>
		private readonly List<Human> passerCars__ = new List<Human>();
		/// <summary>Template cars for the passing traffic (character and colour), made on first use.</summary>
		public List<Human> passerCars_ { get { if (passerCars__.Count == 0) MakePasserCars(); return passerCars__; } }
		public int[] log_ = new int[4];

		// 建物の配置
		public int buildNo_ = -1;
		public int buildFrame_;
		public bool buildRotate_;
		/// <summary>
		/// -1 means no start point yet; in state 7 and in road demolition in state 8, the first
		/// decide press fills these fields and the second press uses them.
		/// </summary>
		public int buildRoadStartX_ = -1;
		public int buildRoadStartY_ = -1;
		public int buildEffectX_;
		public int buildEffectY_;
		public int buildEffectWait_;
		public int buildTouchFrame_;
		public int constructBlinkWait_;
		public int[][] buildPermissions_ = new int[0][];
		/// <summary>
		/// The cell of the facility being moved in state 9; a decide press on this same cell does
		/// nothing.
		/// </summary>
		public int replaceFromX_ = -1;
		public int replaceFromY_ = -1;
		/// <summary>
		/// Model id taken at the start of a road demolition; only cells of this model along the
		/// line are removed.
		/// </summary>
		public int destructRoadModel_ = -1;
		public bool isBuildTrack_;
		public int buildDownX_;
		public int buildDownY_;
		public bool buildLock_;
		public int touchBuildDragFrame_;
		public int[] getCurCellLocation_tmp = new int[2];

		// カメラ・カーソル・タッチ
		public MapChip catchMapChip_;
		public int catchStartCursorX_;
		public int catchStartCursorY_;
		public object selectTouchObject_;
		public int selectTouchFrame_;
		public Vector touchCameraPoint_ = new Vector();
		public Vector3D touchCameraSpeed_ = new Vector3D();
		public Vector3D touchCameraDecimal_ = new Vector3D();
		public bool touchCursorRevision_;
		public bool touchSkip_;

		// 上部バーの数値(ポイント, 燃料, ニトロ, 穀物)、実際の値へ近づける
		public int[] displayValue_ = new int[4];
		/// <summary>
		/// Start value and start time of each top-bar counter's approach; Init sets all three
		/// arrays to the live value, so no count-up shows on entry.
		/// </summary>
		public int[] displayBegin_ = new int[4];
		public long[] displayTime_ = new long[4];

		// 下部情報バー、車状態のポップアップ
		public int pullFactoryInfoFrame_;
		/// <summary>
		/// One row of 4 ints per group; Init makes all three arrays again whenever the group count
		/// changes.
		/// </summary>
		public int[][] showCarStatus_;
		public int[][] showCarStatusAdd_;
		public int[][] showCarStatusFrame_;
		public int vsTime_;
		public int vsFriendId_ = -1;

		// サーキット図(state 2)と輸送(state 3)
		public int selectCircuit_;
		public int mapViewX_;
		public int mapViewY_;
		public int transportFrame_;
		public int transportFade_;
		/// <summary>
		/// Init sets mode 1 and frame 0 when coming back from a race, just before state 4.
		/// </summary>
		public int movingMode_;
		public int movingFrame_;

		// 工場の拡張(state 11)
		public int[] extentionRange_ = new int[3];
		/// <summary>
		/// Number of rows given to StartExtention.
		/// </summary>
		public int extentionLines_;

		// 通行人
		public long appearTimeBegin_;
		public long appearTime_;
		public long appearTimeCount_;

		// スレッド(GameForm.Run)とバージョン確認
		public JThread th_;
		/// <summary>
		/// Update treats a thState_ of 2 or more as a finished run: it sets it back to 0, which
		/// lets the next mode-2 run start.
		/// </summary>
		public volatile int thMode_;
		public volatile int thState_;
		public System.Exception thExp_;
		/// <summary>
		/// While false, Update starts a mode-2 run as soon as the form is idle in state 1; once it
		/// is set, only pending results start one.
		/// </summary>
		public bool initialMatchUpdate_;
		public JThread threadVersion_;
		public object latestVersion_;
		public long lastCheckVersionTime_;

		/// <summary>
		/// Lists and panels exist from construction; Init makes the panels again only if they are
		/// null.
		/// </summary>
		public GameForm()
		{
			VIEW_X = 0;
			VIEW_Y = 30;
			state_ = 0;
			drawMapChips_ = new List<MapChip>();
			gameObjects_ = new List<GameObject>();
			// タイトル上のメニュー(セーブメニュー)も工場のショップパネルとバーを描く
			shopPanel_ = new ShopPanel();
			popupPanel_ = new PopupPanel();
			store_ = Store.GetInstance();
		}

		public override int GetId()
		{
			return 3;
		}

		public override bool Init()
		{
			base.Init();
			VIEW_X = 0;
			VIEW_Y = 30;
			// The game area is the view below the 30-pixel top band.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			store_ = Store.GetInstance();
			if (shopPanel_ == null)
			{
				shopPanel_ = new ShopPanel();
			}
			if (popupPanel_ == null)
			{
				popupPanel_ = new PopupPanel();
			}
			if (offGameScreen_ == null)
			{
				// Made once and reused by later Init calls.
				offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(RenderGameScreen),
					new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GameScreenLayout), 0);
			}
			// A null groups_ gives a count of 0, so the status arrays become empty.
			int groups = apdat_.groups_ == null ? 0 : apdat_.groups_.Length;
			if (showCarStatus_ == null || showCarStatus_.Length != groups)
			{
				showCarStatus_ = new int[groups][];
				showCarStatusAdd_ = new int[groups][];
				showCarStatusFrame_ = new int[groups][];
				for (int i = 0; i < groups; i++)
				{
					showCarStatus_[i] = new int[4];
					showCarStatusAdd_[i] = new int[4];
					showCarStatusFrame_[i] = new int[4];
				}
			}
			// The first branch runs when there are no humans at all; the second runs when humans
			// exist but the character layer is empty.
			if (apdat_.mapFactory_ != null && (apdat_.allHumans_ == null || apdat_.allHumans_.Size() == 0))
			{
				// レース後(または未生成)は工場の人がいない: 部屋・工場の物・通行人を作り直す
				gameObjects_.RemoveAll(go => go.type_ == 7);
				RebuildHumanBsp();
				for (int gi = 0; gi < groups; gi++)
				{
					apdat_.ResetRoomObjects(gi, false);
				}
				UpdateFactoryObjects();
				ResetPasser();
			}
			else if (apdat_.mapFactory_ != null && apdat_.humans_[Form.MESH_Z_CHARACTER].Size() == 0)
			{
				// 続きから: 部屋の人物と車は保存されたグループから作り直す
				for (int gi = 0; gi < groups; gi++)
				{
					apdat_.ResetRoomObjects(gi, false);
				}
				UpdateFactoryObjects();
			}
			RebuildHumanBsp();
			// Each counter starts at its live value from GetDisplayTarget.
			for (int i = 0; i < displayValue_.Length; i++)
			{
				displayValue_[i] = GetDisplayTarget(i);
				displayBegin_[i] = displayValue_[i];
				displayTime_[i] = AppData.GetTimeMillis();
			}
			dialog_ = null;
			deactiveRenderGameScreen_ = false;
			cursorHideWait_ = 40;
			transportFrame_ = 0;
			transportFade_ = 0;
			// A cursor of (0, 0) is taken as never set, so the camera is reset; otherwise
			// SetCursor clamps the saved cursor and scrolls the camera to it.
			if (apdat_.save_.ints[4] == 0 && apdat_.save_.ints[5] == 0)
			{
				ResetCamera();
			}
			else
			{
				SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			}
			ResetOffscreen();
			if (backRace_)
			{
				// レースから戻った: 結果を清算してフェードイン(state 4, mode 1)
				// レースの3Dエフェクトは絵がもうないので捨てる
				backRace_ = false;
				apdat_.objects_.Clear();
				RaceResult();
				BackgroundRepair();
				movingMode_ = 1;
				movingFrame_ = 0;
				ChangeState(4);
			}
			else
			{
				BackgroundRepair();
				// Normal entry: Update moves state 0 on to state 1 once startFrame_ exceeds 6.
				ChangeState(0);
				PlayBGM();
			}
			return true;
		}

		/// <summary>The live value of top-bar counter i (points, fuel, nitro, grain).</summary>
		private int GetDisplayTarget(int i)
		{
			// Any index outside 0 to 3 falls through to 0.
			if (i == 0)
			{
				return apdat_.GetPoint();
			}
			if (i == 1)
			{
				return apdat_.GetFuel();
			}
			if (i == 2)
			{
				return apdat_.GetNitro();
			}
			if (i == 3)
			{
				return apdat_.GetGrain();
			}
			return 0;
		}

		/// <summary>
		/// One template per car model (a car human's character index is its car data index), each
		/// in a random team colour.
		/// </summary>
		private void MakePasserCars()
		{
			data.CarData[] cars = apdat_.carData_;
			int colors = AppData.TEAMCOLOR_NAME.Length;
			if (cars == null)
			{
				return;
			}
			for (int i = 0; i < cars.Length; i++)
			{
				// Null entries are skipped, so after one, a template's list position differs from
				// its characterIndex_.
				if (cars[i] == null)
				{
					continue;
				}
				Human h = new Human();
				h.type_ = 1;
				h.characterIndex_ = i;
				h.color_ = colors > 0 ? Util.Random(colors) : 0;
				passerCars__.Add(h);
			}
		}

		/// <summary>The humans' BSP is rebuilt every frame, as they move.</summary>
		private void RebuildHumanBsp()
		{
			// A fresh map is made on each call, so humans removed since the last call never remain
			// in it.
			bspHuman_ = new BspMap<Human>(120, 120);
			if (apdat_.allHumans_ == null)
			{
				return;
			}
			for (int i = 0; i < apdat_.allHumans_.Size(); i++)
			{
				// 位置で登録(Addの外接円版はレースコースを読む)
				Human h = (Human)apdat_.allHumans_.ElementAt(i);
				// Registered as a 24 by 24 box centred on the position: a human at (100, 50)
				// covers x 88 to 112 and y 38 to 62.
				bspHuman_.Add(h, h.x_ - 12f, h.y_ - 12f, 24f, 24f);
			}
		}

		public override bool Update()
		{
			base.Update();
			// The modulo wraps to 0 instead of overflowing: at int.MaxValue - 1, the next value is
			// int.MaxValue % int.MaxValue = 0.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			draw_ = (draw_ + 1) % int.MaxValue;
			// Rebuilt before _update so this frame's logic finds humans at their current
			// positions.
			RebuildHumanBsp();

			// The reserved autosave is held until the factory is active.
			if (ReserveAutoSave && Active())
			{
				ReserveAutoSave = false;
				apdat_.AutoSave();
			}
			// 対戦の同期(Run mode 2): 受けた攻撃は起動・復帰ごとに一度取得(initialMatchUpdate_)、
			// 未送信の結果は工場が最前面のとき送る
			if (thState_ >= 2)
			{
				// The soft labels are refreshed because they depend on whether a run is in
				// progress.
				thState_ = 0;
				SetStateSoftLabel(state_);
			}
			// A run starts only in state 1, when idle and active, and only if the first fetch is
			// still due or unsent match results exist.
			if (state_ == 1 && thState_ == 0 && Active() && (!initialMatchUpdate_ || apdat_.IsSendMatch()))
			{
				ThreadStart(2);
			}

			// 飛ばしたフレームは最前面のときだけ1回多く進める
			int steps = 1;
			// The skipped frame is caught up only while active; if _update returns false, the loop
			// stops and that false is returned.
			if (formMan_.IsFrameSkipped() && Active())
			{
				steps = 2;
			}
			bool result = true;
			for (int i = 0; i < steps; i++)
			{
				result = _update(i);
				if (!result)
				{
					break;
				}
			}
			// このフレームで増減した人は新しいBSPで描く
			RebuildHumanBsp();

			// State 0 goes to 1 once startFrame_ exceeds 6; state 5 goes to 1 once frame_ reaches
			// 5.
			if (state_ == 0)
			{
				if (startFrame_ > 6)
				{
					ChangeState(1);
				}
			}
			else if (state_ == 5)
			{
				if (frame_ >= 5)
				{
					ChangeState(1);
				}
			}
			bool active = Active();
			// When a round is opened or resolved, this frame's input is skipped and the method
			// returns before wasActive_ is updated.
			if (active && state_ == 1 && StartGrandPrixRound())
			{
				return result;
			}
			if (active && !wasActive_)
			{
				SetStateSoftLabel(state_);
			}
			wasActive_ = active;
			// Keys are read only while the factory is on top and no dialog is open.
			if (!active || dialog_ != null)
			{
				return result;
			}
			ProcessInput();
			return result;
		}

		/// <summary>Keys and soft keys of the factory states.</summary>
		private void ProcessInput()
		{
			// State 1: soft key 8 opens the menu SubForm 2; key 4 closes the shop panel if it is
			// open, or else the popup, one per press.
			if (state_ == 1)
			{
				MoveCursor();
				if (apdat_.IsPushSoftLabel(8))
				{
					Push(new SubForm(2));
				}
				else if (canvas_.CheckKeyPulse(4))
				{
					if (shopPanel_.IsOpen())
					{
						shopPanel_.Close(false);
					}
					else if (popupPanel_.IsOpen())
					{
						popupPanel_.Close(false);
					}
				}
				else if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) && !shopPanel_.IsOpen() && !popupPanel_.IsOpen())
				{
					// 決定キーはカーソル位置のタップと同じ
					object ob = GetTouchObject(apdat_.save_.ints[4], apdat_.save_.ints[5]);
					// A building that is ready to crop is harvested and saved at once; any other
					// chip opens info SubForm 84, whose building may be null.
					if (ob is MapChipF)
					{
						MapChipF chip = (MapChipF)ob;
						Building building = chip.GetBuilding();
						if (building != null && building.CheckCrop())
						{
							building.Crop();
							apdat_.AutoSave();
						}
						else
						{
							SubForm subform = new SubForm(84);
							subform.mapchip_ = chip;
							subform.building_ = building;
							Push(subform);
						}
					}
					else if (ob is GameObject)
					{
						((GameObject)ob).Talk();
					}
				}
			}
			else if (state_ == 2)
			{
				// On the chart, the back soft key, key 4 or Enter all free the circuit images and
				// return to state 1.
				if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(4) || canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					DisposeChart();
					ChangeState(1);
				}
			}
			else if (state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9)
			{
				MoveCursor();
				if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(4))
				{
					// In the road states, back with a start point set drops only the start point;
					// a second back leaves build mode.
					if (state_ == 7 && buildRoadStartX_ != -1 || state_ == 8 && buildRoadStartX_ != -1)
					{
						buildRoadStartX_ = -1;
						buildRoadStartY_ = -1;
						SetStateSoftLabel(state_);
					}
					else
					{
						EndBuildMode();
					}
				}
				else if (apdat_.IsPushSoftLabel(28))
				{
					// Rotation does nothing until a model is chosen.
					if (buildNo_ != -1)
					{
						RotateBuildModel();
					}
				}
				else if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					DecideBuild();
				}
			}
		}

		private void EndBuildMode()
		{
			apdat_.RemovePopupMessages(100);
			// Clears the road start and the move source before returning to state 1, so the next
			// placing mode starts without them.
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			replaceFromX_ = -1;
			replaceFromY_ = -1;
			ChangeState(1);
			ResetOffscreen();
		}

		/// <summary>The decide key in the placing states: build, lay road, demolish or move.</summary>
		private void DecideBuild()
		{
			// May be null when the cursor is on no chip; each state checks for that.
			MapChipF cursor = GetCursorChip();
			if (state_ == 6 || state_ == 9)
			{
				// State 9 without a model picks the facility to move, but only if the cursor's
				// parent chip has a building and its model passes Check(16384L).
				if (state_ == 9 && buildNo_ == -1)
				{
					// 配置換えする施設を選ぶ (情報画面の移動と同じく、選べる施設なら)
					if (cursor != null && cursor.GetParent().GetBuilding() != null && cursor.GetParent().GetModel().Check(16384L))
					{
						ReplaceMode(cursor);
					}
					return;
				}
				if (cursor == null || buildNo_ == -1)
				{
					return;
				}
				// A refused placement turns GetBuildPossible's reason code into a message; an
				// empty message shows nothing.
				if (!IsBuildPossible(buildNo_, cursor.GetXi(), cursor.GetYi()))
				{
					int info = GetBuildPossible(buildNo_, cursor.GetXi(), cursor.GetYi());
					string msg = GetBuildImpossibleExplain(info);
					if (msg.Length > 0)
					{
						Push(msg);
					}
					return;
				}
				// A facility dropped back on its own source cell is ignored.
				if (state_ == 9 && cursor.GetXi() == replaceFromX_ && cursor.GetYi() == replaceFromY_)
				{
					return;
				}
				// The cost is checked only when building in state 6, against the money in save
				// lngs[0]; a move is not charged here.
				if (state_ == 6 && apdat_.chipModels_[buildNo_].buildCost_ > apdat_.save_.lngs[0])
				{
					Push(LT("お金が足りません"));
					return;
				}
				BuildRun();
				ResetOffscreen();
			}
			else if (state_ == 7)
			{
				// State 7 takes two presses: the first stores a start cell inside the map data,
				// the second builds on every cell of GetBuildRoadList that passes IsBuildPossible.
				if (buildRoadStartX_ == -1)
				{
					int[] loc = GetCurCellLocation();
					if (!apdat_.mapFactory_.CheckDataRange(loc[0], loc[1]))
					{
						return;
					}
					buildRoadStartX_ = loc[0];
					buildRoadStartY_ = loc[1];
					SetStateSoftLabel(state_);
					return;
				}
				// The price is taken once from GetBuildRoadPrice and charged only if at least one
				// cell was built; refused cells do not lower it.
				int price = GetBuildRoadPrice(buildNo_);
				if (price > apdat_.save_.lngs[0])
				{
					Push(LT("お金が足りません"));
					return;
				}
				Vector list = GetBuildRoadList();
				int built = 0;
				for (int i = 0; i < list.Size(); i++)
				{
					int[] p = (int[])list.ElementAt(i);
					if (!IsBuildPossible(buildNo_, p[0], p[1]))
					{
						continue;
					}
					MapChip chip = apdat_.mapFactory_.Build(buildNo_, p[0], p[1], null, false, buildFrame_);
					Building b = chip == null ? null : ((MapChipF)chip).GetBuilding();
					// Cells that are still under construction are registered so their construction
					// runs.
					if (b != null && b.IsConstructing())
					{
						apdat_.StartConstruction(b);
					}
					built++;
				}
				if (built > 0)
				{
					apdat_.SubMoney(price, true);
					apdat_.PlaySe(49);
					BuildAfter();
				}
				// The start point is cleared whether or not anything was built, so the next press
				// picks a new start.
				buildRoadStartX_ = -1;
				buildRoadStartY_ = -1;
				SetStateSoftLabel(state_);
				ResetOffscreen();
			}
			else if (state_ == 8)
			{
				if (cursor == null)
				{
					return;
				}
				// The parent chip is the one acted on, so a press on any cell of a building
				// targets the whole building.
				MapChipF target = cursor.GetParent();
				ChipModel model = target.GetModel();
				// Nothing happens unless the parent has a model and passes Check(1 << 8).
				if (model == null || !target.Check(1 << 8))
				{
					return;
				}
				// Models with flag 2097152L are removed along a line, like road laying; all others
				// are removed one at a time.
				if (BitUtil.Check(model.flag_, 2097152L))
				{
					// 道路は線で撤去: 始点、次に終点
					if (buildRoadStartX_ == -1)
					{
						buildRoadStartX_ = cursor.GetXi();
						buildRoadStartY_ = cursor.GetYi();
						destructRoadModel_ = target.GetModelId();
						SetStateSoftLabel(state_);
						return;
					}
					// The price is checked before any removal, and GetBuildRoadList gives the
					// cells between the stored start and the cursor.
					int price = GetDestructRoadPrice(destructRoadModel_);
					if (price > apdat_.save_.lngs[0])
					{
						Push(LT("お金が足りません"));
						return;
					}
					Vector list = GetBuildRoadList();
					for (int i = 0; i < list.Size(); i++)
					{
						int[] p = (int[])list.ElementAt(i);
						// Reads layer 0 of each cell, indexed [y][x]; cells holding another model
						// are left standing.
						MapChip chip = apdat_.mapFactory_.mapchips_[p[1]][p[0]][0];
						if (chip.GetModelId() == destructRoadModel_)
						{
							apdat_.mapFactory_.Destruct(chip, true, false, false);
						}
					}
					// Charged only when positive; the removals above happen even if no cell
					// matched.
					if (price > 0)
					{
						apdat_.SubMoney(price, true);
					}
					buildRoadStartX_ = -1;
					buildRoadStartY_ = -1;
					destructRoadModel_ = -1;
				}
				else
				{
					// Other models: money must cover removalCost_, and only then is the parent
					// destroyed.
					if (model.removalCost_ > apdat_.save_.lngs[0])
					{
						Push(LT("お金が足りません"));
						return;
					}
					apdat_.mapFactory_.Destruct(target, false, false, false);
					if (model.removalCost_ > 0)
					{
						apdat_.SubMoney(model.removalCost_, true);
					}
				}
				apdat_.PlaySe(49);
				BuildAfter();
				SetStateSoftLabel(state_);
				ResetOffscreen();
			}
		}

		/// <summary>
		/// Returning false means the event was handled; panels get it first, the popup only while
		/// open, and the state-1 info bar before the component ids.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			if (popupPanel_ != null && popupPanel_.IsOpen() && !popupPanel_.OnTouchEvent(e))
			{
				return false;
			}
			if (shopPanel_ != null && !OnTouchShopPanel(e))
			{
				return false;
			}
			if (state_ == 1 && !OnTouchFactoryInfo(e))
			{
				return false;
			}
			int id = e.component.id;
			if (id == TOUCH_CIRCUIT && state_ == 2)
			{
				if (e.type == (int)TouchEvent.Type.Up)
				{
					// Low 16 bits give the row: a value of 0x00020003 selects row 3.
					int row = e.component.value & 0xFFFF;
					// The chart images are reloaded only when the row really changes.
					if (row != selectCircuit_)
					{
						selectCircuit_ = row;
						InitMapView();
					}
				}
				return false;
			}
			if (id == TOUCH_LEAGUE && state_ == 1)
			{
				// 上部バーの下のリーグバーで対戦ログを開く
				if (e.type == (int)TouchEvent.Type.Up)
				{
					Push(new SubForm(129));
				}
				return false;
			}
			if (id == TOUCH_CAMERA)
			{
				// Camera touches are taken only in the map states; in other states they are still
				// consumed.
				if (state_ == 1 || state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9 || state_ == 10)
				{
					OnTouchCamera(e.type, e.component.value, e);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Starts the factory extension (state 11): the camera goes to the first new row over the lot,
		/// the rows join it one by one, then event 354 tells of it. The factory comes on top for it and
		/// goes back under the forms it was under at the end (GameForm.cs).
		/// </summary>
		public void StartExtention(int lines)
		{
			// Copies the lot with its second value lowered by one but not below 0: {2, 5, 8}
			// becomes {2, 4, 8}, and {2, 0, 8} stays {2, 0, 8}.
			int[] lot = apdat_.mapFactory_.lot_;
			extentionRange_ = new int[] { lot[0], System.Math.Max(0, lot[1] - 1), lot[2] };
			extentionLines_ = lines;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			ChangeState(11);
			((FormManager)formMan_).MoveToUp(this);
		}

		/// <summary>
		/// The entered grand prix's round (ints[23]) whose countdown ran out: its race-ready screen (20), which
		/// enters the cars or retires; a decided entry goes to the circuit (TransportMode).
		/// </summary>
		private bool StartGrandPrixRound()
		{
			// A pending race-ready form is resolved first: result 1 goes to transport; any other
			// result sets ints[24] back to -1 and checks again.
			if (raceReady_ != null)
			{
				SubForm ready = raceReady_;
				raceReady_ = null;
				if (ready.result_ == 1)
				{
					TransportMode();
					return true;
				}
				apdat_.save_.ints[24] = -1;
			}
			// ints[23] of -1 means no grand prix is entered; an ints[24] other than -1 means a
			// round is already open.
			int gp = apdat_.save_.ints[23];
			if (gp == -1 || apdat_.save_.ints[24] != -1)
			{
				return false;
			}
			data.EntryData entry = apdat_.entryData_[gp];
			// Nothing starts once every circuit of the entry has been run.
			if (entry.nextCircuit_ >= entry.circuits_.Length)
			{
				return false;
			}
			// circuits_[n][4] is a wait compared with elapsed milliseconds: a wait of 600000 with
			// 590000 elapsed leaves 10000, so the round waits.
			if (entry.circuits_[entry.nextCircuit_][4] - (AppData.GetTimeMillis() - entry.lastRaceTime_) > 0)
			{
				return false;
			}
			// ints[24] is set before the push, so the next frame does not open a second form.
			apdat_.save_.ints[24] = gp;
			raceReady_ = new SubForm(SubForm.TYPE_RACE_READY);
			Push(raceReady_);
			return true;
		}

		/// <summary>Shows the grand-prix programme (circuit chart, state 2).</summary>
		public void ProgramMode()
		{
			// Shows the entered grand prix, or ints[22] when none is entered; the row starts at
			// the next circuit when it is valid, otherwise at 0.
			data.EntryData entry = GetChartEntry(2);
			selectCircuit_ = 0;
			if (entry != null && entry.nextCircuit_ >= 0 && entry.nextCircuit_ < entry.circuits_.Length)
			{
				selectCircuit_ = entry.nextCircuit_;
			}
			InitMapView();
			apdat_.RemoveAllMenuForms();
			ChangeState(2);
		}

		/// <summary>The entered race's chart, then the transport to the circuit (state 3).</summary>
		public void TransportMode()
		{
			// The transport chart follows the open round in ints[24].
			data.EntryData entry = GetChartEntry(3);
			selectCircuit_ = 0;
			if (entry != null && entry.nextCircuit_ >= 0 && entry.nextCircuit_ < entry.circuits_.Length)
			{
				selectCircuit_ = entry.nextCircuit_;
			}
			transportFrame_ = 0;
			transportFade_ = 0;
			apdat_.RemoveAllMenuForms();
			ChangeState(3);
			// InitMapViewは変更後のstate 3の図のエントリーを読む
			InitMapView();
		}

		private data.EntryData GetChartEntry(int state)
		{
			int index;
			if (state == 2)
			{
				index = apdat_.save_.ints[23] != -1 ? apdat_.save_.ints[23] : apdat_.save_.ints[22];
			}
			else
			{
				index = apdat_.save_.ints[24];
			}
			// Any index out of range, including -1, gives null, which callers treat as no chart.
			if (index < 0 || index >= apdat_.entryData_.Length)
			{
				return null;
			}
			return apdat_.entryData_[index];
		}

		/// <summary>Loads the circuit images for the chart's selected row.</summary>
		public void InitMapView()
		{
			mapViewX_ = 0;
			mapViewY_ = 0;
			data.EntryData entry = GetChartEntry(state_ == 3 ? 3 : 2);
			if (entry == null)
			{
				return;
			}
			int courses = 0, stages = 0;
			// The table is sized from all circuit data: courses 0 to 2 and stages 0 to 4 give 3
			// rows of 5.
			for (int i = 0; i < apdat_.circuitData_.Length; i++)
			{
				data.CircuitData c = apdat_.circuitData_[i];
				if (c == null)
				{
					continue;
				}
				courses = System.Math.Max(courses, c.course_ + 1);
				stages = System.Math.Max(stages, c.stage_ + 1);
			}
			// Made again only when there are too few course rows, freeing the old images first.
			if (imgCircuits_ == null || imgCircuits_.Length < courses)
			{
				DisposeChart();
				imgCircuits_ = new kairo.unity.ui.Image[courses][];
				for (int i = 0; i < courses; i++)
				{
					imgCircuits_[i] = new kairo.unity.ui.Image[stages];
				}
			}
			// The row is kept inside the entry: selectCircuit_ 7 with 4 circuits uses row 3.
			int row = AppData.Clamp(selectCircuit_, 0, entry.circuits_.Length - 1);
			data.CircuitData cd = apdat_.circuitData_[entry.circuits_[row][0]];
			// A stage beyond its row's length grows only that row.
			if (imgCircuits_[cd.course_].Length <= cd.stage_)
			{
				System.Array.Resize(ref imgCircuits_[cd.course_], cd.stage_ + 1);
			}
			// Each course and stage image loads once and is kept until DisposeChart.
			if (imgCircuits_[cd.course_][cd.stage_] == null)
			{
				imgCircuits_[cd.course_][cd.stage_] = cd.GetChart(true);
			}
		}

		public void DisposeChart()
		{
			if (imgCircuits_ == null)
			{
				return;
			}
			for (int i = 0; i < imgCircuits_.Length; i++)
			{
				if (imgCircuits_[i] == null)
				{
					continue;
				}
				for (int j = 0; j < imgCircuits_[i].Length; j++)
				{
					if (imgCircuits_[i][j] != null)
					{
						imgCircuits_[i][j].Dispose();
					}
					imgCircuits_[i][j] = null;
				}
			}
			// A null table makes the next InitMapView build it again.
			imgCircuits_ = null;
		}

		/// <summary>
		/// Advances the factory clock: save int 3 holds the time of day in seconds, taken from the
		/// game's clock in local time. Crossing into or out of the night redraws the map; arrivals
		/// (shop restocks) and the hourly offers of people to hire are checked every 20 frames.
		/// </summary>
		public void ProgressTime(int step, int frameCount)
		{
			long now = AppData.GetTimeMillis();
			int old = apdat_.save_.ints[3];
			// Seconds since local midnight, from GetTimeMillis read as Unix milliseconds: 13:30:00
			// gives 48600.
			int time = (int)DateTimeOffset.FromUnixTimeMilliseconds(now).ToLocalTime().TimeOfDay.TotalSeconds;
			apdat_.save_.ints[3] = time;
			// The map is redrawn only when the old and new times fall on different sides of night.
			if (apdat_.CheckNightTime(old) != apdat_.CheckNightTime(time))
			{
				ResetOffscreen();
			}
			// A positive frameCount skips the periodic checks.
			if (frameCount > 0)
			{
				return;
			}
			// Runs when frame_ % 20 equals 5 * step: step 0 matches frames 0, 20, 40, step 1
			// matches frames 5, 25, and step 4 or more never matches.
			if (frame_ % 20 == 5 * step)
			{
				UpdateArrivalItem();
				apdat_.UpdateOfferList();
			}
		}

		/// <summary>Extra development points for a finished car, from the group's mechanics.</summary>
		public void DevelopBonus(Group group, int value)
		{
			// A null group or a value of 0 or less adds nothing; otherwise the group is not read.
			if (group == null || value <= 0)
			{
				return;
			}
			apdat_.AddResearch(value);
		}

		#region view and camera
		public int GetGameWidth()
		{
			// Visible width in map units: 480 pixels at scale 200 give 240 units, and at scale 75
			// give 640.
			return (view_.GetGameWidth() - VIEW_X) * 100 / scale_;
		}

		public int GetGameHeight()
		{
			return (view_.GetGameHeight() - VIEW_Y) * 100 / scale_;
		}

		public void SetCenterOrigin(Graphics g, bool game)
		{
			int h = game ? view_.GetGameHeight() - VIEW_Y : view_.GetGameHeight();
			// Centres a 240 by 240 area: a 480 by 320 view in game mode has h 290 and origin (120,
			// 55).
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (h - 240) / 2 + (game ? VIEW_Y : 0));
		}

		public int GetScaleMin()
		{
			// The most zoomed-out scale is 75 on views wider than 240 pixels, otherwise 60.
			return view_.GetGameWidth() > 240 ? 75 : 60;
		}

		public int GetScaleMax()
		{
			return 200;
		}

		public void SetScale(int scale)
		{
			// The upper clamp allows 40 above GetScaleMax, that is up to 240.
			scale = AppData.Clamp(scale, GetScaleMin(), GetScaleMax() + 40);
			if (scale == scale_)
			{
				return;
			}
			// Sizes are taken before the change so the camera shifts by half the difference: 480
			// units at 100 become 240 at 200, so camX_ moves by +120 and the centre stays.
			int w = GetGameWidth();
			int h = GetGameHeight();
			scale_ = scale;
			SetCameraPosition(camX_ - (GetGameWidth() - w) / 2, camY_ - (GetGameHeight() - h) / 2);
			ResetOffscreen();
		}

		public void SetCameraPosition(int x, int y)
		{
			Map map = apdat_.mapFactory_;
			if (map == null)
			{
				camX_ = x;
				camY_ = y;
				return;
			}
			int right = map.viewX_ + map.viewW_;
			int bottom = map.viewY_ + map.viewH_;
			// Keeps the view inside the map; when the map is narrower than the view, ClampMin
			// holds the upper bound at viewX_, so the camera sits at the left edge.
			camX_ = AppData.Clamp(x, map.viewX_, AppData.ClampMin(right - GetGameWidth(), map.viewX_));
			camY_ = AppData.Clamp(y, map.viewY_, AppData.ClampMin(bottom - GetGameHeight(), map.viewY_));
			// The cursor follows the view centre; with no map, the camera is stored as given and
			// the cursor is unchanged.
			apdat_.save_.ints[4] = camX_ + GetGameWidth() / 2;
			apdat_.save_.ints[5] = camY_ + GetGameHeight() / 2;
		}

		/// <summary>Moves the cursor (save ints 4, 5) inside the map and keeps it in view.</summary>
		public void SetCursor(int x, int y)
		{
			Map map = apdat_.mapFactory_;
			if (map == null)
			{
				return;
			}
			int maxX = map.viewX_ + map.viewW_;
			int maxY = map.viewY_ + map.viewH_;
			// The cursor stops 6 units short of the right and bottom edges.
			apdat_.save_.ints[4] = AppData.Clamp(x, map.viewX_, maxX - 6);
			apdat_.save_.ints[5] = AppData.Clamp(y, map.viewY_, maxY - 6);
			int cx = camX_, cy = camY_;
			// The camera scrolls only when the cursor comes within 24 units of an edge, then
			// places it 24 inside: camX_ 100, width 240 and cursor 330 give cx 114.
			int margin = 24;
			if (apdat_.save_.ints[4] < cx + margin)
			{
				cx = apdat_.save_.ints[4] - margin;
			}
			if (apdat_.save_.ints[4] > cx + GetGameWidth() - margin)
			{
				cx = apdat_.save_.ints[4] - GetGameWidth() + margin;
			}
			if (apdat_.save_.ints[5] < cy + margin)
			{
				cy = apdat_.save_.ints[5] - margin;
			}
			if (apdat_.save_.ints[5] > cy + GetGameHeight() - margin)
			{
				cy = apdat_.save_.ints[5] - GetGameHeight() + margin;
			}
			camX_ = AppData.Clamp(cx, map.viewX_, AppData.ClampMin(maxX - GetGameWidth(), map.viewX_));
			camY_ = AppData.Clamp(cy, map.viewY_, AppData.ClampMin(maxY - GetGameHeight(), map.viewY_));
		}
		#endregion

		public void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1)
		{
			// -1 leaves that slot without a label; any other value indexes AppData.softLabels_.
			SetSoftLabel(left == -1 ? null : AppData.softLabels_[left], right == -1 ? null : AppData.softLabels_[right],
				soft3 == -1 ? null : AppData.softLabels_[soft3], soft4 == -1 ? null : AppData.softLabels_[soft4]);
		}
	}
}
