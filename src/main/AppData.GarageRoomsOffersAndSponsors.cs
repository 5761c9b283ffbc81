/*
 * Keeps the garage rooms of the team's factory in step with game state and handles several
 * team-level jobs around them. ResetRoomObjects rebuilds one room's figures (mechanics, the driver
 * and a car machine figure) from its Group record, carrying over their speech bubble timers.
 * RoomLevelUp loads a larger factory map, replays the old layout into it, grows groups_ and then
 * calls ResetRoomObjects for every room. UpdateOfferList moves characters between offer and
 * waiting lists on a time span counted in save_. Every sponsor contract change ends in
 * UpdateSponsorBenefit, so the totals in save_ follow the PAIDIN sponsors, and AddEffect3D and
 * RemoveEffect3D share a pool of int arrays behind objects_.
 */
using System;
using System.Linq;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

using game.paint;
using data;
using form;
using game.map;
using game;

namespace main
{
	public partial class AppData : SaveRecorder {

		/// <summary>
		/// Rebuilds the figures of room group from groups_[group]. Figures are removed and created
		/// anew, so bubble state is copied out first and written back onto the new figures at the
		/// end. Mechanics are laid out in two rows around the room origin, and updateResource also
		/// reloads resources for all humans. The mechanic count must stay within 0 to 6, the rows
		/// of the layout tables below.
		/// </summary>
		public void ResetRoomObjects (int group, bool updateResource)
		{
			Group room = groups_[group];
			MapChip factoryChip = mapFactory_.GetFactoryChip ().mapchip_;
			ChipModel fcm = factoryChip.GetModel ();
			// GetGroupPosition returns a shared array, so both values are copied out at once,
			// before any other call can overwrite them.
			int[] posAry = GetGroupPosition (group);
			int posX = posAry[0];
			int posY = posAry[1];
			// x and y anchor the mechanic layout and the car machine figure; the driver is placed
			// from posX and posY directly.
			int x = posX - 1;
			int y = posY + 18;
			// Slot 0 holds the driver's bubble state and slot 1+i holds mechanic i's. A slot stays
			// null when no figure is found, and null slots are skipped on restore.
			int[][] a_AryFukidashis = new int[1 + room.mechanic_.Size ()][];
			if (room.driver_ != -1) {
				Human driver = SearchHuman (room.driver_);
				if (driver != null) {
					a_AryFukidashis[0] = new int[]{ driver.fukidashiNo_, driver.fukidashiTime_, driver.fukidashiTimeMax_, driver.fukidashiDelay_, driver.fukidashiArg_ };
				}
			}
			for (int i = 0; i < room.mechanic_.Size (); i++) {
				int o = 1 + i;
				Human mechanic = SearchHuman (((java.lang.JInteger)room.mechanic_.ElementAt (i)).IntValue ());
				if (mechanic != null) {
					a_AryFukidashis[o] = new int[]{ mechanic.fukidashiNo_, mechanic.fukidashiTime_, mechanic.fukidashiTimeMax_, mechanic.fukidashiDelay_, mechanic.fukidashiArg_ };
				}
			}
			// Remove
			for (int i = humans_[0].Size () - 1; i >= 0; i--) {
				Human human = (Human)humans_[0].ElementAt (i);
				Character member = human.GetCharacter ();
				// The loop walks humans_[0] backwards so that removing a figure does not shift the
				// ones still to visit. Only playable figures of this room are dropped; the driver
				// and machine figures are matched separately below.
				if (member.Check (Character.PLAYABLE) == true && human.belong_ == group) {
					frmGame_.RemoveHuman (human);
				}
			}
			int color = teamData_[0].color_;
			int aIndex = -1;
			for (int i = 0; i < characters_.Length; i++) {
				if (characters_[i] != null && characters_[i].Check (Character.PLAYABLE) == true) {
					aIndex = i;
					break;
				}
			}
			// Clear
			if (groups_[group].car_ != null) {
				Car car = groups_[group].car_;
				// Only a room holding a car resets its status display. The three shown values go
				// to zero and the add and frame arrays are reallocated at the same length, so no
				// old count-up carries over.
				frmGame_.showCarStatus_[group][0] = 0;
				frmGame_.showCarStatus_[group][1] = 0;
				frmGame_.showCarStatus_[group][2] = 0;
				frmGame_.showCarStatusAdd_[group] = new int[frmGame_.showCarStatus_[group].Length];
				frmGame_.showCarStatusFrame_[group] = new int[frmGame_.showCarStatus_[group].Length];
			}
			int mw = groups_[group].mecWork_;
			int distance = 24;
			int addX = 16;
			int state = Human.ST_MED_WAIT;
			// Works at a bench or tool pull the layout in, with distance 16 and step 12 instead of
			// 24 and 16. These works and the four machine-style works below use the assist wait
			// state; every other work keeps ST_MED_WAIT.
			if (mw == Group.MW_SPEED_LEVEL || mw == Group.MW_EXP || mw == Group.MW_TEAM_EXP || (mw == Group.MW_ITEM_AUTO_GRINDING && room.mecData_.type_ == ItemData.MACHINE_TYPE_TOOL)) {
				distance = 16;
				addX = 12;
				state = Human.ST_MED_ASSIST_WAIT;
			} else if (mw == Group.MW_RUIN_DISTANCE) {
				state = Human.ST_MED_ASSIST_WAIT;
			} else if (mw == Group.MW_BREAKING) {
				state = Human.ST_MED_ASSIST_WAIT;
			} else if (mw == Group.MW_ITEM_GRINDING) {
				state = Human.ST_MED_ASSIST_WAIT;
			} else if (mw == Group.MW_ITEM_AUTO_GRINDING) {
				state = Human.ST_MED_ASSIST_WAIT;
			}
			// pos1[n-1] gives how many of n mechanics stand on side 0 and on side 1. pos_level[i]
			// gives mechanic i's side, its slot along that side and its facing. For n = 3, pos1[2]
			// = {1, 2}: one mechanic on side 0 and two on side 1.
			int[][] pos1      = new int[][]{ new int[]{ 0, 1 }, new int[]{ 0, 2 }, new int[]{ 1, 2 }, new int[]{ 2, 2 }, new int[]{ 2, 3 }, new int[]{ 3, 3 } };
			int[][] pos_level = new int[][]{ new int[]{ 1, 0, 3 }, new int[]{ 1, 1, 3 }, new int[]{ 0, 0, 1 }, new int[]{ 0, 1, 1 }, new int[]{ 1, 2, 3 }, new int[]{ 0, 2, 1 } };
			int mechanicSize = room.mechanic_.Size ();
			for (int i = 0; i < mechanicSize; i++) {
				aIndex = ((java.lang.JInteger)room.mechanic_.ElementAt (i)).IntValue ();
				Human human = frmGame_.CreateHuman (Human.HUMAN_TYPE_BASE, aIndex);
				human.belong_ = group;
				human.group_ = groups_[group];
				human.team_ = 0;
				human.color_ = color;
				human.ChangeState (state);
				int cx = x;
				int cy = y;
				int direction = pos_level[i][2];
				// max is the number of mechanics on this side and is used to centre the row; side
				// 0 mirrors the offset through mask = -1.
				int max = pos1[mechanicSize - 1][pos_level[i][0]];
				int mask = 1;
				if (pos_level[i][0] == 0) {
					mask = -1;
				}
				// Example with distance 24, addX 16 and three mechanics. Mechanic 0 (side 1, slot
				// 0, max 2) lands at x+24+8-0 = x+32 and y+12-4+0 = y+8. Mechanic 1 (slot 1) lands
				// at x+16, y+16. Mechanic 2 (side 0, max 1) lands at x-24, y-12. Each slot moves
				// addX left and addX/2 down.
				cx += mask * distance + addX * (max - 1) / 2 - addX * pos_level[i][1];
				cy += mask * distance / 2 - addX / 2 * (max - 1) / 2 + addX * pos_level[i][1] / 2;
				// Machine-style works turn each mechanic to the opposite facing: (3+2)%4 = 1 and
				// (1+2)%4 = 3. Mechanics now facing 1 are nudged by (6, 3), and at room level 0
				// all of them are pulled back by (4, 2).
				if (mw == Group.MW_RUIN_DISTANCE || mw == Group.MW_BREAKING || mw == Group.MW_ITEM_GRINDING || (mw == Group.MW_ITEM_AUTO_GRINDING && room.mecData_.type_ != ItemData.MACHINE_TYPE_TOOL)) {
					direction = (direction + 2) % 4;
					if (direction == 1) {
						cx += 6;
						cy += 3;
					}
					if (save_.ints[Val.ROOM_LEVEL] == 0) {
						cx -= 4;
						cy -= 2;
					}
				}
				human.SetPosition (cx, cy, direction);
			}

			// 車機械担当の発煙機械疑似人間
			Human engineMachineHuman = null;
			// The car machine figure lives in the MESH_Z_CHARACTER1 layer and is matched by room
			// only. It is reused while it still belongs to the room's car and is removed
			// otherwise.
			for (int i = humans_[Form.MESH_Z_CHARACTER1].Size () - 1; i >= 0; i--) {
				Human human = (Human)humans_[Form.MESH_Z_CHARACTER1].ElementAt (i);
				if (human.belong_ == group) {
					engineMachineHuman = human;
					break;
				}
			}
			if (engineMachineHuman != null) {
				if (engineMachineHuman.car_ != room.car_) {
					frmGame_.RemoveHuman (engineMachineHuman);
					engineMachineHuman = null;
				}
			}
			if (room.car_ != null) {
				// The character index is offset by the car's base_, and index, car and state are
				// written again even when the figure is reused.
				if (engineMachineHuman == null) {
					engineMachineHuman = frmGame_.CreateHuman (Human.HUMAN_TYPE_ENGINE_MACHINE, Human.HUMAN_INDEX_ENGINE_MACHINE_OFFSET + room.car_.base_);
				}
				engineMachineHuman.characterIndex_ = Human.HUMAN_INDEX_ENGINE_MACHINE_OFFSET + room.car_.base_;
				engineMachineHuman.car_ = room.car_;
				engineMachineHuman.belong_ = group;
				engineMachineHuman.group_ = groups_[group];
				engineMachineHuman.team_ = 0;
				engineMachineHuman.color_ = room.car_.color_;
				engineMachineHuman.ChangeState (Human.ST_BIG_MACHINE);
				engineMachineHuman.SetPosition (x, y, Human.SOUTH);
			}

			// Driver
			Human driverHuman = null;
			// Finds the room's existing driver figure. It is kept only while its character index
			// still equals room.driver_, so changing or clearing the driver replaces or removes
			// it.
			for (int i = humans_[Form.MESH_Z_CHARACTER].Size () - 1; i >= 0; i--) {
				Human human = (Human)humans_[Form.MESH_Z_CHARACTER].ElementAt (i);
				Character member = human.GetCharacter ();
				if (human.belong_ == group && member.Check (Character.DRIVER) == true) {
					driverHuman = human;
					break;
				}
			}
			// Check
			if (driverHuman != null) {
				if (room.driver_ == -1 || driverHuman.characterIndex_ != room.driver_) {
					frmGame_.RemoveHuman (driverHuman);
					driverHuman = null;
				}
			}
			// Create
			if (room.driver_ != -1) {
				if (driverHuman == null) {
					driverHuman = frmGame_.CreateHuman (Human.HUMAN_TYPE_BASE, room.driver_);
				}
				driverHuman.belong_ = group;
				driverHuman.group_ = groups_[group];
				driverHuman.team_ = 0;
				driverHuman.color_ = color;
				driverHuman.ChangeState (state);
				// The driver stands beside the room. With the bench or tool works the spot shifts
				// to posX+14, posY+6, and any other work turns the driver to face north instead of
				// north-east.
				if (mw == Group.MW_NOTHING) {
					driverHuman.SetPosition (posX + 22, posY, Human.NORTH_EAST);
				} else if (mw == Group.MW_SPEED_LEVEL || mw == Group.MW_EXP || mw == Group.MW_TEAM_EXP || (mw == Group.MW_ITEM_AUTO_GRINDING && room.mecData_.type_ == ItemData.MACHINE_TYPE_TOOL)) {
					driverHuman.SetPosition (posX + 26 - 12, posY + 6, Human.NORTH_EAST);
				} else {
					driverHuman.SetPosition (posX + 22, posY, Human.NORTH);
				}
			}
			// Bubble state is restored through SearchHuman, which must now find the newly created
			// figures for the copy to land.
			if (room.driver_ != -1) {
				Human driver = SearchHuman(room.driver_);
				if (driver != null && a_AryFukidashis[0] != null) {
					driver.fukidashiNo_ = a_AryFukidashis[0][0];
					driver.fukidashiTime_ = a_AryFukidashis[0][1];
					driver.fukidashiTimeMax_ = a_AryFukidashis[0][2];
					driver.fukidashiDelay_ = a_AryFukidashis[0][3];
					driver.fukidashiArg_ = a_AryFukidashis[0][4];
				}
			}
			for (int i = 0; i < room.mechanic_.Size (); i++) {
				int o = 1 + i;
				Human mechanic = SearchHuman (((java.lang.JInteger)room.mechanic_.ElementAt (i)).IntValue ());
				if (mechanic != null && a_AryFukidashis[o] != null) {
					mechanic.fukidashiNo_ = a_AryFukidashis[o][0];
					mechanic.fukidashiTime_ = a_AryFukidashis[o][1];
					mechanic.fukidashiTimeMax_ = a_AryFukidashis[o][2];
					mechanic.fukidashiDelay_ = a_AryFukidashis[o][3];
					mechanic.fukidashiArg_ = a_AryFukidashis[o][4];
				}
			}
			// The resource list is the room defaults followed by every entry of allHumans_, handed
			// to UpdateResource in one call.
			if (updateResource) {
				Vector humans = new Vector ();
				AddRoomDefaultResource (humans);
				{
					for (int i = 0; i < allHumans_.Size (); i++) {
						humans.AddElement (allHumans_.ElementAt (i));
					}
					UpdateResource (humans);
				}
			}
		}

