/*
 * Draws the game's icons, parts, gauges and weight figures from sprite banks, formats weight and
 * fuel text, loads the language tables, and lists or fills the game's data tables. Most drawing
 * methods follow one pattern: push a scale matrix, call BeginLocalCoordination so the scaled
 * drawing lands at the requested spot, draw, then undo both in reverse order. Each push must be
 * matched by a pop on the same path, or later drawing inherits the scale. Sprite rows are int
 * arrays where index 1 picks the image (negative means skip), 2 and 3 give the source origin, 4
 * and 5 the source size, and 6 and 7 an offset added to the draw position.
 */
namespace main
{
	using System;
	using data;
	using game;
	using game.paint;
	using java.lang;
	using kairo.common.cfg;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using kairo.unity.util;
	using Character = data.Character;
	using ChipModel = data.ChipModel;
	using DataPack = game.DataPack;
	using Graphics = kairo.unity.ui.Graphics;
	using Image = kairo.unity.ui.Image;
	using ItemData = data.ItemData;
	using Lang = kairo.unity.util.Language;
	using LimitedLotteryData = data.LimitedLotteryData;
	using Log = kairo.unity.util.Log;
	using Parts = game.Parts;
	using PartsData = data.PartsData;
	using Seb = kairo.unity.ui.Seb;
	using SponsorData = data.SponsorData;
	using UnityResourceManager = kairo.unity.ui.ResourceManager;


	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws every sprite of a frame; each of width, height, sx, sy, swidth and sheight set to
		/// -1 falls back to that sprite's own value. For example, width -1 with height 20 keeps
		/// each sprite's width but stretches it to 20 pixels high.
		/// </summary>
		public void DrawSebScale(Graphics g, float x, float y, float width, float height, Seb seb, int frame, int sx, int sy, int swidth, int sheight)
		{
		  kairo.unity.ui.ResourceManager res = seb.GetManager();
	 int[][] spr = seb.GetSprites(frame);
			foreach (int[] l in spr)
			{
				// A negative image index marks an empty sprite slot, so it is skipped rather than
				// used to index res.img.
				if (l[1] < 0)
				{
					continue;
				}
				float w = width == -1 ? l[4] : width;
				float h = height == -1 ? l[5] : height;
				int tsx = sx == -1 ? l[2] : sx;
				int tsy = sy == -1 ? l[3] : sy;
				int tswidth = swidth == -1 ? l[4] : swidth;
				int tsheight = sheight == -1 ? l[5] : sheight;
				kairo.unity.ui.Image img = res.img[l[1]];
				g.DrawScaledImage(img, x + l[6], y + l[7], w, h, tsx, tsy, tswidth, tsheight);
			}
		}
		/// <summary>
		/// Unlike the overload above, only the drawn size can be overridden here; the source
		/// rectangle always comes from the sprite row.
		/// </summary>
		public void DrawSebScale(Graphics g, float x, float y, Seb seb, int frame, float width, float height)
		{
		  kairo.unity.ui.ResourceManager res = seb.GetManager();
	 int[][] spr = seb.GetSprites(frame);
			foreach (int[] l in spr)
			{
				if (l[1] < 0)
				{
					continue;
				}
				float w = width;
				float h = height;
				if (w == -1)
				{
					w = l[4];
				}
				if (h == -1)
				{
					h = l[5];
				}
				kairo.unity.ui.Image img = res.img[l[1]];
				g.DrawScaledImage(img, x + l[6], y + l[7], w, h, l[2], l[3], l[4], l[5]);
			}
		}
		public Graphics BeginTempRender(Graphics g)
		{
			return g;
		}

