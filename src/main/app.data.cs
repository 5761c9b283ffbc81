/*
 * Helpers on the app singleton that read and write the save record (`save_`, `sysSave_`) and the
 * factory map (`mapFactory_`). They cover a bit-flag store with side effects when bits are set,
 * synthesis compatibility, experience and cost formulas, and balance checks. They also format
 * durations and convert calendar dates using the game clock, which adds a saved offset. On the
 * route map they pick the cheapest building tile or neighbour node, and they spread tank stock
 * over the factory reserve and finished buildings. Tank changes reset the game form's display
 * animation fields (`displayBegin_`, `displayTime_`) so gauges animate from their current value.
 */
using kairo.unity.io;
using kairo.unity.ui;
using java.lang;
using kairo.unity.form;
using kairo.unity.util;
using java.util;
using system.coin;
using system.billing.ui;
using java.io;
using kairo.unity;
using data;
using game;
using game.map;
using main;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws a horizontally stretchable piece from three sprites: left cap `head`, right cap
		/// `head + 2`, and `head + 1` tiled between them. Element 4 of each cap's sprite data is
		/// taken as its width. For example, width 100 with caps of 10 and 12 puts the middle at x +
		/// 10, tiled across 78. The anchor uses the bounding rect height `r[3]`.
		/// </summary>
		public void DrawSeb3Piece(Graphics g, ResourceManager res, float x, float y, int seb, int head, int width, int anchor = 0)
		{
			short[] r = res.seb[seb].GetBoundingRect(head);
			var apos = Graphics.GetAnchorPositionF(x, y, (float)width, (float)r[3], anchor);
			var a = res.seb[seb].GetSprite(head + 0, 0)[4];
			var c = res.seb[seb].GetSprite(head + 2, 0)[4];
			
			res.DrawSeb(g, apos[0], apos[1], seb, head + 0);
			res.DrawSeb(g, apos[0] + width - c, apos[1], seb, head + 2);
			// The middle is skipped when the caps alone are as wide as or wider than `width`.
			width -= a + c;
			if (width > 0) {
				DrawSebRepeat(g, res, apos[0] + a, apos[1], seb, head + 1, width);
			}
		}
		
		/// <summary>
		/// True when any bit of the mask is set in the flag word `save_.ints[6]`, so a multi-bit
		/// mask does not require all of its bits.
		/// </summary>
		public bool Check(int bit)
		{
			return ((save_.ints[6] & bit) != 0);
		}

		/// <summary>
		/// Sets flag bits, then runs the side effect tied to each bit in the mask. The side effects
		/// run on every call, even if the bit was already set, so callers such as `AddNitro` test
		/// `Check` first.
		/// </summary>
		public void On(int bit) {
			save_.ints[6] |= bit;

			// Bit 16 makes sure at least one offer is pending. It only looks at characters that
			// have flag 8 and no team.
			if ((bit & 16) != 0) {
				Vector vt = new Vector();
				int acc = 0;
				for (int i = 0; i < characters_.Length; i ++) {
					Character c = characters_[i];
					if (c != null && c.Check(8) && c.team_ == null) {
						if (c.CheckOffer()) {
							acc ++;
						} else if (c.CheckOfferPass()) {
							vt.AddElement(c);
						}
					}
				}
				// A new offer is added only when none of those characters already has one. One
				// character is then picked at random from those passing `CheckOfferPass`.
				if (acc == 0 && vt.Size() > 0) {
					Character c = (Character)vt.ElementAt(Util.Random(vt.Size()));
					c.AddOfferList();
				}
			}
			if ((bit & 128) != 0) {
				frmGame_.UpdateFactoryObjects();
			}
			// Stamps the current game time into `save_.lngs[15]`.
			if ((bit & FLAG_ANALAYZE) != 0) {
				save_.lngs[15] = GetTimeMillis();
			}
		}

		/// <summary>
		/// Clears bits with no side effects, unlike `On`.
		/// </summary>
		public void Off(int bit)
		{
			save_.ints[6] &= ~bit;
		}

		//====================

		public int GetComposeCompatible(Car car, Parts parts, DataPack data)
		{
			// Returns 1 on a match: the same body style for a car (type 3) or kit (type 9) against
			// `car`, or the same parts type for parts (type 1). Items (type 4) return their own
			// table value, which `GetComposeExp` also treats as negative. Anything else, including
			// a null target, gives 0.
			if (data == null) {
				return 0;
			}
			if (data.type_ == 3 || data.type_ == 9) {
				int type = -1;
				if (data.type_ == 3) {
					type = data.Get<Car>().GetData().bodyStyle_;
				} else if (data.type_ == 9) {
					type = data.Get<CarKit>().GetData().bodyStyle_;
				}
				if (car != null
					&& car.GetData().bodyStyle_ == type) {
					return 1;
				}
			} else if (data.type_ == 1) {
				Parts target = data.Get<Parts>();
				if (parts != null
					&& parts.GetPartsType() == target.GetPartsType()) {
					return 1;
				}
			} else if (data.type_ == 4) {
				ItemData target = data.Get<ItemData>();
				if (parts != null) {
					return target.composeCompatibleParts_[parts.GetPartsType().id_];
				} else {
					return target.composeCompatibleCar_;
				}
			}
			return 0;
		}

		/// <summary>
		/// Compatibility becomes a percentage: 200 for 1 or more, 100 for 0, 50 for negative. Only
		/// the material's base experience is scaled by it.
		/// </summary>
		public int GetComposeExp(Car car, Parts parts, DataPack data)
		{
			if (data == null) {
				return 0;
			}

			int compat = GetComposeCompatible(car, parts, data);
			if (compat >= 1) {
				compat = 200;
			} else if (compat == 0) {
				compat = 100;
			} else if (compat <= -1) {
				compat = 50;
			}
			int exp = 0;
			int grade = 0;
			if (data.type_ == 3 || data.type_ == 9) {
				CarData cdata = null;
				int level = 1;
				int nitroValue = 0;
				if (data.type_ == 3) {
					Car dataCar = data.Get<Car>();
					grade = dataCar.grade_;
					level = dataCar.level_;
					cdata = dataCar.GetData();
				} else if (data.type_ == 9) {
					CarKit dataCar = data.Get<CarKit>();
					grade = dataCar.grade_;
					level = dataCar.level_;
					cdata = dataCar.car_;
				}

				exp = cdata.GetComposeExp(grade) * compat / 100;
				// The material's earlier levels add their next-level experience: levels 1 and 2 at
				// 100%, 3 and 4 at 60%, 5 and up at 30%. For example, a level-4 material adds
				// next(1) + next(2) + 60% of next(3). The percentage changes after the level is
				// added.
				int perExp = 100;
				for (int i = 1; i < level; i ++) {
					exp += cdata.GetNextExp(i) * perExp / 100;
					if (i == 2) {
						perExp = 60;
					}
					if (i == 4) {
						perExp = 30;
					}
				}
				// A car or kit material applies its own synthetic-bonus skill here. The player's
				// bonus and `save_.ints[130]` then compound on top of that result.
				exp += exp * cdata.GetSkillValue(global::data.SkillData.Script.SyntheticBonus) / 100;

			} else if (data.type_ == 1) {
				Parts dataParts = data.Get<Parts>();
				exp += dataParts.GetComposeExp() * compat / 100;
				int perExp = 100;
				for (int i = 1; i < dataParts.level_; i ++) {
					exp += dataParts.GetNextExp(i) * perExp / 100;
					if (i == 2) {
						perExp = 60;
					}
					if (i == 4) {
						perExp = 30;
					}
				}
			} else if (data.type_ == 4) {
				ItemData dataWine = data.Get<ItemData>();
				if (dataWine.composeExperience_ != -1) {
					exp = dataWine.composeExperience_ * compat / 100;
				}
			}
			exp += exp * GetSkillValue(global::data.SkillData.Script.SyntheticBonus) / 100;
			exp += exp * save_.ints[130] / 100;
			// Rounds down to a multiple of 5, so 123 becomes 120. All divisions above truncate.
			exp = exp / 5 * 5;
			return exp;
		}

		public int GetComposeCost(Car car, Parts parts, DataPack data)
		{
			if (data == null) {
				return 0;
			}
			float cost = 0;
			// A parts target takes priority over a car when both are given. `n` and `g` are the
			// target's level minus 1.
			if (parts != null) {
				int n = parts.level_ - 1;
				if (data.type_ == 1) {
					Parts target = data.Get<Parts>();
					// For example, parts at level 3 give n = 2, so the base is 200 + 20 + 16 =
					// 236. That is then multiplied by 1 plus the material's value 0 divided by 6.
					cost = (200 + n * 10 + n * n * 4) * (1f + target.GetData().GetValue(0) / 6f);
				} else if (data.type_ == 4) {
					ItemData target = data.Get<ItemData>();
					cost = (300 + n * 10 + n * n * 2) * (1f + target.GetValue() / 6f);
					// Items without flag 16 cost a third.
					if (!target.Check(16)) {
						cost /= 3f;
					}
				}
			} else if (car != null) {
				int g = car.level_ - 1;
				if (data.type_ == 3 || data.type_ == 9) {
					int brand = 1;
					if (data.type_ == 3) {
						brand = data.Get<Car>().GetData().GetValue(0);
					} else {
						brand = data.Get<CarKit>().GetData().GetValue(0);
					}
					cost = (300 + g * 10 + g * g * 5) * (1f + brand / 5f);
				} else if (data.type_ == 4) {
					ItemData target = data.Get<ItemData>();
					cost = (450 + g * 10 + g * g * 3) * (1f + target.GetValue() / 5f);
					if (!target.Check(16)) {
						cost /= 3f;
					}
				}
			}
			// Any non-null material yields at least 1, even a type that set no cost. Only a null
			// material returns 0.
			return (int)Util.GetRoundValue((long)cost).ClampMin(1);
		}
		
		//====================

		public bool CheckMoney(long price) {
			// Non-positive prices always pass. Otherwise the price is compared with the money held
			// in `save_.lngs[0]`.
			return (price <= 0 || price <= save_.lngs[0]);
		}

		public bool CheckPoint(int point) {
			return (point <= 0 || point <= GetPoint());
		}

		public bool CheckMedal(int medal) {
			return (medal <= 0 || medal <= GetMedal());
		}

		//====================

		public void DrawNew(Graphics g, float x, float y, int anchor = 0, float scale = 0.67f)
		{
			// The push must be paired with the pop below. Without an anchor the sprite is drawn 3
			// units right of `x`.
			g.PushMatrix(Matrix.Scale(scale, scale, 0, 0));
			if (anchor == 0) {
				resCom_.DrawSeb(g, x + 3, y, 16, 0);
			} else {
				resCom_.DrawSebAnchor(g, x, y, 16, 0, anchor);
			}
			g.PopMatrix();
		}

		//====================

		public void DrawConnecting(Graphics g, int x, int y)
		{
			DrawConnecting(g, x, y, false);
		}

		/// <summary>
		/// Draws the connecting indicator and advances `connectFrame_` once per call, so the
		/// animation speed follows the call rate. The base toggles every 12 calls, the upper sprite
		/// bobs every 6 and cycles 3 frames every 2. Simple mode draws only sprite 2 but still
		/// advances the counter.
		/// </summary>
		public void DrawConnecting(Graphics g, int x, int y, bool simple)
		{
			// Does nothing, and does not advance the counter, until the connect resource is
			// loaded.
			if (resConnect_ == null) {
				return;
			}

			if (!simple) {
				resConnect_.DrawSeb(g, x, y, 0, connectFrame_ / 12 % 2);
			}
			resConnect_.DrawSeb(g, x, y + 11, 2);
			if (!simple) {
				resConnect_.DrawSeb(g, x, y - 5 - connectFrame_ / 6 % 2, 1, connectFrame_ / 2 % 3);
			}

			connectFrame_ ++;
		}

		//====================

		public string GetTeamName()
		{
			return GetTeamName(save_.strs[0]);
		}

		/// <summary>
		/// Prepends a picture tag for each of items 185 and 186 that is held. When both are held,
		/// 186's tag comes first because it is added last.
		/// </summary>
		public string GetTeamName(string name)
		{
			if (itemData_[185].GetStock() > 0) {
				name = "<pic=gldwpn>" + name;
			}
			if (itemData_[186].GetStock() > 0) {
				name = "<pic=pltwpn>" + name;
			}
			return name;
		}

		/// <summary>
		/// Opens the "map" archive and builds the map, flagging it as a factory map when the file
		/// name contains "factory". `init` chooses `Init` or `LoadMap` on the same data. The
		/// finally block closes the archive even when parsing throws, and the exception still
		/// reaches the caller.
		/// </summary>
		public Map LoadMap(string file, bool init, EntryData entry = null)
		{
			Map map = null;
			JarInflater jar = null;
			try {
				jar = new JarInflater("map");
				map = new Map(file, /*factory map*/file.Contains("factory"));
				if (init) {
					map.Init(jar.GetData(file), entry);
				} else {
					map.LoadMap(jar.GetData(file), entry);
				}
			} finally {
				if (jar != null) {
					jar.Close();
				}
				jar = null;
			}
			return map;
		}
		
		/// <summary>
		/// Replaces the chip resources for the given map, disposing each old resource before
		/// creating its replacement. Tire images are named by the map's two tire ids, zero-padded
		/// to two digits, so tire 7 becomes "07.gif". Each road slot loads "img" plus that slot's
		/// road id plus ".inf".
		/// </summary>
		public void LoadMapResource(Map map)
		{
			JarInflater jar = null;

			if (resChip_[2][0] != null) {
				resChip_[2][0].Dispose();
			}
			try {
				jar = new JarInflater(RecordStore.ReadRecord(1, 16));
				resChip_[2][0] = new kairo.unity.ui.ResourceManager(string.Empty, null, null, null, null, null, null);
				resChip_[2][0].LoadReady(jar);
				string[] tireFiles = new string[] { map.tire_[0].Format(2, '0') + ".gif", map.tire_[1].Format(2, '0') + ".gif" };
				resChip_[2][0].SetLoadFileList(0, tireFiles);
				resChip_[2][0].LoadStart(jar, 3);
			} finally {
				if (jar != null) {
					jar.Close();
				}
				jar = null;
			}

			for (int i = 0; i < resChip_[1].Length; i ++) {
				if (resChip_[1][i] != null) {
					resChip_[1][i].Dispose();
				}
				resChip_[1][i] = new ResourceManager("img" + map.GetRoad(i) + ".inf", null, null, null, null, null, null);
				resChip_[1][i].Load(RecordStore.ReadRecord(1, 17), 3);
			}
		}

		/// <summary>
		/// Game time is the clock plus the offset saved in `save_.lngs[3]`. The raw clock is
		/// returned while no save is loaded or while the title form is current.
		/// </summary>
		public static long GetTimeMillis()
		{
			AppData app = GetInstance();
			long ct = ClockTime.GetTime();
			if (app.save_ != null) {
				form.FormManager mgr = form.FormManager.GetInstance();
				FormBase current = mgr.GetCurrentForm();
				if (current != app.frmTitle_) {
					ct += app.save_.lngs[3];
				}
			}
			return ct;
		}
		
		//====================
		
		public static string GetTimeText(long time)
		{
			return GetTimeText(time, false);
		}
		
		/// <summary>
		/// Negative times count as zero. Digital mode gives hh:mm:ss with hours wrapped at 24 and
		/// an "Nd " prefix for days. For example, 90061000 ms becomes "1d 01:01:01".
		/// </summary>
		public static string GetTimeText(long time, bool digital)
		{
			if (time < 0) time = 0;
			time /= 1000;

			string result = string.Empty;
			long secs = time % 60;
			time /= 60;
			long minutes = time % 60;
			time /= 60;
			long hours = time % 24;
			time /= 24;
			long days = time;

			if (digital) {
				string r = StringUtil.FormatString(JString.ValueOf(hours), 2, '0')
					+ ":" + StringUtil.FormatString(JString.ValueOf(minutes), 2, '0')
					+ ":" + StringUtil.FormatString(JString.ValueOf(secs), 2, '0');
				if (days > 0) {
					r = days + "d " + r;
				}
				return r;
			}

			// Text mode shows the largest non-zero unit and the next one below it when that is
			// non-zero. Zero shows as zero seconds.
			if (days > 0) {
				result += Language.LT("date time", days);
				if (hours > 0) {
					result += Language.LT("hour time", hours);
				}
			} else if (hours > 0) {
				result += Language.LT("hour time", hours);
				if (minutes > 0) {
					result += Language.LT("minute time", minutes);
				}
			} else if (minutes > 0) {
				result += Language.LT("minute time", minutes);
				if (secs > 0) {
					result += Language.LT("second time", secs);
				}
			} else {
				result += Language.LT("second time", secs);
			}
			return result;
		}

		/// <summary>
		/// Formats `time` with up to `unitMax` units, rounding the last shown unit up. The work
		/// arrays and localized unit strings are built on the first call and cached in static
		/// fields, so the unit texts keep the language current at that call.
		/// </summary>
		public static string GetTimeTextUnit(long time, bool useDay = false, int unitMax = 1, bool fig = false, char fill = ' ')
		{
			if (time < 0) time = 0;
			int frames = IApplication.GetCurrentApp().GetTotalFrames();
			time /= 1000;
			
			if (GetTimeTextUnit_Cal == null) {
				GetTimeTextUnit_Cal = new int[4];
				GetTimeTextUnit_Times = new long[4];
				GetTimeTextUnit_Mul = new long[]{
					24*60*60,
					60*60,
					60,
					1
				};
				GetTimeTextUnit_Unit = new string[]{
					Language.LT("<0>日", string.Empty).ToString(),
					Language.LT("<0>時間", string.Empty).ToString(),
					Language.LT("<0>分", string.Empty).ToString(),
					Language.LT("<0>秒", string.Empty).ToString(),
				};
			}
			
			int[] cal = GetTimeTextUnit_Cal;
			long[] times = GetTimeTextUnit_Times;
			long[] mul = GetTimeTextUnit_Mul;
			string[] unit = GetTimeTextUnit_Unit;
			
			Util.ArrayInit(cal, 0);
			Util.ArrayInit(times, (long)0);
			// Without days, `mul[0]` is zeroed in the shared cache so the split below skips days
			// and they fold into hours. It is restored on the next call that uses days.
			if (!useDay) {
				mul[0] = 0;
			} else {
				mul[0] = 24*60*60;
			}
			// `cal` holds each unit's count, and `times` holds the seconds left before that unit
			// was taken out, which the rounding below compares against.
			for (int i = 0; i < cal.Length; i++) {
				if (mul[i] == 0) continue;
				cal[i] = (int)(time / mul[i]);
				times[i] = time;
				time %= mul[i];
			}

			// Finds the `unitMax`-th unit counted from the first non-zero one and bumps it when a
			// remainder lies below it. When that fills the next larger unit, it carries and
			// repeats. For example, 3599 s with `unitMax` 1 gives 59 minutes, rounded to 60, then
			// carried to 1 hour and 0 minutes. The next pass finds nothing to round.
			while (true) {
				int n = 0;
				bool loopEnd = true;
				for (int i = 0; i < cal.Length; i++) {
					if (n == 0 && cal[i] <= 0) continue;
					n++;
					if (n == unitMax) {
						if (times[i] > cal[i] * mul[i]) {
							cal[i]++;
							if (i > 0 && mul[i-1] > 0
								&& cal[i] * mul[i] >= mul[i-1]) {
								cal[i-1]++;
								cal[i] = 0;
								times[i] = 0;
							}
							loopEnd = false;
						}
						break;
					}
				}
				if (loopEnd) {
					break;
				}
			}

			string result = string.Empty;
			int acc = 0;
			// Leading zero units are skipped, except that seconds are shown when nothing else was,
			// so zero prints as zero seconds. Once a unit is shown, `fig` mode also prints later
			// zero units, padded to two places with `fill`.
			for (int i = 0; i < cal.Length; i++) {
				if (acc > 0 && fig) {
				} else if (acc == 0 && i == cal.Length - 1) {
				} else if (cal[i] == 0) {
					continue;
				}
				// Languages other than Japanese separate units with a space.
				if (!Language.Japanese() && result.Length > 0) {
					result += " ";
				}
				if (acc > 0 && fig) {
					result += Language.LT(unit[i], cal[i].Format(2, fill));
				} else {
					result += Language.LT(unit[i], cal[i]);
				}
				acc ++;
				if (unitMax <= acc) break;
			}
			return result;
		}
		
		/// <summary>
		/// Splits a duration into ms, seconds, minutes, hours and days. It writes into the same
		/// static array on every call, so a caller must copy the values before the next call.
		/// </summary>
		public static int[] GetTimeElements(long time)
		{
			if (time < 0) time = 0;
			int[] result = getTimeElements_result;
			result[0] = (int)(time % 1000); //ms
			time /= 1000;
			result[1] = (int)(time % 60); //sec
			time /= 60;
			result[2] = (int)(time % 60); //minute
			time /= 60;
			result[3] = (int)(time % 24); //hour
			time /= 24;
			result[4] = (int)(time); //day
			return result;
		}

		public int[] GetCalendar(int[] inAry = null, bool currentTimeZone = false)
		{
			return GetCalendar(inAry, GetTimeMillis(), currentTimeZone);
		}

		public int[] GetCalendar(long time, bool currentTimeZone = false)
		{
			return GetCalendar(null, time, currentTimeZone);
		}

		/// <summary>
		/// Converts a time to calendar fields in the zone named by `sysSave_.strs[5]`. The month is
		/// 1-based, and the day of week is 0 for Sunday after the -1 shift of the calendar's
		/// constant. With a null `inAry` the fields go into a shared cached array of 8. A supplied
		/// array needs at least 8 slots.
		/// </summary>
		public int[] GetCalendar(int[] inAry, long time, bool currentTimeZone = false)
		{ 
			if (time < 0) time = 0;
			JTimeZone tz = JTimeZone.GetTimeZone(sysSave_.strs[5]);
			JCalendar calendar = JCalendar.GetInstance(tz);
			calendar.SetTime(new JDate(time));
			
			int year = calendar.Get(JCalendar.YEAR);
			int month = calendar.Get(JCalendar.MONTH) + 1;
			int day = calendar.Get(JCalendar.DATE);
			int doW = calendar.Get(JCalendar.DAY_OF_WEEK) - 1;
			int hour = calendar.Get(JCalendar.HOUR_OF_DAY);
			int minute = calendar.Get(JCalendar.MINUTE);
			int second = calendar.Get(JCalendar.SECOND);
			int ms = calendar.Get(JCalendar.MILLISECOND);
			
			if (getCalendar_result == null) {
				getCalendar_result = new int[8];
			}
			if (inAry == null) {
				inAry = getCalendar_result;
			}
			inAry[0] = year;
			inAry[1] = month;
			inAry[2] = day;
			inAry[3] = doW;
			inAry[4] = hour;
			inAry[5] = minute;
			inAry[6] = second;
			inAry[7] = ms;
			return inAry;
		}

		/// <summary>
		/// Builds epoch milliseconds for the given date in the zone from `sysSave_.strs[5]`. It
		/// starts from the current game time, then overwrites every field from year to millisecond.
		/// `month` is 1-based.
		/// </summary>
		public long GetCalendarTime(int year, int month = 1, int day = 1, int hour = 0, int minute = 0, int second = 0, int ms = 0, bool currentTimeZone = false)
		{ 
			JTimeZone tz = JTimeZone.GetTimeZone(sysSave_.strs[5]);
			JCalendar calendar = JCalendar.GetInstance(tz);

			calendar.SetTime(new JDate(GetTimeMillis()));
			calendar.Set(JCalendar.YEAR, year);
			calendar.Set(JCalendar.MONTH, month - 1);
			calendar.Set(JCalendar.DATE, day);
			calendar.Set(JCalendar.HOUR_OF_DAY, hour);
			calendar.Set(JCalendar.MINUTE, minute);
			calendar.Set(JCalendar.SECOND, second);
			calendar.Set(JCalendar.MILLISECOND, ms);
			return calendar.GetTimeInMillis();
		}

		//====================

		public MapChipF GetLowestMapChip(Map map, RouteMap nodeMap, int xi, int yi)
		{
			MapChipF mapchip = (MapChipF)map.mapchips_[yi][xi][0];
			if (mapchip == null) {
				return null;
			}
			mapchip = mapchip.GetParent();
			xi = mapchip.GetXi();
			yi = mapchip.GetYi();
			int width = 1;
			int height = 1;
			if (mapchip != null) {
				ChipModel model = mapchip.GetModel();
				width = model.sizeWidth_;
				height = model.sizeHeight_;
			}
			int tx = xi - (width - 1);
			int ty = yi - (height - 1);
			// Tries the DFS route costs first and falls back to Dijkstra only when DFS finds no
			// candidate.
			foreach (int routeType in new int[]{nodeMap.NROUTE_DFS, nodeMap.NROUTE_DIJKSTRA}) {
				int lowest = int.MaxValue;
				MapChipF lowestChip = null;
				for (int i = 0; i < height; i ++) {
					for (int j = 0; j < width; j ++) {
						mapchip = (MapChipF)map.mapchips_[ty+i][tx+j][0];
						if (mapchip == null) {
							continue;
						}
						// A negative edge cost means no passage that way. The neighbour must also
						// have flag bit 1 set on its route node.
						for (int k = 0; k < mapchip.neighborRouteCost_[routeType].Length; k ++) {
							if (mapchip.neighborRouteCost_[routeType][k] < 0) {
								continue;
							}
							int nx = mapchip.GetXi() + DIRECT1[k][0];
							int ny = mapchip.GetYi() + DIRECT1[k][1];
							RouteNode n = nodeMap.Route[ny][nx];
							if ((n.flag_ & 1) == 0) {
								continue;
							}
							// The edge and node costs are summed in long and clamped, so a large
							// node cost cannot overflow. A tie keeps the tile found first.
							int cost = (int)((long)mapchip.neighborRouteCost_[routeType][k] + (long)n.cost_).ClampMax(int.MaxValue);
							if (cost < lowest) {
								lowest = cost;
								lowestChip = mapchip;
							}
						}
					}
				}
				if (lowestChip != null) {
					return lowestChip;
				}
			}
			return null;
		}

		/// <summary>
		/// Like the tile search but for a single factory-map tile, and it returns the cheapest
		/// reachable neighbour node itself. A route type of -1 tries DFS, then Dijkstra. The types
		/// to try are staged in the shared `getNearNeighborNode_list`.
		/// </summary>
		public RouteNode GetNearNeighborNode(RouteMap nodeMap, int x, int y, int routeType = -1)
		{
			int routeTypeArrayCount = 1;
			getNearNeighborNode_list[0] = routeType;
			if (routeType == -1) {
				routeTypeArrayCount = 2;
				getNearNeighborNode_list[0] = nodeMap.NROUTE_DFS;
				getNearNeighborNode_list[1] = nodeMap.NROUTE_DIJKSTRA;
			}
			for (int k = 0; k < routeTypeArrayCount; k ++) {
				int lowest = int.MaxValue;
				RouteNode lowestNode = null;
				int rt = getNearNeighborNode_list[k];

				MapChipF mapchip = (MapChipF)mapFactory_.mapchips_[y][x][0];
				if (mapchip == null) {
					continue;
				}
				for (int k2 = 0; k2 < mapchip.neighborRouteCost_[rt].Length; k2 ++) {
					if (mapchip.neighborRouteCost_[rt][k2] < 0) {
						continue;
					}
					int nx = x + DIRECT1[k2][0];
					int ny = y + DIRECT1[k2][1];
					RouteNode n = nodeMap.Route[ny][nx];
					if ((n.flag_ & 1) == 0) {
						continue;
					}
					int cost = (int)((long)mapchip.neighborRouteCost_[rt][k2] + (long)n.cost_).ClampMax(int.MaxValue);
					if (cost < lowest) {
						lowest = cost;
						lowestNode = n;
					}
				}
				if (lowestNode != null) {
					return lowestNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as the overload above, but on the factory map, and it sizes the footprint
		/// with `GetWidthNum` and `GetHeightNum`.
		/// </summary>
		public MapChipF GetLowestMapChip(RouteMap nodeMap, int xi, int yi)
		{
			MapChipF mapchip = (MapChipF)mapFactory_.mapchips_[yi][xi][0];
			if (mapchip == null) {
				return null;
			}
			mapchip = mapchip.GetParent();
			xi = mapchip.GetXi();
			yi = mapchip.GetYi();
			int width = 1;
			int height = 1;
			if (mapchip != null) {
				ChipModel model = mapchip.GetModel();
				width = model.GetWidthNum();
				height = model.GetHeightNum();
			}
			int tx = xi - (width - 1);
			int ty = yi - (height - 1);
			foreach (int routeType in new int[]{nodeMap.NROUTE_DFS, nodeMap.NROUTE_DIJKSTRA}) {
				int lowest = int.MaxValue;
				MapChipF lowestChip = null;
				for (int i = 0; i < height; i ++) {
					for (int j = 0; j < width; j ++) {
						mapchip = (MapChipF)mapFactory_.mapchips_[ty+i][tx+j][0];
						if (mapchip == null) {
							continue;
						}
						for (int k = 0; k < mapchip.neighborRouteCost_[routeType].Length; k ++) {
							if (mapchip.neighborRouteCost_[routeType][k] < 0) {
								continue;
							}
							int nx = mapchip.GetXi() + DIRECT1[k][0];
							int ny = mapchip.GetYi() + DIRECT1[k][1];
							RouteNode n = nodeMap.Route[ny][nx];
							if ((n.flag_ & 1) == 0) {
								continue;
							}
							int cost = (int)((long)mapchip.neighborRouteCost_[routeType][k] + (long)n.cost_).ClampMax(int.MaxValue);
							if (cost < lowest) {
								lowest = cost;
								lowestChip = mapchip;
							}
						}
					}
				}
				if (lowestChip != null) {
					return lowestChip;
				}
			}
			return null;
		}

		/// <summary>
		/// Drops every entry whose cost is `int.MaxValue` and returns the rest in a new array
		/// sorted by ascending cost. `costs` must run parallel to `mcs`. The bubble sort swaps only
		/// on strictly lower cost, so equal costs keep their input order.
		/// </summary>
		public MapChip[] AdjustMapChip(MapChip[] mcs, int[] costs)
		{
			int num = 0;
			for (int i = 0; i < costs.Length; i ++) {
				if (costs[i] < int.MaxValue) {
					num ++;
				}
			}
			MapChip[] temp = new MapChip[num];
			int[] cost = new int[num];
			int acc = 0;
			for (int i = 0; i < mcs.Length; i ++) {
				if (costs[i] == int.MaxValue) {
					continue;
				}
				temp[acc] = mcs[i];
				cost[acc] = costs[i];
				acc ++;
			}
			for (int i = 0; i < temp.Length - 1; i ++) {
				for (int j = temp.Length - 1; j > i; j --) {
					if (cost[j] < cost[j - 1]) {
						MapChip mapchip = temp[j];
						temp[j] = temp[j - 1];
						temp[j - 1] = mapchip;
						int c = cost[j];
						cost[j] = cost[j - 1];
						cost[j - 1] = c;
					}
				}
			}
			return temp;
		}

		/// <summary>
		/// Orders chips by the route cost of their cheapest DFS-reachable neighbour. Null chips,
		/// chips still under construction unless `includeConstruction` is set, and chips with no
		/// reachable neighbour get `int.MaxValue` and are dropped. A null or empty input is
		/// returned unchanged.
		/// </summary>
		public MapChip[] AdjustLinkedMapChip(MapChip[] mcs, RouteMap nodeMap, bool includeConstruction)
		{
			if (mcs == null || mcs.Length == 0) {
				return mcs;
			}
			int[] costs = new int[mcs.Length];
			for (int i = 0; i < mcs.Length; i ++) {
				costs[i] = int.MaxValue;
				if (mcs[i] == null) {
					continue;
				}
				if (!includeConstruction && ((MapChipF)mcs[i]).IsConstructing()) {
					continue;
				}
				MapChip mapchip = mcs[i];
				RouteNode node = GetNearNeighborNode(nodeMap, mapchip.GetXi(), mapchip.GetYi(), nodeMap.NROUTE_DFS);
				if (node != null) {
					costs[i] = node.cost_;
				}
			}
			return AdjustMapChip(mcs, costs);
		}

		public void DrawMedal(Graphics g, float x, float y, float scale = 0.5f)
		{
			// The local-coordinate begin adjusts `x` and `y` by reference before the scale is
			// pushed. The two are undone in reverse order.
			g.BeginLocalCoordination(ref x, ref y);
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			resCom_.DrawSeb(g, x, y, 91, 1);
			g.PopMatrix();
			g.EndLocalCoordination();
		}

		//====================

		public void AddFuel(int v)
		{
			// Fuel is the tank of chip 206. Non-positive amounts change nothing but still restart
			// the gauge animation from its current value, and only while the game form is form 0.
			if (v > 0) {
				AddTank(206, v);
			}
			if (form.FormManager.GetInstance().GetForm(0) == frmGame_) {
				frmGame_.displayBegin_[1] = frmGame_.displayValue_[1];
				frmGame_.displayTime_[1] = GetTimeMillis();
			}
		}

		public void SubFuel(int v)
		{
			if (v > 0) {
				AddTank(206, -v);
			}
			if (form.FormManager.GetInstance().GetForm(0) == frmGame_) {
				frmGame_.displayBegin_[1] = frmGame_.displayValue_[1];
				frmGame_.displayTime_[1] = GetTimeMillis();
			}
		}

		public int GetFuel()
		{
			return GetTankTotal(206);
		}

		public int GetFuelMax()
		{
			return GetTankMax(206);
		}

		public void AddNitro(int v, bool limit = true)
		{
			if (v > 0) {
				AddTank(207, v);
			}
			// Unlike fuel, the nitro and grain gauges reset without checking the current form, so
			// `frmGame_` must exist.
			frmGame_.displayBegin_[2] = frmGame_.displayValue_[2];
			frmGame_.displayTime_[2] = GetTimeMillis();

			// The first positive nitro gain sets the flag and fires the acquisition event once.
			if (!Check(FLAG_NITRO) && v > 0) {
				On(FLAG_NITRO);
			}
			if (!CheckAlreadyEvent(EVENT_GET_NITRO) && v > 0) {
				ExecEvent(EVENT_GET_NITRO);
			}
		}

		public void SubNitro(int v)
		{
			if (v > 0) {
				AddTank(207, -v);
			}
			frmGame_.displayBegin_[2] = frmGame_.displayValue_[2];
			frmGame_.displayTime_[2] = GetTimeMillis();
		}

		public int GetNitro()
		{
			return GetTankTotal(207);
		}

		public int GetNitroMax()
		{
			return GetTankMax(207);
		}

		public void AddGrain(int v, bool limit = true)
		{
			if (v > 0) {
				AddTank(CHIP_GRAIN_TANK, v);
			}
			frmGame_.displayBegin_[3] = frmGame_.displayValue_[3];
			frmGame_.displayTime_[3] = GetTimeMillis();
		}

		public void SubGrain(int v)
		{
			if (v > 0) {
				AddTank(CHIP_GRAIN_TANK, -v);
			}
			frmGame_.displayBegin_[3] = frmGame_.displayValue_[3];
			frmGame_.displayTime_[3] = GetTimeMillis();
		}

		public int GetGrain()
		{
			return GetTankTotal(CHIP_GRAIN_TANK);
		}

		public int GetGrainMax()
		{
			return GetTankMax(CHIP_GRAIN_TANK);
		}
		
		/// <summary>
		/// Spreads `v` over the factory reserve and every finished building with room, or drains
		/// them when `v` is negative. Each pass divides the remainder evenly, rounding up, over the
		/// receivers. Each receiver's share is scaled by a random percentage based on 80, then
		/// clamped to its room and to what is left. For example, v = 100 with the reserve and one
		/// building open gives n = 2 and p = 50 before scaling. Passes repeat until `v` reaches 0
		/// or no receiver remains, and any leftover is discarded.
		/// </summary>
		public void AddTank(int chip, int v)
		{
			while (v != 0) {
				int n = 0;
				if (v > 0) {
					foreach (Building b in mapFactory_.modelBuildings_[chip]) {
						int max = b.GetValue(true, -1);
						if (!b.IsConstructing() && b.stock_ < max) {
							n ++;
						}
					}
					if (GetFactoryTankTotal(chip) < GetFactoryTankMax(chip)) {
						n ++;
					}
					if (n <= 0) {
						break;
					}
					int p = (v + n - 1) / n;
					if (GetFactoryTankTotal(chip) < GetFactoryTankMax(chip)) {
						int a = (p * (80 + Util.Random(41)) / 100).ClampMax(GetFactoryTankMax(chip) - GetFactoryTankTotal(chip));
						a = a.ClampMax(v);
						SetFactoryTankTotal(chip, GetFactoryTankTotal(chip) + a);
						v -= a;
					}
					foreach (Building b in mapFactory_.modelBuildings_[chip]) {
						int max = b.GetValue(true, -1);
						if (!b.IsConstructing() && b.stock_ < max) {
							int a = (p * (80 + Util.Random(41)) / 100).ClampMax(max - b.stock_);
							a = a.ClampMax(v);
							b.stock_ += a;
							v -= a;
						}
					}
				} else {
					foreach (Building b in mapFactory_.modelBuildings_[chip]) {
						if (!b.IsConstructing() && b.stock_ > 0) {
							n ++;
						}
					}
					if (GetFactoryTankTotal(chip) > 0) {
						n ++;
					}
					if (n <= 0) {
						break;
					}
					int p = (System.Math.Abs(v) + n - 1) / n;
					if (GetFactoryTankTotal(chip) > 0) {
						int a = (p * (80 + Util.Random(41)) / 100).ClampMax(GetFactoryTankTotal(chip));
						a = a.ClampMax(System.Math.Abs(v));
						SetFactoryTankTotal(chip, GetFactoryTankTotal(chip) - a);
						v += a;
					}
					foreach (Building b in mapFactory_.modelBuildings_[chip]) {
						if (!b.IsConstructing() && b.stock_ > 0) {
							int a = (p * (80 + Util.Random(41)) / 100).ClampMax(b.stock_);
							a = a.ClampMax(System.Math.Abs(v));
							b.stock_ -= a;
							v += a;
						}
					}
				}
			}
		}

		/// <summary>
		/// The factory reserve plus the stock of finished buildings. Returns 0 while the factory
		/// map or its building table is missing.
		/// </summary>
		public int GetTankTotal(int chip)
		{
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null) {
				return 0;
			}
			int result = GetFactoryTankTotal(chip);
			foreach (Building b in mapFactory_.modelBuildings_[chip]) {
				if (!b.IsConstructing()) {
					result += b.stock_;
				}
			}
			return result;
		}

		/// <summary>
		/// The reserve cap plus the capacity of finished buildings that have `linkedGate_` set.
		/// </summary>
		public int GetTankMax(int chip)
		{
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null) {
				return 0;
			}
			int result = GetFactoryTankMax(chip);
			foreach (Building b in mapFactory_.modelBuildings_[chip]) {
				if (!b.IsConstructing() && b.linkedGate_) {
					result += b.GetValue(true, -1);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Each tank chip stores its reserve in its own save slot. Other chip ids are ignored on
		/// write and read as 0.
		/// </summary>
		public void SetFactoryTankTotal(int chip, int value)
		{
			switch (chip) {
			case 206:
				save_.ints[111] = value;
				break;
			case 207:
				save_.ints[112] = value;
				break;
			case CHIP_GRAIN_TANK:
				save_.ints[123] = value;
				break;
			}
		}

		public int GetFactoryTankTotal(int chip)
		{
			switch (chip) {
			case 206:
				return save_.ints[111];
			case 207:
				return save_.ints[112];
			case CHIP_GRAIN_TANK:
				return save_.ints[123];
			}
			return 0;
		}

		/// <summary>
		/// The reserve cap is 500 for every chip.
		/// </summary>
		public int GetFactoryTankMax(int chip)
		{
			return 500;
		}
		
		public int GetMedal()
		{
			return MyCoin.GetInstance().GetCoin();
		}

		public int AddMedal(int add, int logType = 0, params int[] logParams)
		{
			return AddMedal(add, null, logType, logParams);
		}
		
		/// <summary>
		/// A purchase item switches the log type to 3.
		/// </summary>
		public int AddMedal(int add, BillingItem item)
		{
			int logType = (item != null)? 3: 0;
			return AddMedal(add, item, logType, new int[0]);
		}
		
		/// <summary>
		/// Credits the coin store and returns the resulting balance.
		/// </summary>
		public int AddMedal(int add, BillingItem item, int logType, params int[] logParams)
		{
			MyCoin coin = MyCoin.GetInstance();
			coin.AddCoin(add, item, logType, logParams);

			return GetMedal();
		}

		public long SubMedal(int sub, int useType, int logType = 4, params int[] logParams)
		{
			// The use is tracked before the coins are spent. The balance returned afterwards is
			// widened to long.
			TrackEvent_UseMedal(sub, useType);

			MyCoin coin = MyCoin.GetInstance();
			coin.UseCoin(sub, logType, logParams);

			return GetMedal();
		}
	}
}