		/// <summary>
		/// Adds entries 6 and 7 of this room's factory sprite data to the factory chip's draw
		/// position. The same GetGroupPosition_Result array is filled and returned on every call.
		/// </summary>
		public int [] GetGroupPosition (int group)
		{
			MapChip factoryChip = mapFactory_.GetFactoryChip ().mapchip_;
			ChipModel fcm = factoryChip.GetModel ();
			int[] seb = fcm.GetSeb ().GetSprite (0, group);
			GetGroupPosition_Result [0] = factoryChip.GetDrawX () + seb [6];
			GetGroupPosition_Result [1] = factoryChip.GetDrawY () + seb [7];
			return GetGroupPosition_Result;
		}

		/// <summary>
		/// Room level 0 allows 2 mechanics, level 1 allows 4 and any other level allows 6, which
		/// matches the six rows of the layout tables in ResetRoomObjects.
		/// </summary>
		public int GetMechanicMax()
		{
			if (save_.ints[Val.ROOM_LEVEL] == 0) {
				return 2;
			} else if(save_.ints[Val.ROOM_LEVEL] == 1) {
				return 4;
			}
			return 6;
		}

		/// <summary>
		/// Lists members room by room in groups_ order, with each room's driver, if any, before its
		/// mechanics in list order.
		/// </summary>
		public Character [] GetGroupMembers()
		{
			System.Collections.Generic.List<Character> aryMembers = new System.Collections.Generic.List<Character>();
			foreach (Group group in groups_) {
				if (group.driver_ != -1) {
					aryMembers.Add(characters_[group.driver_]);
				}
				for(int i = 0 ; i < group.mechanic_.Size() ; i++) {
					int aIndex = ((java.lang.JInteger)group.mechanic_.ElementAt(i)).IntValue();
					aryMembers.Add(characters_[aIndex]);
				}
			}
			return aryMembers.ToArray();
		}