		/// <summary>
		/// Copies imgTemporary_ onto bakTemporary_ for the bottom height rows of the game view,
		/// then hands back bakTemporary_ and clears it. When bakTemporary_ is null nothing is drawn
		/// and g is returned as is, so a second call in a row just returns its argument.
		/// </summary>
		public Graphics EndTempRender(Graphics g, int height)
		{
			if (bakTemporary_ == null)
			{
				return g;
			}
		  surface.GameView view = surface.GameView.GetInstance();

		  int sidesw = view.GetSideSoftWidth();
		  // Source width is a 240-pixel core plus both side margins; with sidesw 40 this is 320,
		  // and the source rectangle below spans 320 - 80 = 240 pixels.
		  int temporaryWidth = 240 + sidesw * 2;


		  // Subtracting the target's origin makes the copy land at the left margin in view space,
		  // and adding g's origin to the source x reads the same spot from the temporary image.
		  int _x = sidesw - bakTemporary_.GetOriginX();

			bakTemporary_.DrawScaledImage(imgTemporary_,
				_x,
				view.GetGameHeight() - height,
				view.GetGameWidth() - sidesw * 2,
				height,
				_x + g.GetOriginX(),
				view.GetGameHeight() - height + g.GetOriginY(),
				temporaryWidth - sidesw * 2,
				height
			);

		  Graphics tmp = bakTemporary_;
			// Clearing the field before returning means the backed-up graphics is returned to the
			// caller only once.
			bakTemporary_ = null;
			return tmp;
		}
		/// <summary>
		/// Reads two tab-separated tables from the archive bytes, splitting each line into a row of
		/// cells. Either file may be missing: a null table skips its setter and leaves the earlier
		/// language table in place.
		/// </summary>
		public void LoadLanguage(byte[] xls)
		{
		  JarInflater inl = null;
			try
			{
				string[] table = null;
				string[][] res = null;
				inl = new JarInflater(xls);

				table = StringUtil.LoadStringArray(inl, "softkey.txt");
				if (table != null)
				{
					// A new array is built for each table, so the soft-label and text setters
					// never get the same array object.
					res = new string[table.Length][];
					for (int i = 0; i < res.Length; i++)
					{
						res[i] = StringUtil.Split(table[i], "\t", false, false, false);
					}
					Lang.SetSoftLabelTable(res);
				}
				table = StringUtil.LoadStringArray(inl, "text.txt");
				if (table != null)
				{
					res = new string[table.Length][];
					for (int i = 0; i < res.Length; i++)
					{
						res[i] = StringUtil.Split(table[i], "\t", false, false, false);
					}
					Lang.SetTextTable(res);
				}
			}
			catch (System.Exception e)
			{
				// Errors are swallowed: a bad archive leaves the language tables as they were, and
				// is only logged when Config.PRINT is set.
				if (Config.PRINT)
				{
					Log.Info(e);
				}
			}
			finally
			{
				if (inl != null)
				{
					// Runs on success and failure alike, so the inflater is always closed once it
					// was created.
					inl.Close();
				}
			}
		}
		public static string LT(string str)
		{
			return Lang.TranslateText(str, true);
		}
		/// <summary>
		/// Each row pairs a data field with a JInteger id and, third, a list index running 0 to 24
		/// in row order. The rows hold the fields' current arrays, so reading them before any load
		/// gives whatever the fields held then.
		/// </summary>
		public object[][] GetDataList()
		{
		  object[][] l = new object[][] { new object[] {
				characters_,
				 new JInteger(-1),
				 0
			}, new object[] {
				eventData_,
				 new JInteger(-1),
				 1
			}, new object[] {
				itemData_,
				 new JInteger(14),
				 2
			}, new object[] {
				partsData_,
				 new JInteger(15),
				 3
			}, new object[] {
				partsTypeData_,
				 new JInteger(20),
				 4
			}, new object[] {
				trainingData_,
				 new JInteger(18),
				 5
			}, new object[] {
				driveData_,
				 new JInteger(13),
				 6
			}, new object[] {
				carData_,
				 new JInteger(12),
				 7
			}, new object[] {
				sponsorData_,
				 new JInteger(11),
				 8
			}, new object[] {
				entryData_,
				 new JInteger(10),
				 9
			}, new object[] {
				circuitData_,
				 new JInteger(9),
				 10
			}, new object[] {
				teamData_,
				 new JInteger(7),
				 11
			}, new object[] {
				chipModels_,
				 new JInteger(5),
				 12
			}, new object[] {
				skillData_,
				 new JInteger(24),
				 13
			}, new object[] {
				careerData_,
				 new JInteger(25),
				 14
			}, new object[] {
				technologyData_,
				 new JInteger(29),
				 15
			}, new object[] {
				licenseData_,
				 new JInteger(33),
				 16
			}, new object[] {
				onlineTeamData_,
				 new JInteger(-1),
				 17
			}, new object[] {
				bodyStyleData_,
				 new JInteger(38),
				 18
			}, new object[] {
				partsFeatureData_,
				 new JInteger(40),
				 19
			}, new object[] {
				rankBonusData_,
				 new JInteger(41),
				 20
			}, new object[] {
				aubBonusData_,
				 new JInteger(42),
				 21
			}, new object[] {
				lotData_,
				 new JInteger(43),
				 22
			}, new object[] {
				hintData_,
				 new JInteger(46),
				 23
			}, new object[] {
				limitedLotData_,
				 new JInteger(50),
				 24
			} };
			return l;
		}
		/// <summary>
		/// Stores a loaded array in the field chosen by dataListId, casting to that field's element
		/// type; an array of another element type throws InvalidCastException. An id with no branch
		/// here changes no field.
		/// </summary>
		public void SetDataList(int dataListId, data.BaseData[] data)
		{
			if (dataListId == 0)
			{
				characters_ = (Character[])data;
			}
			else if (dataListId == 1)
			{
				eventData_ = (EventData[])data;
			}
			else if (dataListId == 2)
			{
				itemData_ = (ItemData[])data;
			}
			else if (dataListId == 3)
			{
				partsData_ = (PartsData[])data;
			}
			else if (dataListId == 4)
			{
				partsTypeData_ = (PartsTypeData[])data;
			}
			else if (dataListId == 5)
			{
				trainingData_ = (TrainingData[])data;
			}
			else if (dataListId == 6)
			{
				driveData_ = (DriveData[])data;
			}
			else if (dataListId == 7)
			{
				carData_ = (CarData[])data;
			}
			else if (dataListId == 8)
			{
				sponsorData_ = (SponsorData[])data;
			}
			else if (dataListId == 9)
			{
				entryData_ = (EntryData[])data;
			}
			else if (dataListId == 10)
			{
				circuitData_ = (CircuitData[])data;
			}
			else if (dataListId == 11)
			{
				teamData_ = (TeamData[])data;
			}
			else if (dataListId == 12)
			{
				chipModels_ = (ChipModel[])data;
			}
			else if (dataListId == 13)
			{
				skillData_ = (SkillData[])data;
			}
			else if (dataListId == 14)
			{
				careerData_ = (CareerData[])data;
			}
			else if (dataListId == 15)
			{
				technologyData_ = (TechnologyData[])data;
			}
			else if (dataListId == 16)
			{
				licenseData_ = (LicenseData[])data;
			}
			else if (dataListId == 17)
			{
				onlineTeamData_ = (OnlineTeamData[])data;
			}
			else if (dataListId == 18)
			{
				bodyStyleData_ = (BodyStyleData[])data;
			}
			else if (dataListId == 20)
			{
				rankBonusData_ = (RankBonusData[])data;
			}
			else if (dataListId == 21)
			{
				aubBonusData_ = (AubBonusData[])data;
			}
			else if (dataListId == 19)
			{
				partsFeatureData_ = (PartsFeatureData[])data;
			}
			else if (dataListId == 22)
			{
				lotData_ = (LotData[])data;
			}
			else if (dataListId == 23)
			{
				hintData_ = (HintData[])data;
			}
			else if (dataListId == 24)
			{
				limitedLotData_ = (LimitedLotteryData[])data;
			}
		}
		/// <summary>
		/// Picks the base picture by entry type, then always overlays entry.icon_ when it is not
		/// -1, whatever the type.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, EntryData entry)
		{
			if (entry.type_ == 0)
			{
				// Only the first circuit of the first circuit list is shown; y is nudged down by
				// one pixel.
				DrawCircuitIcon(g, (int)x, (int)y + 1, entry, circuitData_[entry.circuits_[0][0]], false);
			}
			else if (entry.type_ == 3)
			{
				// A prize item is drawn without its background, one pixel higher; with no prize
				// item a fixed frame from bank 8 is drawn instead.
				DataPack data = entry.GetPrizeItem(0);
				if (data != null)
				{
					ItemData item = data.Get<ItemData>();
					DrawIcon(g, x, y - 1, item, false);
				}
				else
				{
					resCom_.DrawSeb(g, x, y, 8, 62);
				}
			}
			else if (entry.type_ == 5)
			{
				Character target = null;
				// WEEKRACES rows pair an entry id with a character index; the loop does not break,
				// so the last matching row wins, and with no match target stays null when passed
				// to DrawResident.
				for (int i = 0; i < EntryData.WEEKRACES.Length; i++)
				{
					if (entry.id_ == EntryData.WEEKRACES[i][0])
					{
						target = characters_[EntryData.WEEKRACES[i][1]];
					}
				}
				DrawResident(g, x + 9, y + 13, 1, 2, target);
			}
			else if (entry.type_ == 6)
			{
				Character target = characters_[entry.racers_[0][2]];
				DrawChara(g, x + 9, y + 13, 0, 2, target, 0, -1);
			}
			if (entry.icon_ != -1)
			{
				resCom_.DrawSeb(g, x, y, 8, entry.icon_);
			}
		}
		/// <summary>
		/// Branch order matters: an item with both flag 2048 and flag 32768 takes the 2048 branch,
		/// and medal checks come before both.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, ItemData item, bool bg = true)
		{
			if (bg)
			{
				resCom_.DrawSeb(g, x, y, 97, 1);
			}
			// Item id 2 and category 3 both draw a medal at 0.43 scale instead of an icon frame.
			if (item.id_ == 2 || item.category_ == (sbyte)3)
			{
				DrawMedal(g, x + 1, y + 1, 0.43f);
			}
			else if (item.category_ == (sbyte)14)
			{
				g.BeginLocalCoordination(ref x, ref y);
				g.PushMatrix(Matrix.ScaleTemporary(0.35f, 0.35f, 0, 0));
				resCom_.DrawSeb(g, x + 1, y + 1, RESCOM_AUB, item.data_[0][0]);
				g.PopMatrix();
				g.EndLocalCoordination();
			}
			else if (item.Check((long)2048))
			{
				ChipModel chip = chipModels_[item.execsScript_[0][1]];
				g.PushMatrix(Matrix.ScaleTemporary(0.25f, 0.25f, 0, 0));
				float _x = x + 8, _y = y + 8;
				g.BeginLocalCoordination(ref _x, ref _y);
				DrawChipModel(g, chip, (int)_x, (int)_y, false, chip.frame_, true);
				g.EndLocalCoordination();
				g.PopMatrix();

			}
			else if (item.Check((long)32768))
			{
				ChipModel chip = chipModels_[item.execsScript_[0][1]];
				int offy = -4;
				float scale = 0.25f;
				// Larger chip footprints are shrunk further: a 2x2 chip (area 4) uses scale 0.125
				// and y + 14, a 1x2 chip keeps 0.25 at y + 11, and a 1x1 chip is drawn at y + 7.
				if (chip.sizeHeight_ * chip.sizeWidth_ >= 4)
				{
					scale = 0.125f;
					offy = 3;
				}
				else if (chip.sizeHeight_ * chip.sizeWidth_ >= 2)
				{
					offy = 0;
				}
				g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
				float _x = x + 8, _y = y + 11 + offy;
				g.BeginLocalCoordination(ref _x, ref _y);
				DrawChipModel(g, chip, (int)_x, (int)_y, false, chip.frame_, true);
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			else
			{
				// The plain case offsets by one pixel so the icon sits inside the 97 background
				// frame.
				resCom_.DrawSeb(g, x + 1, y + 1, 8, item.GetIcon());
			}
		}
		public void DrawIcon(Graphics g, float x, float y, TechnologyData tech)
		{
			resCom_.DrawSeb(g, x, y, 8, tech.icon_);
		}
		public void DrawIcon(Graphics g, float x, float y, TrainingData training)
		{
			resCom_.DrawSeb(g, x, y, 8, training.icon_);
		}
		public void DrawIcon(Graphics g, float x, float y, SkillData skill)
		{
			resCom_.DrawSeb(g, x, y, 8, skill.icon_);
		}
		public void DrawIcon(Graphics g, float x, float y, SponsorData sponsor)
		{
			resCom_.DrawSeb(g, x, y, 8, sponsor.icon_);
		}
		public void DrawIcon(Graphics g, float x, float y, BodyStyleData style)
		{
			resCom_.DrawSeb(g, x, y, 8, style.icon_);
		}
		public void DrawIcon(Graphics g, float x, float y, PartsTypeData partsType)
		{
			resCom_.DrawSeb(g, x, y, 8, partsType.icon_);
		}
		/// <summary>
		/// Draws the part with background, image and grade but no shadow or feature (flags 4 | 1 |
		/// 8 = 13 when bg is true), then overlays a level badge and a feature mark.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, Parts parts, bool bg = true, bool level = true, int scale = 50)
		{
			DrawParts(g, x, y, parts, scale,
				GetDrawParts(bg, false, true, true, false), false, true);
			if (parts != null && level && parts.HasLevel())
			{
				// At the default scale 50 the ratio is 1, so the badge sits at y + 10; at scale
				// 100 it moves to y + 26.
				float scaleRatio = scale / 50f;
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				DrawSebIconLevel(g, x - 1, y + ((16 * scaleRatio) - 6), parts.GetRare(), 0);

				// The level number starts 7 pixels right of the rarity badge drawn just before it.
				DrawNumImage(g, 82, parts.level_, x - 1 + 7
					, y + ((16 * scaleRatio) - 6), 0, 0);
				g.PopMatrix();
			}
			if (parts != null && parts.feature_ != -1)
			{
				float scaleRatio = scale / 50f;
				g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0, 0));
				resCom_.DrawSeb(g, x, y, 162, parts.feature_);
				g.PopMatrix();
			}
		}
		public void DrawIcon(Graphics g, float x, float y, PartsData parts, int grade, bool bg = true)
		{
			DrawParts(g, x, y, parts,
				grade, 50,
				GetDrawParts(bg, false, true, true, true), false, true);
		}
		/// <summary>
		/// Draws the car at half size centred about (x + 9, y + 12); xy and yy keep the original
		/// corner because x and y are changed by the offset and by BeginLocalCoordination.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, Car car, bool level = true)
		{
			if (car == null)
			{
				return;
			}
			float xy = x;
			float yy = y;

			x += 9;
			y += 12;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);
			DrawCar(g, x, y, new PaintCar(car, 2, 0, 0, 0), 0, -1);
			g.EndLocalCoordination();
			g.PopMatrix();

			if (car != null && level)
			{
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				DrawSebIconLevel(g, xy - 1, yy + ((16) - 6), car.GetRare(), 0);
				DrawNumImage(g, 82, car.level_, xy - 1 + 7
					, yy + ((16) - 6), 0, 0);
				g.PopMatrix();
			}
		}
		/// <summary>
		/// Same layout as the Car overload, but no level badge is drawn for catalogue car data.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, CarData car, bool level = true)
		{
			if (car == null)
			{
				return;
			}
			float xy = x;
			float yy = y;

			x += 9;
			y += 12;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);
			DrawCar(g, x, y, new PaintCar(car, 1, -1, -1, false), 0, -1);
			g.EndLocalCoordination();
			g.PopMatrix();
		}
		public void DrawIcon(Graphics g, float x, float y, PaintCar car, bool level = true)
		{
			float xy = x;
			float yy = y;

			x += 9;
			y += 12;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);
			DrawCar(g, x, y, car, 0, -1);
			g.EndLocalCoordination();
			g.PopMatrix();
		}
		/// <summary>
		/// Shifts the icon 3 pixels left, draws the kit box frame and the car inside it at 0.38
		/// scale, then adds a grade badge and level badge at their own scales.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, CarKit car, bool level = true)
		{
			x -= 3;
			float xy = x;
			float yy = y;

			float _x = x, _y = y;
			g.PushMatrix(Matrix.ScaleTemporary(0.38f, 0.38f, 0, 0));
			g.BeginLocalCoordination(ref _x, ref _y);
			resCom_.DrawSebAnchor(g, _x, _y, 99, car.GetBox(), 17);
			DrawCar(g, _x + 23f, _y + 34f, new PaintCar(car, 4, 0, 0, 0, 0), 0, -1);
			g.EndLocalCoordination();
			g.PopMatrix();

			// Grade 0 draws no badge, so only kits with a positive grade show one.
			if (car != null && car.grade_ > 0)
			{
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				resCom_.DrawSebAnchor(g, x + 20, y + 1, 133,
					car.grade_, 4);
				g.PopMatrix();
			}

			if (car != null && level)
			{
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				DrawSebIconLevel(g, xy - 1, yy + ((16) - 6), car.GetData().rare_, 0);
				DrawNumImage(g, 82, car.level_, xy - 1 + 7
					, yy + ((16) - 6), 0, 0);
				g.PopMatrix();
			}
		}

		/// <summary>
		/// Draws only the shadow of a part, using the same placement rules as DrawParts so the
		/// shadow lines up with a part drawn there.
		/// </summary>
		public void DrawPartsShadow(Graphics g, float x, float y, Parts parts, int scaleRatio = 100, bool center = true, int isIocn = -1)
		{
		  // The part box is 32 pixels at ratio 100; at ratio 50 it is 16, and centring moves the
		  // corner left by half of that and up 30.
		  int w = (32 * scaleRatio) / 100;
			float scale = scaleRatio / 100f;

			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);

		  PartsData data = null;

			if (parts != null)
			{
				data = parts.GetData();
			}

		  float _x = x;
		  float _y = y;
			if (center)
			{
				_x -= w / 2;
				_y -= 30;
			}

		  float px = x;
		  float py = y;

			// When not centred, the sprite's bounding rectangle is used to put its middle at the
			// box centre (16, 16); for a rect of {4, 2, 20, 24} px becomes x - 4 + 16 - 10 = x +
			// 2.
			if (!(center) && parts != null)
			{
				short[] rect = resParts_.seb[0].GetBoundingRect(parts.GetImage());
				px = x - rect[0] + 16 - (rect[2] / 2);
				py = _y - rect[1] + 16 - (rect[3] / 2);
			}

			// シャドウ
			if (data != null && data.shadowImage_ != -1)
			{
				g.PushMatrix(Matrix.ScaleTemporary(data.shadowSX_ / 100f, data.shadowSY_ / 100f, px, py));
				resCom_.DrawSeb(g, px, py, 70, data.shadowImage_);
				g.PopMatrix();
			}

			g.EndLocalCoordination();
			g.PopMatrix();
		}

		/// <summary>
		/// パーツを描画する時の描画フラグ取得
		/// </summary>
		/// <param name="bg">背景を描画するか（default:true）</param>
		/// <param name="shadow">影を描画するか（default:true）</param>
		/// <param name="parts">パーツ画像を描画するか（default:true）</param>
		/// <param name="grade">グレードを描画するか（default:true）</param>
		public int GetDrawParts(bool bg = true, bool shadow = true, bool parts = true, bool grade = true, bool feature = true)
		{
		  // Each flag is its own bit (image 1, shadow 2, background 4, grade 8, feature 16), so
		  // they combine with OR; all defaults give 31, and DrawParts' default 255 also covers
		  // every bit.
		  int t = 0;
			if (bg)
			{
				t |= 4;
			}	// 背景
			if (shadow)
			{
				t |= 2;
			}	// シャドウ
			if (parts)
			{
				t |= 1;
			}	// パーツ
			if (grade)
			{
				t |= 8;
			}	// グレード
			if (feature)
			{
				t |= 16;
			}  // 特殊
			return t;
		}

		/// <summary>
		/// パーツを描画
		/// </summary>
		/// <param name="g">描画対象Graphics</param>
		/// <param name="x">座標x</param>
		/// <param name="y">座標y</param>
		/// <param name="drawFlag">描画フラグ（getDrawParts()を利用して格納された値）</param>
		public int[] DrawParts(Graphics g, float x, float y, Parts parts, int scaleRatio = 100, int drawFlag = 255, bool center = false, bool isIcon = false)
		{
		  // A null part becomes null data, grade 0 and no feature, so only the empty background
		  // can be drawn.
		  PartsData parts_ = null;
		  int feature_ = -1;

			if (parts != null)
			{
				parts_ = parts.GetData();
				feature_ = parts.feature_;
			}

			return DrawParts(g, x, y, parts_, parts == null ? 0 : parts.grade_
				, scaleRatio, drawFlag, center, isIcon, feature_);
		}

		/// <summary>
		/// パーツを描画
		/// </summary>
		/// <param name="g">描画対象Graphics</param>
		/// <param name="x">座標x</param>
		/// <param name="y">座標y</param>
		/// <param name="drawFlag">描画フラグ（getDrawParts()を利用して格納された値）</param>
		public int[] DrawParts(Graphics g, float x, float y, PartsData parts, int grade, int scaleRatio = 100, int drawFlag = 255, bool center = false, bool isIcon = false, int feature = -1)
		{
		  // Returns DrawParts_Result. Drawing order is background, clip, shadow, image, unclip,
		  // grade, feature; the clip is pushed and popped under the same background flag, so the
		  // two checks must stay paired.
		  int w = (32 * scaleRatio) / 100;
			float scale = scaleRatio / 100f;

			float dis_scale = 1;
			// Icon mode rescales the part sprite by the part's iconScale_ percent, e.g. 80 draws
			// every sprite piece at 0.8 size.
			if (isIcon && parts != null)
			{
				dis_scale = parts.iconScale_ / 100f;
			}

			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);

		  float _x = x;
		  float _y = y;
			if (center)
			{
				_x -= w / 2;
				_y -= 30;
			}

		  float px = x;
		  float py = y;

			if (!(center) && parts != null)
			{
				short[] rect = resParts_.seb[0].GetBoundingRect(parts.image_);
				px = x - rect[0] + 16 - (rect[2] / 2);
				py = _y - rect[1] + 16 - (rect[3] / 2);
			}

		  // The grade position is taken before the per-part image offsets are added, so it follows
		  // the bounding-box centre rather than the shifted image.
		  float gx = px + 18;
		  float gy = py + 6;

			if (parts != null)
			{
				if (!isIcon)
				{
					// Normal and icon views use separate per-part offsets, letting the same sprite
					// be positioned differently in each.
					px += parts.imageX_;
					py += parts.imageY_;
				}
				else
				{
					px += parts.iconX_;
					py += parts.iconY_;
				}
			}

			// 背景
			if (BitUtil.Check(drawFlag, 4))
			{
				// Frame 1 is the filled background for a real part and frame 0 the empty slot.
				resCom_.DrawSeb(g, _x, _y, 69, parts == null ? 0 : 1);
			}
			if (BitUtil.Check(drawFlag, 4))
			{
				// Clips the shadow and image to the 30x30 inside of the frame so large sprites do
				// not spill over its border.
				g.ClipRect(_x + 1, _y + 1, 30, 30, true);
			}

			// シャドウ
			if (BitUtil.Check(drawFlag, 2) && parts != null && parts.shadowImage_ != -1)
			{
				// The shadow is translated first and then scaled by its own percentages times the
				// icon scale, so the scale pivots on the shadow's placement point.
				g.PushMatrix(Matrix.TranslateTemporary(px, py));
				g.PushMatrix(Matrix.ScaleTemporary(parts.shadowSX_ * dis_scale / 100f,
					parts.shadowSY_ * dis_scale / 100f, 0, 0));
				// The special render mode applies only to the shadow and is reset right after, so
				// the part image draws normally.
				g.SetRenderMode(1, 128, 128);
				resCom_.DrawSeb(g, 0, 0, 70, parts.shadowImage_);
				g.SetRenderMode();
				g.PopMatrix();
				g.PopMatrix();
			}

			// パーツ
			if (parts != null && BitUtil.Check(drawFlag, 1))
			{
				int[][] spr = resParts_.seb[0].GetSprites(parts.image_);
				foreach (int[] l in spr)
				{
					if (l[1] < 0)
					{
						continue;
					}
					g.DrawScaledImage(resParts_.img[l[1]],
						px + (l[6] * dis_scale), py + (l[7] * dis_scale),
						l[4] * dis_scale, l[5] * dis_scale,
						l[2], l[3], l[4], l[5]);
				}
			}

			if (BitUtil.Check(drawFlag, 4))
			{
				g.PopClip();
			}

			if (parts != null && BitUtil.Check(drawFlag, 8))
			{
				int gradetmp = grade;

				// Icons put the grade on the box's top-right corner (_x + 32); otherwise it goes
				// 18 right and 6 down from the centred sprite origin.
				if (isIcon)
				{
					gx = _x + 32;
					gy = _y;
					DrawGrade(g, gx, gy, parts, grade, 4);
				}
				else
				{
					DrawGrade(g, gx, gy, parts, grade, 68);
				}
				// Moves the feature mark 11 pixels above the grade; without a drawn grade the mark
				// stays at the grade position.
				gy -= 11;
			}

			// The feature mark is never drawn in icon mode; DrawIcon for Parts draws it itself.
			if (parts != null && feature != -1 && BitUtil.Check(drawFlag, 16) && !isIcon)
			{
				resCom_.DrawSebAnchor(g, gx, gy, 162, feature, 68);
			}

			g.EndLocalCoordination();
			g.PopMatrix();

			return DrawParts_Result;
		}
		/// <summary>
		/// Places a 16x16 icon by anchor, then dispatches on the pack's type code; unknown types
		/// draw nothing.
		/// </summary>
		public void DrawIcon(Graphics g, float x, float y, DataPack data, int anchor = 0)
		{
			if (data == null)
			{
				return;
			}
			int iconSize = 16;
			float[] pos = Graphics.GetAnchorPositionF(x, y, iconSize, iconSize, anchor);
			// With a local matrix the anchor shift goes into the matrix and the call keeps x and
			// y. The later pop relies on CheckLocalMatrix giving the same answer after drawing as
			// before.
			if (g.CheckLocalMatrix())
			{
				g.PushMatrix(Matrix.Translate(pos[0] - x, pos[1] - y));
				pos[0] = x;
				pos[1] = y;
			}

			if (data.type_ == 1)
			{
				Parts parts = data.Get<Parts>();
				DrawIcon(g, pos[0], pos[1], parts, false, true, 50);
			}
			else if (data.type_ == 3)
			{
				Car car = data.Get<Car>();
				DrawIcon(g, pos[0], pos[1], car);
			}
			else if (data.type_ == 9)
			{
				CarKit car = data.Get<CarKit>();
				DrawIcon(g, pos[0], pos[1], car);
			}
			else if (data.type_ == 4)
			{
				ItemData item = data.Get<ItemData>();
				int[] sp = resCom_.seb[8].GetSprite(item.GetIcon(), 0);
				// Wide item icons are moved up and left one pixel to cancel the one-pixel inset
				// DrawIcon for items adds.
				if (sp[4] >= 16)
				{
					pos[0]--;
					pos[1]--;
				}
				DrawIcon(g, pos[0], pos[1], item, false);
			}
			else if (data.type_ == 14)
			{
				BodyStyleData item = data.Get<BodyStyleData>();
				resCom_.DrawSeb(g, pos[0] + 1, pos[1] + 1, 8, item.icon_);
			}
			else if (data.type_ == 15)
			{
				PartsTypeData partsType = data.Get<PartsTypeData>();
				resCom_.DrawSeb(g, pos[0] + 1, pos[1] + 1, 8, partsType.icon_);
			}
			else if (data.type_ == 16)
			{
				SponsorData sponsor = data.Get<SponsorData>();
				DrawIcon(g, pos[0], pos[1], sponsor);
			}
			else if (data.type_ == 11)
			{
				TechnologyData tech = data.Get<TechnologyData>();
				// Technology icons are shrunk to 0.89 and moved 6 left to fit the 16-pixel slot.
				g.PushMatrix(Matrix.ScaleTemporary(0.89f, 0.89f, 0, 0));
				DrawIcon(g, pos[0] - 6, pos[1], tech);
				g.PopMatrix();
			}

			if (g.CheckLocalMatrix())
			{
				g.PopMatrix();
			}
		}
		/// <summary>
		/// Draws a frame of left cap, stretched middle and right cap, then a fill bar whose sprite
		/// frame depends on speckId.
		/// </summary>
		public void DrawCarGauge(Graphics g, int x, int y, int w, int speckId, int value, int add = 0)
		{
			resCom_.DrawSeb(g, x, y, 67, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 67, 2);
			if (w - 4 > 0)
			{
				DrawSebRepeat(g, resCom_, x + 2, y, 67, 1, w - 4);
			}

			// Most specs map over 80 to 999, while specs 18 and 19 map over 0 to 200; the value
			// and both bounds go to Graph.Easing with the output range 1 to w - 4.
			int max = 999;
			int min = 80;
			if (speckId == 18 || speckId == 19)
			{
				max = 200;
				min = 0;
			}

			int belt_val = 3;
			if (speckId == 1)
			{
				belt_val = 3;
			}
			if (speckId == 2)
			{
				belt_val = 4;
			}
			if (speckId == 3)
			{
				belt_val = 7;
			}
			if (speckId == 18)
			{
				belt_val = 6;
			}
			if (speckId == 19)
			{
				belt_val = 5;
			}

			int ww = 0;
			// Zero or negative values draw no fill, without calling Easing.
			if (value > 0)
			{
				ww = Graph.Easing(1, w - 4, max, value, min);
			}
			if (ww > 0)
			{
				DrawSebRepeat(g, resCom_, x + 2, y + 2, 67, belt_val, ww);
			}
		}

		/// <summary>
		/// ギャップ表示
		/// </summary>
		/// <param name="g"></param>
		/// <param name="value"></param>
		/// <param name="max"></param>
		/// <param name="color">値が1の場合の0：白、1：緑、2：オレンジ</param>
		public void DrawGauge(Graphics g, int x, int y, int w, long value, long max, int color)
		{
			// Draws a frame and a straight-proportion fill; color picks the fill frame 3 + color.
			y += 1;
			// A non-positive max becomes value = max = 1, which draws a full bar instead of
			// dividing by zero.
			if (max <= 0)
			{
				value = max = 1;
			}
			value = Clamp(value, 0, max);

		  int width = 0;

			if (max > 0)
			{
				// With w 54, value 30 and max 120 the fill is 30 * 50 / 120 = 12 pixels; the clamp
				// above keeps it within 0 to 50.
				width = (int)((value * (w - 4)) / max);
			}

			// 外枠
			resCom_.DrawSeb(g, x, y, 71, 0);
			resCom_.DrawSeb(g, x + w - 2, y, 71, 1);
			if (w - 4 > 0)
			{
				DrawSeb(g, x + 2, y, resCom_.seb[71],
					resCom_.img, 2, 1000, 1000, w - 4, -1);
			}
			// 中身
			if (width > 0)
			{
				DrawSeb(g, x + 2, y + 1, resCom_.seb[71],
					resCom_.img, 3 + color, 1000, 1000, width, -1);
			}
		}

		/// <summary>
		/// Draws a weight stored in tenths as whole part, gap, last digit and a unit sprite; 1234
		/// becomes 123, then 4 two pixels after, then frame 11.
		/// </summary>
		public void DrawWeight(Graphics g, int weight, int x, int y, int anchor = 0, bool red = false)
		{
			g.BeginLocalCoordination(ref x, ref y);
			try
			{
				short[] bounds = resCom_.seb[72].GetBoundingRect(0);
				int wh = bounds[2];
				int img = red ? 73 : 72;
				// Width of the whole part is one digit cell per figure, and the total adds the
				// 2-pixel gap and one more cell for the decimal digit, which the anchor uses.
				int wwh = wh * Util.GetNumFigures(weight / 10);
				int tw = wwh + 2 + wh;
				int[] pos = Graphics.GetAnchorPosition(x, y, tw, bounds[3], anchor);
				DrawNumImage(g, img, weight / 10, pos[0], pos[1], 0, 0);
				DrawNumImage(g, img, weight % 10, pos[0] + wwh + 2, pos[1], 0, 0);
				resCom_.DrawSebAnchor(g, pos[0] + wwh + 4, pos[1], img, 11, 4);
			}
			finally
			{
				// Runs even if drawing throws, so the local coordinate state is always closed.
				g.EndLocalCoordination();
			}
		}

		/// <summary>
		/// step1:左端(スキンに依存しないサイズ) step2:幅を決めればそこまで伸びる。(スキンに依存するサイズ)
		/// step3.右端(スキンに依存しないサイズ)
		/// 長さは獲得したポイント/最大のポイント
		/// </summary>
		/// <param name="g"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void DrawSebGauge(Graphics g, float x, float y, int w, int sebId,
			long value, long max, int head = 0, int gaugeHead = 3)
		{
			// A non-positive max becomes value = max = 100, which draws a full gauge.
			if (max <= 0)
			{
				value = max = 100;
			}

			Seb seb = resCom_.seb[sebId];
			Image[] img = resCom_.img;

			// Frames head, head + 1 and head + 2 are the left cap, tiled middle and right cap; the
			// middle fills w minus both cap widths.
			int height = seb.GetSprite(head + 1, 0)[5];
			int headW = seb.GetSprite(head, 0)[4];
			int tailW = seb.GetSprite(head + 2, 0)[4];

			seb.DrawFrame(g, x, y, img, head, -1);
			seb.DrawFrame(g, x + w - tailW, y, img, head + 2, -1);
			DrawSebRepeat(g, resCom_, x + headW, y, sebId, head + 1, w - headW - tailW);
			// Centres the fill vertically: a 10-pixel frame with a 6-pixel head + 3 sprite moves y
			// down 2.
			y += (height - seb.GetSprite(head + 3, 0)[5]) / 2;

			int width = 0;
			if (value > 0)
			{
				// Easing maps value in 0 to max onto 1 to the middle width; the fill frame is head
				// + gaugeHead, 3 by default.
				width = (int)Graph.Easing(1L, (long)(w - headW - tailW), max, value, 0);
			}
			if (width > 0)
			{
				DrawSebRepeat(g, resCom_, x + headW, y,
					sebId, head + gaugeHead, width);
			}
		}
		/// <summary>
		/// Converts the magnitude, then prints it as hundredths: a converted 1234 gives "12.34 kg",
		/// "12.3 kg" with decimalFig 1 and "12 kg" with decimalFig 0.
		/// </summary>
		public string GetWeight(int weight, int decimalFig = 2)
		{
		  int abs = JMath.Abs(weight);
			string dist = "kg";
			abs = (int)ChangeMeasurementSystem(abs, dist);
			// The last two digits are formatted to width 2 with '0' fill, so 1205 keeps its "05"
			// cents.
			string add = StringUtil.FormatString("" + (abs % 100), 2, '0');
			// Drops trailing characters until at most decimalFig remain; when none remain the dot
			// is left out as well.
			while (decimalFig < add.Length)
			{
				add = add.Remove(add.Length - 1);
			}

			if (add.Length > 0)
			{
				add = "." + add;
			}

			string result = (abs / 100) + add;
			// The sign is added after formatting because the digits were built from the absolute
			// value.
			if (weight < 0)
			{
				result = "-" + result;
			}
			result = result + " " + dist;
			return result;
		}
		public string GetFuelText(int fuelCost)
		{
			// Fuel amounts use the number formatting of item data entry 3.
			return itemData_[3].GetNumText(fuelCost);
		}
		/// <summary>
		/// Tiles one sprite frame left to right until width is covered; the last tile is cut short,
		/// so width 50 with a 16-pixel sprite draws 16, 16, 16 and 2.
		/// </summary>
		public void DrawSebRepeat(Graphics g, UnityResourceManager res, float x, float y, 
			int seb, int frame, float width)
		{
			int[] sp = res.seb[seb].GetSprite(frame, 0);
			while(0 < width){
				float drawWidth = ClampMax(width, sp[4]);
				g.DrawImage(res.img[sp[1]], x + sp[6], y + sp[7], 
					sp[2], sp[3], (int)drawWidth, sp[5]);
				width -= drawWidth;
				x += drawWidth;
			}
		}
		/// <summary>
		/// Looks up the frame's sprite and passes it to the two-dimensional tiler.
		/// </summary>
		public void DrawSebRepeat(Graphics g, UnityResourceManager res, float x, float y, 
			int seb, int frame, float width, float height)
		{
			int[] sp = res.seb[seb].GetSprite(frame, 0);
			DrawSebRepeat(g, res, x, y, sp, frame, width, height);
		}
		/// <summary>
		/// Tiles the sprite across both axes, row by row; -1 for width or height means one sprite's
		/// size, and edge tiles are cut to what remains.
		/// </summary>
		public void DrawSebRepeat(Graphics g, UnityResourceManager res, float x, float y, 
			int[] sp, int frame, float width, float height)
		{
			if(width == -1){
				width = sp[4];
			}
			if(height == -1){
				height = sp[5];
			}
			Image img = res.img[sp[1]];
			bool firstOnly = false;
			if(width > sp[4]){
				firstOnly = sp[2] == 0 && sp[4] == img.GetWidth();
			}
			if(height > sp[5]){
				firstOnly = sp[3] == 0 && sp[5] == img.GetHeight();
			}
			float ty = 0;
			while(ty < height){
				float drawHeight = ClampMax(height-ty, sp[5]);
				float tx = 0;
				while(tx < width){
					float drawWidth = ClampMax(width-tx, sp[4]);
					g.DrawImage(img, x + tx + sp[6], y + ty + sp[7],
						sp[2], sp[3], (int)drawWidth, (int)drawHeight);
					tx += drawWidth;
				}
				ty += drawHeight;
			}
		}
	}
}