		public int GetUpkeep()
		{
			int result = 0;
			return result;
		}

		/// <summary>
		/// Raises the room level by one, up to level 2, and rebuilds the factory on the next map.
		/// History recording and popups are switched off for the whole rebuild and back on at the
		/// end. All figures are removed first and the rooms are recreated last.
		/// </summary>
		public void RoomLevelUp ()
		{
			if (save_.ints[Val.ROOM_LEVEL] >= 2) {
				return;
			}
			RemoveAllHumans(false);
			history_.stop_ = true;
			// Lv.Up
			save_.ints[Val.ROOM_LEVEL] += 1;
			history_.Moving(save_.ints[Val.ROOM_LEVEL]);

			popupMessageEnable_ = false;
			// Save
			int w,h;
			{
				// The old lot (x, y, width, height in lot_[0..3]) is copied cell by cell before
				// mapFactory_ is replaced. A building is stored only at the cell whose base chip
				// is its own chip, so a multi-cell building is rebuilt once.
				int[] prevLot = Util.ArrayCopy(mapFactory_.lot_);
				Building[][] formerBuildings = JTool.MakeArray<Building[][]>(new int[]{prevLot[3], prevLot[2]});
				MapChip[][][] formerMapchips = JTool.MakeArray<MapChip[][][]>(new int[]{prevLot[3], prevLot[2]});
				for (int downV = 0 ; downV < prevLot[3] ; downV++) {
					for (int downH = 0 ; downH < prevLot[2] ; downH++) {
						w = prevLot[0] + downH;
						h = prevLot[1] + downV;
						Building building = ((MapChipF)mapFactory_.mapchips_[h][w][0]).GetBuilding ();
						if (building != null && building.mapchip_ == mapFactory_.mapchips_[h][w][0]) {
							formerBuildings[downV][downH] = building;
						}
						formerMapchips[downV][downH] = mapFactory_.mapchips_[h][w];
					}
				}
				ChipModel prevFmc = mapFactory_.GetFactoryChip ().model_;
				// The map file name is built from the new level; level 1, for example, loads
				// factory01.mab.
				mapFactory_ = LoadMap ("factory0" + save_.ints[Val.ROOM_LEVEL] + ".mab", true, null);
				// Initialize
				mapFactory_.Setup (0, false);
				// Re-applies the bought factory extension: the bought count of FACTORY_BASE times
				// the first script value.
				mapFactory_.Extention (itemData_[Item.FACTORY_BASE].buyNum_ * itemData_[Item.FACTORY_BASE].execsScript_[0][1], -1);
				ChipModel afterFmc = mapFactory_.GetFactoryChip ().model_;
				// Data
				int prevOriginInI = mapFactory_.lot_[0] + mapFactory_.lot_[2] - prevLot[2];
				int prevOriginInJ = mapFactory_.lot_[1] + mapFactory_.lot_[3] - prevLot[3] - (afterFmc.GetHeightNum () - prevFmc.GetHeightNum ());
				// Load
				for (int downV = 0 ; downV < formerMapchips.Length ; downV++) {
					for (int downH = 0 ; downH < formerMapchips[downV].Length ; downH++) {
						w = prevOriginInI + downH;
						h = prevOriginInJ + downV;
						// Replays each stored chip layer from the top index down. Chips that were
						// not constructed and auto-built chips are skipped.
						for (int o = formerMapchips[downV][downH].Length - 1 ; o >= 0 ; o--) {
							MapChip mapchip = formerMapchips[downV][downH][o];
							if ((mapchip.Check(MapChip.CONSTRUCTED) == false) || mapchip.Check (MapChip.AUTO_BUILDING) == true) {
								continue;
							}
							mapFactory_.Build(mapchip.GetModelId(), w, h, null, true, mapchip.GetFrame());
						}
						Building highBuilding = formerBuildings[downV][downH];
						// Foliage buildings are not carried over; every other stored building is
						// built again at its shifted cell.
						if (highBuilding != null && highBuilding.model_.type_ != ModelList.T_FOLIAGE) {
							if (highBuilding.model_.id_ == Building.COLLECTOR_1) {
								MapChipF form = mapFactory_.Build (highBuilding, w, h);
							} else {
								mapFactory_.Build(highBuilding, w, h);
							} 
						}
					}
				}
				// Create Constructing Building
				w = mapFactory_.modelTable_[Building.WORK_SITE][0].GetXi ();
				h = mapFactory_.modelTable_[Building.WORK_SITE][0].GetYi ();
				// Starting at the first WORK_SITE cell and moving up one row at a time, every cell
				// gets a TEMPORARY_WORK_SITE. A cell that has space keeps its own chip, which is
				// destroyed, has the temporary site built, and is then rebuilt with its frame. The
				// loop runs at least once and stops before entering the rows of the restored old
				// area.
				while(true) {
					if(mapFactory_.mapchips_[h][w][0].CheckSpace()) {
						int modelId = mapFactory_.mapchips_[h][w][0].GetModelId ();
						int frame = mapFactory_.mapchips_[h][w][0].GetFrame ();
						mapFactory_.Destruct(mapFactory_.mapchips_[h][w][0], false, false, false);
						mapFactory_.Build(Building.TEMPORARY_WORK_SITE, w, h, null, true);
						mapFactory_.Build(modelId, w, h, null, true, frame);
					} else {
						mapFactory_.Build(Building.TEMPORARY_WORK_SITE, w, h, null, true);
					}
					h--;
					if (h < prevOriginInJ + formerBuildings.Length) {
						break;
					}
				}
				// Remove Freelance
				for (int i = humans_[Form.MESH_Z_CHARACTER].Size () - 1 ; i >= 0 ; i--) {
					Human human = (Human)humans_[Form.MESH_Z_CHARACTER].ElementAt (i);
					if(human.GetCharacter ().Check (Character.FREELANCE) == true) {
						RemoveHuman (human);
					}
				}
				// 棟梁
				for (int i = humans_[Form.MESH_Z_CRAFTWOMAN].Size () - 1 ; i >= 0 ; i--) {
					Human human = (Human)humans_[Form.MESH_Z_CRAFTWOMAN].ElementAt (i);
					if(human.carpenterOffice_ == null) {
						RemoveHuman (human);
					} else {
						human.ClearScript ();
						if(human.carpenterOffice_.constructionSite_ != null) {
							Building constructionSite = human.carpenterOffice_.constructionSite_;
							int[] point = GetCellCenter(constructionSite.mapchip_.GetXi (), constructionSite.mapchip_.GetYi ());
							human.x_ = point[0];
							human.y_ = point[1];
							human.AddCommandConstruction (constructionSite);
						} else {
							Building carpenterOffice = human.carpenterOffice_;
							int[] point = GetCellCenter(carpenterOffice.mapchip_.GetXi (), carpenterOffice.mapchip_.GetYi ());
							human.x_ = point[0];
							human.y_ = point[1];
						}
					}
				}
			}
			// Set Map
			mapFactory_.UpdateViewRange ();
			LoadMapResource (mapFactory_);
			if(save_.ints[113] >= 2) {
				mapFactory_.CreateImageAtras (10, true);
			}
			// Active 3D effects are dropped. groups_ then grows to 1, 2 or 3 rooms for levels 0, 1
			// and 2; existing rooms keep their index and new slots get a fresh Group.
			objects_.Clear();
			int size = 1;
			if (save_.ints[Val.ROOM_LEVEL] == 1) {
				size = 2;
			} else if (save_.ints[Val.ROOM_LEVEL] == 2) {
				size = 3;
			}
			{
				Group[] aryGroups = new Group[size];
				// Copying all old entries works because size only grows with the level.
				Array.Copy(groups_, aryGroups, groups_.Length);
				groups_ = aryGroups;
				for (int group = 0 ; group < groups_.Length ; group++) {
					if(groups_[group] == null) {
						groups_[group] = new Group(group);
					}
				}
			}
			// Every room, old and new, is rebuilt against the new positions.
			for (int group = 0 ; group < groups_.Length ; group++) {
				ResetRoomObjects (group);
			}
			frmGame_.ResetCamera ();
			frmGame_.ResetPasser ();
			frmGame_.UpdateFactoryObjects ();
			frmGame_.ResetOffscreen ();
			popupMessageEnable_ = true;
			history_.stop_ = false;
		}

		/// <summary>
		/// This matches the cap checked at the top of RoomLevelUp.
		/// </summary>
		public int GetRoomLevelMax()
		{
			return 2;
		}

		/// <summary>
		/// Draws a kit card: the box sprite, the car on it, then rank, grade and level badges. At
		/// scale 1 the card is drawn in place. At any other scale, box and car are drawn under a
		/// scale matrix, while the badges keep SCALE_CARPARTS size and only their positions are
		/// multiplied by scale. A null kit draws nothing.
		/// </summary>
		public void DrawKit (Graphics g, int x, int y, CarKit kit, float scale = 1, bool level = true, bool rank = true)
		{
			if (kit == null) {
				return;
			}
			Car car = kit.GetCar ();
			int imageX = x;
			int imageY = y;
			int kitScale = car.GetData ().kitScale_;
			if (scale == 1) {
				resCom_.DrawSeb (g, imageX, imageY, IMG_CARPARTS, kit.GetBox ());
				// kitScale_ is a percentage, so 100 needs no extra matrix. BeginLocalCoordination
				// takes imageX and imageY by ref so the car origin can be rewritten for the pushed
				// scale. It is paired with EndLocalCoordination before PopMatrix.
				if (kitScale != 100) {
					float kScale = kitScale / 100f;
					g.PushMatrix (Matrix.ScaleTemporary (kScale, kScale));
					g.BeginLocalCoordination (ref imageX, ref imageY);
				}
				DrawCar (g, imageX - MARGIN_CAR_X, imageY - MARGIN_CAR_Y, new PaintCar (car, Human.CAR_L, 0, 0, 0), 0, -1);
				if (kitScale != 100) {
					g.EndLocalCoordination ();
					g.PopMatrix ();
				}
				if (rank) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					resCom_.DrawSebAnchor (g, x + 19, y - 35, IMG_SPECKS, kit.GetRank (), Graphics.RIGHT);
					g.PopMatrix ();
				}
				// The grade badge is drawn only for a grade above zero.
				if (kit.grade_ > 0) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					resCom_.DrawSebAnchor (g, x - 26, y + 0.5f, IMG_GRADE, kit.grade_, Graphics.BOTTOM);
					g.PopMatrix ();
				}
				if (level) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					int lev = car.level_;
					DrawSebLevel (g, x - 4, y + 0.5f, car.GetRare(), Graphics.BOTTOM);
					DrawNumImage (g, IMG_CAR_LEVEL, lev, x + 19, y + 0.5f, 0, Graphics.BOTTOM | Graphics.RIGHT);
					g.PopMatrix ();
				}
			} else {
				g.PushMatrix (Matrix.ScaleTemporary (scale, scale));
				g.BeginLocalCoordination (ref imageX, ref imageY);
				resCom_.DrawSeb (g, imageX, imageY, IMG_CARPARTS, kit.GetBox ());
				{
					// These coordinates are already local here, so only the kit matrix is pushed.
					if (kitScale != 100) {
						g.PushMatrix (Matrix.ScaleTemporary (kitScale / 100f, kitScale / 100f));
					}
					DrawCar (g, imageX - MARGIN_CAR_X, imageY - MARGIN_CAR_Y, new PaintCar (car, Human.CAR_L, 0, 0, 0), 0, -1);
					if (kitScale != 100) {
						g.PopMatrix ();
					}
				}
				g.EndLocalCoordination ();
				g.PopMatrix ();
				if (rank) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					// Badge anchors move with scale; at scale 0.5 the rank sits at x+9.5, y-17.5.
					// The level number keeps that x, and the rarity mark sits 21 units left of it.
					resCom_.DrawSebAnchor (g, x + 19 * scale, y - 35 * scale, IMG_SPECKS, kit.GetRank (), Graphics.RIGHT);
					g.PopMatrix ();
				}
				if (kit.grade_ > 0) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					resCom_.DrawSebAnchor (g, x - 26 * scale, y + 0.5f, IMG_GRADE, kit.grade_, Graphics.BOTTOM);
					g.PopMatrix ();
				}
				if (level) {
					g.PushMatrix (Matrix.ScaleTemporary (SCALE_CARPARTS, SCALE_CARPARTS));
					int lev = car.level_;
					DrawSebLevel (g, x + 19 * scale - 21, y + 0.5f, car.GetRare(), Graphics.BOTTOM);
					DrawNumImage (g, IMG_CAR_LEVEL, lev, x + 19 * scale, y + 0.5f, 0, Graphics.BOTTOM | Graphics.RIGHT);
					g.PopMatrix ();
				}
			}
		}

		/// <summary>
		/// Counts cars in OWN state whose durability_ is below their SPECK_A value.
		/// </summary>
		public int GetRepairCars()
		{
			int cnt = 0;
			foreach (Car car in GetCars()) {
				if (car.durability_ < car.GetSpeck (Car.SPECK_A, true, true) && car.state_ == Car.OWN) {
					cnt++;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Matches by reference and returns -1 when no room holds the car. A null argument matches
		/// the first room with no car.
		/// </summary>
		public int GetCarGroup(Car car)
		{
			for(int i=0;i<groups_.Length;i++)
			{
				if(groups_[i].car_ == car){
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Refreshes who is offering to join. The clock in OFFER_TIME gives how many update steps
		/// are due, and forceUpdate adds more. Candidates are playable or driver characters with no
		/// team or team 0 that pass CheckOfferPass. Old offers are trimmed to make room, then
		/// waiting members are pulled in until offerSize is reached.
		/// </summary>
		public void UpdateOfferList(int forceUpdate = 0)
		{
			int update = 0;
			long time = GetTimeMillis();
			// On the first run, OFFER_TIME is set from the calendar with field 4 rounded down to 0
			// or 12 and lower fields zeroed. Ten steps are granted so the list fills at once.
			if (save_.lngs[Val.OFFER_TIME] == 0) {
				int [] cal = GetCalendar(time, false);
				if(cal[4] < 12) {
					cal[4] = 0;
				} else {
					cal[4] = 12;
				}
				save_.lngs[Val.OFFER_TIME] = GetCalendarTime(cal[0], cal[1], cal[2], cal[4], 0, 0, 0, false);
				update = 10;
			} else {
				long span = 3600000L;
				// Counts whole spans since OFFER_TIME and advances it by exactly that many, so a
				// partial span carries over; 2.5 spans gives update 2 and leaves half a span. A
				// clock that moved backwards resets OFFER_TIME to 0, which re-enters the first-run
				// branch on the next call.
				update = (int)((time - save_.lngs[Val.OFFER_TIME]) / span);
				if (update < 0) {
					save_.lngs[Val.OFFER_TIME] = 0;
					update = 0;
				}
				save_.lngs[Val.OFFER_TIME] += span * update;
			}
			update += forceUpdate;
			if (update <= 0) {
				return;
			}
			Vector search = new Vector ();
			for (int i = 0 ; i < characters_.Length ; i++) {
				Character member = characters_[i];
				if (member == null) {
					continue;
				}
				if (member.Check (Character.PLAYABLE) == false && member.Check (Character.DRIVER) == false) {
					continue;
				}
				if (member.GetTeamId () != -1 && member.GetTeamId () != 0) {
					continue;
				}
				if (member.CheckOfferPass () == false) {
					continue;
				}
				search.AddElement (member);
			}
			// The target list size grows with GOLD_POINT: 4, or 5 above 10, 6 above 30 and 7 above
			// 50, plus a random bonus.
			int offerSize = 4;
			if (save_.ints[Val.GOLD_POINT] > 50) {
				offerSize = 7;
			} else if (save_.ints[Val.GOLD_POINT] > 30) {
				offerSize = 6;
			} else if(save_.ints[Val.GOLD_POINT] > 10) {
				offerSize = 5;
			}
			offerSize += Util.Random (2);
			int offers = 0;
			// Each due step brings one fresh offer. When the candidate pool has 10 or more members
			// a random extra may be added, with the chance rising with pool size. The total is
			// capped at offerSize.
			for (int i = 0 ; i < update && offers < offerSize ; i++) {
				offers++;
				if (search.Size () >= 40) {
					offers += Util.Random (210) / 100;
				} else if (search.Size () >= 30) {
					offers += Util.Random (180) / 100;
				} else if (search.Size () >= 20) {
					offers += Util.Random (150) / 100;
				} else if (search.Size () >= 10) {
					offers += Util.Random (120) / 100;
				}
			}
			offers = ClampMax(offers, offerSize);
			Vector offerVector = new Vector ();
			Vector waitVector = new Vector ();
			for (int i = 0 ; i < search.Size () ; i++) {
				Character member = (Character)search.ElementAt (i);
				// Characters already on a team are skipped; the rest split into current offers and
				// waiting members.
				if (member.team_ != null) {
					continue;
				}
				if (member.isOffer_ == true) {
					offerVector.AddElement (member);
				} else {
					waitVector.AddElement (member);
				}
			}
			// Sort 01
			for (int j = 0 ; j < offerVector.Size () - 1 ; j++) {
				for (int k = offerVector.Size () - 1 ; k > j ; k--) {
					Character prev = (Character)offerVector.ElementAt (k - 1);
					Character next = (Character)offerVector.ElementAt (k);
					if (prev.offerTime_ > next.offerTime_) {
						object temp = offerVector.ElementAt (k);
						offerVector.SetElementAt (offerVector.ElementAt (k - 1), k);
						offerVector.SetElementAt (temp, k - 1);
					}
				}
			}
			// Bubble sort of waiting members that moves new_ members forward and earlier
			// offerTime_ forward.
			for (int j = 0 ; j < waitVector.Size () - 1 ; j++) {
				for (int k = waitVector.Size () - 1 ; k > j ; k--) {
					Character prev = (Character)waitVector.ElementAt (k - 1);
					Character next = (Character)waitVector.ElementAt (k);
					if ((prev.new_ == false && next.new_ == true) || prev.offerTime_ > next.offerTime_) {
						object temp = waitVector.ElementAt (k);
						waitVector.SetElementAt (waitVector.ElementAt (k - 1), k);
						waitVector.SetElementAt (temp, k - 1);
					}
				}
			}
			// Keeps at most offerSize - offers current offers, retiring a random one of the first
			// two each time. Retired members lose isOffer_ and go to the end of the waiting list.
			// Example: offerSize 5 and offers 2 leave at most 3 old offers.
			while (offerVector.Size () > offerSize - offers) {
				int index = Util.Random (ClampMax (2, offerVector.Size ()));
				Character member = (Character)offerVector.ElementAt (index);
				member.isOffer_ = false;
				waitVector.AddElement (member);
				offerVector.RemoveElementAt (index);
			}
			// Driver / Freelance
			int driverSize = 0;
			int freelanceSize = 0;
			for (int i = 0 ; i < offerVector.Size () ; i++) {
				Character member = (Character)offerVector.ElementAt (i);
				if (member.Check (Character.DRIVER) == true) {
					driverSize++;
				} else {
					freelanceSize++;
				}
			}
			// Refills from waiting members. The freelance pool is chosen when drivers outnumber
			// freelancers and the driver pool otherwise, falling back to the other pool when the
			// chosen one is empty. The pick is random among the first three of the pool in waiting
			// order, so the sort above decides who is favoured.
			while(offerVector.Size () < offerSize && waitVector.Size () > 0) {
				Vector[] array = new Vector[]{new Vector(), new Vector()};
				for (int i = 0 ; i < waitVector.Size () ; i++) {
					Character member = (Character)waitVector.ElementAt (i);
					if (member.Check (Character.DRIVER) == true) {
						array[0].AddElement (member);
					} else {
						array[1].AddElement (member);
					}
				}
				int arrayIndex = 0;
				if (driverSize > freelanceSize) {
					arrayIndex = 1;
				} else {
					arrayIndex = 0;
				}
				if (array[arrayIndex].Size () == 0) {
					arrayIndex = (arrayIndex + 1) % 2;
				}
				Vector vector = array[arrayIndex];
				int index = Util.Random (ClampMax (3, vector.Size ()));
				Character member1 = (Character)vector.ElementAt (index);
				// Only characters in state NONE are moved to OFFER, while AddOfferList runs for
				// every pick.
				if (member1.state_ == Character.NONE) {
					member1.ChangeState (Character.OFFER);
				}
				member1.AddOfferList ();
				offerVector.AddElement (member1);
				waitVector.RemoveElement (member1);
				if (member1.Check (Character.DRIVER) == true) {
					driverSize++;
				} else {
					freelanceSize++;
				}
			}
		}

		/// <summary>
		/// Formats a time count as minutes:seconds.hundredths, or returns a fixed label for
		/// int.MaxValue and dashes for -1. Example: 83456 gives m 1, s 23 and hundredths 45, so
		/// 1:23.45.
		/// </summary>
		public string GetTimeString (int time)
		{
			if (time == int.MaxValue) {
				return Language.LT("ﾘﾀｲｱ", string.Empty);
			} else if (time == -1) {
				return "-:--:--";
			}
			int m = time / 60 / 1000;
			int s = (time % (60 * 1000)) / 1000;
			int ms = (time % 1000) / 10;
			return m + ":" + Format (s, 2, '0') + "." + Format (ms, 2, '0');
		}

		/// <summary>
		/// Picks one event by weighted random choice and runs it for the driver of group driver. A
		/// compatibility event gets weight 100 when the rank is 0, 1 or 3 (rank 2 adds none), and
		/// CARECE_10 always gets 100. A stage event gets 10000 at the first or last circuit of
		/// checkpoint and WDM entries. driver.driver_ must not be -1.
		/// </summary>
		public void ExecRaceEstimationEvent(EntryData entry, CircuitData circuit, Car car, Group driver) {
			Character human = characters_[driver.driver_];
			int compatiRank = GetCompatiRank(car.GetSpeck (Car.SPECK_0 + entry.GetRoad (Car.ROAD_SPECK), true, true));
			int energyMax = human.GetEnergyMax();
			Vector types = new Vector ();
			if(compatiRank == 0) {
				types.AddElement (new int[]{Val.CARECE_07, 100});
			} else if (compatiRank == 1) {
				types.AddElement (new int[]{Val.CARECE_08, 100});
			} else if (compatiRank == 3) {
				types.AddElement (new int[]{Val.CARECE_09, 100});
			}
			types.AddElement (new int[]{Val.CARECE_10, 100});
			if (entry.type_ == EntryData.TYPE_CHECKPOINT || entry.type_ == EntryData.TYPE_WDM) {
				if (entry.nextCircuit_ == 0) {
					types.AddElement (new int[]{Val.CARECE_06, 10000});
				} else if (entry.nextCircuit_ == entry.circuits_.Length-1) {
					int layoutMe = 10;
					// layoutMe is the first index in temas_ whose first value is 0, or 10 when
					// there is none; only index 0 selects CARECE_05.
					for(int temaIdx = 0 ; temaIdx < entry.record_.temas_.Length ; temaIdx++) {
						if(entry.record_.temas_ [temaIdx] [0] == 0) {
							layoutMe = temaIdx;
							break;
						}
					}
					if(layoutMe == 0) {
						types.AddElement (new int[]{Val.CARECE_05, 10000});
					} else {
						types.AddElement (new int[]{Val.CARECE_04, 10000});
					}
				}
			}
			int sum = 0;
			for(int i = 0 ; i < types.Size () ; i++) {
				int [] keyAry = (int[])types.ElementAt (i);
				sum += keyAry[1];
			}
			// Cumulative pick: with weights 100, 100 and 10000, the sum is 10200. A roll under 100
			// picks the first entry, under 200 the second, and anything else the third.
			int random = Util.Random (sum);
			sum = 0;
			for(int i = 0 ; i < types.Size () ; i++) {
				int [] keyAry = (int[])types.ElementAt (i);
				sum += keyAry[1];
				if(random < sum) {
					// EVENT_CARECE is set to the driver id before ExecEvent runs.
					save_.ints[Val.EVENT_CARECE] = driver.GetDriverId ();
					ExecEvent(keyAry[0], null, null);
					break;
				}
			}
		}

		// 車庫から削除
		public void RemoveGarageCar(int car)
		{
			// Looks up the Car at that garage_ index and removes it.
			RemoveGarageCar(garage_[car]);
		}
		/// <summary>
		/// Removes a car from the garage; null does nothing. If a room holds the car, work that
		/// uses it is reset and the room's car is cleared. The room's figures are rebuilt only
		/// while no race map is loaded.
		/// </summary>
		public void RemoveGarageCar(Car car)
		{
			if (car == null) {
				return;
			}
			int group = GetCarGroup (car);
			if (group != -1) {
				Group room = groups_[group];
				if(room.mecWork_ == Group.MW_SPEED_LEVEL || room.mecWork_ == Group.MW_EXP || room.mecWork_ ==  Group.MW_TEAM_EXP || (room.mecWork_ == Group.MW_ITEM_AUTO_GRINDING && room.mecData_.Get<Car> () == car)) {
					room.ResetWork (true);
				}
				room.SetCar (null);
				if(mapRace_ == null) {
					ResetRoomObjects (room.id_);
				}
			}
			garage_.Remove (car);
		}

		// スポンサー契約
		public void SponsorContract(SponsorData sponsor, Building publicity)
		{
			// The pillar's current sponsor is cancelled first. SponsorCancel clears sponsor_ on
			// every pillar pointing at that sponsor, so the new id has to be assigned after it.
			if (publicity.sponsor_ != -1) {
				SponsorCancel(publicity.GetSponsor ());
			}
			// 看板設定
			publicity.sponsor_ = sponsor.id_;
			sponsor.attention_ = 0;
			// A contract restarts attention_ at 0 and sets cancelLock_; SponsorCancel resets both.
			sponsor.cancelLock_ = true;
			sponsor.ChangeState(SponsorData.PAIDIN);
			// 歴史
			history_.Sponsor(sponsor);
			UpdateSponsorBenefit ();
		}

		// スポンサー解除
		public void SponsorCancel(SponsorData sponsor)
		{
			if (sponsor == null) {
				return;
			}
			// Clears every advertising pillar holding this sponsor, so a sponsor on several
			// pillars is cleared everywhere.
			foreach(Building publicity in mapFactory_.modelBuildings_[Building.ADVERTISING_PILLAR]) {
				if (publicity.GetSponsor () == sponsor) {
					publicity.sponsor_ = -1;
				}
			}
			sponsor.attention_ = 0;
			sponsor.cancelLock_ = false;
			sponsor.ChangeState (SponsorData.DEFAULT);
			UpdateSponsorBenefit ();
		}

		/// <summary>
		/// Recomputes the five benefit totals from scratch: all are zeroed, then each PAIDIN
		/// sponsor adds its benefitValue_. Type 0 goes to BENEFIT_00, and type 1 is split by
		/// benefitContents_ into 10, 11, 12 or 13; other contents add nothing. Example: two PAIDIN
		/// type 0 sponsors worth 5 and 3 give 8.
		/// </summary>
		public void UpdateSponsorBenefit()
		{
			save_.ints [Val.SPONSOR_BENEFIT_00] = 0;
			save_.ints [Val.SPONSOR_BENEFIT_10] = 0;
			save_.ints [Val.SPONSOR_BENEFIT_11] = 0;
			save_.ints [Val.SPONSOR_BENEFIT_12] = 0;
			save_.ints [Val.SPONSOR_BENEFIT_13] = 0;
			foreach (SponsorData sponsor in sponsorData_) {
				if (sponsor == null || sponsor.state_ != SponsorData.PAIDIN) {
					continue;
				}
				if (sponsor.benefitType_ == SponsorData.BENEFIT_TYPE_0) {
					save_.ints [Val.SPONSOR_BENEFIT_00] += sponsor.benefitValue_;
				}
				if (sponsor.benefitType_ == SponsorData.BENEFIT_TYPE_1) {
					if (sponsor.benefitContents_ == 0) {
						save_.ints [Val.SPONSOR_BENEFIT_10] += sponsor.benefitValue_;
					}
					if (sponsor.benefitContents_ == 1) {
						save_.ints [Val.SPONSOR_BENEFIT_11] += sponsor.benefitValue_;
					}
					if (sponsor.benefitContents_ == SponsorData.BENEFIT_CONTENT_CHIRD) {
						save_.ints [Val.SPONSOR_BENEFIT_12] += sponsor.benefitValue_;
					}
					if (sponsor.benefitContents_ == SponsorData.BENEFIT_CONTENT_AUDIENCE) {
						save_.ints [Val.SPONSOR_BENEFIT_13] += sponsor.benefitValue_;
					}
				}
			}
		}

		/// <summary>
		/// Returns PAIDIN sponsors in sponsorData_ order, or an empty array when there are none.
		/// </summary>
		public SponsorData[] GetContractSponsors()
		{
			System.Collections.Generic.List<SponsorData> result = new System.Collections.Generic.List<SponsorData>();
			foreach (SponsorData sponsor in sponsorData_) {
				if (sponsor != null && sponsor.state_ == SponsorData.PAIDIN) {
					result.Add(sponsor);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Counts pillars no longer under construction, whether or not they already hold a sponsor.
		/// </summary>
		public int GetSponsorSpace ()
		{
			int cnt = 0;
			foreach (Building publicity in mapFactory_.modelBuildings_[Building.ADVERTISING_PILLAR]) {
				if (publicity.IsConstructing () == false) {
					cnt++;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Takes an int[10] from the pool, or allocates one when the pool is empty, and appends it
		/// to objects_. objectPool_ holds free arrays in its first objectPoolSize_ slots. A reused
		/// array keeps its old values, so callers set every field they use.
		/// </summary>
		private int[] AddEffect3D ()
		{
			int[] array = null;
			if (objectPoolSize_ <= 0) {
				array = new int[10];
			} else {
				array = objectPool_[objectPoolSize_-1];
				objectPoolSize_--;
			}
			objects_.Add(array);
			return array;
		}

		private void RemoveEffect3D (int index)
		{
			// Removing an effect shifts later effects down one index. The array goes back into
			// slot objectPoolSize_, and objectPool_ grows only when all its slots are in use.
			int[] array = objects_.ElementAt (index);
			objects_.RemoveAt (index);
			if (objectPoolSize_ >= objectPool_.Count) {
				objectPool_.Add(array);
			} else {
				objectPool_[objectPoolSize_] = array;
			}
			objectPoolSize_++;
		}

		/// <summary>
		/// Sets ID, position, H and WAIT explicitly because a pooled array may still hold values
		/// from an earlier effect.
		/// </summary>
		public void AddEffectDestructSmoke (int x, int y)
		{
			int[] data = AddEffect3D ();
			data[EffectData.ID] = EffectData.DESTRUCT_SMOKE;
			data[EffectData.X ] = x;
			data[EffectData.Y ] = y;
			data[EffectData.H ] = 0;
			data[EffectData.WAIT ] = 0;
		}
	}
}
